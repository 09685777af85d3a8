/*
 * Drives the account, password and chat screens through their public button methods against the
 * test game server, then checks pop-ups, saved settings, the active scene and what the server
 * received. Each test first registers server answers with Game.Answer, then signs in with
 * Game.EnterMenu, so the handlers exist before the screen sends anything. Every UI action is
 * followed by Engine.Run so replies and screen changes get processed before the assertions. The
 * server, Utils.Settings and the manager singletons carry over from test to test, and tests run
 * one at a time.
 */
using System.Linq;
using Bravavia;
using Facebook.Unity;
using Sfs2X;
using Sfs2X.Core;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using Sfs2X.Util;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class AccountChatTests
    {
        /// <summary>
        /// Runs before every test, but Game.Start returns at once after the first run because the
        /// asset bundles stay loaded.
        /// </summary>
        public AccountChatTests()
        {
            Game.Start();
        }

        /// <summary>
        /// Three frames let the screen change finish before the current screen is cast; if another
        /// screen is showing, the cast throws.
        /// </summary>
        static T Show<T>(ScreenId id) where T : Bravavia.Screen
        {
            ScreenManager.Instance.GoToScreen(id);
            Engine.Run(3);
            return (T)ScreenManager.Instance.CurrentScreen;
        }

        [Fact]
        public void ChangePasswordChecksTheFormThenAsksTheServer()
        {
            // Stays null until the server gets a change_password request, so it shows whether the
            // form let a request through.
            ISFSObject asked = null;
            Game.Answer("change_password", p => { asked = p; return Game.Reply(true); });
            // EnterMenu creates this account with the password "secret" and signs in with it, so
            // "secret" is the correct old password below.
            Game.EnterMenu("changer");
            Show<MyAccounts>(ScreenId.MyAccount).ChangePassBtn();
            Engine.Run(3);
            var screen = (ChangePasswordScreen)ScreenManager.Instance.CurrentScreen;
            // Sets the three fields, submits the form and runs three frames so the check, any
            // request and its reply all complete.
            void Fill(string old, string pass, string repeat)
            {
                Game.Field<InputField>(screen, "oldPassIF").text = old;
                Game.Field<InputField>(screen, "newPassIF").text = pass;
                Game.Field<InputField>(screen, "repeateNewPassIF").text = repeat;
                screen.changePassOK();
                Engine.Run(3);
            }
            Fill("secret", "", "");
            Assert.Equal(MLManager.GetString("camponull"), Game.Message(Game.PopUp()));
            Fill("secret", "new1", "new2");
            Assert.Equal(MLManager.GetString("passwordnoigual"), Game.Message(Game.PopUp()));
            // A wrong old password is rejected before any request is sent: asked is still null
            // after this attempt.
            Fill("wrong", "new1", "new1");
            Assert.Null(asked);

            Fill("secret", "new1", "new1");
            // The server receives both passwords as MD5 hashes, the new one under "np" and the
            // current one under "cp". The saved settings then hold the new hash.
            Assert.Equal(PasswordUtil.MD5Password("new1"), asked.GetUtfString("np"));
            Assert.Equal(PasswordUtil.MD5Password("secret"), asked.GetUtfString("cp"));
            Assert.Equal(PasswordUtil.MD5Password("new1"), Utils.Settings.password);
            Assert.Equal(MLManager.GetString("PassOK"), Game.Message(Game.PopUp()));
            Assert.Equal(ScreenId.MyAccount, ScreenManager.Instance.CurrentScreen.Id);
        }

        [Fact]
        public void ChangedPasswordIsSavedForTheNextSignIn()
        {
            Game.Answer("change_password", p => Game.Reply(true));
            // The previous test changes its account's password away from "secret", so this test
            // signs in under another account name.
            Game.EnterMenu("renewer");
            Show<MyAccounts>(ScreenId.MyAccount).ChangePassBtn();
            Engine.Run(3);
            var screen = (ChangePasswordScreen)ScreenManager.Instance.CurrentScreen;
            Game.Field<InputField>(screen, "oldPassIF").text = "secret";
            Game.Field<InputField>(screen, "newPassIF").text = "fresh";
            Game.Field<InputField>(screen, "repeateNewPassIF").text = "fresh";
            screen.changePassOK();
            Engine.Run(3);
            // Game.Start deletes this settings file at the start of the run, so the hash found
            // here was written during this run.
            Assert.Contains(PasswordUtil.MD5Password("fresh"), System.IO.File.ReadAllText(System.IO.Path.Combine(Application.persistentDataPath, "UserSettings.dat")));
        }

        [Fact]
        public void AccountLinksFacebookFindsThePhotoAndDeletesTheAccount()
        {
            Game.Answer("link_facebook", p => Game.Reply(p.GetUtfString("accessToken") == "token-fb7"));
            // Returns two users. Only the second one's "un" matches the "ma" value in the request,
            // so the account must pick "me.png" and skip the first entry.
            Game.Answer("user_search", p => Game.Reply(true, ("data", Game.Array(Game.Reply(true, ("un", "other"), ("ui", "x.png")), Game.Reply(true, ("un", p.GetUtfString("ma")), ("ui", "me.png"))))));
            Game.Answer("delete_account", p => Game.Reply(true));
            Game.EnterMenu("leaver");
            var account = Show<MyAccounts>(ScreenId.MyAccount);
            // A signed-in account hides the sign-up button. The guest in the next test sees it.
            Assert.False(account.transform.Find("signUpButton").gameObject.activeSelf);

            // Logs out of any earlier Facebook session first, so the link uses the fb7 login set
            // up on the next line.
            FB.LogOut();
            FB.SetNextLogin("fb7");
            account.LinkWithFacebook();
            Engine.Run(3);
            Assert.Equal("token-fb7", Utils.Settings.accessToken);
            Assert.Equal(MLManager.GetString("linkFacebookSuccessful"), Game.Message(Game.PopUp()));
            FB.LogOut();

            account.RequestImage();
            Engine.Run(3);
            Assert.Equal("me.png", UserManager.Instance.Image);

            account.btn_Eliminar();
            // The pop-up's second button confirms the deletion. Five frames cover the server reply
            // and the change to the Login scene.
            Game.Buttons(Game.PopUp())[1].onClick.Invoke();
            Engine.Run(5);
            Assert.Equal("Login", Game.Scene);
            Assert.Null(Utils.Settings.username);
        }

        [Fact]
        public void GuestGoesToSignUpAndPlayerLogsOut()
        {
            // With no account name, EnterMenu signs in as a guest through SignUpLater.
            Game.EnterMenu();
            var account = Show<MyAccounts>(ScreenId.MyAccount);
            Assert.True(account.transform.Find("signUpButton").gameObject.activeSelf);
            account.SignUp();
            Engine.Run(3);
            Assert.Equal("Login", Game.Scene);
            Assert.False(Object.FindObjectOfType<Login>().transform.Find("LoginToggle").gameObject.activeSelf);
            Assert.Null(LoginManager.Instance.Connection);

            Game.EnterMenu("quitter");
            Show<MyAccounts>(ScreenId.MyAccount).btn_LogOut();
            Engine.Run(5);
            Assert.Equal("Login", Game.Scene);
            // After logging out, TryLogIn returns false because there are no saved credentials to
            // sign in with.
            Assert.False(LoginManager.Instance.TryLogIn());
        }

        [Fact]
        public void ChatShowsRoomMessagesTheFactionRoomReportsAndTheLog()
        {
            Game.Server.AddExtensionHandler("chat_room", (user, p, room) =>
            {
                // Puts the user in a "chat_" plus faction room, creating it on the first request
                // and reusing it after that.
                var chatRoom = Game.Server.GetRoomByName("chat_" + p.GetUtfString("faction")) ?? Game.Server.CreateRoom(new RoomSettings("chat_" + p.GetUtfString("faction")));
                Game.Server.JoinRoom(user, chatRoom);
            });
            ISFSObject reported = null;
            Game.Answer("report", p => { reported = p; return Game.Reply(true); });
            Game.EnterMenu("talker", "Owls");
            Chat chat = Chat.Instance;
            Assert.True(chat.transform.Find("chatButton1").GetComponent<Button>().interactable);

            // A second client plays another player on the same server and joins the Menu room.
            // ProcessEvents dispatches its queued events, which runs the listener that fills
            // heard.
            var other = new SmartFox();
            string heard = null;
            other.AddEventListener(SFSEvent.PUBLIC_MESSAGE, e => heard = (string)e.Params["message"]);
            other.Connect(Bravavia.Serializable.JsonAssets.Settings.host, Bravavia.Serializable.JsonAssets.Settings.port);
            other.Send(new LoginRequest("", "", Bravavia.Serializable.JsonAssets.Settings.zone));
            other.Send(new JoinRoomRequest("Menu"));
            other.ProcessEvents();
            other.Send(new PublicMessageRequest("hello all", new SFSObject(), other.GetRoomByName("Menu")));
            Engine.Run(3);
            Transform general = chat.transform.Find("ChatContainer0");
            // Finds the row by its message text, then moves up to the parent row, which also holds
            // the sender's Name.
            GameObject message = general.GetComponentsInChildren<TextMeshProUGUI>().First(t => t.text == "hello all").transform.parent.gameObject;
            Assert.Equal(other.MySelf.Name, message.transform.Find("Name").GetComponent<Text>().text);

            chat.transform.Find("messageSend").GetComponent<TMP_InputField>().text = "hi back";
            chat.OnSendMessageButtonClick();
            other.ProcessEvents();
            Assert.Equal("hi back", heard);

            // Reporting the row's sender goes through a confirmation pop-up. The server then
            // receives the other client's name under "reported".
            chat.ReportUser(message);
            Game.Buttons(Game.PopUp())[1].onClick.Invoke();
            Engine.Run(3);
            Assert.Equal(other.MySelf.Name, reported.GetUtfString("reported"));
            Assert.Equal(MLManager.GetString("successfulReport"), Game.Message(Game.PopUp()));

            // A global_log message the server pushes without a request. Its entry with glid 3 and
            // sn "Tower" shows in the third container as globalLog3 with the name uppercased.
            // Inactive texts are searched too.
            Game.Server.Send("global_log", Game.Reply(true, ("data", Game.Array(Game.Reply(true, ("glid", 3), ("sn", "Tower"))))), Game.Server.GetUserByName("talker"));
            Engine.Run(3);
            Assert.Contains(chat.transform.Find("ChatContainer2").GetComponentsInChildren<TextMeshProUGUI>(true), t => t.text == MLManager.GetString("globalLog3", false, "TOWER"));
            // Disconnects the extra client so it is not left on the shared server for later tests.
            other.Disconnect();
        }
    }
}
