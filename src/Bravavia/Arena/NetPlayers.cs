/*
 * Drives the in-arena view of another networked player: its animator, its life and shield bars,
 * floating damage and heal numbers, selection highlight, name and level labels, and short chat
 * icons. Start fetches the Animator and StrikerParticlesFX that most animation methods use, and
 * hides the bar and level image of the opposite side based on isAlied. SetLevel should run before
 * LifeNet and SheldNet, because it sets maxHeal and maxShield, which turn a fraction of the bar
 * into the point count shown. AnimSinc and the AnimateSkill methods turn numeric codes into
 * animator triggers. The message methods show an icon that HideMessage clears after four seconds.
 */
using UnityEngine;
using UnityEngine.UI;
using Sfs2X.Entities.Data;

namespace Bravavia.Arena
{

	public class NetPlayers : MonoBehaviour
	{
		public int iD;
		/// <summary>
		/// Last value passed to LifeNet, the same fraction written to the life bar's fillAmount.
		/// </summary>
		public float life;
		/// <summary>
		/// Last value passed to SheldNet, the same fraction written to the shield bar.
		/// </summary>
		public float shield;
		public bool isAlied;
		public MyAvatarData.CustomizationData thisAvatar;
		public int[] ability;
		Animator anim;
		public Animator lastHitFB;
		public Image levelE;
		public Image levelA;
		public Text NameHackers;
		public Text NameHackers2;
		[SerializeField]
		Animator damage;
		[SerializeField] Animator healFeedback;
		[SerializeField]
		Text healTex;
		[SerializeField]
		Text healTexShadow;
		[SerializeField]
		Text damageTex;
		[SerializeField]
		Text damageTexShadow;
		string nameHackers;
		public bool healPlus;
		public bool IsMyHealPlus
		{
			get { return isMyHealPlus; }
		}



		public bool isLastHit;
		bool calledD;
		bool isthefirs;
		public bool IsLastHit
		{
			get
			{
				return isLastHit;
			}
			set
			{
				isLastHit = value;
			}
		}
		StrikerParticlesFX StrikerFx;
		public Image netLifeAllied, netLifeEnemy;
		[SerializeField]
		GameObject lifeDamageFeedBack, lifeHealFeedBack;
		[SerializeField]
		Transform netCanvas;
		/// <summary>
		/// Shared by LifeNet and SheldNet to cycle through the three HealFeedback triggers (0, 1,
		/// 2, 0, ...), so popups that come in a row play different animations.
		/// </summary>
		int numero;
		public Image netSheld;



		public GameObject seleccion;
		[SerializeField]
		GameObject allySelecion;
		/// <summary>
		/// Cached in Awake so TheChose can outline every child renderer without searching again.
		/// </summary>
		Renderer[] parts;
		[SerializeField] Text level;
		/// <summary>
		/// Full health and shield at the current level, set by SetLevel; they stay zero until it
		/// runs, so popups before then show 0.
		/// </summary>
		float maxHeal;
		float maxShield;
		public virtual float ThisRange
		{
			set
			{
				// The Range passed on is half the assigned value, e.g. 10 gives 5.
				GetComponent<StrikerParticlesFX>().Range = value / 2;
			}
		}
		public virtual void Start()
		{
			isLastHit = false;
			// anim is assigned only here, so methods that use it need Start to have run first.
			anim = GetComponent<Animator>();
			StrikerFx = GetComponent<StrikerParticlesFX>();
			if (isAlied)
			{
				netLifeEnemy.gameObject.SetActive(false);
				levelE.gameObject.SetActive(false);
			}
			else
			{
				netLifeAllied.gameObject.SetActive(false);
				levelA.gameObject.SetActive(false);
			}
		}
		void Awake()
		{
			parts = GetComponentsInChildren<Renderer>();
		}
		void OnDestroy()
		{
			StopAllCoroutines();
		}


