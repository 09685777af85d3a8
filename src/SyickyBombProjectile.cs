/*
 * A bomb chases a target across the horizontal plane and sticks to it by reparenting on arrival.
 * Calling Explocion spawns an explosion effect sized by range. Setting Target starts the chase and
 * a 10-second self-destruct, and FixedUpdate does the movement.
 */
using UnityEngine;
using System.Collections;

public class SyickyBombProjectile : MonoBehaviour {

    #region VARIABLES
    bool setTarget;
    Transform target;

    float speed = 15;
    float range = 10;
    float timeR;

    [SerializeField]ParticleSystem Explosion;

    private const float m_StationaryTurnSpeed = 180f;
    private const float m_MovingTurnSpeed = 360f;
    #endregion

    #region PROPERTIES
    /// <summary>
    /// value must not be null, since its position is read; each assignment starts another 10-second
    /// timer.
    /// </summary>
    public Transform Target
    {
        set
        {
            target = value;
            setTarget = true;
            StartCoroutine(Explo());
            transform.LookAt(new Vector3(value.position.x, transform.position.y, value.position.z));
        }
    }

    public float ExplosionRange
    {
        set
        {
            range = value;
        }
    }
    #endregion


    #region PRIVATE METHODS
    void FixedUpdate()
    {
        if (setTarget)
        {
            // If the target is destroyed in flight, the trail particles stop and the bomb is
            // detached and left in place until the timer removes it.
            if (target == null)
            {
                setTarget = false;
                foreach (ParticleSystem s in GetComponentsInChildren<ParticleSystem>())
                {
                    s.Stop();
                }
                transform.parent = null;
                return;
            }

            transform.LookAt(new Vector3(target.position.x, transform.position.y, target.position.z));

            transform.position += transform.forward * speed * Time.deltaTime;

            // Arrival means coming within 0.75 units of the target's point at height 1; at 15
            // units per second and a 0.02 s step, the bomb moves 0.3 units per step.
            if (Vector3.Distance(transform.position, new Vector3(target.position.x, 1f, target.position.z)) < 0.75f)
            {
                transform.parent = target;
                setTarget = false;
            }
        }

    }

    public void Explocion()
    {
        // The effect's start size equals range, which is 10 unless ExplosionRange set it; the
        // effect lives 2 seconds, while the bomb is destroyed at once.
        ParticleSystem FXboom = (ParticleSystem)Instantiate(Explosion);
        var fxMain0 = FXboom.main;
        fxMain0.startSize = range;
        ParticleSystem[] cds = FXboom.GetComponentsInChildren<ParticleSystem>();

        for (int i = 0; i < cds.Length - 1; i++)
        {
            var fxMain = cds[i].main;
            fxMain.startSize = range;
        }
        FXboom.transform.position = transform.position;
        Destroy(FXboom.gameObject, 2);

        Destroy(gameObject);
    }

    IEnumerator Explo()
    {
        yield return new WaitForSeconds(10);
        Destroy(gameObject);
    }
    #endregion


}
