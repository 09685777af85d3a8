/*
 * Runs the account screen for the signed-in user. On start it reskins panels and buttons with
 * sprites from Utils.AssetBundles, fills in localized labels and the nickname, loads the user's
 * photo, and shows or hides buttons depending on guest status. Button handlers log an Analytics
 * event and then either send an SFS extension request (delete_account, user_search, link_facebook)
 * or hand off to LoginManager, FacebookManager or ScreenManager. Server replies come back through
 * OnExtensionResponse, which switches on the command name. CustomInitialize subscribes to the
 * Facebook login and logout events, and CustomFinalize removes the same handlers.
 */
using Sfs2X.Core;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Analytics;
using Sfs2X.Entities.Variables;

using System.Collections.Generic;
using System.IO;

using System;

namespace Bravavia
{
    /// <summary>
    /// Inherits from Screen, which supplies Connection and the CustomInitialize, CustomFinalize and
    /// OnExtensionResponse hooks overridden below.
    /// </summary>
    public class MyAccounts : Screen
    {
        /// <summary>
        /// These inspector-assigned references are all dereferenced in Start for reskinning,
        /// labelling or visibility, so each one must be assigned in the scene.
        /// </summary>
        [SerializeField]
        private GameObject withFbBtn;
        [SerializeField]
        private Button signUpButton;
        [SerializeField]
        private GameObject SignOutBtn;
        [SerializeField]
        private GameObject DeleteAcBtn;
        [SerializeField]
        private GameObject ChangePass;
        [SerializeField]
        private GameObject ChangeHackerPhoto;
        [SerializeField]
        private Text Name;
        [SerializeField]
        private Image Container;
        [SerializeField]
        private Image NameHolder;
        [SerializeField]
        private Image PhotoHacker;
        [SerializeField]
        private Image mask;

        private string photoname;
        private Texture2D texture;
        /// <summary>
        /// Looked up once in CustomInitialize with FindObjectOfType and reused afterwards;
        /// CustomFinalize and LinkWithFacebook both assume it was found.
        /// </summary>
        private FacebookManager facebookManager;

        /// <summary>
        /// With no server connection, the scene switches to Splash, because every request and
        /// handler on this screen goes through Connection.
        /// </summary>
        void Awake()
        {
            if (Connection == null)
            {
                SceneManager.LoadScene("Splash");
            }
        }

        void Start()
        {
            // The visuals come from the loaded asset bundles instead of the inspector, so the
            // bundles must be loaded before this screen starts.
            Container.sprite = Utils.AssetBundles.Panel01;
            NameHolder.sprite = Utils.AssetBundles.Panel03;
            ChangeHackerPhoto.GetComponent<Image>().sprite = Utils.AssetBundles.Panel03;
            withFbBtn.GetComponent<Image>().sprite = Utils.AssetBundles.Button01;
            signUpButton.image.sprite = Utils.AssetBundles.Button01;
            SignOutBtn.GetComponent<Image>().sprite = Utils.AssetBundles.Button01;
            DeleteAcBtn.GetComponent<Image>().sprite = Utils.AssetBundles.Button01;
            ChangePass.GetComponent<Image>().sprite = Utils.AssetBundles.Button01;

            Name.text = UserManager.Instance.Nickname.ToUpper();
            withFbBtn.GetComponentInChildren<Text>().text = MLManager.GetString("withFb", true);
            signUpButton.GetComponentInChildren<Text>().text = MLManager.GetString("signUp", true);
            SignOutBtn.GetComponentInChildren<Text>().text = MLManager.GetString("signOut", true);
            ChangePass.GetComponentInChildren<Text>().text = MLManager.GetString("changePass", true);
            DeleteAcBtn.GetComponentInChildren<Text>().text = MLManager.GetString("deleteAccount", true);
            // This shows either the default icon or a downloaded photo.
            DownloadHackerImage();

            Utils.AdjustImageType(this);

            // Ocultamos botones si es guest.
            bool isGuest = Connection.MySelf.IsGuest();
            // A guest sees only the sign-up button. A registered user sees Facebook linking,
            // change password and delete account instead. The sign-out button is left as it is.
            withFbBtn.gameObject.SetActive(!isGuest);
            signUpButton.gameObject.SetActive(isGuest);
            ChangePass.gameObject.SetActive(!isGuest);
            DeleteAcBtn.gameObject.SetActive(!isGuest);
        }

