/*
 * Singleton that handles presses of the four in-game message buttons. Types 1 and 2 toggle a
 * pick-on-click mode by setting flags in MouseMovement and highlighting the button through
 * UIManager. Type 2 skips that mode and sends an attack message right away when the avatar already
 * has an enemy target. Types 3 and 4 are sent straight to ArenaNetManager, and any other value
 * clears the selection. The block flag suppresses every press.
 */
using UnityEngine;

namespace Bravavia.Arena
{
	public class MessageInGameButton: MonoBehaviour {

        /// <summary>
        /// When true, Message returns before doing anything.
        /// </summary>
        public bool block;
        /// <summary>
        /// One flag per button, indexed by type minus one. Each selection clears all flags before
        /// setting one, so at most one is set. Only types 1 and 2 ever set a flag.
        /// </summary>
        bool[] isSelect = new bool[4];

        static MessageInGameButton instance;
        public static MessageInGameButton Instance { get { return instance; } }

        private void Awake()
        {
            // The most recently awakened instance becomes Instance; OnDestroy clears it.
            instance = this;
        }

        public void Message(int type)
        {
            if (block)
                return;
            switch (type)
            {
                case 1:
                    // First press enters message mode; pressing the same button again cancels it.
                    if (!isSelect[type-1])
                    {
                        MouseMovement.Instance.isSendMessage = true;
                        MouseMovement.Instance.typeMSM = type;
                        // Case 2 also sets currentSkill to 1, so both toggle buttons leave the
                        // same skill value.
                        SkillButtons.currentSkill = type;
                        DeselectAll();
                        UIManager.Instance.DeselectMessage();
                        UIManager.Instance.SelectMessage(type);
                        UIManager.Instance.DeselectSkills(2);
                        isSelect[type - 1] = true;
                    }
                    else
                    {
                        MouseMovement.Instance.typeMSM = 0;
                        MouseMovement.Instance.isSendMessage = false;
                        UIManager.Instance.DeselectSkills(2);
                        DeselectAll();
                        UIManager.Instance.DeselectMessage();
                        
                    }

                    break;
                case 2:
                    if (!isSelect[type - 1])
                    {
                        //Attacks
                        if( PlayersManager.Instance.Avatar != null && PlayersManager.Instance.Avatar.isTargetAtatck )
                        {
                            // A locked target without an Enemy or EnemyT tag still falls through
                            // to the return below, so the press has no effect.
                            if (PlayersManager.Instance.Avatar.TargetAttack.tag.Equals("Enemy") || PlayersManager.Instance.Avatar.TargetAttack.tag.Equals("EnemyT"))
                            {
                                NetPlayers enemy = PlayersManager.Instance.Avatar.TargetAttack.GetComponent<NetPlayers>();
                                // A networked player supplies its iD with kind "av"; any other
                                // enemy is read as a CheckpointTurret with kind "cp".
                                int id = (enemy != null) ? enemy.iD : PlayersManager.Instance.Avatar.TargetAttack.GetComponent<CheckpointTurret>().ID;
                                string typeTykon = (enemy != null) ? "av" : "cp";
                                UIManager.Instance.DeselectMessage();
                                Instance.DeselectAll();
                                // The message goes out immediately with the target's id and kind,
                                // and the button is not marked selected.
                                ArenaNetManager.Instance.SendMessageInGame(2, 0,0,id, typeTykon);
                            }
                            return;
                        }
                        //Default attack
                        MouseMovement.Instance.typeMSM = type;
                        MouseMovement.Instance.isSendMessage = true;
                        SkillButtons.currentSkill = 1;
                        DeselectAll();
                        UIManager.Instance.DeselectMessage();
                        UIManager.Instance.SelectMessage(type);
                        UIManager.Instance.DeselectSkills(2);
                        isSelect[type - 1] = true;
                    }
                    else
                    {
                        MouseMovement.Instance.typeMSM = 0;
                        MouseMovement.Instance.isSendMessage = false;                        
                        UIManager.Instance.DeselectSkills(2);
                        DeselectAll();
                        UIManager.Instance.DeselectMessage();

                    }
                    break;
                case 3:
                    Debug.Log("INeedHealing message!!");
                    // Id -1 marks a message with no target.
                    ArenaNetManager.Instance.SendMessageInGame(type, 0, 0, -1, string.Empty);
                    break;
                case 4:
                    Debug.Log("ok message!!");
                    ArenaNetManager.Instance.SendMessageInGame(type, 0, 0, -1, string.Empty);
                    break;
                default:
                    // Unknown types only clear the flags and leave MouseMovement and the UI
                    // highlights untouched.
                    DeselectAll();
                    break;
            }
        }

        public void DeselectAll()
        {
            for (int i = 0; i < isSelect.Length; i++)
            {
                isSelect[i] = false;
            }
        }

        private void OnDestroy()
        {
            // Clearing the static prevents Instance from pointing at a destroyed component.
            instance = null;
        }

    }
}
