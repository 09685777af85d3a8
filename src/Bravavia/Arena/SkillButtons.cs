/*
 * Turns ability input into skill selection for the local avatar in the arena. Each frame Update
 * reads six virtual buttons, Ability1 to Ability6, and passes the skill id stored in the matching
 * abilitysButtons slot to Skill; UI buttons can also call Skill directly. Skill treats id 1 as a
 * plain attack and ids 2 to 19 as toggles. The first press checks cooldown, updates the UI
 * highlight and arms the skill on the avatar, and the second press disarms it. Selection is held
 * in the per-instance isSelect flags and the static currentSkill, which DeselectAll resets
 * together. A separate time window debounces CancelButton, and TouchButon raises a short-lived
 * static flag.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Bravavia.Arena
{
    public class SkillButtons : MonoBehaviour
    {
        RaycastHit hit;
        Vector3 punto = new Vector3();
        Vector3 Dirc;

        /// <summary>
        /// Skill id of the currently armed skill. The value 1 means nothing is armed, matching the
        /// plain attack id. It is static and so shared by every instance, and Skill and DeselectAll
        /// reset it to 1.
        /// </summary>
        public static int currentSkill = 1;
        static SkillButtons instance;
        /// <summary>
        /// Returns the instance registered in Awake. It is null until some SkillButtons has woken,
        /// and if several exist the last one to wake wins.
        /// </summary>
        public static SkillButtons Intance
        {
            get { return instance; }
        }

        public bool isZoon;

        void Awake()
        {
            instance = this;
        }

        /// <summary>
        /// Raised by TouchButon and cleared by WDEndButton 0.25 seconds later. Because it is
        /// static, a press on any instance shows through every instance's isTouchButoon.
        /// </summary>
        public static bool touchButton;
        public bool isTouchButoon
        {
            get { return touchButton; }
        }

        /// <summary>
        /// Each call starts its own coroutine, and an earlier coroutine still clears the flag at
        /// its own deadline. Two presses 0.1 seconds apart therefore leave the flag raised only
        /// until 0.25 seconds after the first.
        /// </summary>
        public void TouchButon()
        {
            touchButton = true;
            StartCoroutine(WDEndButton());
        }

        /// <summary>
        /// Checks the ability buttons in order and passes each pressed slot's skill id to Skill.
        /// Slots are read at indices 0 to 5, so abilitysButtons must hold at least six entries.
        /// Several buttons pressed on the same frame each call Skill in turn.
        /// </summary>
        private void Update()
        {
            if (Input.GetButtonDown("Ability1"))
            {
                Debug.Log("Habilidad 1: " + abilitysButtons[0]);
                Skill(abilitysButtons[0]);
            }

            if (Input.GetButtonDown("Ability2"))
            {
                Debug.Log("Habilidad 2: " + abilitysButtons[1]);
                Skill(abilitysButtons[1]);
            }

            if (Input.GetButtonDown("Ability3"))
            {
                Debug.Log("Habilidad 3: " + abilitysButtons[2]);
                Skill(abilitysButtons[2]);
            }
            if (Input.GetButtonDown("Ability4"))
            {
                Debug.Log("Habilidad 4: " + abilitysButtons[3]);
                Skill(abilitysButtons[3]);
                // Returning here skips the Ability5 and Ability6 checks on a frame where Ability4
                // was pressed.
                return;
            }

            if (Input.GetButtonDown("Ability5"))
            {
                Debug.Log("Habilidad 5 " + abilitysButtons[4]);
                Skill(abilitysButtons[4]);
                // Likewise, Ability6 is not checked on a frame where Ability5 fired.
                return;
            }

            if (Input.GetButtonDown("Ability6"))
            {
                Debug.Log("Habilidad 6: " + abilitysButtons[5]);
                Skill(abilitysButtons[5]);
            }
        }

        /// <summary>
        /// Handles one press of a skill id. Tutorial tracking and the OneTap notification run
        /// before the switch. Then id 1 attacks, ids 2 to 19 toggle a skill, and any other id,
        /// including 0 from an unset abilitysButtons slot, reaches default and does nothing more.
        /// For ids 2 to 19 the flag and cooldown index is skill minus 2, while SelectSkills and the
        /// MySkillN method use skill minus 1. For example, skill 5 uses isSelect[3],
        /// IsCoolDownF(3), SelectSkills(4) and MySkill4.
        /// </summary>
        public void Skill(int skill)
        {
            //Tutorial mission
            if (ArenaNetManager.Instance.IsTutorial)
            {
                // The tutorial steps run before the avatar check, so the event is recorded even
                // when no avatar exists and the press otherwise does nothing.
                ArenaTutorialManager.Instance.DeselectAbilityHand();
                var TrackingData = new Dictionary<string, object>
                {
                    { "user_id", ArenaNetManager.Instance.myID },
                    { "skill", skill },
                    { "user_name", UserManager.Instance.Nickname }
                };
                // Sends a custom Unity Analytics event carrying the player's network id, the
                // chosen skill id and the nickname.
                UnityEngine.Analytics.Analytics.CustomEvent("tutorialSkill", TrackingData);
                Debug.Log("tutorialSkill");
            }

            // Everything below needs the avatar. Without one the press is dropped and selection
            // flags and currentSkill stay as they were.
            if (PlayersManager.Instance.Avatar == null) return;

            // Lets an enabled OneTap component on the same object react to every press that gets
            // this far, including id 1 and ids with no case.
            if (GetComponent<OneTap>() != null && GetComponent<OneTap>().enabled)
                GetComponent<OneTap>().SkillButton();

            switch (skill)
            {
                // The plain attack passes a null target and touches neither isSelect nor
                // currentSkill.
                case 1:
                    PlayersManager.Instance.Avatar.AttackTarget(null, false);
                    break;
                case 2:
                    // First press of this skill. If it is cooling down nothing changes. Otherwise
                    // message and skill highlights are cleared, this skill is highlighted,
                    // currentSkill records the id and the avatar method is called with false as
                    // its last argument.
                    if (!isSelect[0])
                    {
                        // The cooldown check comes before any UI change, so a press during
                        // cooldown leaves the previous highlight and currentSkill intact.
                        if (UIManager.Instance.IsCoolDownF(0))
                            return;

                        MessageInGameButton.Instance.DeselectAll();
                        UIManager.Instance.DeselectMessage();
                        UIManager.Instance.DeselectSkills(2);
                        UIManager.Instance.SelectSkills(1);
                        currentSkill = skill;
                        PlayersManager.Instance.Avatar.MySkill1(null, false, false);
                        isSelect[0] = true;
                    }
                    else
                    {
                        // Second press: the same avatar method is called with true as its last
                        // argument, the highlight is cleared and currentSkill returns to 1.
                        PlayersManager.Instance.Avatar.MySkill1(null, false, true);
                        UIManager.Instance.DeselectSkills(2);
                        currentSkill = 1;
                    }
                    break;

                case 3:

                    // Cases 3 to 19 repeat this pattern with their own indices. Each clears its
                    // isSelect flag on the second press, so the next press takes the arming branch
                    // again.
                    if (!isSelect[1])
                    {
                        if (UIManager.Instance.IsCoolDownF(1))
                            return;

                        currentSkill = skill;
                        UIManager.Instance.DeselectSkills(2);
                        MessageInGameButton.Instance.DeselectAll();
                        UIManager.Instance.DeselectMessage();
                        UIManager.Instance.SelectSkills(2);
                        PlayersManager.Instance.Avatar.MySkill2(null, false, false);
                        isSelect[1] = true;
                    }
                    else
                    {
                        PlayersManager.Instance.Avatar.MySkill2(null, false, true);
                        UIManager.Instance.DeselectSkills(2);
                        isSelect[1] = false;
                        currentSkill = 1;
                    }
                    break;

                case 4:

                    if (!isSelect[2])
                    {
                        if (UIManager.Instance.IsCoolDownF(2))
                            return;

                        currentSkill = skill;
                        UIManager.Instance.DeselectSkills(2);
                        MessageInGameButton.Instance.DeselectAll();
                        UIManager.Instance.DeselectMessage();
                        UIManager.Instance.SelectSkills(3);
                        PlayersManager.Instance.Avatar.MySkill3(null, false, false);
                        isSelect[2] = true;
                    }
                    else
                    {
                        PlayersManager.Instance.Avatar.MySkill3(null, false, true);
                        UIManager.Instance.DeselectSkills(2);
                        isSelect[2] = false;
                        currentSkill = 1;
                    }
                    break;

                case 5:

                    if (!isSelect[3])
                    {
                        if (UIManager.Instance.IsCoolDownF(3))
                            return;

                        currentSkill = skill;
                        UIManager.Instance.DeselectSkills(2);
                        MessageInGameButton.Instance.DeselectAll();
                        UIManager.Instance.DeselectMessage();
                        UIManager.Instance.SelectSkills(4);
                        PlayersManager.Instance.Avatar.MySkill4(null, false, false);
                        isSelect[3] = true;
                    }
                    else
                    {
                        PlayersManager.Instance.Avatar.MySkill4(null, false, true);
                        UIManager.Instance.DeselectSkills(2);
                        isSelect[3] = false;
                        currentSkill = 1;
                    }
                    break;

                case 6:

                    if (!isSelect[4])
                    {
                        if (UIManager.Instance.IsCoolDownF(4))
                            return;

                        currentSkill = skill;
                        UIManager.Instance.DeselectSkills(2);
                        MessageInGameButton.Instance.DeselectAll();
                        UIManager.Instance.DeselectMessage();
                        UIManager.Instance.SelectSkills(5);
                        PlayersManager.Instance.Avatar.MySkill5(null, false, false);
                        isSelect[4] = true;
                    }
                    else
                    {
                        PlayersManager.Instance.Avatar.MySkill5(null, false, true);
                        UIManager.Instance.DeselectSkills(2);
                        isSelect[4] = false;
                        currentSkill = 1;
                    }
                    break;
                case 7:
                    // Id 7 uses flag and cooldown index 5, and highlight and avatar method number
                    // 6.
                    if (!isSelect[5])
                    {
                        if (UIManager.Instance.IsCoolDownF(5))
                            return;

                        currentSkill = skill;
                        UIManager.Instance.DeselectSkills(2);
                        MessageInGameButton.Instance.DeselectAll();
                        UIManager.Instance.DeselectMessage();
                        UIManager.Instance.SelectSkills(6);
                        PlayersManager.Instance.Avatar.MySkill6(null, false, false);
                        isSelect[5] = true;
                    }
                    else
                    {
                        PlayersManager.Instance.Avatar.MySkill6(null, false, true);
                        UIManager.Instance.DeselectSkills(2);
                        isSelect[5] = false;
                        currentSkill = 1;
                    }
                    break;
                case 8:
                    if (!isSelect[6])
                    {
                        if (UIManager.Instance.IsCoolDownF(6))
                            return;

                        currentSkill = skill;
                        UIManager.Instance.DeselectSkills(2);
                        MessageInGameButton.Instance.DeselectAll();
                        UIManager.Instance.DeselectMessage();
                        UIManager.Instance.SelectSkills(7);
                        PlayersManager.Instance.Avatar.MySkill7(null, false, false);
                        isSelect[6] = true;
                    }
                    else
                    {
                        PlayersManager.Instance.Avatar.MySkill7(null, false, true);
                        UIManager.Instance.DeselectSkills(2);
                        isSelect[6] = false;
                        currentSkill = 1;
                    }
                    break;
                // Id 9 uses flag and cooldown index 7, SelectSkills(8) and MySkill8.
                case 9:
                    if (!isSelect[7])
                    {
                        if (UIManager.Instance.IsCoolDownF(7))
                            return;

                        currentSkill = skill;
                        UIManager.Instance.DeselectSkills(2);
                        MessageInGameButton.Instance.DeselectAll();
                        UIManager.Instance.DeselectMessage();
                        UIManager.Instance.SelectSkills(8);
                        PlayersManager.Instance.Avatar.MySkill8(null, false, false);
                        isSelect[7] = true;
                    }
                    else
                    {
                        PlayersManager.Instance.Avatar.MySkill8(null, false, true);
                        UIManager.Instance.DeselectSkills(2);
                        isSelect[7] = false;
                        currentSkill = 1;
                    }
                    break;
                case 10:
                    if (!isSelect[8])
                    {
                        if (UIManager.Instance.IsCoolDownF(8))
                            return;

                        currentSkill = skill;
                        UIManager.Instance.DeselectSkills(2);
                        MessageInGameButton.Instance.DeselectAll();
                        UIManager.Instance.DeselectMessage();
                        UIManager.Instance.SelectSkills(9);
                        PlayersManager.Instance.Avatar.MySkill9(null, false, false);
                        isSelect[8] = true;
                    }
                    else
                    {
                        PlayersManager.Instance.Avatar.MySkill9(null, false, true);
                        UIManager.Instance.DeselectSkills(2);
                        isSelect[8] = false;
                        currentSkill = 1;
                    }
                    break;
                case 11:
                    if (!isSelect[9])
                    {
                        if (UIManager.Instance.IsCoolDownF(9))
                            return;

                        currentSkill = skill;
                        UIManager.Instance.DeselectSkills(2);
                        MessageInGameButton.Instance.DeselectAll();
                        UIManager.Instance.DeselectMessage();
                        UIManager.Instance.SelectSkills(10);
                        PlayersManager.Instance.Avatar.MySkill10(null, false, false);
                        isSelect[9] = true;
                    }
                    else
                    {
                        PlayersManager.Instance.Avatar.MySkill10(null, false, true);
                        UIManager.Instance.DeselectSkills(2);
                        isSelect[9] = false;
                        currentSkill = 1;
                    }
                    break;
                // Id 12 uses flag and cooldown index 10, SelectSkills(11) and MySkill11.
                case 12:
                    if (!isSelect[10])
                    {
                        if (UIManager.Instance.IsCoolDownF(10))
                            return;

                        currentSkill = skill;
                        UIManager.Instance.DeselectSkills(2);
                        MessageInGameButton.Instance.DeselectAll();
                        UIManager.Instance.DeselectMessage();
                        UIManager.Instance.SelectSkills(11);
                        PlayersManager.Instance.Avatar.MySkill11(null, false, false);
                        isSelect[10] = true;
                    }
                    else
                    {
                        PlayersManager.Instance.Avatar.MySkill11(null, false, true);
                        UIManager.Instance.DeselectSkills(2);
                        isSelect[10] = false;
                        currentSkill = 1;
                    }
                    break;
                case 13:
                    if (!isSelect[11])
                    {
                        if (UIManager.Instance.IsCoolDownF(11))
                            return;

                        currentSkill = skill;
                        UIManager.Instance.DeselectSkills(2);
                        MessageInGameButton.Instance.DeselectAll();
                        UIManager.Instance.DeselectMessage();
                        UIManager.Instance.SelectSkills(12);
                        PlayersManager.Instance.Avatar.MySkill12(null, false, false);
                        isSelect[11] = true;
                    }
                    else
                    {
                        PlayersManager.Instance.Avatar.MySkill12(null, false, true);
                        UIManager.Instance.DeselectSkills(2);
                        isSelect[11] = false;
                        currentSkill = 1;
                    }
                    break;
                case 14:
                    if (!isSelect[12])
                    {
                        if (UIManager.Instance.IsCoolDownF(12))
                            return;

                        currentSkill = skill;
                        UIManager.Instance.DeselectSkills(2);
                        MessageInGameButton.Instance.DeselectAll();
                        UIManager.Instance.DeselectMessage();
                        UIManager.Instance.SelectSkills(13);
                        PlayersManager.Instance.Avatar.MySkill13(null, false, false);
                        isSelect[12] = true;
                    }
                    else
                    {
                        PlayersManager.Instance.Avatar.MySkill13(null, false, true);
                        UIManager.Instance.DeselectSkills(2);
                        isSelect[12] = false;
                        currentSkill = 1;
                    }
                    break;
                case 15:
                    if (!isSelect[13])
                    {
                        if (UIManager.Instance.IsCoolDownF(13))
                            return;

                        currentSkill = skill;
                        UIManager.Instance.DeselectSkills(2);
                        MessageInGameButton.Instance.DeselectAll();
                        UIManager.Instance.DeselectMessage();
                        UIManager.Instance.SelectSkills(14);
                        PlayersManager.Instance.Avatar.MySkill14(null, false, false);
                        isSelect[13] = true;
                    }
                    else
                    {
                        PlayersManager.Instance.Avatar.MySkill14(null, false, true);
                        UIManager.Instance.DeselectSkills(2);
                        isSelect[13] = false;
                        currentSkill = 1;
                    }
                    break;
                case 16:
                    if (!isSelect[14])
                    {
                        if (UIManager.Instance.IsCoolDownF(14))
                            return;

                        currentSkill = skill;
                        UIManager.Instance.DeselectSkills(2);
                        MessageInGameButton.Instance.DeselectAll();
                        UIManager.Instance.DeselectMessage();
                        UIManager.Instance.SelectSkills(15);
                        PlayersManager.Instance.Avatar.MySkill15(null, false, false);
                        isSelect[14] = true;
                    }
                    else
                    {
                        PlayersManager.Instance.Avatar.MySkill15(null, false, true);
                        UIManager.Instance.DeselectSkills(2);
                        isSelect[14] = false;
                        currentSkill = 1;
                    }
                    break;
                case 17:
                    if (!isSelect[15])
                    {
                        if (UIManager.Instance.IsCoolDownF(15))
                            return;

                        currentSkill = skill;
                        UIManager.Instance.DeselectSkills(2);
                        MessageInGameButton.Instance.DeselectAll();
                        UIManager.Instance.DeselectMessage();
                        UIManager.Instance.SelectSkills(16);
                        PlayersManager.Instance.Avatar.MySkill16(null, false, false);
                        isSelect[15] = true;
                    }
                    else
                    {
                        PlayersManager.Instance.Avatar.MySkill16(null, false, true);
                        UIManager.Instance.DeselectSkills(2);
                        isSelect[15] = false;
                        currentSkill = 1;
                    }
                    break;
                case 18:
                    if (!isSelect[16])
                    {
                        if (UIManager.Instance.IsCoolDownF(16))
                            return;

                        currentSkill = skill;
                        UIManager.Instance.DeselectSkills(2);
                        MessageInGameButton.Instance.DeselectAll();
                        UIManager.Instance.DeselectMessage();
                        UIManager.Instance.SelectSkills(17);
                        PlayersManager.Instance.Avatar.MySkill17(null, false, false);
                        isSelect[16] = true;
                    }
                    else
                    {
                        PlayersManager.Instance.Avatar.MySkill17(null, false, true);
                        UIManager.Instance.DeselectSkills(2);
                        isSelect[16] = false;
                        currentSkill = 1;
                    }
                    break;
                // Id 19 is the highest id handled. It uses isSelect[17], IsCoolDownF(17),
                // SelectSkills(18) and MySkill18.
                case 19:
                    if (!isSelect[17])
                    {
                        if (UIManager.Instance.IsCoolDownF(17))
                            return;

                        currentSkill = skill;
                        UIManager.Instance.DeselectSkills(2);
                        MessageInGameButton.Instance.DeselectAll();
                        UIManager.Instance.DeselectMessage();
                        UIManager.Instance.SelectSkills(18);
                        PlayersManager.Instance.Avatar.MySkill18(null, false, false);
                        isSelect[17] = true;
                    }
                    else
                    {
                        PlayersManager.Instance.Avatar.MySkill18(null, false, true);
                        UIManager.Instance.DeselectSkills(2);
                        isSelect[17] = false;
                        currentSkill = 1;
                    }
                    break;

                // Ids outside 1 to 19 end here after the tutorial and OneTap steps, with no
                // selection change.
                default:
                    break;
            }
        }

        /// <summary>
        /// Maps the six input slots to the skill ids passed to Skill. The array is public, so the
        /// Inspector can set it. Any entry left at 0 makes its button do nothing beyond the
        /// tutorial and OneTap steps.
        /// </summary>
        public int[] abilitysButtons = new int[6];

        /// <summary>
        /// One armed flag per toggled skill, indexed by skill id minus 2, so skill 2 uses index 0
        /// and skill 19 uses index 17.
        /// </summary>
        private bool[] isSelect = new bool[19];

        /// <summary>
        /// Clears every flag at start-up, with the same loop DeselectAll runs.
        /// </summary>
        void Start()
        {
            for (int i = 0; i < isSelect.Length; i++)
            {
                isSelect[i] = false;
            }
        }

        /// <summary>
        /// Flips isZoon on each call. This class never reads it.
        /// </summary>
        public void SetZoom()
        {
            isZoon = !isZoon;
        }

        /// <summary>
        /// Resets all selection state at once: currentSkill goes back to the attack id, every flag
        /// is cleared and MouseMovement's isOnlyTouchAlly is turned off. It calls neither the
        /// avatar nor UIManager, so highlights and avatar state are left as they are.
        /// </summary>
        public void DeselectAll()
        {
            currentSkill = 1;
            MouseMovement.Instance.isOnlyTouchAlly = false;
            for (int i = 0; i < isSelect.Length; i++)
            {
                isSelect[i] = false;
            }
        }

        /// <summary>
        /// Lowers the static touch flag a quarter second after TouchButon raised it.
        /// </summary>
        IEnumerator WDEndButton()
        {
            yield return new WaitForSeconds(.25f);
            touchButton = false;
        }

        /// <summary>
        /// Minimum seconds between accepted CancelButton calls. The field is serialized, so a value
        /// set in the Inspector replaces the 0.5 default.
        /// </summary>
        [SerializeField]
        private float waitTime = .5f;

        /// <summary>
        /// Time.time of the last accepted cancel or of the last ActiveButoonIni call.
        /// </summary>
        private float timeTouch = 0;
        /// <summary>
        /// Asks the network manager to cancel the current ability, but drops calls that arrive
        /// within waitTime of timeTouch. With waitTime 0.5 and timeTouch 10.0, a call at 10.3 is
        /// ignored, and a call at 10.6 goes through and moves timeTouch to 10.6.
        /// </summary>
        public void CancelButton(int skill)
        {
            if (Time.time - timeTouch < waitTime) return;
            timeTouch = Time.time;
            ArenaNetManager.Instance.CancelAbility();
        }
        /// <summary>
        /// Restarts the debounce window without cancelling, so a cancel press within waitTime of
        /// this call is ignored.
        /// </summary>
        public void ActiveButoonIni()
        {
            timeTouch = Time.time;
        }
    }
}
