/*
 * Drives the login scene's UI: it styles and localizes the sign-in and create-account panels, then
 * forwards button presses to the LoginManager singleton. Each request shows a spinner. The
 * OnSignedIn, OnSignedUp and OnPasswordResetRequested handlers hide it again and turn the results
 * into pop-ups, and OnCompleted loads the Menu scene. Handlers are attached in OnEnable and
 * detached in OnDisable, so only an enabled instance reacts to manager events. The static
 * RegisterGuest flag carries state between scenes: Start and SignInWithFacebook read it, and
 * OnDestroy clears it.
 */
using System;
using System.Collections.Generic;
using Sfs2X.Entities.Data;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Analytics;
using TMPro;
using UnityEngine.Events;
using UnityEngine.Audio;

namespace Bravavia
{
    public class Login : MonoBehaviour
    {
        [Header("General")]
        [SerializeField] private Image Background;
        [SerializeField] private Image LoginContainer;
        [Header("Screens")]
        [SerializeField] private GameObject ScreenLogin;
        [SerializeField] private GameObject ScreenCreateAccount;
        [Header("General Buttons")]
        [SerializeField] private GameObject FacebookButton;
        [SerializeField] private Toggle CreateAccountToggle;
        [SerializeField] private Toggle LoginToggle;
        [SerializeField] private GameObject AsGuestBtn;
        [Header("Login screen input fields")]
        [SerializeField] private InputField UsernameInputField;
        [SerializeField] private InputField PasswordInputField;
        [Header("Login screen buttons")]
        [SerializeField] private GameObject SignInButton;
        [SerializeField] private Image HelpButtonPanel;
        [SerializeField] private Image HelpIcon;
        [Header("Login screen texts")]
        [SerializeField] private Text UsernameTitle;
        [SerializeField] private Text PasswordTitle;
        [SerializeField] private Text ForgotPasswordTitle;
        [Header("Ikustration")]
        [SerializeField] private Image ilustration;
        [Header("Create account screen input fields")]
        [SerializeField] private InputField SignUpUsernameInputField;
        [SerializeField] private InputField SignUpPasswordInputField;
        [SerializeField] private InputField SignUpConfirmInputField;
        [SerializeField] private InputField SignUpEmailInputField;
        [Header("Create account screen buttons")]
        [SerializeField] private GameObject SignUpButton;
        [Header("Create account screen texts")]
        [SerializeField] private Text SignUpPasswordTitle;
        [SerializeField] private Text SignUpConfirmTitle;
        [SerializeField] private Text SignUpEmailTitle;
        [SerializeField] private Text SignUpUsernameTitle;
        [SerializeField] private TextMeshProUGUI basesYcondiciones;
        [Header("Background Music")]
        [SerializeField] private AudioMixerGroup Music;
        [SerializeField] private AudioMixerGroup Sound;

        /// <summary>
        /// Static, so it survives scene loads until OnDestroy resets it. When true, Start hides the
        /// login tab and disconnects instead of auto-logging in, and the Facebook sign-in passes
        /// the flag on to the manager.
        /// </summary>
        public static bool RegisterGuest = false;
 
		/// <summary>
		/// The message is chosen by args.Success, and the failure path looks up a localized string
		/// by the integer under "er" in the "params" object. The params object is read before the
		/// success check, on both paths.
		/// </summary>
		public void OnPasswordResetRequested(object sender, LoginArgs args)
        {
            ScreenManager.HideSpinner();
            var sfso = (SFSObject) args.BaseEvent.Params["params"];
            if (args.Success) {
                new PopUp.Builder(PopUpType.OneButton, "PopUp").BuildGenericOneButtonPopUp(MLManager.GetString("recoverypass"));
            } else {
                new PopUp.Builder(PopUpType.OneButton, "PopUp").BuildGenericOneButtonPopUp(MLManager.GetString(sfso.GetInt("er")));
            }
        }
        
