// Stand-in for Cinemachine (not the real package): a virtual camera with a transposer's follow
// offset, confiners that only hold their bounds, and a brain that places the Unity camera.
using UnityEngine;

namespace Cinemachine
{
    public class CinemachineVirtualCamera : MonoBehaviour
    {
        public Transform Follow;

        public T GetCinemachineComponent<T>() where T : Component => GetComponent<T>();
    }

    public class CinemachineTransposer : MonoBehaviour
    {
        public Vector3 m_FollowOffset;
    }

    public class CinemachineConfiner : MonoBehaviour
    {
    }

    public class CinemachineConfiner2D : MonoBehaviour
    {
        public Collider2D m_BoundingShape2D;
    }

    /// <summary>While enabled, puts its camera at the virtual camera's Follow plus the follow offset each LateUpdate.</summary>
    public class CinemachineBrain : MonoBehaviour
    {
        private void LateUpdate()
        {
            var vcam = FindObjectOfType<CinemachineVirtualCamera>();
            if (vcam != null && vcam.Follow != null)
            {
                transform.position = vcam.Follow.position + vcam.GetCinemachineComponent<CinemachineTransposer>().m_FollowOffset;
            }
        }
    }
}
