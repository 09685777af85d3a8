/*
 * Holds striker ability tuning values as public fields, editable in the inspector, with no
 * behaviour of its own.
 */
using UnityEngine;


public class ThePlayer : MonoBehaviour
{


    // General
    public int ID;

	// Datos striker
	public int WhirlwindCantidadEnemigos;
	public float Whirlwindscope;
	public float WhirlwindCooldown;


	public float LastHitHealdTo;
	public float LastHitCooldown;

	public float RageCooldown;
	public float RageDuration;

	public float SmashCooldown;
	public float SmashLength;

	public int SmasCantidadEnemigos;

	public float DesintegratingBlowCooldown;

	/// <summary>
	/// These defaults of 2 and 5.833 apply unless the inspector overrides them.
	/// </summary>
	public int CahinHitAffected = 2;

	public float CahinHitDistance = 5.833f;

}
