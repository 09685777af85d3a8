using System.IO;
using System.Linq;
using Bravavia;
using Sfs2X.Entities.Data;
using Sfs2X.Entities.Variables;
using Sfs2X.Server;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>
    /// Starts the game as the start program does, once per test run: the game-server stand-in,
    /// then the Splash scene, which loads the asset bundles and goes on through ToMenu to Login.
    /// </summary>
    public static class Game
    {
        public static GameServer Server { get; private set; }

        public static void Start()
        {
            if (AssetBundlesLoader.AssetBundlesLoaded) return;
            File.Delete(Path.Combine(Application.persistentDataPath, "UserSettings.dat"));
            Server = global::Start.Program.StartServer();
            // As the game server does, each player gets its faction id, none here, and its current
            // avatar's type and level, the starter Striker's.
            Server.UserLoggedIn = user => Server.SetUserVariables(user, new SFSUserVariable("facc_id", 0),
                new SFSUserVariable("avatarType", (int)AvatarType.Striker), new SFSUserVariable("avatarLevel", 5));
            Engine.Reset();
            global::Start.Scenes.Register();
            SceneManager.LoadScene("Splash");
            Assert.True(Engine.Run(1000, () => Scene == "Login"));
        }

        public static string Scene { get { return SceneManager.GetActiveScene().name; } }

        /// <summary>A fresh Login scene, disconnected and with no saved credentials unless kept.</summary>
        public static Login OpenLogin(bool keepCredentials = false)
        {
            Start();
            LoginManager.Instance.Disconnect();
            if (!keepCredentials)
            {
                Utils.Settings.username = null;
                Utils.Settings.password = null;
            }
            SceneManager.LoadScene("Login");
            Engine.Run(2);
            return Object.FindObjectOfType<Login>();
        }

        /// <summary>
        /// Leaves the scene a test ended in for an empty one while still connected, so that its
        /// objects do not wake up disconnected in the next test, at normal speed as ToMenu sets it.
        /// </summary>
        public static void LeaveScene()
        {
            Time.timeScale = 1;
            SceneManager.LoadScene("Empty");
            Engine.Run(1);
        }

        public static T Field<T>(Component owner, string name) where T : Component
        {
            return owner.transform.Find(name).GetComponent<T>();
        }

        /// <summary>A private field's value, such as an asset the scene gave a component.</summary>
        public static T Private<T>(object owner, string name)
        {
            for (var type = owner.GetType(); type != null; type = type.BaseType)
            {
                var field = type.GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic);
                if (field != null) return (T)field.GetValue(owner);
            }
            throw new System.MissingFieldException(name);
        }

        /// <summary>Answers an extension command as the game server would.</summary>
        public static void Answer(string cmd, System.Func<ISFSObject, ISFSObject> reply)
        {
            Server.AddExtensionHandler(cmd, (user, data, room) => Server.Send(cmd, reply(data), user));
        }

        public static ISFSObject Reply(bool resp, params (string key, object value)[] values)
        {
            ISFSObject data = new SFSObject();
            data.PutBool("resp", resp);
            foreach (var (key, value) in values)
            {
                switch (value)
                {
                    case int i: data.PutInt(key, i); break;
                    case long l: data.PutLong(key, l); break;
                    case double d: data.PutDouble(key, d); break;
                    case bool b: data.PutBool(key, b); break;
                    case string str: data.PutUtfString(key, str); break;
                    case ISFSArray a: data.PutSFSArray(key, a); break;
                    case ISFSObject o: data.PutSFSObject(key, o); break;
                }
            }
            return data;
        }

        public static ISFSArray Array(params ISFSObject[] items)
        {
            ISFSArray array = new SFSArray();
            foreach (ISFSObject item in items) array.AddSFSObject(item);
            return array;
        }

        /// <summary>The newest pop-up on screen.</summary>
        public static PopUp PopUp()
        {
            return Object.FindObjectsOfType<PopUp>().LastOrDefault();
        }

        public static string Message(PopUp popUp)
        {
            return popUp.transform.Find("Container/Message").GetComponent<Text>().text;
        }

        public static Button[] Buttons(PopUp popUp)
        {
            return popUp.GetComponentsInChildren<Button>().Where(b => b.name != "Background").ToArray();
        }

        /// <summary>
        /// Signs in as a guest who has played the tutorial and opens the Menu scene on the map;
        /// handlers may be given to the server first, and more avatars after the starter one.
        /// </summary>
        public static NewMenu EnterMenu(string account = null, string faction = null, params ISFSObject[] avatars)
        {
            Server.LoginHandler = (name, password, inData, outData) =>
            {
                GiveStarterData(outData);
                foreach (ISFSObject avatar in avatars) outData.GetSFSArray("avatars").AddSFSObject(avatar);
                outData.PutBool("fbd", true);
                outData.PutBool("fmpd", true);
                if (faction != null) outData.PutUtfString("fn", faction);
                return null;
            };
            Login login = OpenLogin();
            if (account == null)
            {
                login.SignUpLater();
            }
            else
            {
                Server.AddAccount(account, "secret");
                Field<InputField>(login, "UsernameInputField").text = account;
                Field<InputField>(login, "PasswordInputField").text = "secret";
                login.SignIn();
            }
            Assert.True(Engine.Run(20, () => ScreenManager.Instance != null && ScreenManager.Instance.CurrentScreen != null));
            Engine.Run(3);
            return NewMenu.Instance;
        }

        /// <summary>
        /// What the game server's login hands out: 500 virtcoins, 10 computing power and a level 5
        /// Striker with its default weapon, two active abilities (the first one on), one passive,
        /// the armour set 1 and a heal.
        /// </summary>
        public static void GiveStarterData(ISFSObject outData)
        {
            outData.PutSFSArray("avatars", Array(NewAvatar(1, AvatarType.Striker, 1, true)));
            outData.PutLong("vc", 500);
            outData.PutInt("pc", 10);
        }

        public static ISFSObject NewAvatar(int id, AvatarType type, int weapon, bool current)
        {
            int first = 1 + 20 * ((int)type - 1);
            ISFSObject avatar = Reply(true, ("id", id), ("ta", (int)type), ("ni", 5), ("ac", current), ("we", weapon), ("bc", 1), ("no", type.ToString()));
            avatar.PutFloat("vi", 1000);
            avatar.PutSFSArray("consumibles", Array(Reply(true, ("cid", 1), ("ac", 1))));
            avatar.PutSFSArray("habilidades", Array(Reply(true, ("tiha_id", first), ("haav_actual", true)), Reply(true, ("tiha_id", first + 1), ("haav_actual", false))));
            avatar.PutSFSArray("habilidades_pasivas", Array(Reply(true, ("thpa_id", first), ("hapa_actual", false))));
            avatar.PutSFSArray("armaduras", Array(Enumerable.Range(1, 4).Select(piece => Reply(true, ("armo_id", (int)type), ("arpi_id", piece))).ToArray()));
            avatar.PutSFSArray("weapons", Array(Reply(true, ("weap_id", weapon))));
            return avatar;
        }
    }
}
