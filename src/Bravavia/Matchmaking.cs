/*
 * Shows the players found by matchmaking while a search runs, with the local player's team in
 * team1Slots and the other team in team2Slots. During a search, Update clears every filled slot
 * and refills the slots from MatchmakingManager's team lists each frame, then rewrites the status
 * text from the countdown. CustomInitialize leaves the screen at once if no search is running,
 * disables the static bar's buttons and subscribes to search cancellation, which also leaves the
 * screen. CustomFinalize undoes the subscription and re-enables the buttons.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Bravavia
{
    public class Matchmaking : Screen
    {
        [Header("Slots")]
        [SerializeField]
        private Slot[] team1Slots;

        [SerializeField]
        private Slot[] team2Slots;

        [Header("Images")]
        [SerializeField]
        private Image vsBackground;

        [SerializeField]
        private Image progressBarContainer;

        [SerializeField]
        private Text searchingText;

        [SerializeField]
        private Text adviceText;

        private UserManager user;
        private MatchmakingManager manager;

        public float xFactor = 15.0f;
        public float yFactor = 6.0f;

        /// <summary>
        /// Cached in Awake so that it is already set when Update reads it every frame.
        /// </summary>
        private void Awake()
        {
            manager = MatchmakingManager.Instance;
        }

        public void Update()
        {
            // When no search is running nothing is redrawn, so the slots keep their last contents.
            if (!manager.IsSearching)
            {
                return;
            }

            UpdateMatch();
            UpdateProgressBarStatus();
        }

        private void Start()
        {
            user = UserManager.Instance;

            vsBackground.sprite = Utils.AssetBundles.Panel03;

            progressBarContainer.sprite = Utils.AssetBundles.Panel01;
            progressBarContainer.type   = Image.Type.Sliced;

            searchingText.text = MLManager.GetString("searchingPlayers").ToUpper();

            adviceText.text = MLManager.GetString("quickbattleadvice");

            // Own-team slots and opponent slots get different RGBA tints, with each channel in the
            // range 0-255.
            foreach (Slot slot in team1Slots)
            {
                slot.PaintSlot(171, 255, 200, 255);
            }

            foreach (Slot slot in team2Slots)
            {
                slot.PaintSlot(251, 85, 85, 255);
            }
        }

        private void UpdateProgressBarStatus()
        {
            // A countdown of 0 means no match start is pending, so the searching message shows.
            // Otherwise the start-in message is formatted with the countdown converted to an
            // integer.
            if (manager.Countdown == 0)
            {
                searchingText.text = MLManager.GetString("searchingPlayers", true);
            }
            else
            {
                searchingText.text = MLManager.GetString("startsIn", true, System.Convert.ToInt32(manager.Countdown));
            }
        }

        protected override void CustomInitialize()
        {
            if (!MatchmakingManager.Instance.IsSearching)
            {
                BackButton.BackImmediately();
            }

            // The handler added here is removed in CustomFinalize. Keep the two paired so the
            // handler is not left attached after the screen ends.
            manager.SearchCancelled += OnSearchCancelled;
            StaticBar.Instance.SetAllButtonsInteractable(false);
        }

        private void OnSearchCancelled(object sender, EventArgs args)
        {
            BackButton.BackImmediately();
        }

        protected override void CustomFinalize()
        {
            manager.SearchCancelled -= OnSearchCancelled;
            StaticBar.Instance.SetAllButtonsInteractable(true);
        }

        private void UpdateMatch()
        {
            // The slots are rebuilt from scratch on every call, so a player who leaves a team
            // disappears on the next frame.
            ClearAllSlots();

            // -1 stands for an unknown own team. In that case no team value matches it, and every
            // player with a team, the local one included, lands in team2Slots.
            int myTeam = -1;
            Sfs2X.Entities.Variables.UserVariable teamVar = Connection.MySelf.GetVariable("team");
            if (teamVar != null && !teamVar.IsNull())
                myTeam = teamVar.GetIntValue();

            IEnumerable<Sfs2X.Entities.User> allUsers = manager.Team1.Concat(manager.Team2);
            foreach (Sfs2X.Entities.User user in allUsers)
            {
                teamVar = user.GetVariable("team");
                if (teamVar != null && !teamVar.IsNull())
                {
                    // Teams are placed relative to the local player: the same team value goes to
                    // team1Slots and any other value goes to team2Slots. Users without a team
                    // variable are not shown.
                    Slot[] teamSlots = teamVar.GetIntValue() == myTeam ? team1Slots : team2Slots;

                    if (user.IsItMe)
                    {
                        // The local player always takes slot 0 of its row, and the loop below
                        // keeps team1Slots[0] free for it.
                        teamSlots[0].Fill(user);
                        continue;
                    }

                    foreach (Slot slot in teamSlots)
                    {
                        // Other players take the first empty slot, skipping team1Slots[0]. If the
                        // row is full, the loop ends without a break and that user is not shown.
                        if (!slot.Filled && !team1Slots[0].Equals(slot))
                        {
                            slot.Fill(user);
                            break;
                        }
                    }
                }
            }
        }

        private void ClearAllSlots()
        {
            Slot[] slots = team1Slots.Concat(team2Slots)
                                     .ToArray()
                                     .Where(x => x.Filled)
                                     .ToArray();
            foreach (Slot slot in slots)
            {
                slot.Clear();
            }
        }
    }
}
