using System.IO;
using System.Linq;
using Bravavia;
using Sfs2X.Entities.Data;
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

        public static T Field<T>(MonoBehaviour owner, string name) where T : Component
        {
            return owner.transform.Find(name).GetComponent<T>();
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

        /// <summary>What the game server's login hands out: a Striker with no items and 500 virtcoins.</summary>
        public static void GiveStarterData(ISFSObject outData)
        {
            ISFSObject avatar = new SFSObject();
            avatar.PutInt("id", 1);
            avatar.PutInt("ta", (int)AvatarType.Striker);
            avatar.PutInt("ni", 1);
            avatar.PutBool("ac", true);
            foreach (string items in new[] { "consumibles", "habilidades", "habilidades_pasivas", "armaduras", "weapons" })
                avatar.PutSFSArray(items, new SFSArray());
            ISFSArray avatars = new SFSArray();
            avatars.AddSFSObject(avatar);
            outData.PutSFSArray("avatars", avatars);
            outData.PutLong("vc", 500);
        }
    }
}
