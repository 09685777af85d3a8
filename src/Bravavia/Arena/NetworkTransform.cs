using Sfs2X.Entities.Data;
using UnityEngine;

namespace Bravavia.Arena
{
    /// <summary>
    /// A position and rotation as the game server sends and receives them: a "transform" object
    /// with x, y, z and the euler angles rx, ry, rz (doubles), and t, the server time in ms when
    /// it was taken.
    /// </summary>
    public class NetworkTransform
    {
        private Vector3 position;
        private Vector3 angleRotation;

        public Vector3 Position
        {
            get { return position; }
        }

        public Vector3 AngleRotationFPS
        {
            get { return angleRotation; }
        }

        public static NetworkTransform FromTransform(Transform transform)
        {
            NetworkTransform nt = new NetworkTransform();
            nt.position = transform.position;
            nt.angleRotation = transform.localEulerAngles;
            return nt;
        }

        /// <summary>
        /// Reads the "transform" object inside data.
        /// </summary>
        public static NetworkTransform FromSFSObject(ISFSObject data)
        {
            ISFSObject tr = data.GetSFSObject("transform");
            NetworkTransform nt = new NetworkTransform();
            nt.position = new Vector3((float)tr.GetDouble("x"), (float)tr.GetDouble("y"), (float)tr.GetDouble("z"));
            nt.angleRotation = new Vector3((float)tr.GetDouble("rx"), (float)tr.GetDouble("ry"), (float)tr.GetDouble("rz"));
            return nt;
        }

        /// <summary>
        /// Writes the "transform" object into data, stamped with the synchronized server time.
        /// </summary>
        public void ToSFSObject(ISFSObject data)
        {
            ISFSObject tr = new SFSObject();
            tr.PutDouble("x", position.x);
            tr.PutDouble("y", position.y);
            tr.PutDouble("z", position.z);
            tr.PutDouble("rx", angleRotation.x);
            tr.PutDouble("ry", angleRotation.y);
            tr.PutDouble("rz", angleRotation.z);
            tr.PutLong("t", TimeManager.Instance.NetworkTime);
            data.PutSFSObject("transform", tr);
        }

        /// <summary>
        /// Moves and turns the transform to this one.
        /// </summary>
        public void Update(Transform transform)
        {
            transform.position = position;
            transform.localEulerAngles = angleRotation;
        }

        /// <summary>
        /// True when the transform has moved or turned more than accuracy away from this one.
        /// </summary>
        public bool IsDifferent(Transform transform, float accuracy)
        {
            return Vector3.Distance(position, transform.position) > accuracy
                || Vector3.Distance(angleRotation, transform.localEulerAngles) > accuracy;
        }
    }
}
