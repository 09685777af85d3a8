// Stand-in for the Forge3D effects package's beam (Forge3D.F3DBeam): nothing is drawn; it keeps
// the length code sets.
using UnityEngine;

namespace Forge3D
{
    public class F3DBeam : MonoBehaviour
    {
        public float MaxBeamLength;
    }
}
