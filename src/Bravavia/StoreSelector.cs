/*
 * Drives the store's category tab bar and its rewarded-video button. Each toggle asks
 * ScreenManager to open its shop screen when it turns on. When the selector is enabled, the toggle
 * that matches the current screen is turned on a frame later. The video button shows a Tapdaq
 * rewarded ad, and a validated reward sends a "video_reward" extension request to the server.
 * Replies arrive in OnExtensionResponse and either unlock the button, start a once-per-second
 * cooldown held in video_timer, or credit the awarded virtcoins. The Tapdaq handlers are attached
 * in OnEnable and detached in OnDisable, so they run only while the selector is enabled.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.Analytics;

using Sfs2X.Entities.Data;
using Sfs2X.Core;
using Sfs2X.Requests;

using Tapdaq;


namespace Bravavia
{
	public class StoreSelector : SFSEventListener {
	
		 
		[SerializeField] private Toggle softwareToggle;
		[SerializeField] private Toggle avatarsToggle;
		[SerializeField] private Toggle weaponsToggle;
		[SerializeField] private Toggle armorToggle;
		[SerializeField] private Toggle premiumToggle;
	
		[SerializeField] private Button videoRewardButton;
		/// <summary>
		/// Seconds left on the video cooldown. UpdateTimer counts it down, and it keeps its value
		/// across disable and enable so OnEnable can resume the countdown.
		/// </summary>
		private int video_timer;



		void OnEnable () {
			// The toggle is picked once the frame ends, from whatever screen ScreenManager reports
			// at that point.
			StartCoroutine(SelectScreenToggle());

			AddListeners();

			// Resumes a countdown that was still running when the object was disabled, with the
			// first tick one second later.
			if (video_timer > 0) {
				InvokeRepeating("UpdateTimer", 1f, 1f);
			}


			// register for TapdaqSDK events
			
			TDCallbacks.AdAvailable         += OnAdAvailable;
			TDCallbacks.RewardVideoValidated    += OnRewardVideoValidated;


		}

		void OnDisable () {
			RemoveListeners();
			
			// de-register for TapdaqSDK events
			
			TDCallbacks.AdAvailable         -= OnAdAvailable;
			TDCallbacks.RewardVideoValidated    -= OnRewardVideoValidated;

			CancelInvoke("UpdateTimer");


		}

		void Start () {
			softwareToggle.image.sprite = Utils.AssetBundles.Panel03;
				avatarsToggle.image.sprite = Utils.AssetBundles.Panel03;
				weaponsToggle.image.sprite = Utils.AssetBundles.Panel03;
				armorToggle.image.sprite = Utils.AssetBundles.Panel03;
				premiumToggle.image.sprite = Utils.AssetBundles.Panel03;

			
			((Image)softwareToggle.graphic).sprite = Utils.AssetBundles.Container01Highlight;
				 ((Image)avatarsToggle.graphic).sprite = Utils.AssetBundles.Container01Highlight;
				((Image)weaponsToggle.graphic).sprite = Utils.AssetBundles.Container01Highlight;
				((Image)armorToggle.graphic).sprite = Utils.AssetBundles.Container01Highlight;
				((Image)premiumToggle.graphic).sprite = Utils.AssetBundles.Container01Highlight;
			
			
			// Index 2 is the third Image found in the toggle's hierarchy, and
			// GetComponentsInChildren counts the toggle's own Image. The icon slot therefore
			// depends on the prefab's child order.
			softwareToggle.GetComponentsInChildren<Image>()[2].sprite = AssetBundlesManager.GetAsset<Sprite>("menu/sprites","SoftwareIcon01");
			avatarsToggle.GetComponentsInChildren<Image>()[2].sprite = AssetBundlesManager.GetAsset<Sprite>("menu/sprites","AvatarsIcon01");
			weaponsToggle.GetComponentsInChildren<Image>()[2].sprite = AssetBundlesManager.GetAsset<Sprite>("menu/sprites","WeaponsIcon01");
			armorToggle.GetComponentsInChildren<Image>()[2].sprite = AssetBundlesManager.GetAsset<Sprite>("menu/sprites","ArmorIcon01");
			premiumToggle.GetComponentsInChildren<Image>()[2].sprite = AssetBundlesManager.GetAsset<Sprite>("menu/sprites","PremiumIcon01");
			
			
			
			
			
			
			// Each listener ignores the off transition. When one tab turns off and another turns
			// on, navigation happens once.
			softwareToggle.onValueChanged.AddListener(delegate(bool isOn) { Select(isOn, ScreenId.ShopSoftware); });
			avatarsToggle.onValueChanged.AddListener(delegate(bool isOn) { Select(isOn, ScreenId.ShopAvatars); });
			weaponsToggle.onValueChanged.AddListener(delegate(bool isOn) { Select(isOn, ScreenId.ShopWeapons); });
			armorToggle.onValueChanged.AddListener(delegate(bool isOn) { Select(isOn, ScreenId.ShopArmor); });
			premiumToggle.onValueChanged.AddListener(delegate(bool isOn) { Select(isOn, ScreenId.ShopPremium); });

			videoRewardButton.image.sprite = Utils.AssetBundles.Button01;
			videoRewardButton.GetComponentsInChildren<Image>()[1].sprite = Utils.AssetBundles.VideoIcon;
				videoRewardButton.image.type = Image.Type.Sliced;
				videoRewardButton.onClick.AddListener(ShowVideoAd);
			videoRewardButton.GetComponentInChildren<Text>().text =  MLManager.GetString("txtWhatchVideo").ToUpper();

			 // Preloads the ad under the "virtcoin_shop" tag, which TappedReward and OnAdAvailable
			 // also match.
			 AdManager.LoadRewardedVideo("virtcoin_shop");

			
		}

		private void Select(bool isOn, ScreenId screenId) {
			if (isOn) {
				ScreenManager.Instance.GoToScreen (screenId);
			}
		}

		/// <summary>
		/// If the matching toggle was off, setting isOn fires its listener, which calls GoToScreen
		/// for the screen that is already current. Screens outside the five shop ids leave every
		/// toggle unchanged.
		/// </summary>
		private IEnumerator SelectScreenToggle() {
			yield return new WaitForEndOfFrame();
			switch (ScreenManager.Instance.CurrentScreen.Id) {
				case ScreenId.ShopSoftware:
					softwareToggle.isOn = true;
					break;
				case ScreenId.ShopAvatars:
					avatarsToggle.isOn = true;
					break;
				case ScreenId.ShopArmor:
					armorToggle.isOn = true;
					break;
				case ScreenId.ShopPremium:
					premiumToggle.isOn = true;
					break;
				case ScreenId.ShopWeapons:
					weaponsToggle.isOn = true;
					break;
			}
		}


		private void ShowVideoAd()
		{

				// Records an analytics event with the player's nickname and the "facc_id" user
				// variable before trying to show the ad.
				Analytics.CustomEvent("videoAdButton", new Dictionary<string, object>
                {
                  { "user_name", UserManager.Instance.Nickname },
                  { "user_facc", Connection.MySelf.GetVariable("facc_id").GetIntValue() }
                });

				TappedReward();
					

			

		}

		public void TappedReward()
		{

			// Does nothing when no ad is loaded, and the button keeps its current state.
			if ( AdManager.IsRewardedVideoReady("virtcoin_shop") ) {
				
				// disable the button so that players can't request another ad
				Button button = videoRewardButton.GetComponent<Button>();
				// The button stays disabled until OnAdAvailable, the server's video_reward reply
				// or the end of the cooldown re-enables it.
				button.interactable = false;


				// Make sure you call LoadRewardedVideo before calling ShowRewardVideo
				// or check AdManager.IsRewardedVideoReady before calling ShowRewardVideo
				AdManager.ShowRewardVideo("virtcoin_shop");
			}
			
		}

		
		//
		// Event handlers
		//
		
		private void OnAdAvailable( TDAdEvent e )	{
			// Only reward ads under the shop tag re-enable the button and hide the child Image at
			// index 4, which is shown while a cooldown runs.
			if ( e.adType == "REWARD_AD" && e.tag == "virtcoin_shop" ) {
				Button button = videoRewardButton.GetComponent<Button>();
				button.interactable = true;
				videoRewardButton.GetComponentsInChildren<Image>()[4].enabled = false;
				Debug.Log("video ad available");
			}
		}

		private void OnRewardVideoValidated( TDVideoReward videoReward ) {
			
			Debug.Log("I got " + videoReward.RewardAmount +
				" of " + videoReward.RewardName + "   tag=" +
				videoReward.Tag + " IsRewardValid " +
				videoReward.RewardValid + " CustomJson: " + 
				videoReward.RewardJson);
			
			// The reward is granted by the server. The client only sends "consume_vc" and adds
			// virtcoins when the reply echoes that action back.
			if ( videoReward.RewardValid ) {
				// award the player

					Debug.Log("give video Reward");
					ISFSObject dataObj = new SFSObject();
					dataObj.PutText("action", "consume_vc");
					ExtensionRequest request = new ExtensionRequest("video_reward", dataObj);
					Connection.Send(request);
				
			} else {
				Debug.Log("Reward is invalid, video may not have completed or an ad network may have refused to the provide reward");
			}
			
		}

		/// <summary>
		/// Starts a countdown from secs with the first tick immediate. For example, 90 shows 89 at
		/// once. A value of zero or less just re-enables the button.
		/// </summary>
		private void addVideoCounter(int secs){
			video_timer = secs;
			Debug.Log("serverLastBattle sec--" + video_timer);
			Debug.Log("serverLastBattle sec--" + secs);
			if (video_timer > 0) {
				InvokeRepeating("UpdateTimer", 0f, 1f);
			} else{
				Button button = videoRewardButton.GetComponent<Button>();
				button.interactable = true;
				
			}
		} 

		private void UpdateTimer()
		{
			
				// Example: from 2, the next tick shows 1 formatted. The tick after that reaches 0,
				// which restores the button, hides the cooldown image, resets the label and stops
				// repeating.
				video_timer--;
				if (video_timer > 0) {
					ChangeVideoAdButtonStatus(true, Utils.Time.Format(video_timer));
				} else {
					Button button = videoRewardButton.GetComponent<Button>();
					button.interactable = true;
					videoRewardButton.GetComponentsInChildren<Image>()[4].enabled = false;
					videoRewardButton.GetComponentInChildren<Text>().text = MLManager.GetString("txtWhatchVideo").ToUpper();

					CancelInvoke("UpdateTimer");
				}

		}

		private void ChangeVideoAdButtonStatus(bool blocked, string text) {
			
			Button button = videoRewardButton.GetComponent<Button>();
			button.interactable = !blocked;
			// Writes to the first Text under the button, the same label Start set.
			button.GetComponentInChildren<Text>().text = text;
		} 


		//Respuestas extensiones/ Event Responses
		public override void OnExtensionResponse(BaseEvent evt) {
			
			Debug.Log("OnExtensionResponse");
			
			string cmd = (string) evt.Params["cmd"];
			ISFSObject data = (SFSObject) evt.Params["params"];
			Debug.Log("video reward data: " + data.ToJson());
			try {
				
				// Only the "video_reward" command is handled; any other command passes through
				// with no effect.
				switch (cmd) {
					case "video_reward":

					Button button = videoRewardButton.GetComponent<Button>();



					// A true "resp" unlocks the button only if an ad is also loaded. Otherwise
					// "vire_secods_left" decides: a positive value shows the cooldown image and
					// starts the countdown, while zero unlocks the button.
					if(data.IsNull("resp") == false && data.GetBool("resp") == true && AdManager.IsRewardedVideoReady()){
						button.interactable = true;
						videoRewardButton.GetComponentsInChildren<Image>()[4].enabled = false;
						
					}
					else{
						int secondsLeft =  data.GetInt("vire_secods_left");
						if (secondsLeft > 0) {
							button.interactable = false;
							videoRewardButton.GetComponentsInChildren<Image>()[4].enabled = true;
							addVideoCounter(secondsLeft);
							
						}else{
							button.interactable = true;
							videoRewardButton.GetComponentsInChildren<Image>()[4].enabled = false;

							Debug.Log("video timer 0");
						}
					}

					// A reply echoing "consume_vc" answers the request sent by
					// OnRewardVideoValidated. It shows a popup with the amount and type, adds
					// "vire_quantity" to the local balance and refreshes the top bar.
					if(data.IsNull("action") == false && data.GetText("action").Equals("consume_vc")){
							Debug.Log("video Reward given");
							
							new PopUp.Builder(PopUpType.OneButton, "PopUp")
							.BuildGenericOneButtonPopUp(MLManager.GetString("videoRewardVC").ToUpper() + " "+ data.GetInt("vire_quantity") + " " + data.GetUtfString("vire_type"));

							UserManager.Instance.Virtcoins += data.GetInt("vire_quantity");

							StaticBar.Instance.UpdateValues();
						}
					break;
				}
			} catch (Exception err) {
				// Any failure while reading the reply is logged, and the rest of the handling is
				// skipped.
				Debug.Log("Exception handling response: " + err.Message + " >>> " + err.StackTrace);
			}
		}

		
	}
}