        protected override void CustomInitialize()
        {
            // The lookup runs only on the first initialization; later runs reuse the cached
            // manager.
            if (facebookManager == null)
            {
                facebookManager = FindObjectOfType<FacebookManager>();
            }

            // Deshabilitamos el boton de vincular Facebook si ya está logueado.
            withFbBtn.GetComponent<Button>().enabled = !Facebook.Unity.FB.IsLoggedIn;

            // Each += here is matched by a -= in CustomFinalize; without that pairing, the
            // handlers would keep firing after the screen closes and would stack up on each
            // reopen.
            facebookManager.FacebookLoggedIn += OnFacebookLoggedIn;

            LoginManager.Instance.LoggedOut += OnLoggedOut;
        }

        protected override void CustomFinalize()
        {
            facebookManager.FacebookLoggedIn -= OnFacebookLoggedIn;

            LoginManager.Instance.LoggedOut -= OnLoggedOut;
        }


        /// <summary>
        /// An empty or null image name falls back to the bundled HackerIcon. Otherwise the stored
        /// file name is appended to SFSManager.hackerImagesUrl (for example, base URL + "a.png")
        /// and fetched in a coroutine.
        /// </summary>
        public void DownloadHackerImage()
        {
            if (string.IsNullOrEmpty(UserManager.Instance.Image))
            {
                PhotoHacker.sprite = Utils.AssetBundles.HackerIcon;
                PhotoHacker.gameObject.SetActive(true);
            }
            else
            {
                StartCoroutine(ImageDown(SFSManager.hackerImagesUrl + UserManager.Instance.Image));
            }
        }

        /// <summary>
        /// Each Sprite.Create covers the whole texture with its pivot at the centre. Two separate
        /// sprites are built, one for this screen's photo and one for the StaticBar photo.
        /// </summary>
        public void UpdateImage(Texture2D tex, string imgPath)
        {
            PhotoHacker.sprite = Sprite.Create(tex, new Rect(0.0f, 0.0f, tex.width, tex.height),new Vector2(0.5f,0.5f));
            StaticBar.Instance.hackerPhoto.sprite = Sprite.Create(tex, new Rect(0.0f, 0.0f, tex.width, tex.height), new Vector2(0.5f, 0.5f));
        }

        /// <summary>
        /// This uploads the file at imgPath to the connection's upload URI with a hacker context
        /// parameter. The result arrives in UploadFileCallback when the transfer completes.
        /// </summary>
        System.Collections.IEnumerator up(string imgPath)
        {
            System.Net.WebClient wc = new System.Net.WebClient();
            wc.UploadFileCompleted += new System.Net.UploadFileCompletedEventHandler(UploadFileCallback);
            Uri alo = new Uri(Connection.HttpUploadURI + "&__context=hacker");
            wc.UploadFileAsync(alo, imgPath);
            yield return wc;
            Debug.Log(wc);
        }

        /// <summary>
        /// After a successful, non-cancelled upload, a user_search is sent so that the server's
        /// stored image name for this user ends up in UserManager.Instance.Image.
        /// </summary>
        void UploadFileCallback(object sender, System.Net.UploadFileCompletedEventArgs e)
        {
            string returnData = System.Text.Encoding.UTF8.GetString(e.Result);
            Console.WriteLine(returnData);
            if (e.Error != null || e.Cancelled)
            {
            }
            else
            {
                RequestImage();
            }
        }

