// Stand-in for UnityEngine.Camera: orthographic world/screen maths (the screen centre looks at the camera's position,
// orthographicSize world units from centre to top edge); renders nothing.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;
        public bool orthographic = true;
        public int cullingMask = -1;

        public static Camera main
        {
            get
            {
                foreach (var go in GameObject.FindGameObjectsWithTag("MainCamera")) { var c = go.GetComponent<Camera>(); if (c != null) return c; }
                return null;
            }
        }
        /// <summary>
        /// The maths is always orthographic and the orthographic flag is ignored, unlike Unity,
        /// which projects in perspective when it is false.
        /// </summary>
        float UnitsPerPixel => orthographicSize * 2f / Screen.height;

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            var local = transform.InverseTransformPoint(p);
            return new Vector3(Screen.width / 2f + local.x / UnitsPerPixel, Screen.height / 2f + local.y / UnitsPerPixel, local.z);
        }
        public Vector3 ScreenToWorldPoint(Vector3 s) =>
            transform.TransformPoint(new Vector3((s.x - Screen.width / 2f) * UnitsPerPixel, (s.y - Screen.height / 2f) * UnitsPerPixel, s.z));
        public Vector3 WorldToViewportPoint(Vector3 p) { var s = WorldToScreenPoint(p); return new Vector3(s.x / Screen.width, s.y / Screen.height, s.z); }
        public Vector3 ViewportToWorldPoint(Vector3 v) => ScreenToWorldPoint(new Vector3(v.x * Screen.width, v.y * Screen.height, v.z));
        public Ray ScreenPointToRay(Vector3 s) => new Ray(ScreenToWorldPoint(new Vector3(s.x, s.y, 0)), transform.forward);
    }
}
