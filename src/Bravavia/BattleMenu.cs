/*
 * Builds the battle menu. Awake localizes the three button labels and the description text, sets
 * the illustrations and panel sprites, and wires each button to its handler. Each handler records
 * an analytics event with the player's nickname and facc_id user variable, makes sure the client
 * is subscribed to the room group it needs, and then asks ScreenManager to switch screens. Room
 * join results are only logged.
 */
using UnityEngine;
using UnityEngine.UI;
using Sfs2X.Requests;
using Sfs2X.Core;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Analytics;

namespace Bravavia
{
    public class BattleMenu : Screen
    {
        [SerializeField]
        private Image smithContainer;

        [SerializeField]
        private Button quickMatchButton;

        [SerializeField]
        private Button createMatchButton;

        [SerializeField]
        private Button joinMatchButton;

        [SerializeField]
        private Image quickMatchImage;
        [SerializeField]
        private Image createMatchImage;
        [SerializeField]
        private Image joinMatchImage;

        [SerializeField]
        private Text smithText;

        private void Awake()
        {
            quickMatchButton.GetComponentInChildren<Text>().text = MLManager.GetString("quickMatchButton");
            createMatchButton.GetComponentInChildren<Text>().text = MLManager.GetString("createMatchButton");
            joinMatchButton.GetComponentInChildren<Text>().text = MLManager.GetString("joinMatchButton");

            quickMatchImage.sprite = AssetBundlesManager.GetAsset<Sprite>("menu/sprites", "QuickMatchIllustration");
            createMatchImage.sprite = AssetBundlesManager.GetAsset<Sprite>("menu/sprites", "CreateRoomIllustration");
            joinMatchImage.sprite = AssetBundlesManager.GetAsset<Sprite>("menu/sprites", "JoinRoomIllustration");

            smithContainer.GetComponent<Image>().sprite = Utils.AssetBundles.Panel01;
            quickMatchButton.GetComponent<Image>().sprite = Utils.AssetBundles.Panel01;
            createMatchButton.GetComponent<Image>().sprite = Utils.AssetBundles.Button01;
            joinMatchButton.GetComponent<Image>().sprite = Utils.AssetBundles.Button01;

            quickMatchButton.onClick.AddListener(() => QuickBattle());
            createMatchButton.onClick.AddListener(() => CreateMatch());
            joinMatchButton.onClick.AddListener(() => JoinMatch());

            smithText.text = MLManager.GetString("smithMatchMenu");

            Utils.AdjustImageType(this);
        }

        /// <summary>
        /// Join success and join failure are only written to the log; neither changes the screen.
        /// </summary>
        public override void OnRoomJoin(BaseEvent evt)
        {
            Debug.Log("Joined to room: " + evt.Params["room"]);
        }

        public override void OnRoomJoinError(BaseEvent evt)
        {
            Debug.Log("Join failed: " + evt.Params["errorMessage"]);
        }

        /// <summary>
        /// Quick battle subscribes to the lobby group and opens avatar selection first, passing
        /// ScreenId.Matchmaking under the goToScreen key in that screen's parameters.
        /// </summary>
        public void QuickBattle()
        {
            // facc_id is read from the current user's SmartFox user variables at the moment of the
            // click.
            Analytics.CustomEvent("QuickBattleButton", new Dictionary<string, object>
            {
                {"user_name", UserManager.Instance.Nickname },
                {"user_facc", Connection.MySelf.GetVariable("facc_id").GetIntValue() }
            });

            ListenToGroup("lobby");
            Hashtable parameters = new Hashtable();

            parameters.Add("goToScreen", ScreenId.Matchmaking);

            ScreenManager.Instance.GoToScreen(ScreenId.SelectAvatar, parameters);

        }

        /// <summary>
        /// Creating and joining a private match both listen to the privateLobby group and go
        /// straight to their own screen, with no avatar selection.
        /// </summary>
        public void CreateMatch()
        {
            Analytics.CustomEvent("CreateMatchButton", new Dictionary<string, object>
            {
                {"user_name", UserManager.Instance.Nickname },
                {"user_facc", Connection.MySelf.GetVariable("facc_id").GetIntValue() }
            });

            ListenToGroup("privateLobby");
            ScreenManager.Instance.GoToScreen(ScreenId.CreatePrivateMatch);
        }

        public void JoinMatch()
        {
            Analytics.CustomEvent("JoinMatchButton", new Dictionary<string, object>
            {
                {"user_name", UserManager.Instance.Nickname },
                {"user_facc", Connection.MySelf.GetVariable("facc_id").GetIntValue() }
            });

            ListenToGroup("privateLobby");
            ScreenManager.Instance.GoToScreen(ScreenId.JoinPrivateMatch);
        }

        /// <summary>
        /// Sends SubscribeRoomGroupRequest only when RoomManager does not already hold the group,
        /// so pressing a button again or switching between create and join does not subscribe
        /// twice. The request is not awaited: the screen change follows right after sending.
        /// </summary>
        private void ListenToGroup(string id)
        {
            if (!Connection.RoomManager.ContainsGroup(id))
                Connection.Send(new SubscribeRoomGroupRequest(id));
        }

    }
}
