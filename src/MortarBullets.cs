/*
 * Moves a mortar shell toward a target set through TargetPositions and spawns an impact effect
 * when it arrives or drops below ground. Setting TargetPositions starts the flight and fixes the
 * speed. Setting Range, if done, scales the impact particles.
 */
using UnityEngine;
using System.Collections;

public class MortarBullets : MonoBehaviour {

	private Vector3 targetPosition;
	private bool isDetTarget;
	public Vector3 TargetPositions{
		set{targetPosition= value;isDetTarget=true;
			// Speed is the horizontal distance times 3.14, so a target 10 units away gives 31.4
			// units per second.
			speed = Vector3.Distance(new Vector3(value.x, 0, value.z) , new Vector3(transform.position.x, 0, transform.position.z)) * 3.14f ;
		}
		
	}
	private float speed;
	private float range;
	private float timeR;

	private bool isSetRange;
	public float Range{
		set{ isSetRange =true; range =value;}
	}

	[SerializeField] 
	AnimationCurve mortarCurve;
	[SerializeField]
	AnimationCurve mortarCurve2;

	[SerializeField]
	ParticleSystem impact;

    TrailRenderer trailS;

	void Start () {
	}
	
	void FixedUpdate () {
		if(isDetTarget){
			
			// The direction's vertical part comes from minus mortarCurve at the elapsed time,
			// normalized together with the horizontal gap. Translate applies it in the shell's
			// local space.
			Vector3 dir = (new Vector3(targetPosition.x, 0, targetPosition.z) - (new Vector3(transform.position.x, mortarCurve.Evaluate(timeR), transform.position.z))).normalized;
			
			transform.Translate (dir *speed* Time.deltaTime);
			timeR += Time.deltaTime;
			// Impact occurs within 0.35 units of the target or whenever the shell goes below y =
			// 0.
			if (Vector3.Distance (transform.position, targetPosition) < 0.35f || transform.position.y< 0f) {
				ParticleSystem pS =Instantiate (impact);
				pS.transform.position =targetPosition +(Vector3.up * 0.2f);
				if(isSetRange){
					ParticleSystem[] pSys = pS.GetComponentsInChildren<ParticleSystem>();
					foreach (ParticleSystem pss in pSys) {
						var psGM = pss.main;
						// Every child particle system's start size is set to the range value.
						psGM.startSize = range;
					}
				}
				Destroy (pS.gameObject, 2f);
				Destroy (gameObject, 0.75f);
				// Clearing the flag stops movement and prevents a second impact during the
				// 0.75-second destroy delay.
				isDetTarget = false;
			}
		
		}
	}

	IEnumerator TrailOn(){
		yield return new WaitForSeconds (0.25f);
		trailS.enabled = true;
	}
}
