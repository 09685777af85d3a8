/*
 * While enabled, this spawns rows of sword objects that advance from the player up to distancia
 * units ahead, one row every 0.025 seconds. The spawns are mirrored on both sides and limited to a
 * 22.5-degree cone around the player's facing. When the rows are done, the object disables itself.
 * OnEnable resets the progress, so each activation replays the sweep. Confilong sets the reach.
 */
using UnityEngine;
using System.Collections;

public class SmashEspadas : MonoBehaviour {

    public GameObject Espadas;
    public GameObject player;
    /// <summary>
    /// Lugar2 gets Lugar's local position with x negated, which mirrors the two across their
    /// parent's axis when they share a parent.
    /// </summary>
    public Transform Lugar;
    public Transform Lugar2;
    private Vector3 desen;

    private float timetoother;

    private float di;

    public float randonoffset;


    /// <summary>
    /// Default reach of 5 units, replaced by Confilong.
    /// </summary>
    private float distancia = 5;

    public float angulo = 90f;

    // Use this for initialization
    void Start () {
        timetoother = 0;
        di = 0.75f;
    }

    void OnEnable()
    {
        // Resets progress so that each activation starts a new sweep from the first row.
        timetoother = 0;
        di = 0.75f;
    }

    // Update is called once per frame
    void LateUpdate () {
        timetoother += Time.deltaTime;
        // At most one row per frame, spaced at least 0.025 seconds apart. With distancia 5, di
        // passes 0.75, 1.5, 2.25, 3.0, 3.75 and 4.5, giving six rows. It then reaches 5.25, and
        // the next tick disables the object.
        if (timetoother > 0.025f)
        {
            
            timetoother = 0;
            if (di < distancia)
            {
                Debug.Log("Smash Espada : di " + di + " diT: " + distancia);
                di += 0.75f;
                // The row centre sits di units in front of the player.
                Vector3 generic = player.transform.position + player.transform.forward * (di);
                Lugar.position = generic;
                Lugar.rotation = player.transform.rotation;
                for (int i = 1; i < 15; i++)
                {
                    // Offsets accumulate, so the local x after each step is 1, 3, 6, 10 and so on.
                    Lugar.localPosition =  Lugar.localPosition + new Vector3(1 * i, 0, 0);
                    Vector3 desde = Lugar.position - player.transform.position;
                    // Spawning stops once the point leaves the 22.5-degree cone, so far rows hold
                    // more swords than near ones.
                    if (Vector3.Angle(desde, player.transform.forward) > 22.5f)
                        break;
                    // Adds a random world-space jitter from 0 to randonoffset on x and z.
                    Vector3 resultOff = Lugar.position + new Vector3(Random.value * randonoffset, 0, Random.value * randonoffset);
                    GameObject go = Instantiate<GameObject>(Espadas, resultOff, Quaternion.Euler(-90, 0, 0));
                    // Each sword is destroyed one second after spawning.
                    Destroy(go, 1f);
                    Lugar2.localPosition = new Vector3(-1 * Lugar.localPosition.x, Lugar.localPosition.y, Lugar.localPosition.z);

                    resultOff = Lugar2.position + new Vector3(Random.value * randonoffset, 0, Random.value * randonoffset);
                    GameObject go1 = Instantiate<GameObject>(Espadas, resultOff, Quaternion.Euler(-90, 0, 0));
                    Destroy(go1, 1f);
                }
            }
            else
            {
                Debug.Log("Smash =leng: " + distancia + " ------- " + di);
                // Disabling stops LateUpdate; re-enabling restarts the sweep through OnEnable.
                gameObject.SetActive(false);
            }

        }
	}

    /// <summary>
    /// Same sweep as LateUpdate, written as a coroutine. It waits 0.025 seconds per row and spawns
    /// with identity rotation.
    /// </summary>
    IEnumerator SmashEspada()
    {
        for (float i = 0; i < distancia; i += 0.75f)
        {
            Vector3 generic = player.transform.position + player.transform.forward * (i + 0.75f);
            Lugar.position = generic;
            Lugar.rotation = player.transform.rotation;
            yield return new WaitForSeconds(0.025f);
            for (int j = 1; j < 15; j++)
            {


                Lugar.localPosition = Lugar.localPosition + new Vector3(1 * j, 0, 0);
                Vector3 desde = Lugar.position - player.transform.position;
                if (Vector3.Angle(desde, player.transform.forward) > 22.5f)
                    break;
                Vector3 resultOff = Lugar.position + new Vector3(Random.value * randonoffset, 0, Random.value * randonoffset);
                GameObject go = Instantiate<GameObject>(Espadas, resultOff, Quaternion.identity);
                Destroy(go, 1f);
                Lugar2.localPosition = new Vector3(-1 * Lugar.localPosition.x, Lugar.localPosition.y, Lugar.localPosition.z);

                resultOff = Lugar2.position + new Vector3(Random.value * randonoffset, 0, Random.value * randonoffset);
                GameObject go1 = Instantiate<GameObject>(Espadas, resultOff, Quaternion.identity);
                Destroy(go1, 1f);
            }
            
        }
    }

    /// <summary>
    /// The new length takes effect on the next row check, including during a sweep in progress.
    /// </summary>
    public void Confilong(float longitud)
    {
        distancia = longitud;
        Debug.Log("SmashConfi: " + longitud + " Longitud: " + distancia);
    }
}
