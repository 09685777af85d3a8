/*
 * Explosion removes the effect, pivot and geometry objects, then after 0.15 seconds disables the
 * capsule collider and scatters every remaining child renderer as a physics debris piece.
 */
using System.Collections;
using UnityEngine;

public sealed class DeadFx : MonoBehaviour
{
    Renderer[] parts;
    [SerializeField] GameObject myFX, pivot, geometry;

    void Explosion()
    {
        Destroy(myFX);
        Destroy(pivot);
        StartCoroutine(DestroyE());
        Destroy(geometry);
    }


    IEnumerator DestroyE()
    {
        yield return new WaitForSeconds(0.15f);
        GetComponent<CapsuleCollider>().enabled = false;
        parts = GetComponentsInChildren<Renderer>();
        foreach (Renderer p in parts)
        {
            if (p.GetComponent<ParticleSystem>() != null)
            {
                // Only the Renderer component is removed from particle objects; they are not
                // thrown.
                Destroy(p);
            }
            else
            {
                p.gameObject.AddComponent<BoxCollider>();
                p.transform.parent = null;
                p.gameObject.AddComponent<Rigidbody>();
                p.GetComponent<Rigidbody>().AddExplosionForce(5f, transform.position, 10f, 0.5f, ForceMode.Impulse);
                // Pieces carrying SyickyBombProjectile get physics but no timed destruction.
                if (p.GetComponent<SyickyBombProjectile>() != null)
                    continue;
                // Other debris lasts 3 to 5 seconds.
                Destroy(p.gameObject, Random.value * 2f + 3f);
            }
        }
    }

}
