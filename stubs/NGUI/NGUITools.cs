// Stand-in for NGUI's NGUITools: the helpers the game calls (find a component up the hierarchy, set a layer on a
// whole tree, find the camera that draws a layer).
using UnityEngine;

public static class NGUITools
{
    public static T FindInParents<T>(Transform trans) where T : Component
    {
        for (var t = trans; t != null; t = t.parent)
        {
            var c = t.GetComponent<T>();
            if (c != null) return c;
        }
        return null;
    }

    public static void SetLayer(GameObject go, int layer)
    {
        go.layer = layer;
        foreach (Transform child in go.transform) SetLayer(child.gameObject, layer);
    }

    public static Camera FindCameraForLayer(int layer)
    {
        int mask = 1 << layer;
        var main = Camera.main;
        if (main != null && (main.cullingMask & mask) != 0) return main;
        foreach (var c in Object.FindObjectsOfType<Camera>()) if ((c.cullingMask & mask) != 0) return c;
        return null;
    }
}
