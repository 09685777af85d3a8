/*
 * Component whose empty Start and Update give it no behaviour.
 */
using Bravavia.Arena;
using UnityEngine;

public class Guardian : MonoBehaviour
{

    void Start()
    {
        
    }

    void Update()
    {
        
    }
}
