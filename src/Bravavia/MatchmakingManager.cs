/*
 * Runs the client side of matchmaking over a SmartFoxServer connection. It asks a server extension
 * to start or leave a search, then reacts to room-join, user-leave and room-variable events: it
 * shows a cancel button, runs a one-second countdown and raises its own events. Search state is
 * not kept locally but read each time from the connection's joined rooms in the "lobby" group. The
 * fireJoinEvent and searchPaused flags carry what JoinMatchmakingRoom and CancelSearch asked for
 * to the server events that arrive later.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Sfs2X.Core;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Entities.Variables;
using Sfs2X.Requests;

namespace Bravavia
{
    public class MatchmakingManager : SFSEventListener
    {
        #region Events

        public EventHandler MatchmakingRoomJoined;
        public EventHandler SearchCancelled;

        #endregion

        #region Properties

        /// <summary>
        /// When several lobby-group rooms are joined, the one with the highest Id wins; null when
        /// none is joined.
        /// </summary>
        private Room MatchmakingRoom => Connection.JoinedRooms.OrderByDescending(x => x.Id).FirstOrDefault(x => x.GroupId.Equals(GroupId));

        public static MatchmakingManager Instance => instance;

        /// <summary>
        /// Rebuilt on every read from each user's "team" variable; a user without that variable is
        /// in neither team, and both lists are empty when no lobby room is joined.
        /// </summary>
        public ReadOnlyCollection<User> Team1 => MatchmakingRoom != null ? MatchmakingRoom.UserList.Where(x => x.ContainsVariable("team") && x.GetVariable("team").GetIntValue() == 1).ToList().AsReadOnly() : new List<User>().AsReadOnly();
        public ReadOnlyCollection<User> Team2 => MatchmakingRoom != null ? MatchmakingRoom.UserList.Where(x => x.ContainsVariable("team") && x.GetVariable("team").GetIntValue() == 2).ToList().AsReadOnly() : new List<User>().AsReadOnly();
        public int Countdown { get; private set; }
        public bool IsSearching => Connection.JoinedRooms.FirstOrDefault(x => x.GroupId.Equals(GroupId)) != null;

        #endregion

        #region Constants

        public const string GroupId = "lobby";

        #endregion

        #region Fields

        private static MatchmakingManager instance;
        [SerializeField] private Button cancelButton;
        /// <summary>
        /// Set by JoinMatchmakingRoom and cleared after the next lobby join raises
        /// MatchmakingRoomJoined, so one request raises the event at most once.
        /// </summary>
        private bool fireJoinEvent;
        /// <summary>
        /// True after CancelSearch(true); it lets JoinMatchmakingRoom(resumeSearch: true) send a
        /// new search request, then it is reset.
        /// </summary>
        private bool searchPaused;
        private IEnumerator animateDotsCoroutine;

        #endregion

        #region Methods

        /// <summary>
        /// Does nothing when not searching, so searchPaused keeps its old value then; the button
        /// and SearchCancelled are handled later in OnUserLeaveRoom, once the server has removed
        /// the user.
        /// </summary>
        public void CancelSearch(bool pauseSearch = false)
        {
            if (IsSearching)
            {
                SendExtensionRequest("leave_matchmaking", new SFSObject(), "Menu");
                searchPaused = pauseSearch;
            }
        }

        #endregion

        #region Monobehavior Methods

        private void Awake()
        {
            // Only the first instance claims Instance and sets up the button; a later duplicate
            // skips this but still adds its listeners in Start.
            if (instance == null)
            {
                instance = this;

                cancelButton.image.sprite = Utils.AssetBundles.Button01;
                var buttonText = cancelButton.GetComponentsInChildren<Text>();
                ColorUtility.TryParseHtmlString("#19B5FEff", out Color buttonTextColor);
                // Index 0 is the status text that UpdateCancelButtonStatusText animates and index
                // 1 is the label, so the button needs at least two Text children.
                buttonText[0].color = buttonTextColor;
                buttonText[1].text = MLManager.GetString("cancelSearch", true);
                cancelButton.onClick.AddListener(() => CancelSearch());
                cancelButton.transform.SetAsLastSibling();
                Utils.AdjustImageType(this);

                //Subscribe to lobby group if and only is not already subscribed.
                if (!Connection.RoomManager.ContainsGroup(GroupId))
                {
                    Connection.Send(new SubscribeRoomGroupRequest(GroupId));
                }
            }
        }

        private void Start()
        {
            AddListeners();
            ScreenManager.Instance.CurrentScreenChanged += OnCurrentScreenChanged;
        }

        private void OnDestroy()
        {
            RemoveListeners();

            if (ScreenManager.Instance != null)
            {
                ScreenManager.Instance.CurrentScreenChanged -= OnCurrentScreenChanged;
            }

            if (instance == this)
            {
                instance = null;
            }
        }

        #endregion

        #region Coroutines

        /// <summary>
        /// Ticks once a second while the button is active: with a countdown running it shows the
        /// number, otherwise it cycles dots. Example: "" becomes ".", then "..", then "...", and at
        /// length 3 the text is cleared and the cycle restarts.
        /// </summary>
        private IEnumerator UpdateCancelButtonStatusText(Text text)
        {
            while (cancelButton.gameObject.activeInHierarchy)
            {
                var textValue = text.text;
                if (Countdown != 0)
                {
                    text.alignment = TextAnchor.LowerCenter;
                    text.fontSize = 14;
                    textValue = Countdown.ToString();
                }
                else
                {
                    text.alignment = TextAnchor.LowerLeft;
                    text.fontSize = 50;
                    // A leftover countdown number contains a digit, so it is cleared here instead
                    // of getting a dot added.
                    if (textValue.Length < 3 && textValue.Any(char.IsDigit) == false)
                    {
                        textValue += ".";
                    }
                    else
                    {
                        textValue = string.Empty;
                    }
                }

                text.text = textValue;

                yield return new WaitForSeconds(1);
            }

            // Resetting the field when the loop ends lets the next lobby join in OnRoomJoin start
            // a new animation.
            if (animateDotsCoroutine != null)
            {
                StopCoroutine(animateDotsCoroutine);
                animateDotsCoroutine = null;
            }
        }

        #endregion

        #region SFS Event Handlers

        public override void OnRoomJoin(BaseEvent evt)
        {
            Room room = (Room)evt.Params["room"];
            Debug.Log("Joined to " + room.Name);

            // A game room means a match was found and the arena scene loads; a lobby room means
            // the search has started.
            if (room.IsGame)
            {
                SceneManager.LoadScene("ChargeArena");
            }
            else if (room.GroupId.Equals(GroupId))
            {
                ScreenManager.HideSpinner();
                cancelButton.gameObject.SetActive(true);

                // Stopping any running ticker first keeps a repeated join from stacking two
                // tickers that would lower Countdown twice a second.
                CancelInvoke(nameof(ProcessCountdown));

                // Starting from 0 lets the first "countdown" room variable of this search be
                // accepted, whatever the last search left.
                Countdown = 0;
                InvokeRepeating(nameof(ProcessCountdown), 0f, 1f);

                if (fireJoinEvent)
                {
                    OnMatchmakingRoomJoined();
                    fireJoinEvent = false;
                }

                // The field is still set while an animation runs, which keeps a second join from
                // starting another one.
                if (animateDotsCoroutine == null)
                {
                    animateDotsCoroutine = UpdateCancelButtonStatusText(cancelButton.GetComponentsInChildren<Text>()[0]);
                    StartCoroutine(animateDotsCoroutine);
                }

            }
        }

        public override void OnUserLeaveRoom(BaseEvent evt)
        {
            User user = (User)evt.Params["user"];

            // Reacts to the local user leaving any room, not only the lobby one.
            if (user.IsItMe)
            {
                cancelButton.gameObject.SetActive(false);
                CancelInvoke(nameof(ProcessCountdown));
                OnSearchCancelled();
            }
        }

        public override void OnRoomVariablesUpdate(BaseEvent evt)
        {
            Room room = (Room)evt.Params["room"];
            ArrayList changedVars = (ArrayList)evt.Params["changedVars"];

            if (changedVars.Contains("countdown"))
            {
                int countdown = room.GetVariable("countdown").GetIntValue();
                // The server value is taken only when it is lower than the local one or no
                // countdown is running. Example: local 7, server sends 8, ignored; server sends 5,
                // Countdown becomes 5. This keeps local per-second ticks from being pushed back
                // up.
                if (countdown < Countdown || Countdown == 0)
                {
                    Countdown = countdown;
                }
            }
        }

        #endregion

        #region SFS Messages

        /// <summary>
        /// If already searching and fireJoinEvent is true, the event is raised at once with no
        /// request. Otherwise a new search is sent when resumeSearch is false or a paused search is
        /// waiting. A resume call with nothing paused does nothing.
        /// </summary>
        public void JoinMatchmakingRoom(bool resumeSearch = false, bool fireJoinEvent = true)
        {
            if (IsSearching && fireJoinEvent)
            {
                OnMatchmakingRoomJoined();
            }
            else if (!resumeSearch || searchPaused)
            {
                this.fireJoinEvent = fireJoinEvent;
                SendExtensionRequest("quick_battle", new SFSObject(), "Menu");
                ScreenManager.ShowSpinner();
                searchPaused = false;
            }
        }

        #endregion
        
        #region Private Methods

        /// <summary>
        /// Stops at 0, so Countdown never goes negative and 0 means no countdown.
        /// </summary>
        private void ProcessCountdown()
        {
            if (Countdown > 0)
            {
                Countdown--;
            }
        }

        private void OnMatchmakingRoomJoined()
        {
            MatchmakingRoomJoined?.Invoke(this, EventArgs.Empty);
        }

        private void OnSearchCancelled()
        {
            SearchCancelled?.Invoke(this, EventArgs.Empty);
        }



        /// <summary>
        /// The button follows whether a lobby-group room is joined, whichever screen is now shown.
        /// </summary>
        private void OnCurrentScreenChanged(object sender, CurrentScreenChangedArgs args)
        {
            cancelButton.gameObject.SetActive(Connection.JoinedRooms.FirstOrDefault(x => x.GroupId.Equals(GroupId)) != null);
        }

        /// <summary>
        /// Marks the user with "onbg" while the app is backgrounded; on resume it is set to null
        /// only if the user variable exists, so no request is sent needlessly.
        /// </summary>
        private void OnApplicationPause(bool pause)
        {
            if (pause)
            {
                var userVar = new SFSUserVariable("onbg", true);
                Connection.Send(new SetUserVariablesRequest(new UserVariable[] { userVar }));
            }
            else if (Connection.MySelf.ContainsVariable("onbg"))
            {
                var userVar = new SFSUserVariable("onbg", null);
                Connection.Send(new SetUserVariablesRequest(new UserVariable[] { userVar }));
            }
        }
        #endregion
    }
}
