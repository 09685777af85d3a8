/*
 * Runs every sign-in through LogIn, which sends the login at once on a connection that is open but
 * not logged in. Otherwise it stores the login and opens a new connection, and OnConnection sends
 * it. Sign-up and password reset reuse this path as an empty-credential guest login; OnLogin then
 * sends the stored extension request instead of loading the player. OnExtensionResponse or Fail
 * then closes the connection and raises SignedUp or PasswordResetRequested. A normal login fills
 * UserManager, raises SignedIn, joins the Menu room and raises Completed. Logging out wipes the
 * credentials that TryLogIn reuses.
 */
using System;
using UnityEngine;
using Facebook.Unity;
using Sfs2X.Core;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using Sfs2X.Util;
using Bravavia.Serializable;

namespace Bravavia
{
    /// <summary>
    /// Connects to the game server and logs into the zone: with a username and password, as a
    /// guest or with Facebook. It also signs up new accounts and asks for password resets, which
    /// the server's sign-up service answers once logged in as a guest. The credentials are kept in
    /// UserSettings, the password as its MD5, so that TryLogIn can sign in again by itself.
    /// </summary>
    public class LoginManager : SFSEventListener
    {
        /// <summary>
        /// OnExtensionResponse uses these to tell the service's replies from other extension
        /// responses, and to choose which event to raise.
        /// </summary>
        private const string SignUpCommand = "$SignUp.Submit";
        private const string RecoverCommand = "$SignUp.Recover";

        public static LoginManager Instance { get; private set; }

        public event EventHandler<LoginArgs> SignedIn;
        public event EventHandler<LoginArgs> SignedUp;
        public event EventHandler<LoginArgs> PasswordResetRequested;
        public event EventHandler Completed;
        public event EventHandler LoggedOut;

        public LoginType LoginType { get; private set; }

        // The login that is sent once connected, and the request sent once logged in as a guest
        // for the sign-up service; null when none is waiting.
        private LoginRequest pendingLogin;
        /// <summary>
        /// While this is set, login events belong to the service, not to a player sign-in;
        /// Disconnect clears it.
        /// </summary>
        private ExtensionRequest pendingService;
        /// <summary>
        /// Kept so Fail can name the command. Disconnect does not clear it, so it is read only
        /// while pendingService is set.
        /// </summary>
        private string pendingServiceCommand;

        void Awake()
        {
            // A second instance returns without registering listeners and leaves Instance on the
            // first.
            if (Instance != null && Instance != this) return;
            Instance = this;
            AddListeners();
        }

        void OnDestroy()
        {
            if (Instance == this) Instance = null;
        }

        public void SignIn(SignInCredentials credentials)
        {
            Utils.Settings.username = credentials.username;
            // A null password is hashed as an empty string. The hash, not the typed password, is
            // what LogIn sends and what TryLogIn resends later.
            Utils.Settings.password = PasswordUtil.MD5Password(credentials.password ?? string.Empty);
            Utils.Settings.Save();
            LoginType = LoginType.UserPassword;
            LogIn(credentials.username, Utils.Settings.password, new SFSObject());
        }

        /// <summary>
        /// Signs in with the saved credentials; false when there are none.
        /// </summary>
        public bool TryLogIn()
        {
            // After OnLogout both values are null, so this returns false until a sign-in or
            // sign-up saves them again.
            if (string.IsNullOrEmpty(Utils.Settings.username) || string.IsNullOrEmpty(Utils.Settings.password)) return false;
            LoginType = LoginType.UserPassword;
            LogIn(Utils.Settings.username, Utils.Settings.password, new SFSObject());
            return true;
        }

        public void SignInAsGuest()
        {
            LoginType = LoginType.Guest;
            LogIn(string.Empty, string.Empty, new SFSObject());
        }

