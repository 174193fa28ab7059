// Stand-in for the engine: camera; holds its settings and maps world points to the viewport, renders nothing.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public bool orthographic;
        public float orthographicSize = 5f;
        public float aspect = 16f / 9f;
        public RenderTexture targetTexture;

        // The first enabled camera on an active GameObject tagged "MainCamera".
        public static Camera main
        {
            get
            {
                Camera[] cameras = Object.FindObjectsByType<Camera>(
                    FindObjectsInactive.Exclude,
                    FindObjectsSortMode.None);

                foreach (Camera camera in cameras)
                {
                    if (camera.enabled && camera.gameObject.tag == "MainCamera")
                    {
                        return camera;
                    }
                }

                return null;
            }
        }

        // Orthographic mapping: the view is 2 * size high and 2 * size * aspect wide, centered on the camera.
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 cameraPosition = transform.position;
            float viewHeight = 2f * orthographicSize;
            float viewWidth = viewHeight * aspect;

            return new Vector3(
                (position.x - cameraPosition.x) / viewWidth + 0.5f,
                (position.y - cameraPosition.y) / viewHeight + 0.5f,
                position.z - cameraPosition.z);
        }
    }
}
