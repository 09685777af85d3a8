/*
 * Steers a rigidbody projectile toward a target and destroys it on contact. Each physics step,
 * FixedUpdate pushes it forward at velocidad and turns it at most turno degrees toward target.
 * arrojar picks the nearest object tagged "Untagged" as the target. Any collision spawns the
 * explosion effect and destroys the projectile.
 */
using UnityEngine;

public class Seguimiento : MonoBehaviour
{
    public Rigidbody objeto;
    public ParticleSystem Explosion;
    public float velocidad = 100;
    public float retardo;
    public Transform target = null;
    public float turno = 20;

    void Start()
    {
    }



    void FixedUpdate()
    {

        if (target == null || objeto == null)
        {
            return;
        }
        objeto.velocity = transform.forward * velocidad;


        Quaternion targetRotation = Quaternion.LookRotation(target.position - transform.position);

        // With turno 20 and a 0.02 s fixed step, the projectile turns at most 1000 degrees per
        // second.
        objeto.MoveRotation(Quaternion.RotateTowards(transform.rotation, targetRotation, turno));
    }

    void arrojar()
    {
        var seconds = new WaitForSeconds(retardo);

        float closestDistanceSqr = Mathf.Infinity;

        foreach (GameObject go in GameObject.FindGameObjectsWithTag("Untagged"))
        {
            var directionToTarget = go.transform.position - transform.position;
            // Squared distances rank objects the same way as true distances, without a square
            // root.
            var dSqrToTarget = directionToTarget.sqrMagnitude;
            if (dSqrToTarget < closestDistanceSqr)
            {
                closestDistanceSqr = dSqrToTarget;
                target = go.transform;
            }
        }
    }



    private void OnCollisionEnter(Collision collision)
    {
        Debug.Log("COLISIONE");

        Object.Destroy(Object.Instantiate(Explosion.gameObject, new Vector3(transform.position.x, 0.1f, transform.position.z), Quaternion.Euler(-90.0F, 0.0F, 0.0F)), 2.5f);

        Destroy(gameObject);
    }


}