        /// <summary>
        /// Logs into Facebook first when needed. The server answers error 2 when the Facebook user
        /// has no account yet; the username then given makes one.
        /// </summary>
        public void SignInWithFacebook(string username, bool registerGuest)
        {
            LoginType = LoginType.Facebook;
            if (FB.IsLoggedIn)
            {
                LogInWithFacebook(username, registerGuest);
                return;
            }
            FacebookManager facebook = GetComponent<FacebookManager>();
            // Declared first so each handler can unsubscribe both. Whichever fires first removes
            // the pair, so a later Facebook login does not log into the server again.
            EventHandler loggedIn = null, cancelled = null;
            loggedIn = (sender, args) =>
            {
                facebook.FacebookLoggedIn -= loggedIn;
                facebook.FacebookLoginCancelled -= cancelled;
                LogInWithFacebook(username, registerGuest);
            };
            cancelled = (sender, args) =>
            {
                facebook.FacebookLoggedIn -= loggedIn;
                facebook.FacebookLoginCancelled -= cancelled;
                // A cancelled Facebook login is reported as a failed sign-in with no server event.
                Raise(SignedIn, new LoginArgs(false));
            };
            facebook.FacebookLoggedIn += loggedIn;
            facebook.FacebookLoginCancelled += cancelled;
            facebook.CallFBLogin();
        }

        private void LogInWithFacebook(string username, bool registerGuest)
        {
            ISFSObject parameters = new SFSObject();
            // Needs a current Facebook access token, which both paths reach only after a Facebook
            // login. A null username is sent as empty.
            parameters.PutUtfString("accessToken", AccessToken.CurrentAccessToken.TokenString);
            parameters.PutBool("registerGuest", registerGuest);
            LogIn(username ?? string.Empty, string.Empty, parameters);
        }

        public void SignUp(SignUpCredentials credentials)
        {
            ISFSObject parameters = new SFSObject();
            parameters.PutUtfString("username", credentials.username);
            parameters.PutUtfString("password", credentials.password);
            parameters.PutUtfString("email", credentials.email);
            // Saved now, so that the login after a successful sign-up uses the new account.
            Utils.Settings.username = credentials.username;
            Utils.Settings.password = PasswordUtil.MD5Password(credentials.password);
            Utils.Settings.Save();
            // The account is created over a guest login, as UseService sets up.
            UseService(SignUpCommand, parameters);
        }

        public void ResetPassword(string username)
        {
            ISFSObject parameters = new SFSObject();
            parameters.PutUtfString("username", username);
            UseService(RecoverCommand, parameters);
        }

        public void LogOut()
        {
            // A set MySelf means a user is logged in, so the server's logout event later calls
            // OnLogout. Otherwise the local cleanup runs at once with a null event.
            if (Connection != null && Connection.IsConnected && Connection.MySelf != null)
            {
                Connection.Send(new LogoutRequest());
            }
            else
            {
                OnLogout(null);
            }
        }

        public void Disconnect()
        {
            // Clearing both keeps a later connection or login event from sending a stale request.
            pendingLogin = null;
            pendingService = null;
            SFSManager.Instance.Disconnect();
        }

        private void UseService(string cmd, ISFSObject parameters)
        {
            // The credentials are empty, so this is a guest login; OnLogin sends this request once
            // that login succeeds.
            pendingService = new ExtensionRequest(cmd, parameters);
            pendingServiceCommand = cmd;
            LogIn(string.Empty, string.Empty, new SFSObject());
        }

        private void LogIn(string username, string password, ISFSObject parameters)
        {
            LoginRequest request = new LoginRequest(username, password, JsonAssets.Settings.zone, parameters);
            // If the connection is open but not logged in, the login is sent at once. If it is not
            // connected or is already logged in, SFSManager.Connect drops the old connection and
            // opens a new one, and OnConnection sends the stored request.
            if (Connection != null && Connection.IsConnected && Connection.MySelf == null)
            {
                Connection.Send(request);
                return;
            }
            pendingLogin = request;
            SFSManager.Instance.Connect(ConnectionToListen);
        }

        public override void OnConnection(BaseEvent evt)
        {
            // Taken and cleared before success is checked, so a failed attempt leaves nothing for
            // a later connection to send.
            LoginRequest request = pendingLogin;
            pendingLogin = null;
            if ((bool)evt.Params["success"])
            {
                if (request != null) Connection.Send(request);
                return;
            }
            Debug.Log("Connection failed: " + evt.Params["errorMessage"]);
            Fail(evt.Params["errorMessage"] as string);
        }

        public override void OnConnectionLost(BaseEvent evt)
        {
            // A lost connection becomes a failure reply only while a service is pending; with
            // none, nothing is raised here.
            if (pendingService != null) Fail("Connection lost");
        }

