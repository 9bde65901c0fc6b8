// Stand-in for Unity's Camera and RectTransformUtility: a camera keeps its settings and draws
// nothing (Render does nothing), but its point conversions use real perspective / orthographic
// math from its transform, field of view and pixel size (the target texture's, else the screen's).
// Camera.main is the first enabled camera on an active object tagged "MainCamera".
using System;
using System.Linq;

namespace UnityEngine
{
    public enum CameraClearFlags
    {
        Skybox = 1,
        Color = 2,
        SolidColor = 2,
        Depth = 3,
        Nothing = 4,
    }

    [Flags]
    public enum CameraType
    {
        Game = 1,
        SceneView = 2,
        Preview = 4,
        VR = 8,
        Reflection = 16,
    }

    public class Camera : Behaviour
    {
        private const int LayerCount = 32;

        [SerializeField] private float m_FieldOfView = 60f;
        [SerializeField] private float m_NearClipPlane = 0.3f;
        [SerializeField] private float m_FarClipPlane = 1000f;
        [SerializeField] private bool m_Orthographic;
        [SerializeField] private float m_OrthographicSize = 5f;
        [SerializeField] private float m_Depth;
        [SerializeField] private int m_CullingMask = -1;
        [SerializeField] private CameraClearFlags m_ClearFlags = CameraClearFlags.Skybox;
        [SerializeField] private Color m_BackgroundColor = new Color(0.19215687f, 0.3019608f, 0.4745098f, 0f);
        [SerializeField] private RenderTexture m_TargetTexture;
        [SerializeField] private Rect m_Rect = new Rect(0f, 0f, 1f, 1f);
        [SerializeField] private bool m_AllowHDR = true;
        [SerializeField] private bool m_AllowMSAA = true;
        [SerializeField] private bool m_OcclusionCulling = true;
        [SerializeField] private float[] m_LayerCullDistances = new float[LayerCount];
        [SerializeField] private bool m_LayerCullSpherical;
        private float? _aspect;

        public static Camera main => FindEnabled().FirstOrDefault(c => c.CompareTag("MainCamera"));

        /// <summary>
        /// Always null in this stub, which never renders. In Unity it is the camera being rendered
        /// while render callbacks run, and null otherwise.
        /// </summary>
        public static Camera current => null;

        public static Camera[] allCameras => FindEnabled().ToArray();

        private static System.Collections.Generic.IEnumerable<Camera> FindEnabled() =>
            FindObjectsOfType<Camera>().Where(c => c.enabled);

        public float fieldOfView { get => m_FieldOfView; set => m_FieldOfView = value; }
        public float nearClipPlane { get => m_NearClipPlane; set => m_NearClipPlane = value; }
        public float farClipPlane { get => m_FarClipPlane; set => m_FarClipPlane = value; }
        public bool orthographic { get => m_Orthographic; set => m_Orthographic = value; }
        public float orthographicSize { get => m_OrthographicSize; set => m_OrthographicSize = value; }
        public float depth { get => m_Depth; set => m_Depth = value; }
        public int cullingMask { get => m_CullingMask; set => m_CullingMask = value; }
        public CameraClearFlags clearFlags { get => m_ClearFlags; set => m_ClearFlags = value; }
        public RenderTexture targetTexture { get => m_TargetTexture; set => m_TargetTexture = value; }
        public Rect rect { get => m_Rect; set => m_Rect = value; }
        public bool allowHDR { get => m_AllowHDR; set => m_AllowHDR = value; }
        public bool allowMSAA { get => m_AllowMSAA; set => m_AllowMSAA = value; }
        public bool useOcclusionCulling { get => m_OcclusionCulling; set => m_OcclusionCulling = value; }
        public CameraType cameraType { get; set; } = CameraType.Game;

        /// <summary>A copy, as in Unity; a zero entry means the far clip plane.</summary>
        public float[] layerCullDistances
        {
            get => (float[])m_LayerCullDistances.Clone();
            set
            {
                if (value == null || value.Length != LayerCount) throw new ArgumentException("Array needs to contain exactly 32 floats for layerCullDistances.");
                m_LayerCullDistances = (float[])value.Clone();
            }
        }

        public bool layerCullSpherical { get => m_LayerCullSpherical; set => m_LayerCullSpherical = value; }

        /// <summary>The pixel rectangle on the target texture, or on the screen when there is none.</summary>
        public Rect pixelRect
        {
            get
            {
                float w = m_TargetTexture != null ? m_TargetTexture.width : Screen.width;
                float h = m_TargetTexture != null ? m_TargetTexture.height : Screen.height;
                return new Rect(m_Rect.x * w, m_Rect.y * h, m_Rect.width * w, m_Rect.height * h);
            }
        }

        public int pixelWidth => (int)pixelRect.width;
        public int pixelHeight => (int)pixelRect.height;

