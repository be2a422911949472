// Stand-in for NGUI's UIFollowTarget: each Update places this UI object over its target (world point seen by the game
// camera, mapped into the UI camera) and calls OnUpdate(isVisible); with no target it disables itself.
using UnityEngine;

public class UIFollowTarget : MonoBehaviour
{
    public Transform target;
    Camera gameCamera, uiCamera;

    protected virtual void Awake() { }
    protected virtual void Start() { }

    protected void Update()
    {
        if (target == null) { enabled = false; return; }
        if (gameCamera == null) gameCamera = NGUITools.FindCameraForLayer(target.gameObject.layer);
        if (uiCamera == null) uiCamera = NGUITools.FindCameraForLayer(gameObject.layer);
        bool visible = false;
        if (gameCamera != null && uiCamera != null)
        {
            var p = gameCamera.WorldToViewportPoint(target.position);
            visible = p.z > 0f && p.x >= 0f && p.x <= 1f && p.y >= 0f && p.y <= 1f;
            if (visible)
            {
                var w = uiCamera.ViewportToWorldPoint(p);
                transform.position = new Vector3(w.x, w.y, transform.position.z);
            }
        }
        OnUpdate(visible);
    }

    protected virtual void OnUpdate(bool isVisible) { }
}