        /// <summary>
        /// Empty fields are checked before the password match, so a form with blanks reports only
        /// the blanks. The spinner is shown only once a request is actually sent, and OnSignedUp
        /// hides it.
        /// </summary>
        public void SignUp()
        {
            string user = SignUpUsernameInputField.text;
            string pass = SignUpPasswordInputField.text;
            string confirm = SignUpConfirmInputField.text;
            string email = SignUpEmailInputField.text;
            // Every field must be non-empty; whitespace-only input passes this check.
            if (user.Equals(string.Empty) || pass.Equals(string.Empty) || confirm.Equals(string.Empty) || email.Equals(string.Empty)) 
            {
				new PopUp.Builder(PopUpType.OneButton, "PopUp").BuildGenericOneButtonPopUp(MLManager.GetString("camponull"));
				return;
            }

            if (!pass.Equals(confirm))
            {
                new PopUp.Builder(PopUpType.OneButton, "PopUp").BuildGenericOneButtonPopUp(MLManager.GetString("passwordnoigual"));
                return;
            }
            
            ScreenManager.ShowSpinner();
			SignUpCredentials credentials = new SignUpCredentials{username = user, password = pass, email = email};
			LoginManager.Instance.SignUp(credentials);
        }


		/// <summary>
		/// Guest sign-in takes no input; the outcome arrives through the same SignedIn and
		/// Completed handlers as a normal login.
		/// </summary>
		public void SignUpLater()
		{
            ScreenManager.ShowSpinner();
			LoginManager.Instance.SignInAsGuest();
		}

        /// <summary>
        /// The analytics event records UserManager's current nickname, not the name typed into the
        /// field, so it can be empty or stale before the first login.
        /// </summary>
        public void SignIn()
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
               {"user_name", UserManager.Instance.Nickname},
            };
            Analytics.CustomEvent("loginButton", parameters);

