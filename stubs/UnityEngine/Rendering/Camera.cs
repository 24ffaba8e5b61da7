// Stand-in for UnityEngine's Camera (a plain perspective projection onto the full screen).
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        [SerializeField] private float m_FieldOfView = 60f;

        // x, y in 0..1 across the view, z = distance in front of the camera.
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float z = local.z;
            float depth = System.Math.Abs(z) < 1e-6f ? 1e-6f : z;
            float tan = Mathf.Tan(m_FieldOfView * 0.5f * Mathf.Deg2Rad);
            float aspect = Screen.height > 0 ? (float)Screen.width / Screen.height : 1f;
            return new Vector3(0.5f + 0.5f * local.x / (depth * tan * aspect), 0.5f + 0.5f * local.y / (depth * tan), z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = WorldToViewportPoint(position);
            return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
        }
    }
}