		public void Attack()
		{

		}
		public void EndSkills()
		{

		}
		public void HeavyStrike()
		{

		}
		public void LastHitTrack()
		{

		}
		public virtual void AnimateSkill1()
		{
			// Speed is zeroed before each skill trigger so locomotion stops while the skill plays;
			// AnimateSkill7 zeroes it too but only stores the hit position, and AnimateSkill11
			// leaves speed unchanged.
			anim.SetFloat(HashIDs.Instance._speed, 0);
			anim.SetTrigger(HashIDs.Instance.heavyStrike);
		}
		public virtual void AnimateSkill2()
		{
			anim.SetFloat(HashIDs.Instance._speed, 0);
			anim.SetTrigger(HashIDs.Instance.whirlwind);
		}
		public virtual void AnimateSkill3()
		{
			anim.SetFloat(HashIDs.Instance._speed, 0);
			anim.SetTrigger(HashIDs.Instance.knock);
		}
		public virtual void AnimateSkill4()
		{

		}

		public virtual void AnimateSkill5()
		{
			anim.SetFloat(HashIDs.Instance._speed, 0);
			anim.SetTrigger(HashIDs.Instance.leap);
		}
		public virtual void AnimateSkill6()
		{

			anim.SetFloat(HashIDs.Instance._speed, 0);
			anim.SetTrigger(HashIDs.Instance.smash);
		}
		public virtual void AnimateSkill7()
		{
			anim.SetFloat(HashIDs.Instance._speed, 0);
			StrikerFx.ChaintHitPosition = transform.position;
		}
		public virtual void AnimateSkill8()
		{
			anim.SetFloat(HashIDs.Instance._speed, 0);
			anim.SetTrigger(HashIDs.Instance.blasterHit);
		}
		public virtual void AnimateSkill9()
		{
			anim.SetFloat(HashIDs.Instance._speed, 0);
			anim.SetTrigger(HashIDs.Instance.bash);
		}
		public virtual void AnimateSkill10()
		{
			anim.SetFloat(HashIDs.Instance._speed, 0);
			anim.SetTrigger(HashIDs.Instance.grapple);
		}
		public virtual void AnimateSkill11()
		{
			anim.SetTrigger(HashIDs.Instance.lastHit);
		}
		public virtual void AnimateSkill12()
		{

		}

