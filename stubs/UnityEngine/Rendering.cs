// Stand-in for the Unity engine (UnityEngine): cameras, canvases and renderers. Nothing is drawn;
// they keep the state that code sets.
using System.Linq;

namespace UnityEngine
{
    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }

    public class Camera : Behaviour
    {
        public static Camera main { get { return FindObjectsOfType<Camera>().FirstOrDefault(c => c.CompareTag("MainCamera")); } }
        public static Camera current { get { return main ?? FindObjectOfType<Camera>(); } }
        float fieldOfView { get; set; } = 60f;
        public float orthographicSize { get; set; } = 5f;
        public Vector3 ScreenToViewportPoint(Vector3 p) { return new Vector3(p.x / Screen.width, p.y / Screen.height, p.z); }
        public Vector3 ScreenToWorldPoint(Vector3 p) { return transform.position + new Vector3(p.x - Screen.width / 2f, p.y - Screen.height / 2f, p.z); }
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            var d = p - transform.position;
            if (!orthographic) return new Vector3(d.x + Screen.width / 2f, d.y + Screen.height / 2f, d.z);
            float unit = 2 * orthographicSize / Screen.height;
            return new Vector3(Vector3.Dot(d, transform.right) / unit + Screen.width / 2f, Vector3.Dot(d, transform.up) / unit + Screen.height / 2f, Vector3.Dot(d, transform.forward));
        }
        public bool orthographic { get; set; }

        /// <summary>
        /// The ray through a screen point: an orthographic camera's starts on its plane, the
        /// screen's height spanning twice orthographicSize, and goes forward; a perspective one's
        /// starts at the camera and spreads by the field of view.
        /// </summary>
        public Ray ScreenPointToRay(Vector3 p)
        {
            float dx = p.x - Screen.width / 2f, dy = p.y - Screen.height / 2f;
            if (orthographic)
            {
                float unit = 2 * orthographicSize / Screen.height;
                return new Ray(transform.position + transform.right * (dx * unit) + transform.up * (dy * unit), transform.forward);
            }
            float k = 2 * Mathf.Tan(fieldOfView * Mathf.Deg2Rad / 2) / Screen.height;
            return new Ray(transform.position, transform.forward + transform.right * (dx * k) + transform.up * (dy * k));
        }
    }

    public class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; }
        public int sortingOrder { get; set; }
    }
}
