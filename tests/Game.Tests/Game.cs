using System.IO;
using Bravavia;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>
    /// Starts the game as the start program does, once per test run: the Splash scene loads the
    /// asset bundles and goes on through ToMenu to Login.
    /// </summary>
    public static class Game
    {
        public static void Start()
        {
            if (AssetBundlesLoader.AssetBundlesLoaded) return;
            File.Delete(Path.Combine(Application.persistentDataPath, "UserSettings.dat"));
            Engine.Reset();
            global::Start.Scenes.Register();
            SceneManager.LoadScene("Splash");
            Assert.True(Engine.Run(1000, () => SceneManager.GetActiveScene().name == "Login"));
        }
    }
}