		public virtual void ChargeBoltShoot()
		{

		}
		public void LifeNet(float lifei, bool showDamageFeedback)
		{

			if (isAlied)
			{
				// An unchanged value returns before anything is written or spawned, so repeated
				// syncs make no popups.
				if (Mathf.Approximately(netLifeAllied.fillAmount, lifei))
				{
					return;
				}
				float f = netLifeAllied.fillAmount;
				netLifeAllied.fillAmount = lifei;
				life = lifei;

				// The popup number is the change in fraction times full health, truncated: 0.8 to
				// 0.5 with maxHeal 1000 gives 300.
				int h = (int)(Mathf.Abs(lifei - f) * maxHeal);
				if (lifei < f)
				{
					// Drops are shown only when the caller asks, while any rise always spawns a
					// heal popup.
					if (showDamageFeedback)
					{
						GameObject g = Instantiate(lifeDamageFeedBack) as GameObject;
						// Parenting to netCanvas and zeroing the local position places the popup
						// at the canvas origin, with a fixed tilt.
						g.transform.parent = netCanvas;
						g.transform.localPosition = Vector3.zero;
						g.transform.localRotation = Quaternion.Euler(41, 118, 0);
						g.GetComponent<Animator>().SetTrigger(HashIDs.Instance.HealFeedback[numero = (numero + 1) % 3]);
						g.GetComponent<Text>().text = h.ToString();
					}



				}
				else
				{
					GameObject g = Instantiate(lifeHealFeedBack) as GameObject;
					g.transform.parent = netCanvas;
					g.transform.localPosition = Vector3.zero;
					g.transform.localRotation = Quaternion.Euler(41, 118, 0);
					g.GetComponent<Animator>().SetTrigger(HashIDs.Instance.HealFeedback[numero = (numero + 1) % 3]);
					g.GetComponent<Text>().text = h.ToString();
				}

			}
			else
			{
				if (Mathf.Approximately(netLifeEnemy.fillAmount, lifei))
				{
					return;
				}
				float f = netLifeEnemy.fillAmount;
				netLifeEnemy.fillAmount = lifei;
				life = lifei;
				int h = (int)(Mathf.Abs(lifei - f) * maxHeal);
				if (lifei < f)
				{
					if (showDamageFeedback)
					{
						GameObject g = Instantiate(lifeDamageFeedBack) as GameObject;
						g.transform.parent = netCanvas;
						g.transform.localPosition = Vector3.zero;
						g.transform.localRotation = Quaternion.Euler(41, 118, 0);
						g.GetComponent<Animator>().SetTrigger(HashIDs.Instance.HealFeedback[numero = (numero + 1) % 3]);
						g.GetComponent<Text>().text = h.ToString();
					}


				}
				else
				{
					GameObject g = Instantiate(lifeHealFeedBack) as GameObject;
					g.transform.parent = netCanvas;
					g.transform.localPosition = Vector3.zero;
					g.transform.localRotation = Quaternion.Euler(41, 118, 0);
					g.GetComponent<Animator>().SetTrigger(HashIDs.Instance.HealFeedback[numero = (numero + 1) % 3]);
					g.GetComponent<Text>().text = h.ToString();
				}

			}

		}
		public virtual void KnockRecive()
		{
			StrikerFx.EndConquer();
			anim.SetTrigger(HashIDs.Instance.sKnockG);
		}
		public void DisintegratingBlows()
		{

		}
		public void SheldNet(float sheldi, bool showDamageFeedback)
		{


			// Unlike LifeNet, the bar and shield are written before the equality check, so the
			// field is refreshed even when no popup follows.
			float f = netSheld.fillAmount;
			netSheld.fillAmount = sheldi;
			shield = sheldi;
			if (Mathf.Approximately(f, sheldi))
			{
				return;
			}
			// Same sum as for life but scaled by maxShield: 0.5 to 0.25 with maxShield 400 gives
			// 100.
			int h = (int)(Mathf.Abs(sheldi - f) * maxShield);
			if (sheldi > f)
			{
				GameObject g = Instantiate(lifeHealFeedBack) as GameObject;
				g.transform.parent = netCanvas;
				g.transform.localPosition = Vector3.zero;
				g.transform.localRotation = Quaternion.Euler(41, 118, 0);
				g.GetComponent<Animator>().SetTrigger(HashIDs.Instance.HealFeedback[numero = (numero + 1) % 3]);
				g.GetComponent<Text>().text = h.ToString();
			}
			else
			{
				if (showDamageFeedback)
				{
					GameObject g = Instantiate(lifeDamageFeedBack) as GameObject;
					g.transform.parent = netCanvas;
					g.transform.localPosition = Vector3.zero;
					g.transform.localRotation = Quaternion.Euler(41, 118, 0);
					g.GetComponent<Animator>().SetTrigger(HashIDs.Instance.HealFeedback[numero = (numero + 1) % 3]);
					g.GetComponent<Text>().text = h.ToString();
				}

			}
		}
		public void WhirlWind()
		{

		}
		public void SmashEspadas()
		{

		}
		public void Smash()
		{

		}
		public void TheChose()
		{
			// Tutorial mode is told about the selection before the highlight is shown.
			if (ArenaNetManager.Instance.IsTutorial)
			{
				ArenaTutorialManager.Instance.SelectAvatar();
			}

			if (!isAlied)
			{
				seleccion.SetActive(true);
			}
			else
			{
				allySelecion.SetActive(true);
				foreach (var renderer in parts)
				{
					// Renderer.material gives each renderer its own material instance, so the
					// green outline is set per renderer and not on the shared asset.
					renderer.material.SetColor("_OutlineColor", Color.green);
					renderer.material.SetFloat("_Outline", .05f);
				}

			}
		}
		/// <summary>
		/// Hides whichever selection marker matches isAlied, null-checking each one, and turns off
		/// a NavMeshObstacle if the object has one.
		/// </summary>
		public void Apagar()
		{
			if (!isAlied)
			{
				if (seleccion != null)
				{
					seleccion.SetActive(false);
				}
			}
			else
			{
				if (allySelecion != null)
				{
					allySelecion.SetActive(false);
				}
			}
			UnityEngine.AI.NavMeshObstacle obstacle = GetComponent<UnityEngine.AI.NavMeshObstacle>();
			if (obstacle != null)
			{
				obstacle.enabled = (false);
			}
		}
		public void Grapple()
		{

		}

