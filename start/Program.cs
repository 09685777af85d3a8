// The start: plays the engine's part and no more. It starts the game-server stand-in at the
// address that settings.json names, says which root objects each scene holds, loads "Splash"
// and runs frames until the game quits or the frame count given on the command line runs out.
using System;
using System.IO;
using System.Linq;
using Bravavia;
using Newtonsoft.Json;
using Sfs2X.Requests;
using Sfs2X.Server;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Start
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int frames = args.Length > 0 ? int.Parse(args[0]) : int.MaxValue;
            GameServer server = StartServer();
            Scenes.Register();
            SceneManager.sceneLoaded += (scene, mode) => Console.WriteLine("Scene loaded: " + scene.name);
            SceneManager.LoadScene("Splash");
            Engine.Run(frames, () => Application.isQuitting);
            server.Stop();
            return 0;
        }

        /// <summary>The game-server stand-in, on the host and port that settings.json in the jsons bundle names, with the Menu room.</summary>
        public static GameServer StartServer()
        {
            string bundle = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data", "AssetBundles", "jsons"));
            string settingsJson = bundle.Split("@@asset ").First(a => a.StartsWith("settings.json")).Substring("settings.json".Length);
            var settings = JsonConvert.DeserializeObject<Bravavia.Serializable.Settings>(settingsJson);
            GameServer server = GameServer.Start(settings.host, settings.port);
            // The zone's lobby room, which the login joins.
            server.CreateRoom(new RoomSettings("Menu"));
            return server;
        }
    }

    /// <summary>
    /// The scenes: the root objects each holds and the components they carry. The engine wires
    /// their serialized fields.
    /// </summary>
    public static class Scenes
    {
        public static void Register()
        {
            SceneManager.sceneLoaded += (scene, mode) => Build(scene.name);
        }

        static void Build(string scene)
        {
            new GameObject("Main Camera", typeof(Camera)).tag = "MainCamera";
            switch (scene)
            {
                case "Splash":
                    new GameObject("SFSManager", typeof(SFSManager), typeof(FacebookManager), typeof(LoginManager));
                    new GameObject("AssetBundlesLoader", typeof(AssetBundlesLoader), typeof(Splash));
                    break;
                case "ToMenu":
                    new GameObject("ToMainMenu", typeof(ToMainMenu));
                    break;
                case "Login":
                    new GameObject("Login", typeof(Login));
                    break;
            }
        }
    }
}
