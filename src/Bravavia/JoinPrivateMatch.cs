/*
 * Lets the player join a private match room by name and an optional password, then reacts to the
 * server's answer. JoinMatch sends the join request, and the server answers through OnRoomJoin or
 * OnRoomJoinError, which this screen overrides from Screen. A join into the privateLobby group, or
 * error code 19, moves to the private match lobby. Error code 22 offers to open the create screen
 * prefilled with the typed values, and any other code shows a one-button popup.
 */
using Facebook.Unity;
using Sfs2X.Entities;
using Sfs2X.Requests;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Bravavia
{
	public class JoinPrivateMatch : Screen
	{
		#region variables
		#region images
		[SerializeField]
		private Image containerImage;
		#endregion
		#region textfields
		[SerializeField]
		private InputField nameInputField;
		[SerializeField]
		private InputField passwordInputField;
		[SerializeField]
		private Button joinMatchButton;
		#endregion
		#endregion
		#region unity lifecycle

		protected override void CustomInitialize()
		{
		}

		void Start()
		{
			// Placeholder and button labels come from MLManager keys, so wording changes belong in
			// the localization data.
			nameInputField.placeholder.GetComponent<Text>().text = MLManager.GetString("roomNamePlaceholder");
			passwordInputField.placeholder.GetComponent<Text>().text = MLManager.GetString("passwordPlaceholder");
			joinMatchButton.GetComponentInChildren<Text>().text = MLManager.GetString("joinMatchButton");

			containerImage.sprite = Utils.AssetBundles.Panel01;
			// Sliced mode stretches the panel by its nine-slice borders instead of scaling the
			// whole sprite.
			containerImage.type = Image.Type.Sliced;

			nameInputField.GetComponent<Image>().sprite = Utils.AssetBundles.TextBox;
			nameInputField.GetComponent<Image>().type = Image.Type.Sliced;

			passwordInputField.GetComponent<Image>().sprite = Utils.AssetBundles.TextBox;
			passwordInputField.GetComponent<Image>().type = Image.Type.Sliced;

			joinMatchButton.GetComponent<Image>().sprite = Utils.AssetBundles.Button01;
			joinMatchButton.GetComponent<Image>().type = Image.Type.Sliced;
		}

		protected override void CustomFinalize()
		{
		}
		#endregion

		#region events
		public override void OnRoomJoin(Sfs2X.Core.BaseEvent evt)
		{
			Room room = (Room)evt.Params["room"];
			Debug.Log("Joined to room: " + room.Name);
			// Joins into rooms of any other group are only logged, and the screen stays where it
			// is.
			if (room.GroupId.Equals("privateLobby"))
			{
				ScreenManager.Instance.GoToScreen(ScreenId.PrivateMatchLobby, null, true);
			}
		}

		public override void OnRoomJoinError(Sfs2X.Core.BaseEvent evt)
		{
			Debug.Log("Join failed: " + evt.Params["errorMessage"]);
			// The error code arrives as an object and is compared as text, so code 19 matches case
			// "19".
			switch (evt.Params["errorCode"].ToString())
			{
				case ("19"):
					ScreenManager.Instance.GoToScreen(ScreenId.PrivateMatchLobby, null, true);
					break;
				case ("22"):
					// Index 0 of both arrays is the cancel button, which has a null action, and
					// index 1 pairs "create" with the lambda below.
					string[] leftButtonTexts = {
							MLManager.GetString("cancel"),
							MLManager.GetString("create")
						};
					UnityAction[] functions = {
							null,
							() =>
							{
								// Reads the raw, untrimmed field text and adds roomPassword only
								// when it is non-empty.
								Hashtable data = new Hashtable();
								data.Add("roomName",nameInputField.text);
								if(!string.IsNullOrEmpty(passwordInputField.text))
									data.Add("roomPassword", passwordInputField.text);
								ScreenManager.Instance.GoToScreen(ScreenId.CreatePrivateMatch, data, false);
							}
						};
					new PopUp.Builder(PopUpType.TwoButtons, "PopUp")
						.SetMessage(MLManager.GetString("createRequestedRoom"))
						.SetButtons(leftButtonTexts, functions)
						.Build();
					break;
				default:
					// The error code itself is the localization key, so each code that reaches
					// here needs a matching string entry.
					new PopUp.Builder(PopUpType.OneButton, "PopUp").BuildGenericOneButtonPopUp(MLManager.GetString((string)evt.Params["errorCode"].ToString()));
					break;
			}
		}
		#endregion

		#region UI
		public void JoinMatch()
		{
			MatchmakingManager.Instance.CancelSearch(false);

			string roomName = nameInputField.text.Trim();
			string roomPassword = passwordInputField.text.Trim();
			// A name that is empty or only spaces sends nothing and shows nothing, e.g. "  " trims
			// to "".
			if (!string.IsNullOrEmpty(roomName))
			{
				Sfs2X.Requests.RoomSettings createRoomSetting = new Sfs2X.Requests.RoomSettings(roomName);
				if (string.IsNullOrEmpty(roomPassword))
				{
					createRoomSetting.Password = roomPassword;
				}
				Connection.Send(new JoinRoomRequest(roomName, roomPassword, -1));
			}
		}
		#endregion
	}
}
