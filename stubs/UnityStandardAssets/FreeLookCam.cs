// Stand-in for Unity's Standard Assets camera rig (UnityStandardAssets.Cameras.FreeLookCam): the
// rig follows its target's position each frame; the camera sits under it (rig / pivot / camera).
using UnityEngine;

namespace UnityStandardAssets.Cameras
{
    public class FreeLookCam : MonoBehaviour
    {
        Transform target;

        public Transform Target { get { return target; } }

        public void SetTarget(Transform newTransform) { target = newTransform; }

        void LateUpdate()
        {
            if (target != null) transform.position = target.position;
        }
    }
}
