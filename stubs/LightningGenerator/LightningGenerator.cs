// Stand-in for the lightning bolt asset's generator (LightningGenerator): nothing is drawn; it
// keeps its end point.
using UnityEngine;

public class LightningGenerator : MonoBehaviour
{
    public GameObject EndPoint { get; set; }

    public void CreateLightning() { }
    public void DestroyLightning() { }
}
