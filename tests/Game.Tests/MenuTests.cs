/*
 * Checks the main menu and conquest map screen of the game client: menu buttons and back
 * navigation, the daily reward calendar, server pins that follow the device position, the map
 * legend, the tutorial slides and the settings screen. Each test starts the game and enters the
 * menu, answers server requests through Game.Answer where needed, steps the client with
 * Engine.Run, and reads private UI fields through Game.Field and Game.Private. The language test
 * puts English back in a finally block, so a failed assertion does not leave later tests reading
 * Spanish text.
 */
using System.Linq;
using Bravavia;
using GoShared;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using Xunit;

namespace Game.Tests
{
    public class MenuTests
    {
        public MenuTests()
        {
            Game.Start();
        }

        static ScreenId Current { get { return ScreenManager.Instance.CurrentScreen.Id; } }

        /// <summary>
        /// Presses a button, lets the client run a few steps for the screen change, then checks
        /// which screen is now current.
        /// </summary>
        static void Open(System.Action press, ScreenId expected)
        {
            press();
            Engine.Run(3);
            Assert.Equal(expected, Current);
        }

        [Fact]
        public void MenuButtonsOpenTheirScreensAndBackReturns()
        {
            NewMenu menu = Game.EnterMenu();
            Assert.Equal(ScreenId.ConquestMap, Current);
            Assert.Equal(MLManager.GetString("menuButton1"), Game.Field<Text>(menu, "battleText").text);

            // Each button is followed by back, so every screen is checked as reached from the map,
            // and back must always return to the map.
            Open(menu.SettingsButton, ScreenId.Settings);
            Open(BackButton.Instance.Back, ScreenId.ConquestMap);
            Open(menu.CuentaButton, ScreenId.MyAccount);
            Open(BackButton.Instance.Back, ScreenId.ConquestMap);
            Open(menu.FactionsButtons, ScreenId.FactionCreateJoin);
            Open(BackButton.Instance.Back, ScreenId.ConquestMap);
            Open(menu.AvatarButton, ScreenId.SelectAvatar);
            Open(BackButton.Instance.Back, ScreenId.ConquestMap);
            Open(menu.ServersButton, ScreenId.MyServers);
            Open(BackButton.Instance.Back, ScreenId.ConquestMap);
            Open(menu.ShopButton, ScreenId.ShopArmor);
            Open(BackButton.Instance.Back, ScreenId.ConquestMap);
        }

        [Fact]
        public void DailyRewardIsShownThenGranted()
        {
            ISFSObject Day(int day, int type, int amount) => Game.Reply(true, ("day", day), ("type", type), ("amount", amount));
            // Three calendar days with day 2 current; day 3 grants type 2, the other two type 1
            // virtcoins.
            Game.Answer("daily_reward", p => Game.Reply(true, ("day", 2), ("dailyRewards", Game.Array(Day(1, 1, 100), Day(2, 1, 200), Day(3, 2, 1)))));
            Game.Answer("consume_reward", p => Game.Reply(true, ("dailyRewards", Game.Array(Day(2, 1, 200)))));
            // The private static dailyReward flag is cleared so entering the menu shows the
            // calendar; being static, it keeps its value between tests in the same process.
            typeof(NewMenu).GetField("dailyReward", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).SetValue(null, false);

            Game.EnterMenu();
            PopUp calendar = Game.PopUp();
            Assert.Equal(3, calendar.GetComponentInChildren<HorizontalLayoutGroup>().transform.childCount);
            // Only the third day, the one after the current day 2, shows its padlock.
            Assert.True(calendar.transform.Find("Container/List/Content").GetChild(2).Find("padlock").gameObject.activeSelf);

            Game.Buttons(calendar)[0].onClick.Invoke();
            Engine.Run(3);
            // Claiming consumes day 2's reward of 200 virtcoins of type 1, so the player's
            // starting 500 becomes 700.
            Assert.Equal(700, UserManager.Instance.Virtcoins);
            Assert.Equal(MLManager.GetString("dailyRewardsVirtcoinsMessage"), Game.Message(Game.PopUp()));

            User me = Game.Server.GetUserByName(UserManager.Instance.Nickname);
            // Rewards can also arrive unrequested: type 2 grants consumable 4 by "cons_id", type 3
            // armour 4 by "armo_id".
            Game.Server.Send("consume_reward", Game.Reply(true, ("dailyRewards", Game.Array(Game.Reply(true, ("type", 2), ("cons_id", 4))))), me);
            Game.Server.Send("consume_reward", Game.Reply(true, ("dailyRewards", Game.Array(Game.Reply(true, ("type", 3), ("armo_id", 4))))), me);
            Engine.Run(3);
            Assert.Contains(UserManager.Instance.CurrentAvatar.Consumables, c => c.Id == 4);
            // Granting armour 4 must leave four armour pieces with that id on the current avatar.
            Assert.Equal(4, UserManager.Instance.CurrentAvatar.ArmorPieces.Count(a => a.ArmorId == 4));
        }

