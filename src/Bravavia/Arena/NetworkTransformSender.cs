using UnityEngine;

namespace Bravavia.Arena
{
    /// <summary>
    /// On my avatar: once StartSendTransform is received, sends its transform to the server ten
    /// times a second while it has moved or turned. Disabling it stops the sending.
    /// </summary>
    public class NetworkTransformSender : MonoBehaviour
    {
        /// <summary>
        /// Seconds between two sends.
        /// </summary>
        private const float sendingPeriod = 0.1f;
        /// <summary>
        /// Smallest change, in units or degrees, worth sending.
        /// </summary>
        private const float accuracy = 0.002f;

        private float timeLastSending;
        private bool send;
        private NetworkTransform lastState;

        void StartSendTransform()
        {
            lastState = NetworkTransform.FromTransform(transform);
            send = true;
        }

        void FixedUpdate()
        {
            if (!send || Time.time - timeLastSending < sendingPeriod)
            {
                return;
            }
            if (lastState.IsDifferent(transform, accuracy))
            {
                lastState = NetworkTransform.FromTransform(transform);
                ArenaNetManager.Instance.SendTransform(lastState);
            }
            timeLastSending = Time.time;
        }
    }
}
