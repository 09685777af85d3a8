/*
 * Shared static helpers for the game client, grouped as nested classes of the partial Utils class.
 * The device checks (fake GPS, root, blacklisted apps, emulator, Android language) lazily fetch
 * and cache the current Android activity and a native checker object, then query that checker.
 * Positive results show a one-button popup, and the blacklist check also reports to the server's
 * "log" extension. AssetBundles lazily loads and caches sprites. Avatar builds avatars from server
 * objects and sends edits back, Time formats durations, and TypeSwitch runs the first matching
 * type case.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.Events;
using System;
using ArabicSupport;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;

namespace Bravavia
{
	public partial class Utils
	{
		/// <summary>
		/// Android activity cached on first use by any device-check method and then reused by all
		/// of them.
		/// </summary>
		private static AndroidJavaObject activityContext = null;
		/// <summary>
		/// Native checker instance, obtained from the plugin's static "instance" method and given
		/// activityContext through setContext. Each device check calls into it right after its
		/// setup block.
		/// </summary>
		private static AndroidJavaObject checkCheaters = null;
		/// <summary>
		/// Cumulative XP thresholds per faction level, ascending from 0. There are 51 entries, so
		/// CalculateFLevel can return levels 1 to 51.
		/// </summary>
		public static readonly int[] FaccionLevels = new int[] {0, 1100000, 2800000, 5100000, 8000000, 11500000, 15600000, 20300000, 25600000, 31500000, 38000000, 45100000, 52800000, 61100000, 70000000, 79500000, 89600000, 100300000, 111600000, 123500000, 136000000, 149100000, 162800000, 177100000, 192000000, 207500000, 223600000, 240300000, 257600000, 275500000, 294000000, 313100000, 332800000, 353100000, 374000000, 395500000, 417600000, 440300000, 463600000, 487500000, 512000000, 537100000, 562800000, 589100000, 616000000, 643500000, 671600000, 700300000, 729600000, 759500000, 790000000};

		/// <summary>
		/// Sets up the shared native objects if needed, then asks the checker about mock locations.
		/// On true it shows a popup whose accept button quits the application, and returns true.
		/// </summary>
		public static bool IsFakeGPS()
		{
			// There are two setup branches. With no cached activity, it fetches
			// UnityPlayer.currentActivity and then creates the checker. With an activity already
			// cached, it creates the checker only if the checker is missing. setContext needs the
			// activity, so the checker is always created after it.
			if (activityContext == null)
			{
                // The using block disposes only the class handle; the activity object fetched from
                // it stays cached in the static field.
                using (AndroidJavaClass cls_UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
				{
					activityContext = cls_UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");

					if (checkCheaters == null)
					{
                        using (AndroidJavaClass nativeplugin = new AndroidJavaClass("com.pelvilio.androidcheck.AndroidCheckCheaters"))
						{
							if (nativeplugin != null)
							{
                                checkCheaters = nativeplugin.CallStatic<AndroidJavaObject>("instance");
                                checkCheaters.Call("setContext", activityContext);
							}
						}
					}
				}
			}
			else
			{
				if (checkCheaters == null)
				{
                    using (AndroidJavaClass nativeplugin = new AndroidJavaClass("com.pelvilio.androidcheck.AndroidCheckCheaters"))
					{
						if (nativeplugin != null)
						{
                            checkCheaters = nativeplugin.CallStatic<AndroidJavaObject>("instance");
                            checkCheaters.Call("setContext", activityContext);
						}
					}               
				}
			}

            if (checkCheaters.Call<bool>("IsFakeGPS"))
			{
                // The popup is built and the method returns right away; quitting happens only when
                // the user presses the button.
                new PopUp.Builder(PopUpType.OneButton, "PopUp")
					.SetMessage(MLManager.GetString("fakeGPS"))
					.SetButton(MLManager.GetString("accept"), () => 
					{
                        Application.Quit();
					})
					.Build();

				return true;
			}

            return false;
        }

		/// <summary>
		/// Returns the language string reported by the native side, using the same lazy setup as
		/// the other checks. The Language property tests this string for "ms_".
		/// </summary>
		public static string getAndroidLanguage ()
		{
			if (activityContext == null) {
                using (AndroidJavaClass cls_UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
					{
                        activityContext = cls_UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");

						if (checkCheaters == null)
						{
                            using (AndroidJavaClass nativeplugin = new AndroidJavaClass("com.pelvilio.androidcheck.AndroidCheckCheaters"))
							{
								if (nativeplugin != null)
								{
                                    checkCheaters = nativeplugin.CallStatic<AndroidJavaObject>("instance");
                                    checkCheaters.Call("setContext", activityContext);
								}
							}
						}
					}
			} else {
				if (checkCheaters == null)
				{
                    using (AndroidJavaClass nativeplugin = new AndroidJavaClass("com.pelvilio.androidcheck.AndroidCheckCheaters"))
					{
						if (nativeplugin != null)
						{
                            checkCheaters = nativeplugin.CallStatic<AndroidJavaObject>("instance");
                            checkCheaters.Call("setContext", activityContext);
						}
					}               
				}
			}

			string lang = checkCheaters.CallStatic<string>("getAndroidLanguage");

			return lang;
            }

		/// <summary>
		/// Same lazy setup as IsFakeGPS, then returns the native root check result with no popup.
		/// </summary>
		public static bool IsRooted()
		{
			if (activityContext == null)
			{
                using (AndroidJavaClass cls_UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
				{
                    activityContext = cls_UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");

					if (checkCheaters == null)
					{
                        using (AndroidJavaClass nativeplugin = new AndroidJavaClass("com.pelvilio.androidcheck.AndroidCheckCheaters"))
						{
							if (nativeplugin != null)
							{
                                checkCheaters = nativeplugin.CallStatic<AndroidJavaObject>("instance");
                                checkCheaters.Call("setContext", activityContext);
							}
						}
					}
				}
			}
			else
			{
				if (checkCheaters == null)
				{
                    using (AndroidJavaClass nativeplugin = new AndroidJavaClass("com.pelvilio.androidcheck.AndroidCheckCheaters"))
					{
						if (nativeplugin != null)
						{
                            checkCheaters = nativeplugin.CallStatic<AndroidJavaObject>("instance");
                            checkCheaters.Call("setContext", activityContext);
						}
					}               
				}
			}

			return checkCheaters.CallStatic<bool>("IsAndroidRoot");
		}

		/// <summary>
		/// Passes the text of blacklist.json from the "jsons" bundle to the native checker. A
		/// non-null, non-empty returned string counts as a hit.
		/// </summary>
		public static bool IsAppInstalled()
		{
			if (activityContext == null)
			{
                using (AndroidJavaClass cls_UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
				{
                    activityContext = cls_UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");

					if (checkCheaters == null)
					{
                        using (AndroidJavaClass nativeplugin = new AndroidJavaClass("com.pelvilio.androidcheck.AndroidCheckCheaters"))
						{
							if (nativeplugin != null)
							{
                                checkCheaters = nativeplugin.CallStatic<AndroidJavaObject>("instance");
                                checkCheaters.Call("setContext", activityContext);
							}
						}
					}
				}
			}
			else
			{
				if (checkCheaters == null)
				{
                    using (AndroidJavaClass nativeplugin = new AndroidJavaClass("com.pelvilio.androidcheck.AndroidCheckCheaters"))
					{
						if (nativeplugin != null)
						{
                            checkCheaters = nativeplugin.CallStatic<AndroidJavaObject>("instance");
                            checkCheaters.Call("setContext", activityContext);
						}
					}               
				}
			}

			var result = checkCheaters.Call<string>("isAppInstalled", AssetBundlesManager.GetAsset<TextAsset>("jsons", "blacklist.json").text);

			// On a hit it shows a quit popup and reports to the server at once, so the report is
			// sent before the user answers the popup.
			if (!String.IsNullOrEmpty(result))
			{
                new PopUp.Builder(PopUpType.OneButton, "PopUp")
					.SetMessage(MLManager.GetString("blacklist"))
					.SetButton(MLManager.GetString("accept"), () => 
					{
                        Application.Quit();
					})
					.Build();


				// The payload carries only the string returned by the checker, under the key
				// "log", scoped to the "Menu" room.
				ISFSObject obj = new SFSObject();


				obj.PutUtfString("log", result);

                ExtensionRequest req = new ExtensionRequest("log", obj, SFSManager.Instance.MainConnection.GetRoomByName("Menu"));

                SFSManager.Instance.MainConnection.Send(req);

				return true;
			}

			return false;
		}


        /// <summary>
        /// Same lazy setup, then returns the native emulator check result. On true it shows a
        /// one-button popup whose button callback is empty, so, unlike the fake-GPS and blacklist
        /// checks, the app keeps running.
        /// </summary>
        public static bool IsEmulator()
            {
            if (activityContext == null)
            {
                using (AndroidJavaClass cls_UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
                {
                    activityContext = cls_UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");

                    if (checkCheaters == null)
                    {
                        using (AndroidJavaClass nativeplugin = new AndroidJavaClass("com.pelvilio.androidcheck.AndroidCheckCheaters"))
                        {
                            if (nativeplugin != null)
                            {
                                checkCheaters = nativeplugin.CallStatic<AndroidJavaObject>("instance");
                                checkCheaters.Call("setContext", activityContext);
                            }
                        }
                    }
                }
            }
            else
            {
                if (checkCheaters == null)
                {
                    using (AndroidJavaClass nativeplugin = new AndroidJavaClass("com.pelvilio.androidcheck.AndroidCheckCheaters"))
                    {
                        if (nativeplugin != null)
                        {
                            checkCheaters = nativeplugin.CallStatic<AndroidJavaObject>("instance");
                            checkCheaters.Call("setContext", activityContext);
                        }
                    }
                }
            }

                bool isEmulator = checkCheaters.CallStatic<bool>("isEmulator");

            if (isEmulator)
            {
                new PopUp.Builder(PopUpType.OneButton, "PopUp")
                    .SetMessage(MLManager.GetString("emulator"))
                    .SetButton(MLManager.GetString("accept"), () =>
                    {
                 
                     })
                    .Build();


            return true;
            } else
            {
                return false;
            }
            }


		/// <summary>
		/// Walks every child Image, inactive ones included. An Image whose sprite has a nonzero
		/// border becomes Sliced. A Sliced Image without a bordered sprite, or with no sprite,
		/// becomes Simple. Other types such as Filled or Tiled are kept when the sprite has no
		/// border.
		/// </summary>
		public static void AdjustImageType(MonoBehaviour parent)
		{
			foreach(Image image in parent.GetComponentsInChildren<Image>(true))
			{
				if(image.sprite != null && image.sprite.border != Vector4.zero)
				{
					image.type = Image.Type.Sliced;
				} else
				if(image.type == Image.Type.Sliced)
				{
					image.type = Image.Type.Simple;
				}
			}
		}

		/// <summary>
		/// Assigns the font to each Text under root. GetComponentsInChildren is called without true
		/// here, so Text on inactive objects is skipped, unlike AdjustImageType.
		/// </summary>
		public static void HindiFont(GameObject root, Font font)
		{
			Text[] texts = root.GetComponentsInChildren<Text>();
			foreach (Text txt in texts)
			{
				txt.font=font;

			}
		}


		public static UserSettings Settings
		{
			get
			{
				return UserSettings.Instance;
			}
		}

		/// <summary>
		/// Resolution order: an Android locale containing "ms_" gives "MALAY". Otherwise the saved
		/// setting is used if non-empty, else the name of Application.systemLanguage, for example
		/// "English". Each read calls into the native plugin.
		/// </summary>
		public static string Language
		{
			get
			{
				string language = string.Empty;

                string androidLang = Utils.getAndroidLanguage();

                // A null from the native side skips the Malay test and falls through to the
                // settings branch.
                if (androidLang != null && androidLang.Contains("ms_"))
                {
                    language = "MALAY";
                } else
                {
                    language = string.IsNullOrEmpty(Settings.language) ? Application.systemLanguage.ToString() : Settings.language;
                }


				return language; 
			}
		}

		/// <summary>
		/// Bundle path constants plus sprite properties that load from "general/sprites" or
		/// "menu/sprites" on first access and cache the result in a backing field. A failed load
		/// leaves the field null, so the next access tries again.
		/// </summary>
		public static class AssetBundles
		{
			public const string modelsArmor = "models/armor";
			public const string modelsWeapons = "models/weapons";

			public const string texturesArmor = "textures/armor";
			public const string texturesWeapons = "textures/weapons";

			public const string masksArmor = "masks/armor";
			public const string masksWeapons = "masks/weapons";

			private static Sprite panel01;
			private static Sprite button01;
			private static Sprite panel03;
			private static Sprite helpIcon;
			private static Sprite chatIcon;
			private static Sprite chatBoxA;
			private static Sprite textBox;
			private static Sprite tab01;
			private static Sprite tab02;
			private static Sprite alertIcon;
			private static Sprite buttonEnter;
			private static Sprite buttonDeployServer;
			private static Sprite infoIcon;
			private static Sprite vCIcon;
			private static Sprite pCIcon;
			private static Sprite closeIcon;
			private static Sprite iconReward;
			private static Sprite avatarLimitIcon;
			private static Sprite lockIcon;
			private static Sprite container01Highlight;
			private static Sprite videoIcon;
			private static Sprite hackerIcon;
			private static Sprite mailIcon;
			private static Sprite editIcon;
			private static Sprite arrowIcon;
			private static Sprite deleteIcon;
			private static Sprite pointIcon;
			private static Sprite settingsIcon;
			private static Sprite shopMiniIcon;
			private static Sprite activationButtonIcon;
			private static Sprite searchIcon;
			private static Sprite slider;
			private static Sprite menuIcon;
			private static Sprite factionMenuIcon;
			private static Sprite avatarMenuIcon;
			private static Sprite serversMenuIcon;
			private static Sprite marketMenuIcon;
			private static Sprite profileMenuIcon;
			private static Sprite quickMatchIcon;
			private static Sprite iconNoGPS;

			public static Sprite Button01 
			{
				get 
				{ 
					// UI compares element sprites against this cached instance, so it must be the
					// same object that was assigned to those Images.
					if (button01 == null)
					{
						button01 = AssetBundlesManager.GetAsset<Sprite>("general/sprites", "Button01");
					}

					return button01; 
				}
			}

			public static Sprite Panel01 
			{
				get 
				{ 
					if (panel01 == null)
					{
						panel01 = AssetBundlesManager.GetAsset<Sprite>("general/sprites", "Panel01");
					}

					return panel01; 
				}
			}

			public static Sprite Panel03 
			{
				get 
				{ 
					if (panel03 == null)
					{
						panel03 = AssetBundlesManager.GetAsset<Sprite>("general/sprites", "Panel03");
					}

					return panel03; 
				}
			}


			public static Sprite HelpIcon 
			{
				get 
				{ 
					if (helpIcon == null)
					{
						helpIcon = AssetBundlesManager.GetAsset<Sprite>("menu/sprites", "HelpIcon");
					}

					return helpIcon; 
				}
			}

			public static Sprite HackerIcon 
			{
				get 
				{ 
					if (hackerIcon == null)
					{
						hackerIcon = AssetBundlesManager.GetAsset<Sprite>("menu/sprites", "HackerIcon");
					}

					return hackerIcon; 
				}
			}

			public static Sprite MailIcon 
			{
				get 
				{ 
					if (mailIcon == null)
					{
						mailIcon = AssetBundlesManager.GetAsset<Sprite>("menu/sprites", "MailIcon");
					}

					return mailIcon; 
				}
			}

			public static Sprite EditIcon 
			{
				get 
				{ 
					if (editIcon == null)
					{
						editIcon = AssetBundlesManager.GetAsset<Sprite>("menu/sprites", "EditIcon");
					}

					return editIcon; 
				}
			}

			public static Sprite ChatIcon 
			{
				get 
				{ 
					if (chatIcon == null)
					{
						chatIcon = AssetBundlesManager.GetAsset<Sprite>("menu/sprites", "ChatIcon");
					}

					return chatIcon; 
				}
			}

			public static Sprite ChatBoxA 
			{
				get 
				{ 
					if (chatBoxA == null)
					{
						chatBoxA = AssetBundlesManager.GetAsset<Sprite>("menu/sprites", "ChatBoxA");
					}

					return chatBoxA; 
				}
			}

			public static Sprite TextBox 
			{
				get 
				{ 
					if (textBox == null)
					{
						textBox = AssetBundlesManager.GetAsset<Sprite>("menu/sprites", "TextBox");
					}

					return textBox; 
				}
			}

			public static Sprite Tab01 
			{
				get 
				{ 
					if (tab01 == null)
					{
						tab01 = AssetBundlesManager.GetAsset<Sprite>("menu/sprites", "Tab01");
					}

					return tab01; 
				}
			}

			public static Sprite Tab02 
			{
				get 
				{ 
					if (tab02 == null)
					{
						tab02 = AssetBundlesManager.GetAsset<Sprite>("menu/sprites", "Tab02");
					}

					return tab02; 
				}
			}

			public static Sprite AlertIcon 
			{
				get 
				{ 
					if (alertIcon == null)
					{
						alertIcon = AssetBundlesManager.GetAsset<Sprite>("menu/sprites", "AlertIcon");
					}

					return alertIcon; 
				}
			}

			public static Sprite ButtonEnter 
			{
				get 
				{ 
					if (buttonEnter == null)
					{
						buttonEnter = AssetBundlesManager.GetAsset<Sprite>("menu/sprites", "ButtonEnter");
					}

					return buttonEnter; 
				}
			}

			public static Sprite ButtonDeployServer
			{
				get 
				{ 
					if (buttonDeployServer == null)
					{
						// The property name and the asset name differ here; the sprite loaded is
						// "InstallServerIcon".
						buttonDeployServer = AssetBundlesManager.GetAsset<Sprite>("menu/sprites", "InstallServerIcon");
					}

					return buttonDeployServer; 
				}
			}

			public static Sprite InfoIcon 
			{
				get 
				{ 
					if (infoIcon == null)
					{
						infoIcon = AssetBundlesManager.GetAsset<Sprite>("menu/sprites", "InfoIcon");
					}

					return infoIcon; 
				}
			}

			public static Sprite VCIcon 
			{
				get 
				{ 
					if (vCIcon == null)
					{
						vCIcon = AssetBundlesManager.GetAsset<Sprite>("menu/sprites", "VCIcon");
					}

					return vCIcon; 
				}
			}

			public static Sprite PCIcon 
			{
				get 
				{ 
					if (pCIcon == null)
					{
						pCIcon = AssetBundlesManager.GetAsset<Sprite>("menu/sprites", "PCIcon");
					}

					return pCIcon; 
				}
			}

			public static Sprite IconReward 
			{
				get 
				{ 
					if (iconReward == null)
					{
						iconReward = AssetBundlesManager.GetAsset<Sprite>("menu/sprites", "IconReward");
					}

					return iconReward; 
				}
			}

			public static Sprite CloseIcon 
			{
				get 
				{ 
					if (closeIcon == null)
					{
						closeIcon = AssetBundlesManager.GetAsset<Sprite>("menu/sprites", "CloseIcon");
					}

					return closeIcon; 
				}
			}
			public static Sprite AvatarLimitIcon 
			{
				get 
				{ 
					if (avatarLimitIcon == null)
					{
						avatarLimitIcon = AssetBundlesManager.GetAsset<Sprite>("menu/sprites", "AvatarLimitIcon");
					}

					return avatarLimitIcon; 
				}
			}

			public static Sprite LockIcon 
			{
				get 
				{ 
					if (lockIcon == null)
					{
						lockIcon = AssetBundlesManager.GetAsset<Sprite>("menu/sprites", "LockIcon");
					}

					return lockIcon; 
				}
			}

			public static Sprite Container01Highlight 
			{
				get 
				{ 
					if (container01Highlight == null)
					{
						container01Highlight = AssetBundlesManager.GetAsset<Sprite>("menu/sprites", "Container01Highlight");
					}

					return container01Highlight; 
				}
			}

			public static Sprite VideoIcon 
			{
				get 
				{ 
					if (videoIcon == null)
					{
						videoIcon = AssetBundlesManager.GetAsset<Sprite>("menu/sprites", "VideoIcon");
					}

					return videoIcon; 
				}
			}

			public static Sprite ArrowIcon 
			{
				get 
				{ 
					if (arrowIcon == null)
					{
						arrowIcon = AssetBundlesManager.GetAsset<Sprite>("menu/sprites", "ArrowIcon");
					}

					return arrowIcon; 
				}
			}

			public static Sprite DeleteIcon 
			{
				get 
				{ 
					if (deleteIcon == null)
					{
						deleteIcon = AssetBundlesManager.GetAsset<Sprite>("menu/sprites", "DeleteIcon");
					}

					return deleteIcon; 
				}
			}

			public static Sprite PointIcon 
			{
				get 
				{ 
					if (pointIcon == null)
					{
						pointIcon = AssetBundlesManager.GetAsset<Sprite>("menu/sprites", "PointIcon");
					}

					return pointIcon; 
				}
			}

			public static Sprite SettingsIcon 
			{
				get 
				{ 
					if (settingsIcon == null)
					{
						settingsIcon = AssetBundlesManager.GetAsset<Sprite>("menu/sprites", "SettingsIcon");
					}

					return settingsIcon; 
				}
			}

			public static Sprite ShopMiniIcon 
			{
				get 
				{ 
					if (shopMiniIcon == null)
					{
						shopMiniIcon = AssetBundlesManager.GetAsset<Sprite>("menu/sprites", "ShopMiniIcon");
					}

					return shopMiniIcon; 
				}
			}

			public static Sprite ActivationButtonIcon 
			{
				get 
				{ 
					if (activationButtonIcon == null)
					{
						activationButtonIcon = AssetBundlesManager.GetAsset<Sprite>("menu/sprites", "ActivationButtonIcon");
					}

					return activationButtonIcon; 
				}
			}

			public static Sprite SearchIcon 
			{
				get 
				{ 
					if (searchIcon == null)
					{
						searchIcon = AssetBundlesManager.GetAsset<Sprite>("menu/sprites", "SearchIcon");
					}

					return searchIcon; 
				}
			}

			public static Sprite Slider 
			{
				get 
				{ 
					if (slider == null)
					{
						slider = AssetBundlesManager.GetAsset<Sprite>("menu/sprites", "Slider");
					}

					return slider; 
				}
			}

			public static Sprite MenuIcon 
			{
				get 
				{ 
					if (menuIcon == null)
					{
						menuIcon = AssetBundlesManager.GetAsset<Sprite>("menu/sprites", "MenuIcon");
					}

					return menuIcon; 
				}
			}

			public static Sprite FactionMenuIcon 
			{
				get 
				{ 
					if (factionMenuIcon == null)
					{
						factionMenuIcon = AssetBundlesManager.GetAsset<Sprite>("menu/sprites", "FactionMenuIcon");
					}

					return factionMenuIcon; 
				}
			}

			public static Sprite AvatarMenuIcon 
			{
				get 
				{ 
					if (avatarMenuIcon == null)
					{
						avatarMenuIcon = AssetBundlesManager.GetAsset<Sprite>("menu/sprites", "AvatarMenuIcon");
					}

					return avatarMenuIcon; 
				}
			}

			public static Sprite ServersMenuIcon 
			{
				get 
				{ 
					if (serversMenuIcon == null)
					{
						serversMenuIcon = AssetBundlesManager.GetAsset<Sprite>("menu/sprites", "ServersMenuIcon");
					}

					return serversMenuIcon; 
				}
			}

			public static Sprite MarketMenuIcon 
			{
				get 
				{ 
					if (marketMenuIcon == null)
					{
						marketMenuIcon = AssetBundlesManager.GetAsset<Sprite>("menu/sprites", "MarketMenuIcon");
					}

					return marketMenuIcon; 
				}
			}

			public static Sprite ProfileMenuIcon 
			{
				get 
				{ 
					if (profileMenuIcon == null)
					{
						profileMenuIcon = AssetBundlesManager.GetAsset<Sprite>("menu/sprites", "ProfileMenuIcon");
					}

					return profileMenuIcon; 
				}
			}

			public static Sprite QuickMatchIcon 
			{
				get 
				{ 
					if (quickMatchIcon == null)
					{
						// The asset loaded is "QBIconMenu", not a name matching the property.
						quickMatchIcon = AssetBundlesManager.GetAsset<Sprite>("menu/sprites", "QBIconMenu");
					}

					return quickMatchIcon; 
				}
			}

			public static Sprite IconNoGPS 
			{
				get 
				{ 
					if (iconNoGPS == null)
					{
						iconNoGPS = AssetBundlesManager.GetAsset<Sprite>("menu/sprites", "IconNoGPS");
					}

					return iconNoGPS; 
				}
			}
		}

		public static class Avatar
		{
			/// <summary>
			/// Builds an avatar from a server object using short keys (for example "ni" becomes
			/// Level and "vi" becomes Health). Consumables, armor pieces and weapons go through
			/// avatar.AddItem with false. Active and passive abilities are gathered into lists that
			/// are assigned at the end. The avatar is registered with UserManager before it is
			/// returned.
			/// </summary>
			public static Bravavia.Avatar AddAvatar(ISFSObject data)
			{
				Bravavia.Avatar avatar = new Bravavia.Avatar
				{
					Id = data.GetInt("id"),
					Type = (AvatarType)data.GetInt("ta"),
					Level = data.GetInt("ni"),
					IsCurrent = data.GetBool("ac"),
					Health = data.GetFloat("vi"),
					HeadArmorId = data.GetInt("arC"),
					TorsoArmorId = data.GetInt("arT"),
					ArmArmorId = data.GetInt("arB"),
					FeetArmorId = data.GetInt("arP"),
					Name = data.GetUtfString("no"),
					WeaponId = data.GetInt("we"),
					WeaponColorId = data.GetInt("wc"),
					BodyColorId = data.GetInt("bc"),
					Timestamp = data.GetLong("ts"),
					Xp = data.GetLong("xp")
				};


				List<Bravavia.Avatar.Consumable> consumables = new List<Bravavia.Avatar.Consumable>();
				List<Bravavia.Avatar.Ability> abilities = new List<Bravavia.Avatar.Ability>();
				List<Bravavia.Avatar.Ability> passiveAbilities = new List<Bravavia.Avatar.Ability>();
				List<Bravavia.Avatar.ArmorPiece> armorPieces = new List<Bravavia.Avatar.ArmorPiece>();
				List<Bravavia.Avatar.Weapon> weapons = new List<Bravavia.Avatar.Weapon>();
			
				Debug.Log("cargandooooooooooooooooooo consumibleseeeeeeeeeeeeeeeeeeeeeeeeeeeeeeeeeee: ");

				foreach(SFSObject obj in data.GetSFSArray("consumibles"))
				{
                    Debug.Log("Consumiblessssssssssssssssssssssssssssssssssssssssssssssssssssssssssssssssss: " + obj.ToJson());
					avatar.AddItem(new Bravavia.Avatar.Consumable
						{
							Id = obj.GetInt("cid"),
							Amount = obj.GetInt("ac"),
							LastUse = obj.GetLong("lu")
						}, false);
				}

				// Each ability receives the owning avatar in its constructor. Whether an ability
				// is Active or Passive comes from which array it was read from.
				foreach(SFSObject obj in data.GetSFSArray("habilidades"))
				{
					abilities.Add( new Bravavia.Avatar.Ability(avatar)
						{
							Id = obj.GetInt("tiha_id"),
							Type = AbilityType.Active,
							IsActivated = obj.GetBool("haav_actual")
						});
				}

				foreach(SFSObject obj in data.GetSFSArray("habilidades_pasivas"))
				{
					passiveAbilities.Add( new Bravavia.Avatar.Ability(avatar)
						{
							Id = obj.GetInt("thpa_id"),
							Type = AbilityType.Passive,
							IsActivated = obj.GetBool("hapa_actual")
						});
				}

				foreach(SFSObject obj in data.GetSFSArray("armaduras"))
				{
					avatar.AddItem(new Bravavia.Avatar.ArmorPiece
						{
							ArmorId = obj.GetInt("armo_id"),
							PieceId = obj.GetInt("arpi_id")
						}, false);
				}

				foreach(SFSObject obj in data.GetSFSArray("weapons"))
				{
					avatar.AddItem(new Bravavia.Avatar.Weapon
						{
							Id = obj.GetInt("weap_id")
						}, false);
				}

				// The ability lists replace whatever the avatar held, and are assigned only after
				// all items are added.
				avatar.Abilities = abilities;
				avatar.PassiveAbilities = passiveAbilities;

				UserManager.Instance.AddAvatar(avatar);

				return avatar;
			}

			/// <summary>
			/// Slot unlock table. Striker and Gunner unlock slot 3 at level 7, 4 at 15, 5 at 25 and
			/// 6 at 40. Fixer unlocks slot 4 at 7, 5 at 15 and 6 at 25. Every other slot, and every
			/// Guardian, Tactic or unknown type, returns 1. Example: slot 5 gives 15 on a Fixer and
			/// 1 on a Guardian.
			/// </summary>
			public static int GetLevelToUnlockSlot(int slot, AvatarType type)
			{
				int level = 1;

				switch (type) 
				{
					case AvatarType.Striker:
					case AvatarType.Gunner:
						switch (slot) {
						case 3:
							level = 7;
						break;
						case 4:
							level = 15;
						break;
						case 5:
							level = 25;
						break;
						case 6:
							level = 40;
						break;
						default:
							level = 1;
						break;
						}
						break;
					case AvatarType.Fixer:
						switch (slot) {
						case 4:
							level = 7;
						break;
						case 5:
							level = 15;
						break;
						case 6:
							level = 25;
						break;
						default:
							level = 1;
						break;
						}
						break;
					case AvatarType.Guardian:
						break;
					case AvatarType.Tactic:
						break;
					default:
						break;
				}

				return level;
			}

			/// <summary>
			/// Health and MaxHealth are compared after Convert.ToInt32, which rounds to the nearest
			/// integer. With MaxHealth 100, Health 99.4 becomes 99 and counts as damaged, while
			/// 99.6 becomes 100 and runs action directly. When damaged, "cancel" is paired with the
			/// given action and "accept" with opening the ShopSoftware screen.
			/// </summary>
			public static void CheckMaxHealth(UnityAction action)
			{
				if(Convert.ToInt32(UserManager.Instance.CurrentAvatar.Health) < Convert.ToInt32(UserManager.Instance.CurrentAvatar.MaxHealth))
				{
					string[] buttonsTextArray = new string[] { MLManager.GetString("cancel"), MLManager.GetString("accept")};
					UnityAction[] actions = new UnityAction[]{action, () => 
						{
						ScreenManager.Instance.GoToScreen(ScreenId.ShopSoftware);
						}};

					new PopUp.Builder(PopUpType.TwoButtons, "PopUp")
						.SetMessage(MLManager.GetString("avatarDamaged"))
						.SetButtons(buttonsTextArray, actions);
				} else
				{
					action();
				}
			}

			/// <summary>
			/// Optionally copies one armor id into all four armor slots, plus the armor's weaponId
			/// when includeWeapon is true. It then sends the editable fields as "avatar_update"
			/// with the same keys AddAvatar reads. IsCurrent is encoded as the int 1 or 0.
			/// </summary>
			public static void UpdateAvatar(Bravavia.Avatar avatar, Serializable.Armor armor = null, bool includeWeapon = false)
			{
				if (armor != null) {
					avatar.HeadArmorId = armor.id;
					avatar.TorsoArmorId = armor.id;
					avatar.ArmArmorId = armor.id;
					avatar.FeetArmorId = armor.id;

					if (includeWeapon)
						avatar.WeaponId = armor.weaponId;
				}

				// The local avatar fields are already changed before this send; nothing here waits
				// for or reacts to a server reply.
				Room r = SFSManager.Instance.MainConnection.GetRoomByName("Menu");
				ISFSObject obj = new SFSObject ();
				obj.PutInt ("id", avatar.Id);
				obj.PutInt ("ac", avatar.IsCurrent ? 1 : 0);
				obj.PutInt ("arC", avatar.HeadArmorId);
				obj.PutInt ("arT", avatar.TorsoArmorId);
				obj.PutInt ("arB", avatar.ArmArmorId);
				obj.PutInt ("arP", avatar.FeetArmorId);
				obj.PutUtfString ("no", avatar.Name);
				obj.PutInt ("we", avatar.WeaponId);
				obj.PutInt ("wc", avatar.WeaponColorId);
				obj.PutInt ("bc", avatar.BodyColorId);
				SFSManager.Instance.MainConnection.Send (new ExtensionRequest ("avatar_update", obj, r));
				Debug.Log ("Changes updated on server: " + obj.ToJson ());
			}

			/// <summary>
			/// Returns null for any value outside the five named types.
			/// </summary>
			public static string GetTypeString(AvatarType avatarType)
			{
				string type = null;

				switch (avatarType) {
					case AvatarType.Striker:
					type = "Striker";
					break;
                case AvatarType.Fixer:
                    type = "Fixer";
                    break;
                case AvatarType.Gunner:
					type = "Gunner";
					break;
				case AvatarType.Guardian:
					type = "Guardian";
					break;
                case AvatarType.Tactic:
                    type = "Tactic";
                    break;
                default:
					break;
				}

				return type;
			}

            /// <summary>
            /// Casts the raw int without a range check, so an unknown number reaches the null
            /// default.
            /// </summary>
            public static string GetTypeString(int avatarType)
            {
                return Utils.Avatar.GetTypeString((Bravavia.AvatarType)avatarType);
            }
        }

        public static class Time
		{
			/// <summary>
			/// Whole seconds since the Unix epoch in UTC, truncated toward zero by the int cast.
			/// </summary>
			public static int CurrentUnixTime
			{
				get
				{
					int secondsSinceEpoch = (int)(DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
					return secondsSinceEpoch;
				}
			}

			/// <summary>
			/// Same epoch difference, keeping fractional seconds.
			/// </summary>
			public static double CurrentUnixTimeDouble
			{
				get
				{
					double secondsSinceEpoch = (DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
					return secondsSinceEpoch;
				}
			}

			/// <summary>
			/// Picks the largest unit strictly exceeded. Above 86400 seconds shows days only, above
			/// 3600 hours and minutes, above 60 minutes and seconds, otherwise seconds. Example:
			/// 3700 gives t.Hours 1 and t.Minutes 1; 90000 gives t.Days 1.
			/// </summary>
			public static string Format(int seconds)
			{

				// TimeSpan splits the total into day, hour, minute and second components, each
				// within its own range, so Hours never exceeds 23.
				TimeSpan t = new TimeSpan(0, 0, seconds);

				string text;

				if (seconds > 86400)
				{
					text = MLManager.GetString("formatDays", false, t.Days);
				} else
				if (seconds > 3600)
				{
					text = MLManager.GetString("formatHours", false, t.Hours, t.Minutes);
				} else
				if (seconds > 60)
				{
					text = MLManager.GetString("formatMinutes", false, t.Minutes, t.Seconds);
				} else
				{
					// Unlike the other branches, the seconds template is formatted here with
					// String.Format rather than through MLManager's arguments.
					text = String.Format(MLManager.GetString("formatSeconds"), t.Seconds);
				}

				return text;
			}
		}

		/// <summary>
		/// Coroutine to run with StartCoroutine. It waits for the request to finish. With no error,
		/// it builds a sprite from the whole downloaded texture with a centered pivot. With an
		/// error, it logs it and shows defaultImage. Exceptions thrown while assigning are logged
		/// and swallowed.
		/// </summary>
		public static IEnumerator DownloadImage(string url, Image image, Sprite defaultImage) 
		{ 
			Debug.Log("Download image from: " + url);
			WWW www = new WWW(url); 
			yield return www;

			try{
				if (www.error == null || www.error.Equals(string.Empty))
					image.sprite = Sprite.Create(www.texture, new Rect(0, 0, www.texture.width, www.texture.height), new Vector2(0.5F, 0.5F));
				else
				{ 
					Debug.Log("Error: " + www.error);
					image.sprite = defaultImage;
				}

			} catch (Exception e) { 
				Debug.Log (e.StackTrace);
			}
		}

		/// <summary>
		/// Scans thresholds from the top down and returns the first index whose threshold xp
		/// reaches, plus one. Example: xp 3,000,000 first reaches 2,800,000 at index 2, giving
		/// level 3. xp 0 gives 1, negative xp gives 0, and 790,000,000 or more gives 51.
		/// </summary>
		public static int CalculateFLevel(int xp)
		{
			for (int i = FaccionLevels.Length - 1; i >= 0; i--)
			{
				if (xp >= FaccionLevels [i]) {
					return i + 1;
				}
			}

			return 0;
		}
		/// <summary>
		/// Fluent type dispatch: On wraps a value, then a chain of Case calls and an optional
		/// Default. Only the first matching Case runs. Default runs only when no Case matched.
		/// </summary>
		public static class TypeSwitch
{
    public static Switch<TSource> On<TSource>(TSource value)
    {
        return new Switch<TSource>(value);
    }

    public sealed class Switch<TSource>
    {
        private readonly TSource value;
        /// <summary>
        /// Set by the first matching Case; it stops every later Case and the Default from running.
        /// </summary>
        private bool handled;

        internal Switch(TSource value)
        {
            this.value = value;
        }

        /// <summary>
        /// The parameterless overload wraps the action and delegates, so its matching rules are the
        /// same as the typed overload's.
        /// </summary>
        public Switch<TSource> Case<TTarget>(Action action) where TTarget : TSource
        {
            if (action == null)
                throw new ArgumentNullException("action");

			return Case<TTarget>(_ => action());
        }

        public Switch<TSource> Case<TTarget>(Action<TTarget> action) where TTarget : TSource
        {
            if (action == null)
                throw new ArgumentNullException("action");

            // A null value never passes the is test, so it skips every Case and reaches Default.
            if (!handled && value is TTarget)
            {
                action((TTarget)value);
                handled = true;
            }

            return this;
        }

        public void Default(Action action)
        {
            if (action == null)
                throw new ArgumentNullException("action");

			// Same wrapping as the parameterless Case overload.
			Default(_ => action());
        }

        /// <summary>
        /// Returns void, which ends the chain; calling Case after Default is not possible.
        /// </summary>
        public void Default(Action<TSource> action)
        {
            if (action == null)
                throw new ArgumentNullException("action");

            if (!handled)
                action(value);
        }
    }
}

    }
}
