/*
 * Flies an object toward a ground point once Target is set, then spawns an explosion scaled by the
 * range and removes itself. Setting Target turns it to face the point on the level plane and
 * schedules its destruction after 5 seconds. Update then moves it forward each frame until it is
 * close enough to explode.
 */
using UnityEngine;

public class BazookaTranslate : MonoBehaviour
{
    private bool setTarget = false;
    private Vector3 target;
    private float timeR = 0;
    [SerializeField]
    private ParticleSystem Explosion;

    private float speed = 15f;
    const float m_StationaryTurnSpeed = 180;
    const float m_MovingTurnSpeed = 360;
    private float range = 10f;

    /// <summary>
    /// Keeping the object's own y when turning keeps forward level, so the object moves without
    /// changing height.
    /// </summary>
    public Vector3 Target { set { target = value; setTarget = true; this.transform.LookAt(new Vector3(value.x, this.transform.position.y, value.z)); Destroy(this.gameObject, 5); } }
    public float ExplosionRange { set { range = value; } }

    void Update()
    {
        if (setTarget)
        {
            this.transform.position += this.transform.forward * speed * Time.deltaTime;

            // The check measures to the target at height 1, so an object flying at another height
            // must be within 0.75 of that raised point, vertical gap included.
            if(Vector3.Distance(transform.position, new Vector3(target.x,1,target.z))< 0.75f)
            {
                this.GetComponent<MeshRenderer>().enabled = false;

                ParticleSystem fp = Instantiate(Explosion);

                var main = fp.main;
                main.startSize = range;

                var fpArr = fp.GetComponentsInChildren<ParticleSystem>();

                for (int i = 0; i < fpArr.Length-1; i++)
                {
                    var subMain = fpArr[i].main;
                    subMain.startSize = range;
                }
                fp.transform.position = target + Vector3.up * 0.2f;
                Destroy(fp.gameObject, 2f);
                Destroy(this.gameObject, 0.25f);
                // Clearing the flag stops further movement and a second explosion during the 0.25
                // second delay before removal.
                setTarget = false;
            }
        }
    }
}
