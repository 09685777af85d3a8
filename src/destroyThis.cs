/*
 * Provides a public method that destroys the GameObject carrying this component.
 */
using UnityEngine;

public class DestroyThis : MonoBehaviour
{
    public void DestroyGameObject()
    {
        Destroy(this.gameObject);
    }
}
