/*
 * Drives a drone that follows a target with a NavMeshAgent and destroys itself shortly after that
 * target is gone. RestoreShield has two modes. In defence mode it plays the heal animation and
 * shield particles at once. In attack mode it first turns the drone toward the recipient each
 * frame, then fires after a short delay. Both modes play the same sound with a random pitch and
 * volume. Recipients are looked up by ID in PlayersManager, and the local Avatar is used when the
 * lookup finds nothing.
 */
using UnityEngine;
using System.Collections;

namespace Bravavia.Arena
{
	public class DroneManager : MonoBehaviour {
        [SerializeField]
        AudioSource droneAudioFx;
        [SerializeField]
        AudioClip fxSound;
        const float lowPitchRange = 0.85f;
        const float highPitchRange = 1.15f;
        const float lowVolumenhRange = 0.75f;
        const float highVolumenRange = 1f;
        Transform targetDrone;
        UnityEngine.AI.NavMeshAgent droneNav;
        Animator droneAnim;
        [SerializeField]
		ParticleSystem ShieldFX;
        [SerializeField]
        bool droneAttackDirection = false;//true=acttack false=deffence


        /// <summary>
        /// Sets the destination at once; Update then refreshes it from the target's current
        /// position every frame.
        /// </summary>
        public void SetTargetDrone(Transform target)
		{
			targetDrone = target;
            droneNav.SetDestination(target.position);
		}

		public void SetParent(Transform parent){
			transform.parent = parent;
		}

		const float m_StationaryTurnSpeed = 800.0f;
        const float m_MovingTurnSpeed = 800.0f;
        /// <summary>
        /// While true, Update turns the drone toward targerAttack. RestoreShield sets it in attack
        /// mode; WaiToActions clears it, and so does Rotate when the target is gone.
        /// </summary>
        bool actionDron;


        // Use this for initialization
        void Awake () {
            droneNav = GetComponent<UnityEngine.AI.NavMeshAgent>();
            // The agent stops within 3.5 units of the target instead of driving onto its position.
            droneNav.stoppingDistance = 3.5f;
            targetDrone = transform.parent;
            droneAnim = GetComponentInChildren<Animator>();
            // This later assignment wins, so the drone follows its own transform until
            // SetTargetDrone is called.
            targetDrone = transform;
        }

        // Update is called once per frame
        void Update () {            
            if (targetDrone != null){
                 droneNav.destination = targetDrone.position;
            }else
            {
                // Once the target has been destroyed, the drone removes itself 0.2 seconds later.
                Destroy(gameObject, 0.2f);
            }

            if (actionDron)
            {
                Rotate(targerAttack);
            }
        }

        Transform targerAttack;

		public void RestoreShield(int otherID){
            if (!droneAttackDirection)
            {
                droneAnim.SetTrigger("Curar");
                ShieldFX.Play();
                // SendMessage invokes RestoreShieldFX by name on the recipient's components, or on
                // the local Avatar when no recipient has this ID.
                if (PlayersManager.Instance.GetRecipient(otherID) != null)
                    PlayersManager.Instance.GetRecipient(otherID).gameObject.SendMessage("RestoreShieldFX");
                else
                    PlayersManager.Instance.Avatar.SendMessage("RestoreShieldFX");
            }
            else
            {
                actionDron = true;
                if (PlayersManager.Instance.GetRecipient(otherID) != null)
                {
                    targerAttack = PlayersManager.Instance.GetRecipient(otherID).transform;
                }
                else
                {
                    targerAttack = PlayersManager.Instance.Avatar.transform;
                }
                StartCoroutine(WaiToActions(otherID));
            }

            // Pitch is drawn from 0.85 to 1.15 and volume from 0.75 to 1 on each call, so repeated
            // activations sound different.
            droneAudioFx.pitch = Random.Range(lowPitchRange, highPitchRange);
            droneAudioFx.volume = Random.Range(lowVolumenhRange, highVolumenRange);
            droneAudioFx.clip = fxSound;
            droneAudioFx.Play();         
        }

        public void DestroyDrone()
        {
            Destroy(gameObject);
        }

        void Rotate(Transform target)
        {
            if (target == null)
            {
                actionDron = false;
                return;
            }
            // The target's height is replaced with the drone's own, so the drone only yaws.
            Vector3 TargetPosition = new Vector3(target.position.x, transform.position.y, target.position.z);
            Vector3 groundNormal;
            Vector3 targetDir = TargetPosition - transform.position;
            targetDir.Normalize();
            Vector3 localTarget = transform.InverseTransformDirection(targetDir);
            groundNormal = Vector3.ProjectOnPlane(localTarget, Vector3.up);
            // Atan2 gives the signed angle to the target in radians. For a target directly to the
            // right, localTarget is (1,0,0), which gives π/2 ≈ 1.571. Times 800, that is a turn of
            // about 1257 degrees per second, or roughly 21 degrees per frame at 60 fps.
            float turnAmount = Mathf.Atan2(groundNormal.x, groundNormal.z);
            float forwardAmount = groundNormal.z;

            // Both turn speeds are 800, so this always yields 800 whatever forwardAmount is.
            float turnSpeed = Mathf.Lerp(m_StationaryTurnSpeed, m_MovingTurnSpeed, forwardAmount);
            transform.Rotate(0, turnAmount * turnSpeed * Time.deltaTime, 0);

        }

        /// <summary>
        /// After the delay (0.25 s by default), turning stops, the effects play and FireDronFX is
        /// sent to the recipient, or to the Avatar when there is none.
        /// </summary>
        IEnumerator WaiToActions(int otherID, float du = 0.25f)
        {
            yield return new WaitForSeconds(du);
            droneAnim.SetTrigger("Curar");
            ShieldFX.Play();
            actionDron = false;
            if (PlayersManager.Instance.GetRecipient(otherID) != null)
                PlayersManager.Instance.GetRecipient(otherID).gameObject.SendMessage("FireDronFX");
            else
                PlayersManager.Instance.Avatar.SendMessage("FireDronFX");
        }
    }
}
