// Stand-in for the Unity engine's Camera, GL and Graphics. Camera computes its projection for real
// from its Transform, with Unity's conventions: it looks along its +z, screen origin bottom-left in
// pixels of Screen (times its viewport rect), z of a screen/viewport point = distance along the
// camera's forward. Camera.main is the enabled camera tagged "MainCamera". GL and Graphics draw
// nothing: the renderer is not rebuilt. Unity is not on this machine.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        static readonly List<Camera> s_Cameras = new List<Camera>();
        float? m_Aspect;
        public Camera() { lock (s_Cameras) s_Cameras.Add(this); }

        public static Camera main
        {
            get
            {
                lock (s_Cameras)
                {
                    s_Cameras.RemoveAll(c => c.m_Destroyed);
                    return s_Cameras.Find(c => c.isActiveAndEnabled && c.CompareTag("MainCamera"));
                }
            }
        }

        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public Color backgroundColor { get; set; } = new Color(0.192f, 0.302f, 0.475f, 0f);
        /// <summary>The normalized viewport rect on the screen.</summary>
        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);
        public Rect pixelRect => new Rect(rect.x * Screen.width, rect.y * Screen.height, rect.width * Screen.width, rect.height * Screen.height);
        public int pixelHeight => (int)pixelRect.height;
        /// <summary>Width over height of the viewport unless set.</summary>
        public float aspect { get => m_Aspect ?? (pixelHeight > 0 ? pixelRect.width / pixelRect.height : 1f); set => m_Aspect = value; }

        public static float HorizontalToVerticalFieldOfView(float horizontalFieldOfView, float aspectRatio)
            => 2f * Mathf.Atan(Mathf.Tan(horizontalFieldOfView * 0.5f * Mathf.Deg2Rad) / aspectRatio) * Mathf.Rad2Deg;

        /// <summary>Half the view's height and width at distance d along the forward.</summary>
        Vector2 HalfExtent(float d)
        {
            float h = orthographic ? orthographicSize : Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * d;
            return new Vector2(h * aspect, h);
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Transform t = transform;
            Vector3 local = Quaternion.Inverse(t.rotation) * (position - t.position);
            Vector2 half = HalfExtent(local.z);
            return new Vector3(local.x / half.x * 0.5f + 0.5f, local.y / half.y * 0.5f + 0.5f, local.z);
        }
        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            Vector2 half = HalfExtent(position.z);
            Vector3 local = new Vector3((position.x * 2f - 1f) * half.x, (position.y * 2f - 1f) * half.y, position.z);
            return transform.position + transform.rotation * local;
        }
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = WorldToViewportPoint(position);
            Rect p = pixelRect;
            return new Vector3(p.x + v.x * p.width, p.y + v.y * p.height, v.z);
        }
        public Vector3 ScreenToWorldPoint(Vector3 position) => ViewportToWorldPoint(ScreenToViewport(position));
        Vector3 ScreenToViewport(Vector3 s)
        {
            Rect p = pixelRect;
            return new Vector3((s.x - p.x) / p.width, (s.y - p.y) / p.height, s.z);
        }
        /// <summary>A ray from the near plane through the viewport point.</summary>
        public Ray ViewportPointToRay(Vector3 position)
        {
            Vector3 origin = ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
            return new Ray(origin, orthographic ? transform.forward : origin - transform.position);
        }
        public Ray ScreenPointToRay(Vector3 position) => ViewportPointToRay(ScreenToViewport(position));
    }

    /// <summary>Immediate-mode drawing: accepted and dropped, as nothing is drawn here.</summary>
    public static class GL
    {
        public const int LINES = 1, LINE_STRIP = 2, TRIANGLES = 4, TRIANGLE_STRIP = 5, QUADS = 7;
        public static void PushMatrix() { }
        public static void PopMatrix() { }
        public static void LoadPixelMatrix() { }
        public static void Begin(int mode) { }
        public static void End() { }
        public static void Color(Color c) { }
        public static void Vertex3(float x, float y, float z) { }
    }

    public static class Graphics
    {
        /// <summary>Copies a texture's pixels into a render texture, scaled to its size (a plain copy; no shader runs here).</summary>
        public static void Blit(Texture source, RenderTexture dest)
        {
            Texture2D src = source as Texture2D ?? (source as RenderTexture)?.m_Copy;
            if (dest == null || src == null) return;
            var copy = new Texture2D(dest.width, dest.height);
            for (int y = 0; y < dest.height; y++)
                for (int x = 0; x < dest.width; x++)
                    copy.SetPixel(x, y, src.GetPixelBilinear((x + 0.5f) / dest.width, (y + 0.5f) / dest.height));
            dest.m_Copy = copy;
        }
    }
}
