// Stand-in for NGUI's UIDragDropItem: follows a drag (OnDragStart/OnDrag/OnDragEnd events) and on release calls
// OnDragDropRelease with the object under the touch (UICamera.hoveredObject); by default it goes back where it was.
using UnityEngine;

public class UIDragDropItem : MonoBehaviour
{
    Transform mParent;
    Vector3 mPos;

    protected virtual void OnDragStart()
    {
        mParent = transform.parent;
        mPos = transform.localPosition;
    }

    protected virtual void OnDrag(Vector2 delta) => transform.localPosition += new Vector3(delta.x, delta.y, 0f);

    protected virtual void OnDragEnd() => OnDragDropRelease(UICamera.hoveredObject);

    protected virtual void OnDragDropRelease(GameObject surface)
    {
        transform.SetParent(mParent, false);
        transform.localPosition = mPos;
    }
}