        /// <summary>
        /// Yielding the WWW suspends the coroutine until the download ends. Both branches leave the
        /// photo visible, using either the downloaded texture or the default icon.
        /// </summary>
        System.Collections.IEnumerator ImageDown(string url)
        {
            Debug.Log(url + "URL");
            WWW www = new WWW(url);
            yield return www;
            try
            {
                if (string.IsNullOrEmpty(www.error))
                {
                    PhotoHacker.sprite = Sprite.Create(www.texture, new Rect(0, 0, www.texture.width, www.texture.height), new Vector2(0.5f, 0.5f));
                    PhotoHacker.gameObject.SetActive(true);
                }
                else
                {
                    PhotoHacker.sprite = Utils.AssetBundles.HackerIcon;
                    PhotoHacker.gameObject.SetActive(true);
                }
            }
            catch (Exception e)
            {
                // Any exception from building the sprite is only logged, so the photo keeps
                // whatever state it had.
                Debug.Log(e.StackTrace);
            }
        }

        public void btn_Eliminar() {
            // Every button handler here logs the nickname and the facc_id user variable, so that
            // variable must exist on the current user.
            Analytics.CustomEvent("DeleteAccountButton", new Dictionary<string, object>
            {
                { "user_name",UserManager.Instance.Nickname },
                { "user_facc",Connection.MySelf.GetVariable("facc_id").GetIntValue() }
            });
            String[] a = { MLManager.GetString("cancel", false), MLManager.GetString("accept", false) };
            // The actions pair with labels by index: "cancel" maps to an empty delegate and
            // "accept" maps to RequestEliminar.
            UnityEngine.Events.UnityAction[] b = { delegate {  }, RequestEliminar };
            var popUp = new PopUp.Builder(PopUpType.TwoButtons, "EliminarCuenta")
                .SetMessage(MLManager.GetString("sureDelete", false))
                .SetButtons(a, b)
                .Build();
        }

        public void RequestEliminar()
        {
            Room room = Connection.GetRoomByName("Menu");
            ISFSObject parametros = new SFSObject();
            // The delete_account request has empty parameters and no room argument. Its answer is
            // handled in the delete_account case of OnExtensionResponse.
            ExtensionRequest request = new ExtensionRequest("delete_account", parametros);
            Connection.Send(request);
        }

        public void ChangePassBtn()
        {
            Analytics.CustomEvent("ChangePasswordButton", new Dictionary<string, object>
            {
                { "user_name",UserManager.Instance.Nickname },
                { "user_facc",Connection.MySelf.GetVariable("facc_id").GetIntValue() }
            });
            ScreenManager.Instance.GoToScreen(ScreenId.ChangePasswordScreen);
        }

        /// <summary>
        /// This searches by the nickname under key "ma", with "of" set to 0, scoped to the Menu
        /// room. The reply is scanned in the user_search case for an exact name match.
        /// </summary>
        public void RequestImage()
        {
            string un = UserManager.Instance.Nickname;
            Room room = Connection.GetRoomByName("Menu");
            ISFSObject parametros = new SFSObject();
            parametros.PutUtfString("ma", un);
            parametros.PutInt("of", 0);

            ExtensionRequest request = new ExtensionRequest("user_search", parametros, room);
            Connection.Send(request);
        }

        public void btn_LogOut()
        {
            Analytics.CustomEvent("LogOutButton", new Dictionary<string, object>
            {
                { "user_name",UserManager.Instance.Nickname },
                { "user_facc",Connection.MySelf.GetVariable("facc_id").GetIntValue() }
            });

            // When LoginManager raises LoggedOut, OnLoggedOut loads the Login scene.
            LoginManager.Instance.LogOut();
        }

        public void LinkWithFacebook()
        {
            Analytics.CustomEvent("LinkWithFacebookButton", new Dictionary<string, object>
            {
                { "user_name",UserManager.Instance.Nickname },
                { "user_facc",Connection.MySelf.GetVariable("facc_id").GetIntValue() }
            });

            // On success, FacebookManager raises FacebookLoggedIn, which leads to
            // OnFacebookLoggedIn and the link_facebook request.
            facebookManager.CallFBLogin();
        }

