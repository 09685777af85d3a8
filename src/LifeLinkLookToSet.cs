/*
 * Turns this object every frame to face EndPoint, and does nothing while EndPoint is unassigned.
 */
using UnityEngine;

public class LifeLinkLookToSet : MonoBehaviour
{
    public Transform EndPoint;

    void Start()
    {

    }

    void Update()
    {
        if (EndPoint != null)
        {
            this.transform.LookAt(EndPoint);
        }
    }
}