        [Fact]
        public void MapShowsServerPinsAndFollowsTheDevice()
        {
            int requests = 0;
            Game.Answer("map_servers", p =>
            {
                requests++;
                double lat = p.GetDouble("lat"), lon = p.GetDouble("lon");
                // Each server is placed at the requested position, shifted north by dLat degrees,
                // so North lies 0.001 degrees north of the player and South 0.002 degrees south.
                ISFSObject Server(int sid, string name, double dLat) => Game.Reply(false, ("sid", sid), ("sn", name), ("st", Constants.SERVER_FREE), ("ot", "hacker"), ("on", "nobody"),
                    ("si", "none"), ("sbl", 1), ("stl", 1), ("mp", 3), ("scp", 10L), ("svcph", 100L), ("slat", lat + dLat), ("slon", lon));
                return Game.Reply(true, ("ts", 0), ("data", Game.Array(Server(1, "North", 0.001), Server(2, "South", -0.002))));
            });
            NewMenu menu = Game.EnterMenu();
            InfoPin[] pins = Object.FindObjectsOfType<InfoPin>();
            Assert.Equal(new[] { "North", "South" }, pins.Select(p => p.Data.GetUtfString("sn")).OrderBy(n => n));
            InfoPin north = pins.First(p => p.Id == 1);
            // 0.001 degrees of latitude is about 111 metres, so North's pin must lie about that
            // far along z from the player.
            Assert.InRange(north.transform.position.z, 100, 125);

            north.InfoPinTouch();
            // Touching a pin fills the server info panel, showing the name upper-cased.
            Assert.Equal("NORTH", Game.Field<Text>(Game.Field<ServerInfo>(menu, "serverInfo"), "serverNameText").text);

            LocationManager location = Object.FindObjectOfType<BravaviaGOMap>().locationManager;
            int before = requests;
            // A move of 0.00005 degrees, about 5.5 metres, must not request the server list again.
            location.SetLocation(new Coordinates(location.currentLocation.latitude + 0.00005, location.currentLocation.longitude, 0));
            Engine.Run(2);
            Assert.Equal(before, requests);
            // A move of 0.001 degrees, about 111 metres, must request it exactly once more.
            location.SetLocation(new Coordinates(location.currentLocation.latitude + 0.001, location.currentLocation.longitude, 0));
            Engine.Run(2);
            Assert.Equal(before + 1, requests);
        }

        [Fact]
        public void TheInfoButtonShowsTheMapLegend()
        {
            NewMenu menu = Game.EnterMenu();
            GameObject legend = Game.Private<Image>(menu, "infoContainer").gameObject;
            bool shown = legend.activeSelf;
            // The info button flips the legend's visibility whatever its starting state.
            Game.Field<Button>(menu, "infoButton").onClick.Invoke();
            Assert.Equal(!shown, legend.activeSelf);
            // The legend must list the free, conquered, enemy and premium entries in that order,
            // each text being "icon " before the localized label; true also counts rows that are
            // inactive.
            Assert.Equal(new[] { "freeServer", "conqueredServer", "enemyServer", "premiumServer" }.Select(key => "icon " + MLManager.GetString(key)),
                legend.GetComponentsInChildren<TextPic>(true).Select(row => row.text));
        }

        [Fact]
        public void TheMapAvatarFollowsTheDevice()
        {
            Game.EnterMenu();
            Transform avatar = Object.FindObjectOfType<BravaviaMoveAvatar>().transform;
            LocationManager location = Object.FindObjectOfType<BravaviaGOMap>().locationManager;
            location.SetLocation(new Coordinates(location.currentLocation.latitude + 0.001, location.currentLocation.longitude, 0));
            Engine.Run(2);
            // The avatar must move about 111 metres north for 0.001 degrees of latitude, and keep
            // x at 0 to three decimals because longitude does not change.
            Assert.InRange(avatar.position.z, 110, 112);
            Assert.Equal(0, avatar.position.x, 3);
        }

