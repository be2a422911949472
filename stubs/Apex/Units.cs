// Stand-in for Apex's unit types: the unit component carrying a unit's attributes, the interfaces the game's objects implement,
// and the As<T> component look-up helper (found in UnityEngine's namespace by the game's files).
using UnityEngine;
using Apex.Common;
using Apex.WorldGeometry;

namespace Apex
{
    public interface IGameObjectComponent
    {
        GameObject gameObject { get; }
    }
}

namespace Apex.Common
{
    [System.Flags]
    public enum AttributeMask { None = 0, All = ~0 }

    public interface IHaveAttributes
    {
        AttributeMask attributes { get; }
    }

    // Marks an int field as an attribute mask (an inspector hint).
    [System.AttributeUsage(System.AttributeTargets.Field | System.AttributeTargets.Property)]
    public class AttributePropertyAttribute : System.Attribute { }
}

namespace Apex.Units
{
    public interface ISelectable : IPositioned
    {
        bool selected { get; set; }
        void MarkSelectPending(bool pending);
    }

    public class UnitComponent : MonoBehaviour, IHaveAttributes
    {
        public AttributeMask _attributes;
        public AttributeMask attributes => _attributes;
    }
}

namespace UnityEngine
{
    public static class ComponentHelper
    {
        // The component of type T (a class or an interface) on the object, or on its parents when searchParent is set.
        public static T As<T>(this Component c, bool searchParent = false) where T : class =>
            c == null ? null : c.gameObject.As<T>(searchParent);

        public static T As<T>(this GameObject go, bool searchParent = false) where T : class
        {
            if (go == null) return null;
            var found = go.GetComponent(typeof(T)) as T;
            if (found == null && searchParent) found = go.GetComponentInParent<T>();
            return found;
        }
    }
}
