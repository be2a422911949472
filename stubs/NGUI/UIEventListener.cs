// Stand-in for NGUI's UIEventListener: Get(go) returns (adding it if needed) the listener whose OnClick calls onClick(go).
using UnityEngine;

public class UIEventListener : MonoBehaviour
{
    public delegate void VoidDelegate(GameObject go);
    public VoidDelegate onClick;

    public void OnClick() => onClick?.Invoke(gameObject);

    public static UIEventListener Get(GameObject go)
    {
        var l = go.GetComponent<UIEventListener>();
        return l != null ? l : go.AddComponent<UIEventListener>();
    }
}
