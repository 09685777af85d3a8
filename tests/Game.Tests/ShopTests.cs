/*
 * Checks the in-game store screens: switching between tabs, buying armour, avatars and software
 * for virtcoins, premium products bought through a stub store, and rewarded videos. Purchases are
 * answered by Game.Answer handlers that capture the request sent, so each test can check both the
 * request's "iid" and "itid" values and the effect on the player's virtcoins and inventory. The
 * player starts each test with 500 virtcoins, which the arithmetic in the assertions builds on.
 */
using System.Collections;
using System.Linq;
using Bravavia;
using Bravavia.Serializable;
using Sfs2X.Entities.Data;
using Tapdaq;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class ShopTests
    {
        public ShopTests()
        {
            Game.Start();
        }

        static T Show<T>(ScreenId id, Hashtable args = null) where T : Bravavia.Screen
        {
            // The optional args go to the screen on opening; the premium shop reads its starting
            // tab from them.
            ScreenManager.Instance.GoToScreen(id, args);
            Engine.Run(5);
            return (T)ScreenManager.Instance.CurrentScreen;
        }

        static string Text(Component screen, string field)
        {
            return Game.Field<Text>(screen, field).text;
        }

        static void Buy(Component screen)
        {
            Game.Field<Button>(screen, "buyButton").onClick.Invoke();
            Engine.Run(5);
        }

        [Fact]
        public void StoreTabsSwitchBetweenTheShops()
        {
            Game.EnterMenu();
            NewMenu.Instance.ShopButton();
            Engine.Run(5);
            Toggle Tab(string name) => ScreenManager.Instance.CurrentScreen.transform.Find("StoreSelector/" + name).GetComponent<Toggle>();
            Assert.Equal(ScreenId.ShopArmor, ScreenManager.Instance.CurrentScreen.Id);

            // The weapons tab leads to the same ShopArmor screen as the armour tab.
            foreach (var (tab, id) in new[] { ("avatarsToggle", ScreenId.ShopAvatars), ("softwareToggle", ScreenId.ShopSoftware), ("premiumToggle", ScreenId.ShopPremium), ("armorToggle", ScreenId.ShopArmor), ("weaponsToggle", ScreenId.ShopArmor) })
            {
                Tab(tab).isOn = true;
                Engine.Run(3);
                Assert.Equal(id, ScreenManager.Instance.CurrentScreen.Id);
            }

            BackButton.Instance.Back();
            Engine.Run(3);
            // Back after the whole sequence lands on the premium shop with its tab selected.
            Assert.Equal(ScreenId.ShopPremium, ScreenManager.Instance.CurrentScreen.Id);
            Assert.True(Tab("premiumToggle").isOn);
        }

        [Fact]
        public void ArmourPickedByGroupAndColourIsWornByThePreviewAndBought()
        {
            ISFSObject sent = null;
            Game.Answer("store_buy_item", p => { sent = p; return Game.Reply(true); });
            Game.EnterMenu();
            NewMenu.Instance.ShopButton();
            Engine.Run(5);
            var shop = (ShopArmor)ScreenManager.Instance.CurrentScreen;
            Transform head = AvatarManager.Instance.Avatars[0].transform.Find("head");

            Assert.Equal("Basic", shop.GetComponentsInChildren<ArmorGroupItem>().Single().Group);
            // Selecting colour item 2 must immediately put armour 2's colour on the preview
            // avatar's head.
            shop.GetComponentsInChildren<ArmorColorItem>().Single(x => x.Data.id == 2).GetComponent<Toggle>().isOn = true;
            Engine.Run(1);
            Assert.Equal((Color)JsonAssets.GetArmor(2).RGBAColor, head.GetComponentsInChildren<Renderer>().Single().material.GetColor("_Color"));
            Assert.Equal(("RED STRIKER", "200"), (Text(shop, "armorName"), Text(shop, "priceText")));

            Buy(shop);
            // Armour is sent with "itid" 2; avatars use 3, software 1 and premium products 4 in
            // these tests.
            Assert.Equal(new[] { 2, 2 }, new[] { sent.GetInt("iid"), sent.GetInt("itid") });
            // Armour 2 costs 200, so 500 becomes 300, and the purchase must give four armour
            // pieces with id 2.
            Assert.Equal(300, UserManager.Instance.Virtcoins);
            Assert.Equal(4, UserManager.Instance.CurrentAvatar.ArmorPieces.Count(x => x.ArmorId == 2));

            BackButton.Instance.Back();
            Engine.Run(3);
            // Leaving the shop must remove the previewed armour from the avatar.
            Assert.Empty(head.GetComponentsInChildren<Renderer>());
        }

        [Fact]
        public void AvatarDetailsShownAndTheBoughtAvatarJoinsThePlayers()
        {
            ISFSObject sent = null;
            Game.Answer("store_buy_item", p => { sent = p; return Game.Reply(true, ("avatar", Game.NewAvatar(2, AvatarType.Fixer, 2, false))); });
            Game.EnterMenu();
            var shop = Show<ShopAvatar>(ScreenId.ShopAvatars);
            var rows = shop.GetComponentsInChildren<AvatarListPrefab>();
            // The shop opens on the Striker at price 0.
            Assert.Equal(("STRIKER", "0"), (Text(shop, "avatarName"), Text(shop, "priceText")));

            rows.Single(x => x.type == AvatarType.Fixer).TouchBtn();
            Assert.Equal(("FIXER", "5000"), (Text(shop, "avatarName"), Text(shop, "priceText")));
            // Only the touched Fixer row, the second of three, shows its button highlight.
            Assert.Equal(new[] { 0f, 1f, 0f }, rows.Select(x => Game.Field<Image>(x, "img_Btn").color.a > 0 ? 1f : 0f));

            UserManager.Instance.Virtcoins = 6000;
            // With 6000 virtcoins and the Fixer costing 5000, the purchase leaves 1000, and the
            // avatar from the reply is added after the Striker.
            Buy(shop);
            Assert.Equal(new[] { 2, 3 }, new[] { sent.GetInt("iid"), sent.GetInt("itid") });
            Assert.Equal(1000, UserManager.Instance.Virtcoins);
            Assert.Equal(new[] { AvatarType.Striker, AvatarType.Fixer }, UserManager.Instance.Avatars.Select(x => x.Type));
        }

        [Fact]
        public void SoftwareDetailsShownAndBoughtOrRefusedByTheServer()
        {
            ISFSObject sent = null;
            // Item 1 is refused with error 219 and every other item succeeds.
            Game.Answer("store_buy_item", p => { sent = p; return p.GetInt("iid") == 1 ? Game.Reply(false, ("er", 219)) : Game.Reply(true); });
            Game.EnterMenu();
            var shop = Show<ShopSoftware>(ScreenId.ShopSoftware);
            Assert.Equal(("REPAIR", "Restores full health.", "1500"), (Text(shop, "softwareName"), Text(shop, "softwareDescription"), Text(shop, "priceText")));

            Buy(shop);
            Assert.Equal(MLManager.GetString(219), Game.Message(Game.PopUp()));
            // A refused purchase must leave the 500 virtcoins untouched.
            Assert.Equal(500, UserManager.Instance.Virtcoins);

            shop.GetComponentsInChildren<SoftwareItem>().Single(x => x.Data.id == 2).GetComponent<Toggle>().isOn = true;
            Assert.Equal(("STRENGTH BOOST", "500"), (Text(shop, "softwareName"), Text(shop, "priceText")));
            Buy(shop);
            Assert.Equal(new[] { 2, 1 }, new[] { sent.GetInt("iid"), sent.GetInt("itid") });
            // Strength boost costs 500, taking the player from 500 to 0 and adding one unit of
            // consumable 2.
            Assert.Equal(0, UserManager.Instance.Virtcoins);
            Assert.Equal(1, UserManager.Instance.CurrentAvatar.Consumables.Single(x => x.Id == 2).Amount);
        }

        [Fact]
        public void PremiumProductsListedWithPricesAndAPurchaseStaysUnpaid()
        {
            ISFSObject sent = null;
            Game.Answer("store_buy_item", p => { sent = p; return Game.Reply(true, ("vc", 1500L)); });
            // The store titles are stub metadata; the shop must drop the bracketed part, showing
            // "500 Virtcoins (Game)" as "500 Virtcoins " with the trailing space left.
            UnityPurchasing.SetStoreProduct("virtcoins_1", new ProductMetadata("$0.99", "500 Virtcoins (Game)", "", "USD", 0.99m));
            UnityPurchasing.SetStoreProduct("server_1", new ProductMetadata("$4.99", "Server", "", "USD", 4.99m));
            Game.EnterMenu();
            var shop = Show<ShopPremium>(ScreenId.ShopPremium, new Hashtable { { "tab", "servers" } });
            StoreItem Item() => shop.transform.Find("productList").GetComponentsInChildren<StoreItem>().Single();
            Assert.Equal(("Server", "$4.99"), (Text(Item(), "nameText"), Text(Item(), "priceText")));

            Game.Field<Toggle>(shop, "virtcoinsToggle").isOn = true;
            Engine.Run(1);
            Assert.Equal(("500 Virtcoins ", "$0.99"), (Text(Item(), "nameText"), Text(Item(), "priceText")));
            Game.Field<Button>(Item(), "buyButton").onClick.Invoke();
            Engine.Run(5);
            Assert.Equal(MLManager.GetString("purchaseFailed"), Game.Message(Game.PopUp()));
            // An unpaid store purchase must fail without sending anything to the game server.
            Assert.Null(sent);
            Assert.Equal(500, UserManager.Instance.Virtcoins);

            UnityPurchasing.SetNextPurchasePaid("virtcoins_1");
            Game.Field<Button>(Item(), "buyButton").onClick.Invoke();
            Engine.Run(5);
            Assert.Equal(new[] { 1, 4 }, new[] { sent.GetInt("iid"), sent.GetInt("itid") });
            Assert.Contains("virtcoins_1", sent.GetUtfString("receipt"));
            // The reply's "vc" of 1500 replaces the balance rather than adding to it, so 500
            // becomes 1500, not 2000.
            Assert.Equal(1500, UserManager.Instance.Virtcoins);
        }

        [Fact]
        public void RewardedVideoAddsVirtcoinsAndStartsTheCooldown()
        {
            // The "check_vc" reply is answered with no reward data; only "consume_vc" grants 50
            // virtcoins and sets 60 seconds left.
            Game.Answer("video_reward", p => p.GetText("action") == "consume_vc"
                ? Game.Reply(true, ("action", "consume_vc"), ("vire_quantity", 50), ("vire_type", "VC"), ("vire_secods_left", 60))
                : Game.Reply(true, ("action", "check_vc")));
            Game.EnterMenu();
            NewMenu.Instance.ShopButton();
            Engine.Run(5);
            var video = Game.Field<Button>(ScreenManager.Instance.CurrentScreen.GetComponentInChildren<StoreSelector>(), "videoRewardButton");

            AdManager.SetRewardedVideoReady("virtcoin_shop");
            video.onClick.Invoke();
            Engine.Run(5);
            // The watched video adds 50 to the starting 500, then disables the button and turns on
            // its fifth image.
            Assert.Equal(550, UserManager.Instance.Virtcoins);
            Assert.Equal(MLManager.GetString("videoRewardVC").ToUpper() + " 50 VC", Game.Message(Game.PopUp()));
            Assert.False(video.interactable);
            Assert.True(video.GetComponentsInChildren<Image>()[4].enabled);

            ScreenManager.Instance.GoToScreen(ScreenId.ShopSoftware);
            Engine.Run(3);
            ScreenManager.Instance.GoToScreen(ScreenId.ShopArmor);
            // The screen is left and reopened before the long run, which must outlast the 60
            // seconds the reply gave; the button must then be usable again with its normal text.
            Engine.Run(61 * 30);
            Assert.True(video.interactable);
            Assert.Equal(MLManager.GetString("txtWhatchVideo").ToUpper(), video.GetComponentInChildren<Text>().text);
        }
    }
}
