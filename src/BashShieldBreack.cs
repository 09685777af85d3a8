/*
 * After 0.28 seconds, detaches each child renderer's object, gives it a rigidbody, blasts it
 * outward from 1.5 units above this object and destroys it 1.5 to 2.5 seconds later.
 */
using UnityEngine;

public class BashShieldBreack: MonoBehaviour
{
	Renderer[] parts;

	System.Collections.IEnumerator Start()
	{
		parts = GetComponentsInChildren<Renderer>();
		yield return new WaitForSeconds(0.28f);
        foreach (Renderer p in parts)
		{
			p.gameObject.AddComponent<Rigidbody>();
			p.transform.parent = null;
			p.GetComponent<Rigidbody>().AddExplosionForce(8f, transform.position + Vector3.up * 1.5f, 2f, 1f, ForceMode.Impulse);
			Destroy(p.gameObject, Random.value + 1.5f);
		}
	}
}