        /// <summary>Width over height of the pixel rectangle until set.</summary>
        public float aspect
        {
            get
            {
                if (_aspect.HasValue) return _aspect.Value;
                var r = pixelRect;
                return r.height > 0f ? r.width / r.height : 1f;
            }
            // Once set, the value stays for good, because this stub has no ResetAspect; in Unity
            // that call goes back to the pixel rectangle's ratio.
            set => _aspect = value;
        }

        /// <summary>Draws nothing: the stand-in has no renderer.</summary>
        public void Render()
        {
        }

        private Vector3 ToLocal(Vector3 world) => Quaternion.Inverse(transform.rotation) * (world - transform.position);

        private Vector3 ToWorld(Vector3 local) => transform.rotation * local + transform.position;

        /// <summary>Half the view height at the given distance in front of the camera.</summary>
        private float HalfHeight(float distance) =>
            m_Orthographic ? m_OrthographicSize : Mathf.Tan(m_FieldOfView * 0.5f * Mathf.Deg2Rad) * distance;

        /// <summary>x and y from 0 to 1 across the view; z is the distance in front of the camera.</summary>
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            var local = ToLocal(position);
            var half = HalfHeight(local.z);
            return new Vector3(0.5f + local.x / (2f * half * aspect), 0.5f + local.y / (2f * half), local.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            var half = HalfHeight(position.z);
            return ToWorld(new Vector3((position.x - 0.5f) * 2f * half * aspect, (position.y - 0.5f) * 2f * half, position.z));
        }

        public Vector3 ViewportToScreenPoint(Vector3 position)
        {
            var r = pixelRect;
            return new Vector3(r.x + position.x * r.width, r.y + position.y * r.height, position.z);
        }

        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            var r = pixelRect;
            return new Vector3((position.x - r.x) / r.width, (position.y - r.y) / r.height, position.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position) => ViewportToScreenPoint(WorldToViewportPoint(position));

        /// <summary>A ray from the near plane through the point, as Unity casts it.</summary>
        public Ray ViewportPointToRay(Vector3 position)
        {
            var start = ViewportToWorldPoint(new Vector3(position.x, position.y, m_NearClipPlane));
            var direction = m_Orthographic ? transform.forward : start - transform.position;
            return new Ray(start, direction);
        }

        public Ray ScreenPointToRay(Vector3 position) => ViewportPointToRay(ScreenToViewportPoint(position));

        /// <summary>World to view space in Unity's (OpenGL) convention: the camera looks down -z.</summary>
        public Matrix4x4 worldToCameraMatrix
        {
            get
            {
                var m = Matrix4x4.TRS(transform.position, transform.rotation, Vector3.one).inverse;
                m.m20 = -m.m20;
                m.m21 = -m.m21;
                m.m22 = -m.m22;
                m.m23 = -m.m23;
                return m;
            }
        }

        /// <summary>
        /// This property is get-only and is always rebuilt from the clip planes, field of view or
        /// size, and aspect. In Unity the matrix can also be set, and the set matrix is used until
        /// ResetProjectionMatrix.
        /// </summary>
        public Matrix4x4 projectionMatrix
        {
            get
            {
                float near = m_NearClipPlane, far = m_FarClipPlane;
                var m = new Matrix4x4();
                if (m_Orthographic)
                {
                    m.m00 = 1f / (m_OrthographicSize * aspect);
                    m.m11 = 1f / m_OrthographicSize;
                    m.m22 = -2f / (far - near);
                    m.m23 = -(far + near) / (far - near);
                    m.m33 = 1f;
                }
                else
                {
                    var f = 1f / Mathf.Tan(m_FieldOfView * 0.5f * Mathf.Deg2Rad);
                    m.m00 = f / aspect;
                    m.m11 = f;
                    m.m22 = -(far + near) / (far - near);
                    m.m23 = -2f * far * near / (far - near);
                    m.m32 = -1f;
                }
                return m;
            }
        }
    }

    public static class RectTransformUtility
    {
        /// <summary>Where the screen point's ray meets the rectangle's plane; without a camera (an overlay canvas) the screen point itself.</summary>
        public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
        {
            worldPoint = Vector3.zero;
            var ray = cam == null
                ? new Ray(new Vector3(screenPoint.x, screenPoint.y, -100f), Vector3.forward)
                : cam.ScreenPointToRay(screenPoint);
            var plane = new Plane(rect.rotation * Vector3.back, rect.position);
            if (!plane.Raycast(ray, out var distance)) return false;
            worldPoint = ray.GetPoint(distance);
            return true;
        }

        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = Vector2.zero;
            if (!ScreenPointToWorldPointInRectangle(rect, screenPoint, cam, out var world)) return false;
            localPoint = rect.InverseTransformPoint(world);
            return true;
        }

        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint) =>
            cam == null ? new Vector2(worldPoint.x, worldPoint.y) : (Vector2)cam.WorldToScreenPoint(worldPoint);
    }
}