		public void LeapI()
		{

		}
		public void Leap()
		{

		}
		public void SignedChange()
		{

		}

		public void GrappleFX()
		{

		}
		public void SetLevel(int nivelAvatar, int type)
		{
			// The level number is shown only in conquest mode; otherwise the label gets a single
			// space.
			level.text = (ArenaNetManager.Instance.IsConquest) ? string.Empty + nivelAvatar : " ";
			maxHeal = Avatar.MaxHEalthT(type, nivelAvatar);
			maxShield = Avatar.MaxShieldT(type, nivelAvatar);
		}
		public void Name(string name)
		{
			// Names longer than 12 characters are cut: "ABCDEFGHIJKLMNOP" becomes "ABCDEFGHIJKL".
			// A null name throws here.
			if (name.Length > 12)
			{
				name = name.Substring(0, 12);
			}
			nameHackers = name;
			NameHackers.text = name;
			NameHackers2.text = name;
		}
		public void IsAllied()
		{
			netLifeEnemy.gameObject.SetActive(false);
			levelE.gameObject.SetActive(false);
		}
		public void ISEnemy()
		{
			netLifeAllied.gameObject.SetActive(false);
			levelA.gameObject.SetActive(false);
		}
		public string GetName()
		{
			return nameHackers;
		}
		public void Damage(int dg)
		{
			// The value goes to both the text and its shadow so they stay the same before the
			// animation plays.
			damageTex.text = (string.Empty + dg);
			damageTexShadow.text = (string.Empty + dg);
			damage.SetTrigger("Damage");
		}
		/// <summary>
		/// msg picks the action and layer is its argument. For code 0, layer 1 sets the attack pose
		/// and any other value clears it and ends the attack. For code 1, layer is the speed. Codes
		/// 9 and any others not matched do nothing.
		/// </summary>
		public virtual void AnimSinc(int msg, int layer)
		{
			switch (msg)
			{
				case 0:
					if (layer == 1)
					{
						anim.SetBool(HashIDs.Instance.AttackPose, true);
					}
					else
					{
						anim.SetBool(HashIDs.Instance.AttackPose, false);
						anim.SetTrigger(HashIDs.Instance._endAttack);
					}
					break;
				case 1:
					anim.SetFloat(HashIDs.Instance._speed, (float)layer);
					break;
				case 2:
					anim.SetTrigger(HashIDs.Instance._attack);
					break;

				case 3:
					anim.SetTrigger(HashIDs.Instance._endAttack);
					anim.SetTrigger(HashIDs.Instance._dead);


					break;
				case 4:
					anim.SetTrigger(HashIDs.Instance._endAttack);
					StrikerFx.EndConquer();
					break;
				case 5:
					StrikerFx.EndConquer();

					anim.SetTrigger(HashIDs.Instance._endAttack);
					break;
				case 6:
					anim.SetTrigger(HashIDs.Instance._attack2);
					break;
				case 7:
					transform.SendMessage("ChainHitFx");
					break;
				case 9:
					break;
				case 10:
					anim.SetTrigger(HashIDs.Instance.Conquer);
					break;
				case 27:
					anim.SetTrigger(HashIDs.Instance.stunE);
					break;
				default:
					// Codes 25 and 26 are handled in default: both end the attack and the conquer
					// effect, then play grapple-release or stun.
					if (msg == 25)
					{
						anim.SetTrigger(HashIDs.Instance._endAttack);
						StrikerFx.EndConquer();
						anim.SetTrigger(HashIDs.Instance.grappleR);
						break;
					}
					else if (msg == 26)
					{

						anim.SetTrigger(HashIDs.Instance._endAttack);
						StrikerFx.EndConquer();
						anim.SetTrigger(HashIDs.Instance.stun);
						break;
					}


					break;

			}
		}
		public void SetHealPlus(bool myAvatar)
		{
			Debug.Log("set ID heal plus: " );
			healPlus = myAvatar;
		}
		public bool IfIDidHealPlus()
		{
			return healPlus;
		}

