/*
 * Tests that run the game's start-up through Game.Start, then check the loaded asset bundles, the
 * chosen variant, asset lookups, the fallback rules for localized strings, and how pop-up buttons
 * behave. Each test calls Game.Start itself. The pop-up test runs Engine.Step before checking
 * whether a pop-up has been destroyed.
 */
using System.Linq;
using AssetBundles;
using Bravavia;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class StartTests
    {
        [Fact]
        public void SplashLoadsEveryBundleAndPicksAVariant()
        {
            Game.Start();

            // Every bundle listed in the manifest must be loaded, and the loader's progress must
            // reach its total.
            Assert.Equal(AssetBundleManager.AssetBundleManifestObject.GetAllAssetBundles().Length, AssetBundleManager.m_LoadedAssetBundles.Count);
            Assert.Equal(AssetBundlesLoader.Total, AssetBundlesLoader.Progress);
            Assert.Equal("fhd", AssetBundleManager.ActiveVariants[0]);
            Assert.Contains("\"port\": 9933", AssetBundlesManager.GetAsset<TextAsset>("jsons", "settings.json").text);
            // A missing asset in a known bundle and any asset in an unknown bundle both give null.
            Assert.Null(AssetBundlesManager.GetAsset<TextAsset>("jsons", "missing.json"));
            Assert.Null(AssetBundlesManager.GetAsset<Sprite>("no/such/bundle", "Button01"));
            Assert.NotNull(AssetBundlesManager.GetAsset<Sprite>("menu/sprites", "Button01"));
        }

        [Fact]
        public void GetStringFallsBackToEnglishThenDashes()
        {
            Game.Start();
            Assert.Equal("Accept", MLManager.GetString("accept"));
            // Passing true returns the upper-case form, so "Accept" becomes "ACCEPT".
            Assert.Equal("ACCEPT", MLManager.GetString("accept", true));
            Assert.Null(MLManager.GetString("noSuchKey"));
            Assert.Null(MLManager.GetString(""));

            // Under Spanish, "accept" still gives the English text, and an unknown key gives
            // dashes instead of null.
            Utils.Settings.language = "Spanish";
            try
            {
                Assert.Equal("Accept", MLManager.GetString("accept"));
                Assert.Equal("------", MLManager.GetString("noSuchKey"));
            }
            finally
            {
                // Resetting in finally keeps the language change from leaking into later tests
                // when an assert fails.
                Utils.Settings.language = null;
            }
        }

        [Fact]
        public void PopUpButtonsRunTheirActionsAndClose()
        {
            Game.Start();
            bool accepted = false, cancelled = false;
            GameObject popUp = new PopUp.Builder(PopUpType.TwoButtons, "Question")
                .SetMessage("Sure?")
                .SetButtons(new[] { "cancel", "accept" }, new UnityEngine.Events.UnityAction[] { () => cancelled = true, () => accepted = true })
                .Build();
            // The background also has a Button, so it is filtered out by name, leaving the
            // pop-up's own buttons in order.
            Button[] buttons = popUp.GetComponentsInChildren<Button>().Where(b => b.name != "Background").ToArray();
            Assert.Equal("ACCEPT", buttons[1].GetComponentInChildren<Text>().text);
            Assert.Equal("Sure?", popUp.transform.Find("Container/Message").GetComponent<Text>().text);

            buttons[1].onClick.Invoke();
            // The step runs before the destroyed pop-up is checked against null.
            Engine.Step();
            Assert.True(accepted);
            Assert.False(cancelled);
            Assert.True(popUp == null);

            GameObject dismissible = new PopUp.Builder(PopUpType.OneButton, "Info").SetDismissible().Build();
            GameObject fixedPopUp = new PopUp.Builder(PopUpType.OneButton, "Info").Build();
            // Both pop-ups get a background click, but only the dismissible one should close.
            dismissible.transform.Find("Background").GetComponent<Button>().onClick.Invoke();
            fixedPopUp.transform.Find("Background").GetComponent<Button>().onClick.Invoke();
            Engine.Step();
            Assert.True(dismissible == null);
            Assert.False(fixedPopUp == null);
        }
    }
}
