// Stand-in for NGUI's UICamera: the event state the game reads, as plain statics that the Player sets before
// sending an input event; currentRay is the main camera's ray through the last touch.
using UnityEngine;

public class UICamera : MonoBehaviour
{
    public static GameObject hoveredObject;
    public static GameObject fallThrough;
    public static Vector2 lastTouchPosition;
    public static Ray currentRay => Camera.main != null ? Camera.main.ScreenPointToRay(lastTouchPosition) : new Ray();

    public LayerMask eventReceiverMask = -1;
}
