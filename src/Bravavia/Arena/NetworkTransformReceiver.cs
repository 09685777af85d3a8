using UnityEngine;

namespace Bravavia.Arena
{
    /// <summary>
    /// On another player's avatar: moves it to each transform the server sends, easing from where
    /// it stands over the time the sender takes between two sends.
    /// </summary>
    public class NetworkTransformReceiver : MonoBehaviour
    {
        /// <summary>
        /// Seconds between two sends of the other player's NetworkTransformSender.
        /// </summary>
        private const float interpolationTime = 0.1f;

        private NetworkTransform target;
        private Vector3 fromPosition;
        private Quaternion fromRotation;
        private float receivedTime;

        public void ReceiveTransform(NetworkTransform nt)
        {
            target = nt;
            fromPosition = transform.position;
            fromRotation = transform.rotation;
            receivedTime = Time.time;
        }

        void Update()
        {
            if (target == null)
            {
                return;
            }
            float t = (Time.time - receivedTime) / interpolationTime;
            transform.position = Vector3.Lerp(fromPosition, target.Position, t);
            transform.rotation = Quaternion.Slerp(fromRotation, Quaternion.Euler(target.AngleRotationFPS), t);
            if (t >= 1)
            {
                target = null;
            }
        }
    }
}
