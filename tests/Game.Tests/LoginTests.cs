/*
 * Tests the Login scene against the test game server: sign-up checks, password and
 * saved-credential sign-in, guest play, Facebook sign-in, password reset and log-out. The
 * constructor restores a login handler that hands out the starter data, because other tests
 * replace Server.LoginHandler. Each test fills the scene's input fields by name, calls the scene's
 * button methods, runs frames and checks the pop-up text, the scene and the LoginManager state.
 * Event handlers added to the long-lived LoginManager are removed in finally blocks, so they do
 * not fire in later tests.
 */
using System;
using System.Linq;
using Bravavia;
using Facebook.Unity;
using Sfs2X.Entities.Data;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class LoginTests
    {
        /// <summary>
        /// Static, so it keeps counting across tests and each NewAccount name is new on the shared
        /// server. AddAccount must return true.
        /// </summary>
        static int accounts;

        static string NewAccount()
        {
            string name = "player" + ++accounts;
            Assert.True(Game.Server.AddAccount(name, "secret"));
            return name;
        }

        static void SignIn(Login login, string user, string password)
        {
            Game.Field<InputField>(login, "UsernameInputField").text = user;
            Game.Field<InputField>(login, "PasswordInputField").text = password;
            login.SignIn();
            Engine.Run(5);
        }

        public LoginTests()
        {
            Game.Start();
            // Returning null accepts the login. A returned string rejects it, as the Facebook
            // test's handler shows.
            Game.Server.LoginHandler = (name, password, inData, outData) => { Game.GiveStarterData(outData); return null; };
        }

        [Fact]
        public void SignUpChecksTheFormThenMakesTheAccount()
        {
            Login login = Game.OpenLogin();
            Game.Field<InputField>(login, "SignUpUsernameInputField").text = "newcomer";
            Game.Field<InputField>(login, "SignUpPasswordInputField").text = "pw1";
            Game.Field<InputField>(login, "SignUpEmailInputField").text = "new@example.com";
            login.SignUp();
            // The confirm field is still empty, so the form is rejected before any frame runs.
            Assert.Equal(MLManager.GetString("camponull"), Game.Message(Game.PopUp()));

            Game.Field<InputField>(login, "SignUpConfirmInputField").text = "pw2";
            login.SignUp();
            Engine.Run(5);
            Assert.Equal(MLManager.GetString("passwordnoigual"), Game.Message(Game.PopUp()));
            // A mismatched confirmation is rejected without opening a connection.
            Assert.Null(LoginManager.Instance.Connection);

            Game.Field<InputField>(login, "SignUpConfirmInputField").text = "pw1";
            login.SignUp();
            Engine.Run(5);
            Assert.Equal(MLManager.GetString("successUser"), Game.Message(Game.PopUp()));
            // A successful sign-up clears the form.
            Assert.Equal("", Game.Field<InputField>(login, "SignUpUsernameInputField").text);

            login.SignUp();
            Game.Field<InputField>(login, "SignUpUsernameInputField").text = "newcomer";
            Game.Field<InputField>(login, "SignUpPasswordInputField").text = "pw1";
            Game.Field<InputField>(login, "SignUpConfirmInputField").text = "pw1";
            Game.Field<InputField>(login, "SignUpEmailInputField").text = "new@example.com";
            login.SignUp();
            Engine.Run(5);
            // Registering the same name a second time fails with a message containing "taken".
            Assert.Contains("taken", Game.Message(Game.PopUp()));
        }

        [Fact]
        public void SignInGoesToTheMenuWithThePlayersData()
        {
            string user = NewAccount();
            Login login = Game.OpenLogin();
            int completed = 0;
            // Counts Completed events; it stays 0 for the wrong password and becomes 1 for the
            // right one.
            EventHandler onCompleted = (s, e) => completed++;
            LoginManager.Instance.Completed += onCompleted;
            try
            {
                SignIn(login, user, "wrong");
                // A wrong password shows the message for code 3.
                Assert.Equal(MLManager.GetString(3), Game.Message(Game.PopUp()));
                Assert.Equal(0, completed);

                SignIn(login, user, "secret");
                Assert.Equal(1, completed);
                Assert.Equal("Menu", Game.Scene);
                Assert.Equal(user, UserManager.Instance.Nickname);
                Assert.Equal(500, UserManager.Instance.Virtcoins);
                Assert.Equal(AvatarType.Striker, UserManager.Instance.CurrentAvatar.Type);
                // After signing in, the connection has joined the Menu room.
                Assert.Equal("Menu", LoginManager.Instance.Connection.LastJoinedRoom.Name);
            }
            finally
            {
                LoginManager.Instance.Completed -= onCompleted;
            }
        }

        [Fact]
        public void SavedCredentialsSignInByThemselves()
        {
            string user = NewAccount();
            SignIn(Game.OpenLogin(), user, "secret");
            Assert.Equal("Menu", Game.Scene);

            // Keeping the saved credentials makes the new Login scene sign in by itself.
            Game.OpenLogin(keepCredentials: true);
            Engine.Run(5);
            Assert.Equal("Menu", Game.Scene);
            Assert.Equal(user, UserManager.Instance.Nickname);
        }

        [Fact]
        public void GuestPlaysWithoutAnAccount()
        {
            Game.OpenLogin().SignUpLater();
            Engine.Run(5);
            Assert.Equal("Menu", Game.Scene);
            Assert.StartsWith("Guest#", UserManager.Instance.Nickname);
            Assert.Equal(LoginType.Guest, LoginManager.Instance.LoginType);
        }

        [Fact]
        public void FacebookSignInAsksForANameTheFirstTime()
        {
            var facebookNames = new System.Collections.Generic.Dictionary<string, string>();
            // Maps each Facebook token to a player name. An unknown token arriving with a "Guest#"
            // name is rejected with errorCode 2. Otherwise the name is stored and sent back under
            // NewLoginName, so later sign-ins use it.
            Game.Server.LoginHandler = (name, password, inData, outData) =>
            {
                string token = inData.GetUtfString("accessToken");
                if (!facebookNames.ContainsKey(token))
                {
                    if (name.StartsWith("Guest#")) { outData.PutInt("errorCode", 2); return "No account for this Facebook user"; }
                    facebookNames[token] = name;
                }
                outData.PutUtfString(Sfs2X.Server.GameServer.NewLoginName, facebookNames[token]);
                Game.GiveStarterData(outData);
                return null;
            };
            // With no Facebook login available, signing in leaves the player on the Login scene.
            FB.LogOut();
            Login login = Game.OpenLogin();
            login.SignInWithFacebook();
            Engine.Run(5);
            Assert.Equal("Login", Game.Scene);

            // The first sign-in with this token is rejected, and the scene asks for a name. Its
            // second button submits the name, and that sign-in reaches the Menu.
            FB.SetNextLogin("fb42");
            login.SignInWithFacebook();
            Engine.Run(5);
            PopUp askName = Game.PopUp();
            Assert.Equal("Login", Game.Scene);
            askName.GetInputField(0).text = "facebooker";
            Game.Buttons(askName)[1].onClick.Invoke();
            Engine.Run(5);
            Assert.Equal("Menu", Game.Scene);
            Assert.Equal("facebooker", UserManager.Instance.Nickname);

            // The token is already mapped, so a new Login scene goes straight to the Menu under
            // the stored name.
            Game.OpenLogin().SignInWithFacebook();
            Engine.Run(5);
            Assert.Equal("Menu", Game.Scene);
            Assert.Equal("facebooker", UserManager.Instance.Nickname);
            // Logs out of Facebook so later tests start with no Facebook session.
            FB.LogOut();
        }

        [Fact]
        public void PasswordResetAsksForTheUsernameAndShowsTheResult()
        {
            string user = NewAccount();
            Login login = Game.OpenLogin();
            // An existing user gets the recovery message, while an unknown name gets the message
            // for code 2.
            foreach (var (name, expected) in new[] { (user, MLManager.GetString("recoverypass")), ("nobody", MLManager.GetString(2)) })
            {
                login.ResetPassword();
                PopUp ask = Game.PopUp();
                ask.GetInputField(0).text = name;
                Game.Buttons(ask)[1].onClick.Invoke();
                Engine.Run(5);
                Assert.Equal(expected, Game.Message(Game.PopUp()));
            }
        }

        [Fact]
        public void LogOutForgetsTheCredentials()
        {
            string user = NewAccount();
            SignIn(Game.OpenLogin(), user, "secret");
            bool loggedOut = false;
            EventHandler onLoggedOut = (s, e) => loggedOut = true;
            // Removed in finally so the handler does not stay on LoginManager for later tests.
            LoginManager.Instance.LoggedOut += onLoggedOut;
            try
            {
                LoginManager.Instance.LogOut();
                Engine.Run(3);
                Assert.True(loggedOut);
                // Logging out clears the saved username and drops the connection, and TryLogIn
                // then has nothing to sign in with.
                Assert.Null(Utils.Settings.username);
                Assert.Null(LoginManager.Instance.Connection);
                Assert.False(LoginManager.Instance.TryLogIn());
            }
            finally
            {
                LoginManager.Instance.LoggedOut -= onLoggedOut;
            }
        }
    }
}