            ScreenManager.ShowSpinner();
            LoginManager.Instance.SignIn(new SignInCredentials(UsernameInputField.text, PasswordInputField.text));
        }
        
        public void SignInWithFacebook()
        {
            ScreenManager.ShowSpinner();
			// Passes null where OnSignedIn's retry passes a chosen username, and forwards the
			// guest flag so the manager can treat this as an upgrade of a guest.
			LoginManager.Instance.SignInWithFacebook(null, RegisterGuest);
        }

        public void ResetPassword()
        {
            // The builder is created first so its input field's placeholder can be set before
            // Build.
            var popup = new PopUp.Builder(PopUpType.OneInputFieldTwoButtons, "PopUp");
            (popup.PopUpInstance.GetInputField(0).placeholder as Text).text = MLManager.GetString("username");
            popup
                .SetTitle(MLManager.GetString("provideUsername"))
                .SetButtons(
                    new string[] {
                        MLManager.GetString("cancel"),
                        MLManager.GetString("ResetPass")},
                    new UnityAction[] { null, () => {
                        ScreenManager.ShowSpinner();
                        LoginManager.Instance.ResetPassword(popup.PopUpInstance.GetInputField(0).text);
                }})
                .Build();
        }

        /// <summary>
        /// Subscribes on every enable. OnDisable removes the same four handlers, so a
        /// disable/enable cycle never leaves duplicate subscriptions.
        /// </summary>
        private void OnEnable()
        {
            LoginManager.Instance.SignedIn += OnSignedIn;
            LoginManager.Instance.SignedUp += OnSignedUp;
            LoginManager.Instance.PasswordResetRequested += OnPasswordResetRequested;
            LoginManager.Instance.Completed += OnCompleted;
        }
        
        /// <summary>
        /// Sprites come from asset bundles and labels from MLManager, so both must be loaded before
        /// this scene starts. The login logic after that depends on the listeners and field types
        /// set up first.
        /// </summary>
        private void Start()
        {
            Background.sprite = AssetBundlesManager.GetAsset<Sprite>("general/sprites", "Background01");
            LoginContainer.sprite = Utils.AssetBundles.Panel01;
            LoginContainer.type = Image.Type.Sliced;
            ScreenCreateAccount.GetComponentInChildren<Image>().sprite = Utils.AssetBundles.Panel01;
            ScreenCreateAccount.GetComponentInChildren<Image>().type = Image.Type.Sliced;
            SignInButton.GetComponent<Image>().sprite = Utils.AssetBundles.Button01;
            SignInButton.GetComponent<Image>().type = Image.Type.Sliced;
            HelpButtonPanel.sprite = Utils.AssetBundles.Panel03;
            HelpIcon.sprite = Utils.AssetBundles.HelpIcon;
            FacebookButton.GetComponent<Image>().sprite = Utils.AssetBundles.Button01;
            CreateAccountToggle.image.sprite = Utils.AssetBundles.Tab01;
            ((Image)CreateAccountToggle.graphic).sprite = Utils.AssetBundles.Tab02;
            LoginToggle.image.sprite = Utils.AssetBundles.Tab01;
            ((Image)LoginToggle.graphic).sprite = Utils.AssetBundles.Tab02;
            AsGuestBtn.GetComponent<Image>().sprite = Utils.AssetBundles.Button01;
            SignUpButton.GetComponent<Image>().sprite = Utils.AssetBundles.Button01;
            UsernameInputField.GetComponent<Image>().sprite = Utils.AssetBundles.Panel03;
            PasswordInputField.GetComponent<Image>().sprite = Utils.AssetBundles.Panel03;
            SignUpUsernameInputField.GetComponent<Image>().sprite = Utils.AssetBundles.Panel03;
            SignUpPasswordInputField.GetComponent<Image>().sprite = Utils.AssetBundles.Panel03;
            SignUpConfirmInputField.GetComponent<Image>().sprite = Utils.AssetBundles.Panel03;
            SignUpEmailInputField.GetComponent<Image>().sprite = Utils.AssetBundles.Panel03;
            ilustration.sprite = AssetBundlesManager.GetAsset<Sprite>("menu/sprites", "GunnerIllustration");
            //Login screen
            UsernameTitle.text = MLManager.GetString("user");
            PasswordTitle.text = MLManager.GetString("pass");
            (UsernameInputField.placeholder as Text).text = MLManager.GetString("user").ToLower();
            (PasswordInputField.placeholder as Text).text = MLManager.GetString("pass").ToLower();
            FacebookButton.GetComponentInChildren<Text>().text = MLManager.GetString("facebook", true);
            ForgotPasswordTitle.text = MLManager.GetString("forgotPass");
            CreateAccountToggle.GetComponentInChildren<Text>().text = MLManager.GetString("signUp", true);
            LoginToggle.GetComponentInChildren<Text>().text = MLManager.GetString("login", true);
            SignInButton.GetComponentInChildren<Text>().text = MLManager.GetString("signIn", true);
            AsGuestBtn.GetComponentInChildren<Text>().text = MLManager.GetString("loginAsGuest", true);
            //CreateAccount screen
            SignUpUsernameTitle.text = MLManager.GetString("user");
            SignUpPasswordTitle.text = MLManager.GetString("pass");
            SignUpConfirmTitle.text = MLManager.GetString("confirmar");
            SignUpEmailTitle.text = MLManager.GetString("email");
            (SignUpUsernameInputField.placeholder as Text).text = MLManager.GetString("user").ToLower();
            (SignUpPasswordInputField.placeholder as Text).text = MLManager.GetString("pass").ToLower();
            (SignUpConfirmInputField.placeholder as Text).text = MLManager.GetString("confirmar").ToLower();
            (SignUpEmailInputField.placeholder as Text).text = MLManager.GetString("email").ToLower();
            SignUpButton.GetComponentInChildren<Text>().text = MLManager.GetString("signUp");
            basesYcondiciones.GetComponent<TextMeshProUGUI>().text = MLManager.GetString("basesYcondiciones");
            // Masks the three password fields; the plain username and email fields keep their
            // inspector content type.
            PasswordInputField.contentType = InputField.ContentType.Password;
            SignUpPasswordInputField.contentType = InputField.ContentType.Password;
            SignUpConfirmInputField.contentType = InputField.ContentType.Password;
            // Each toggle reacts only when switched on, so the toggle being switched off does
            // nothing and each screen swap happens once.
            CreateAccountToggle.onValueChanged.AddListener((bool isOn) =>
            {
                if (isOn)
                {
                    ShowCreateAccountScreen();
                }
            });
            LoginToggle.onValueChanged.AddListener((bool isOn) =>
            {
                if (isOn)
                {
                    ShowLoginScreen();
                }
            });

            Utils.AdjustImageType(this);

            //LOGIN
            if (Utils.IsFakeGPS())
            {
              return;
            }

			// With RegisterGuest set, any existing connection is dropped and no automatic login is
			// tried.
			if (RegisterGuest) 
			{
				LoginToggle.gameObject.SetActive(false); //no need for a button to signin when guest
				LoginManager.Instance.Disconnect();
			} 
			else if (LoginManager.Instance.TryLogIn())
			{
				ScreenManager.ShowSpinner();
			}

            //MUSICA
            if(Utils.Settings.musicFlag) 
            {
                if(Utils.Settings.musicVol > 0) 
                {
                    // The saved volume is turned into mixer decibels with 20·log10. For example 0.5
                    // gives about -6 and 1 gives 0. Values between 0 and 1 give negative
                    // numbers.
                    Music.audioMixer.SetFloat("MusicVol", 20 * Mathf.Log10(Utils.Settings.musicVol));
                } 
                else 
                {
                    Music.audioMixer.SetFloat("MusicVol", -80);
                }

                if(Utils.Settings.soundVol > 0) 
                {
                    Sound.audioMixer.SetFloat("SoundVol", 20 * Mathf.Log10(Utils.Settings.soundVol));
                } 
                else 
                {
                    Sound.audioMixer.SetFloat("SoundVol", -80);
                }
            } 
            else 
            {
                Music.audioMixer.SetFloat("MusicVol", 20 * Mathf.Log10(1.0f));
                Sound.audioMixer.SetFloat("SoundVol", 20 * Mathf.Log10(1.0f));
            }

        }

        /// <summary>
        /// The null check lets unsubscription be skipped when the manager instance no longer
        /// exists.
        /// </summary>
        private void OnDisable()
        {
            if (LoginManager.Instance != null)
            {
                LoginManager.Instance.SignedIn -= OnSignedIn;
                LoginManager.Instance.SignedUp -= OnSignedUp;
                LoginManager.Instance.PasswordResetRequested -= OnPasswordResetRequested;
                LoginManager.Instance.Completed -= OnCompleted;
            }
        }

		/// <summary>
		/// Clears the static flag so the next load of this scene starts in the normal, non-guest
		/// mode.
		/// </summary>
		private void OnDestroy()
		{
			RegisterGuest = false;
		}

        /// <summary>
        /// Only failures are handled here; after a successful sign-in the scene change comes from
        /// OnCompleted.
        /// </summary>
        private void OnSignedIn(object sender, LoginArgs args)
        {
			if (!args.Success)
			{
				ScreenManager.HideSpinner();

				// A failure without a server event has no error code, so it ends with the spinner
				// hidden and no pop-up.
				if (args.BaseEvent == null)
					return;
				
				// The code is boxed as a short, so it must be unboxed as short before widening to
				// int; a direct (int) cast of the object would throw InvalidCastException.
				int error = (short)args.BaseEvent.Params["errorCode"];
				var errorMsg = (string)args.BaseEvent.Params["errorMessage"];

                switch (error)
				{
					// Code 2 is handled differently only for Facebook logins: the user is asked
					// for a username and the Facebook sign-in is retried with it and with the
					// guest flag false. Other login types show the localized message for the code.
					case 2:
                        if (LoginManager.Instance.LoginType == LoginType.Facebook)
                        {
                            var popup = new PopUp.Builder(PopUpType.OneInputFieldTwoButtons, "PopUp");
                            (popup.PopUpInstance.GetInputField(0).placeholder as Text).text = MLManager.GetString("username");
                            popup
                                .SetTitle(MLManager.GetString("provideUsername"))
                                .SetButtons(
                                    new string[] {
                                    MLManager.GetString("cancel"),
                                    MLManager.GetString("signUp")},
                                    new UnityAction[] { null, () => {
                                        ScreenManager.ShowSpinner();
                                        LoginManager.Instance.SignInWithFacebook(popup.PopUpInstance.GetInputField(0).text,false);
                                    }})
                                .Build();
                        }
                        else
                        {
                            new PopUp.Builder(PopUpType.OneButton, "PopUp").BuildGenericOneButtonPopUp(MLManager.GetString(error));
                        }
                        break;

					// These two codes show the server's own error text as-is instead of a
					// localized string.
					case 229:
					case 103:
						new PopUp.Builder(PopUpType.OneButton, "PopUp").BuildGenericOneButtonPopUp(errorMsg);
                        break;
                        
                    // This pop-up's only action opens the store page and then quits the
                    // application, so the user cannot return to the login screen from it.
                    case 230:
                        var downloadUrl = "https://play.google.com/store/apps/details?id=com.bravavia";

                        new PopUp.Builder(PopUpType.OneButton, "PopUp")
                            .SetMessage(MLManager.GetString(error))
                            .SetButton(MLManager.GetString("accept"), () => {
                                Application.OpenURL(downloadUrl);
                                Application.Quit();
                            }, 0, false)
                            .Build();
                        break;
                        
					// Any other code is used directly as the key for the localized message.
					default:
						new PopUp.Builder(PopUpType.OneButton, "PopUp").BuildGenericOneButtonPopUp(MLManager.GetString(error));
						break;
				}
			}
		}

        /// <summary>
        /// The analytics event is sent before the result is checked, so it is logged for failed
        /// sign-ups as well.
        /// </summary>
        private void OnSignedUp(object sender, LoginArgs args)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
               {"user_name", UserManager.Instance.Nickname},
            };
            Analytics.CustomEvent("CreateAccountButton", parameters);

            ScreenManager.HideSpinner();
            // On success all six input fields are cleared, login ones included, before the
            // confirmation pop-up appears.
            if (args.Success) {
                SignUpUsernameInputField.text = string.Empty;
                SignUpPasswordInputField.text = string.Empty;
                SignUpEmailInputField.text = string.Empty;
                SignUpConfirmInputField.text = string.Empty;
                UsernameInputField.text = string.Empty;
                PasswordInputField.text = string.Empty;

                new PopUp.Builder(PopUpType.OneButton, "PopUp")
                    .SetMessage(MLManager.GetString("successUser"))
                    .SetButton(MLManager.GetString("accept"), () => {
                        // Accepting the pop-up starts TryLogIn, and the spinner reappears only if
                        // that call returns true.
                        if (LoginManager.Instance.TryLogIn()) {
                            ScreenManager.ShowSpinner();
                        }
                    }, 0, true)
                    .Build();
            }
            else
            {
                // On failure the message shown is the "errorMessage" string inside the server's
                // params object, and that object is logged as JSON first.
                var sfso = (SFSObject) args.BaseEvent.Params["params"];
                Debug.Log(sfso.ToJson());
                new PopUp.Builder(PopUpType.OneButton, "PopUp").BuildGenericOneButtonPopUp(sfso.GetUtfString("errorMessage"));
            }
        }

        /// <summary>
        /// Raised by the manager once login is complete; loading Menu destroys this scene, which
        /// also runs OnDestroy and clears RegisterGuest.
        /// </summary>
        private void OnCompleted(object sender, EventArgs args)
        {
            SceneManager.LoadScene("Menu"); 
        }

        /// <summary>
        /// The two screens are switched together so exactly one panel is active; the toggle
        /// listeners in Start call this helper and ShowLoginScreen.
        /// </summary>
        private void ShowCreateAccountScreen()
        {
            ScreenLogin.SetActive(false);
            ScreenCreateAccount.SetActive(true);
        }

        private void ShowLoginScreen()
        {
            ScreenLogin.SetActive(true);
            ScreenCreateAccount.SetActive(false);
        }
    }
}
