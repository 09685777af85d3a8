/*
 * Moves a projectile along its starting forward direction at 60 units per second scaled by a
 * curve, and destroys it 3.5 seconds after Start.
 */
using UnityEngine;

public class MortarMissile : MonoBehaviour
{
    #region VARIABLES

    [SerializeField]
    AnimationCurve acceleration;

    #endregion

    #region PRIVATE METHODS

    Vector3 direction;
    float timeCurve;

    void Start()
    {
        direction = transform.forward;
        Destroy(gameObject, 3.5f);
    }

    void Update()
    {
        transform.transform.position += direction * Time.deltaTime * 60 * acceleration.Evaluate(timeCurve);
        timeCurve += Time.deltaTime;
    }

    #endregion
}
