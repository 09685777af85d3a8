using UnityEngine;
using UnityEngine.UI;

public class CurrentMenu : MonoBehaviour
{
    /// <summary>
    /// Shared by all instances; starts at canvas 1.
    /// </summary>
    public static int CurrentCanvas = 1;
    // Start is called before the first frame update
    void Start()
    {
    }


    // Update is called once per frame
    void Update()
    {
    }
}
