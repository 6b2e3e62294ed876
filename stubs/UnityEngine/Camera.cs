// Stand-in for Unity 5's UnityEngine.Camera: a view of the scene; maps screen and viewport points with a plain orthographic view of the screen.
namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        /// <summary>
        /// The first enabled camera on an active object tagged "MainCamera".
        /// </summary>
        public static Camera main
        {
            get
            {
                foreach (var camera in FindObjectsOfType<Camera>())
                {
                    if (camera.enabled && camera.gameObject.CompareTag("MainCamera"))
                    {
                        return camera;
                    }
                }
                return null;
            }
        }

        public float orthographicSize { get; set; } = 5f;

        /// <summary>
        /// The texture the camera draws into instead of the screen; null for the screen.
        /// </summary>
        public RenderTexture targetTexture { get; set; }

        public CameraClearFlags clearFlags { get; set; }

        public float depth { get; set; }

        /// <summary>
        /// The part of the screen the camera draws to, in viewport coordinates (0 to 1).
        /// </summary>
        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);

        /// <summary>
        /// The camera covers the whole screen.
        /// </summary>
        public int pixelWidth
        {
            get { return Screen.width; }
        }

        public int pixelHeight
        {
            get { return Screen.height; }
        }

        /// <summary>
        /// The screen point (pixels from the bottom left, z the distance) of a world point.
        /// </summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var height = 2f * orthographicSize;
            var width = height * Screen.width / Screen.height;
            var local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            // Multiplied before divided, so whole units give whole pixels.
            return new Vector3((local.x + width / 2f) * pixelWidth / width, (local.y + height / 2f) * pixelHeight / height, local.z);
        }

        /// <summary>
        /// The world point at screen point x, y (pixels from the bottom left) and distance z.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return ViewportToWorldPoint(new Vector3(position.x / pixelWidth, position.y / pixelHeight, position.z));
        }

        /// <summary>
        /// Draws the view once; there is no rendering, so nothing is drawn.
        /// </summary>
        public void Render()
        {
        }

        /// <summary>
        /// A ray from the screen point into the scene; with no physics it hits nothing.
        /// </summary>
        public Ray ScreenPointToRay(Vector3 position)
        {
            return new Ray();
        }

        /// <summary>
        /// The world point at viewport x, y (0 to 1) and distance z in front of the camera, for an
        /// orthographic view 2 * orthographicSize high.
        /// </summary>
        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            var height = 2f * orthographicSize;
            var width = height * Screen.width / Screen.height;
            var local = new Vector3((position.x - 0.5f) * width, (position.y - 0.5f) * height, position.z);
            return transform.position + transform.rotation * local;
        }
    }
}