        public void SignUp()
        {
            // The static flag is set before the Login scene loads so that the next scene can read
            // it.
            Login.RegisterGuest = true;

            SceneManager.LoadScene("Login");
        }

        /// <summary>
        /// Everything that comes from the SFS server.
        /// </summary>
        /// <param name="evt"></param>
        public override void OnExtensionResponse(BaseEvent evt)
        {
            // The spinner is hidden for every extension response, whatever its command, including
            // the one shown by OnFacebookLoggedIn.
            ScreenManager.HideSpinner();

            try
            {
                // The base class handles the event first; any exception from it is caught below
                // along with the rest.
                base.OnExtensionResponse(evt);
                string cmd = (string)evt.Params["cmd"];
                ISFSObject objOut = (SFSObject)evt.Params["params"];

                switch (cmd)
                {
                    case "delete_account":
                        bool valido = objOut.GetBool("resp");

                        if (valido)
                        {
                            // A true "resp" logs the user out, which in turn raises LoggedOut and
                            // returns to the Login scene.
                            LoginManager.Instance.LogOut();
                        }
                        break;
                    case "user_search":
                        String miUsuario = UserManager.Instance.Nickname;

                        ISFSArray data = objOut.GetSFSArray("data");
						// The inner break leaves only the for loop once the first entry with an
						// exactly equal "un" (case-sensitive) is found. If nothing matches, Image
						// keeps its previous value.
						for (int i = 0; i < data.Size(); i++)
						{
							SFSObject user = (SFSObject)data.GetSFSObject(i);
                            Debug.Log(user.ToJson());
                            var playerName = user.GetUtfString("un");
                            if (miUsuario.Equals(playerName))
                            {
                                UserManager.Instance.Image = user.GetUtfString("ui");
                                break;
                            }  
						}
                        break;
                    case "link_facebook":
                        // On success the current Facebook token is saved in Utils.Settings for
                        // later sessions. On failure the Facebook session is closed so that the
                        // app is not left logged in to an unlinked account.
                        if (objOut.GetBool("resp"))
                        {
                            // Guardamos el token para la próxima ocasión.
                            Utils.Settings.accessToken = Facebook.Unity.AccessToken.CurrentAccessToken.TokenString;

                            var popUp = new PopUp.Builder(PopUpType.OneButton, "PopUp").SetMessage(MLManager.GetString("linkFacebookSuccessful", false))
                                                                                        .SetButton(MLManager.GetString("accept", false))
                                                                                        .SetDismissible(true)
                                                                                        .Build();
                        }
                        else
                        {
                            Facebook.Unity.FB.LogOut();

                            var popUp = new PopUp.Builder(PopUpType.OneButton, "PopUp").SetMessage(MLManager.GetString("linkFacebookError", false))
                                                                                        .SetButton(MLManager.GetString("accept", false))
                                                                                        .SetDismissible(true)
                                                                                        .Build();
                        }
                        break;
                    default:
                        break;
                }
            }
            catch (Exception e)
            {
                // Malformed or missing parameters are logged here, not rethrown, so the screen
                // keeps running.
                Debug.Log("Exception handling response: " + e.Message + " >>> " + e.StackTrace);
            }
        }

        public void OnLoggedOut(object sender, EventArgs args)
        {
            SceneManager.LoadScene("Login");
        }

        public void OnFacebookLoggedIn(object sender, EventArgs e)
        {
            Debug.Log("Logged In, sending request to merge with Facebook.");

            // The spinner stays up until the link_facebook response arrives and
            // OnExtensionResponse hides it.
            ScreenManager.ShowSpinner();

            // Enviamos request al server para vincular la cuenta de Facebook con la del usuario actual.
            string token = Facebook.Unity.AccessToken.CurrentAccessToken.TokenString;
            ISFSObject parametros = new SFSObject();
            parametros.PutUtfString("accessToken", token);
            // This request goes out without a room argument, and the server's reply is handled in
            // the link_facebook case.
            Connection.Send(new ExtensionRequest("link_facebook", parametros));
        }
    }
}