        [Fact]
        public void SettingsTutorialButtonShowsThePlayersSlideAndBackReturns()
        {
            NewMenu menu = Game.EnterMenu();
            Open(menu.SettingsButton, ScreenId.Settings);
            Open(Game.Field<Button>(ScreenManager.Instance.CurrentScreen, "tutorialButton").onClick.Invoke, ScreenId.Tutorial);
            GameObject[] slides = Game.Private<GameObject[]>(ScreenManager.Instance.CurrentScreen, "slides");
            // The tutorial opened from settings shows only the third of its four slides.
            Assert.Equal(new[] { false, false, true, false }, slides.Select(slide => slide.activeSelf));
            Open(BackButton.Instance.Back, ScreenId.Settings);
        }

        [Fact]
        public void SettingsSetTheMixerSaveAndChangeTheLanguage()
        {
            NewMenu menu = Game.EnterMenu();
            Open(menu.SettingsButton, ScreenId.Settings);
            var settings = (Bravavia.Settings)ScreenManager.Instance.CurrentScreen;
            Game.Field<Slider>(settings, "musicVolume").value = 0.5f;
            // The slider value and SetMusicLvl are set separately, since setting the value in code
            // alone is not relied on to apply the level.
            settings.SetMusicLvl(0.5f);
            Game.Private<AudioMixerGroup>(settings, "Music").audioMixer.GetFloat("MusicVol", out float music);
            // The mixer holds the level in decibels, 20 times log10 of the slider value, so 0.5
            // gives about -6.02.
            Assert.Equal(20 * Mathf.Log10(0.5f), music, 3);
            // Flipping the saved auto zoom value guarantees a change that must still be saved once
            // settings close.
            Game.Field<Toggle>(settings, "autoZoon").isOn = !Utils.Settings.autoZoon;
            bool zoom = Game.Field<Toggle>(settings, "autoZoon").isOn;

            Open(settings.ShowCredits, ScreenId.ScreenCredits);
            // The credits screen hides the static bar, and movePages must switch to the second
            // page.
            Assert.False(StaticBar.Instance.gameObject.activeSelf);
            var credits = (ScreenCredits)ScreenManager.Instance.CurrentScreen;
            credits.movePages();
            Assert.True(credits.transform.Find("secondScreen").gameObject.activeSelf);
            Open(BackButton.Instance.Back, ScreenId.Settings);
            Open(BackButton.Instance.Back, ScreenId.ConquestMap);
            // Leaving settings must have saved both the toggled auto zoom and the music volume.
            Assert.Equal(zoom, Utils.Settings.autoZoon);
            Assert.Equal(0.5f, Utils.Settings.musicVol);

            Open(menu.SettingsButton, ScreenId.Settings);
            settings = (Bravavia.Settings)ScreenManager.Instance.CurrentScreen;
            try
            {
                Game.Field<Dropdown>(settings, "languages").value = Bravavia.Serializable.JsonAssets.Settings.languages.IndexOf("Spanish");
                settings.ChangeLanguageValue();
                Engine.Run(5);
                // Picking Spanish must retranslate the menu that is already built.
                Assert.Equal("Mapa", Game.Field<Text>(NewMenu.Instance, "battleText").text);
            }
            finally
            {
                // Resetting both the saved language and the active one keeps later tests in
                // English even when the assertion above fails.
                Utils.Settings.language = null;
                MLManager.ChangeLanguage("English");
            }
            // The saved volume must be applied again when the login screen and the menu are built
            // anew.
            Game.Private<AudioMixerGroup>(Game.OpenLogin(), "Music").audioMixer.GetFloat("MusicVol", out music);
            Assert.Equal(20 * Mathf.Log10(0.5f), music, 3);
            Game.Private<AudioMixerGroup>(Game.EnterMenu(), "Music").audioMixer.GetFloat("MusicVol", out music);
            Assert.Equal(20 * Mathf.Log10(0.5f), music, 3);
        }
    }
}
