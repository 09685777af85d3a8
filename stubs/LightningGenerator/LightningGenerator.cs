// Stand-in for the lightning bolt asset's generator (LightningGenerator): nothing is drawn; it
// keeps its end point and whether a bolt is made.
using UnityEngine;

public class LightningGenerator : MonoBehaviour
{
    public GameObject EndPoint { get; set; }
    /// <summary>Whether a bolt is drawn to EndPoint.</summary>
    public bool HasLightning { get; private set; }

    public void CreateLightning() { HasLightning = true; }
    public void DestroyLightning() { HasLightning = false; }
}