        public override void OnLogin(BaseEvent evt)
        {
            // This is a guest session for the service: the player is not loaded and SignedIn is
            // not raised.
            if (pendingService != null)
            {
                Connection.Send(pendingService);
                return;
            }
            // Filled before SignedIn is raised, so its handlers already see the player's data.
            FillUser((ISFSObject)evt.Params["data"], (User)evt.Params["user"]);
            Raise(SignedIn, new LoginArgs(true, evt));
            Connection.Send(new JoinRoomRequest("Menu"));
            if (Completed != null) Completed(this, EventArgs.Empty);
        }

        public override void OnLoginError(BaseEvent evt)
        {
            // A refused guest login for the service is reported as that service's failure, not as
            // SignedIn.
            if (pendingService != null)
            {
                Fail((string)evt.Params["errorMessage"]);
                return;
            }
            Disconnect();
            Raise(SignedIn, new LoginArgs(false, evt));
        }

        public override void OnExtensionResponse(BaseEvent evt)
        {
            string cmd = (string)evt.Params["cmd"];
            if (cmd != SignUpCommand && cmd != RecoverCommand) return;
            pendingService = null;
            // The guest session only served the request.
            Disconnect();
            // For example, a sign-up reply with success false raises SignedUp with a failed
            // LoginArgs; the connection is closed either way.
            bool success = ((ISFSObject)evt.Params["params"]).GetBool("success");
            Raise(cmd == SignUpCommand ? SignedUp : PasswordResetRequested, new LoginArgs(success, evt));
        }

        public override void OnLogout(BaseEvent evt)
        {
            Utils.Settings.username = null;
            Utils.Settings.password = null;
            Utils.Settings.Save();
            if (FB.IsLoggedIn) FB.LogOut();
            UserManager.Clear();
            Disconnect();
            if (LoggedOut != null) LoggedOut(this, EventArgs.Empty);
        }

        // A failure before the server answered: sign-up and reset get a reply of their own form.
        private void Fail(string message)
        {
            // Read before Disconnect clears pendingService, since afterwards the service case
            // could no longer be recognised.
            string service = pendingService != null ? pendingServiceCommand : null;
            Disconnect();
            if (service == null)
            {
                Raise(SignedIn, new LoginArgs(false));
                return;
            }
            ISFSObject reply = new SFSObject();
            reply.PutBool("success", false);
            reply.PutUtfString("errorMessage", message);
            reply.PutInt("er", 1);
            // Shaped like a server reply, with cmd and params, so handlers read success and
            // errorMessage the same way in both cases.
            BaseEvent evt = new SFSEvent(SFSEvent.EXTENSION_RESPONSE, new System.Collections.Hashtable { { "cmd", service }, { "params", reply } });
            Raise(service == SignUpCommand ? SignedUp : PasswordResetRequested, new LoginArgs(false, evt));
        }

        /// <summary>
        /// The player's data from the login: nickname, virtcoins, faction, level, computing power,
        /// the tutorial flags and the avatars.
        /// </summary>
        private void FillUser(ISFSObject data, User user)
        {
            // Cleared first so no value from an earlier player remains.
            UserManager.Clear();
            UserManager manager = UserManager.Instance;
            // The nickname falls back to the server user's name when "un" is absent. Every other
            // key except avatars is read without a check.
            manager.Nickname = data.ContainsKey("un") ? data.GetUtfString("un") : user.Name;
            manager.Virtcoins = data.GetLong("vc");
            manager.FactionName = data.GetUtfString("fn");
            manager.FacctionXP = data.GetLong("fxp");
            manager.FacctionLevel = data.GetInt("fl");
            manager.Image = data.GetUtfString("ui");
            manager.Level = data.GetInt("ni");
            manager.MinLevel = data.GetInt("nm");
            manager.ComputingPower = data.GetInt("pc");
            manager.TournamenPoints = data.GetDouble("tp");
            manager.firstBattleDone = data.GetBool("fbd");
            manager.firstMarketDone = data.GetBool("fmd");
            manager.firstMapDone = data.GetBool("fmpd");
            manager.firstAvatarsDone = data.GetBool("fad");
            // The avatar list is optional; each entry is handed to Utils.Avatar.
            if (data.ContainsKey("avatars"))
            {
                foreach (ISFSObject avatar in data.GetSFSArray("avatars"))
                {
                    Utils.Avatar.AddAvatar(avatar);
                }
            }
        }

        private void Raise(EventHandler<LoginArgs> handler, LoginArgs args)
        {
            if (handler != null) handler(this, args);
        }
    }
}