		void StartDB()
		{

		}
		void DB()
		{

		}
		public virtual void StartST()
		{
			anim.SetTrigger(HashIDs.Instance.stun);
		}
		public virtual void ST()
		{
			// Checks anim because it is only set in Start.
			if (anim != null)
			{
				anim.SetTrigger(HashIDs.Instance._endAttack);
			}
		}
		void StartSI()
		{

		}
		void SI()
		{

		}
		public virtual void StartHS()
		{

		}
		public virtual void HS()
		{

		}
		public virtual void StartSL()
		{

		}
		public virtual void SL()
		{

		}
		public virtual void StartDC()
		{
			anim.SetTrigger(HashIDs.Instance.disconnect);
		}
		public virtual void DC()
		{
			anim.SetTrigger(HashIDs.Instance._endAttack);
		}
		void StartBA()
		{

		}
		void BA()
		{

		}
		void StartLL()
		{

		}
		void LL()
		{

		}
		void StartHPlusM()
		{
			// isMyHealPlus is changed only by these two methods and is read through IsMyHealPlus;
			// it is a different flag from healPlus, which SetHealPlus sets.
			isMyHealPlus = (true);
		}
		void HPlus()
		{
			isMyHealPlus = (false);
		}

		public virtual void SetSkillAnimation(int skill, ISFSObject dt)
		{

		}
		public void LastHitFBS()
		{

		}
		void Boost()
		{

		}
		System.Collections.IEnumerator EndLastHit()
		{
			yield return new WaitForSeconds(1.25f);

			// calledD stops one pending clear: if it is set, this run only resets it and leaves
			// isLastHit and the avatar's ID list as they are.
			if (!calledD)
			{
				isLastHit = false;
				PlayersManager.Instance.Avatar.RemoveIDList(iD);
			}

			else
			{
				calledD = false;
			}

		}
		bool isMyHealPlus;


		[Space(5)]
		[Header("Message")]
		[SerializeField]
		Image messageIcon;
		[SerializeField]
		Sprite iNeedHealing;
		[SerializeField]
		Sprite okIcon;
		[SerializeField]
		Sprite focus;

		public void INeedHealing()
		{
			// StopCoroutine by name stops only coroutines started by that name, which is why
			// HideMessage is always started by string; the restart means each new message gets a
			// full four seconds.
			StopCoroutine("HideMessage");
			UIManager.Instance.PlayerNeedHealing(iD);
			messageIcon.gameObject.SetActive(true);
			messageIcon.sprite = iNeedHealing;
			StartCoroutine("HideMessage");
		}

		public void OkMessage()
		{
			StopCoroutine("HideMessage");
			UIManager.Instance.OkPlayer(iD);
			messageIcon.gameObject.SetActive(true);
			messageIcon.sprite = okIcon;
			StartCoroutine("HideMessage");
		}

		public void Focus()
		{
			StopCoroutine("HideMessage");
			UIManager.Instance.FocusNetplayer(iD);
			messageIcon.gameObject.SetActive(true);
			messageIcon.sprite = focus;

			StartCoroutine("HideMessage");
		}


		System.Collections.IEnumerator HideMessage()
		{
			yield return new WaitForSeconds(4.0f);

			// The object may have been destroyed during the wait, so the icon is checked before
			// hiding it.
			if (messageIcon == null)
			{
				yield break;
			}

			messageIcon.gameObject.SetActive(false);
			// Allies and enemies are cleared through different UIManager calls, both keyed by iD.
			if (isAlied)
			{
				UIManager.Instance.HideNetPLayerMessage(iD);
			}
			else
			{ 
				UIManager.Instance.HideNetEnemyPlayer(iD);
			}
		}
	}
}
