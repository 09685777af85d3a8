/*
 * Lets its GameObject deactivate itself, or destroy itself after t seconds.
 */
using UnityEngine;

public class Desactive : MonoBehaviour {
    public void DesactiveThis() {
        gameObject.SetActive(false);
    }
    public void DestroyThis(float t = 0) {
        Destroy(gameObject, t);
    }
}
