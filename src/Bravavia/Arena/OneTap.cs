/*
 * Handles single-finger taps in the arena: Update follows the first touch from Began to Ended and
 * treats a fast drag as a gesture that idles the avatar. On a clean release it points the
 * free-look camera at the avatar and calls Move. Move casts from the Began position to pick an
 * enemy, an ally or the ground, and FieldTouch turns a ground hit into an attack on a nearby enemy
 * or a move. SkillButton suppresses taps for 0.45 seconds through ignoreTouch.
 */
using System.Collections;
using UnityEngine;

namespace Bravavia.Arena
{
	public class OneTap : MonoBehaviour
	{
		Vector2 point;
		[HideInInspector]
		public bool ignoreTouch;

		RaycastHit hitMap;

		bool marcar;
		bool gesto;
		public float deltaTimetoTapmin = .45f;  
		public int currentSkill = 1;

		private bool  poderS;

		void Start()
		{
			poderS = false;
		}



		void Update()
		{

			if (ignoreTouch)
			{
				return;
			}
			currentSkill = SkillButtons.currentSkill;





			if (!ignoreTouch  && Input.touchCount != 0)
			{

				switch (Input.GetTouch(0).phase)
				{

					case TouchPhase.Began:
						point = Input.GetTouch(0).position;
						gesto = false;
						break;
					case TouchPhase.Moved:
				
						// More than 20 pixels of movement in one frame counts as a gesture, so the
						// release that follows neither moves nor attacks.
						if (Input.GetTouch (0).deltaPosition.magnitude > 20) {
							PlayersManager.Instance.Avatar.ToIdle ();
							gesto = true;
						}


						break;

					case TouchPhase.Ended:


					if (gesto)
					{
						return;
					}


					// Points the FreeLookCam on the camera's grandparent at the avatar before
					// acting on the tap.
					Camera.main.transform.parent.parent.GetComponent<UnityStandardAssets.Cameras.FreeLookCam>().SetTarget(PlayersManager.Instance.Avatar.transform);


					Move ();

						break;
					default:
						break;
				}

			}

		}




		/// <summary>
		/// True only when the pointer is in the top-right 30% by 30% of the screen and over a UI
		/// element.
		/// </summary>
		bool insideMinimap()
		{
			if (Input.mousePosition.x > UnityEngine.Screen.width * 0.7f && Input.mousePosition.y > UnityEngine.Screen.height * 0.7f)
			{
				return UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject();

			}

			return false;
		}


		void Move()
		{
			if (ignoreTouch)
			{
				return;
			}
			// Uses the point saved at Began, not where the finger lifted.
			Ray rayMap = Camera.main.ScreenPointToRay((Vector3)point);
			RaycastHit hit;
			// Casts reach 100 units and are tried in order: layer 13 as enemies, then the Ally
			// layer, then layer 8 as ground.
			int field = 1 << 8;
			int enPlayer = 1 << 13;


			if (Physics.Raycast(rayMap, out hit, 100, enPlayer))
			{
				if (ignoreTouch)
				{
					return;
				}

				EnemyTouch(hit.transform);

			}
			else if (Physics.Raycast(rayMap, out hit, 100, 1 << LayerMask.NameToLayer("Ally")))
			{

				if (ignoreTouch)
				{
					return;
				}

				AllyTouch();

			}



			else
			{
				if (Physics.Raycast(rayMap, out hit, 100, field))
				{
					if (ignoreTouch)
					{
						return;
					}
					FieldTouch(hit.point);

				}
			}
		}

		public void Poder()
		{
			poderS = ! poderS;
		}

		public void SkillButton()
		{
			ignoreTouch = true;
			StartCoroutine(ignoreTouchWait());
		}
		IEnumerator ignoreTouchWait()
		{
			yield return new WaitForSeconds (.45f);
			ignoreTouch = false;
		}



		void AllyTouch()
		{
		}

		void FieldTouch(Vector3 hit)
		{
			// An enemy within 2.5 units of the ground hit is attacked instead of being walked to.
			Transform Enemy =  PlayersManager.Instance.SearchNearThePoint(hit,false, 2.5f); 
			if (Enemy != null)
			{
				EnemyTouch(Enemy);
			}
			else
			{
				PlayersManager.Instance.Avatar.MoveTo(hit);


			}
		}

		void EnemyTouch(Transform Enemy)
		{

			// Skills 2 to 7 reset SkillButtons.currentSkill to 1 after use; 9 to 12 leave it set,
			// so the same skill stays selected for the next tap, and 8 does nothing.
			switch (currentSkill)

			{
				case 1:
					PlayersManager.Instance.Avatar.AttackTarget(Enemy.transform,false);
					break;
				case 2:
					PlayersManager.Instance.Avatar.MySkill1(Enemy.transform,false);
					SkillButtons.currentSkill = 1;
					break;

				case 3:
					PlayersManager.Instance.Avatar.MySkill2(Enemy.transform, false);
					SkillButtons.currentSkill = 1;
					break;

				case 4:
					PlayersManager.Instance.Avatar.MySkill3(Enemy.transform, false);
					SkillButtons.currentSkill = 1;
					break;
				case 5:
					PlayersManager.Instance.Avatar.MySkill4(Enemy.transform, false);
					SkillButtons.currentSkill = 1;
					break;
				case 6:
					PlayersManager.Instance.Avatar.MySkill5(Enemy.transform, false);
					SkillButtons.currentSkill = 1;
					break;
				case 7:
					PlayersManager.Instance.Avatar.MySkill6(Enemy.transform, false);
					SkillButtons.currentSkill = 1;
					break;
				case 8:
					break;

				case 9:
					PlayersManager.Instance.Avatar.MySkill8(Enemy.transform,false);
					break;
				case 10:
					PlayersManager.Instance.Avatar.MySkill9(Enemy.transform,false);
					break;


				case 11:
					PlayersManager.Instance.Avatar.MySkill10(Enemy.transform,false);
					break;
				case 12:
					PlayersManager.Instance.Avatar.MySkill11(Enemy.transform, false);
					break;

				default:
					break;

			}
		}






	}
}
