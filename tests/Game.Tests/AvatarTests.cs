using System.Linq;
using Bravavia;
using Sfs2X.Entities.Data;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class AvatarTests
    {
        public AvatarTests()
        {
            Game.Start();
        }

        static T Show<T>(ScreenId id) where T : Bravavia.Screen
        {
            ScreenManager.Instance.GoToScreen(id);
            Engine.Run(5);
            return (T)ScreenManager.Instance.CurrentScreen;
        }

        static void Pick(System.Action tab, int itemId)
        {
            tab();
            Engine.Run(10);
            Object.FindObjectsOfType<CustomizeBtn>().First(b => b.itemId == itemId).TouchBtn();
        }

        [Fact]
        public void CustomizeDressesThePreviewAndSendsTheChoicesOnBack()
        {
            ISFSObject sent = null;
            Game.Answer("avatar_update", p => { sent = p; return Game.Reply(true); });
            Game.EnterMenu();
            var customize = Show<CustomizeAvatar>(ScreenId.Customize);
            Avatar avatar = UserManager.Instance.CurrentAvatar;
            Animator preview = AvatarManager.Instance.Avatars[0].GetComponent<Animator>();

            Pick(customize.HeadButton, 1);
            Pick(customize.TorsoButton, 1);
            Pick(customize.ArmsButton, 1);
            Pick(customize.LegsButton, 1);
            Pick(customize.BodyColorButton, 2);
            Assert.Equal(new[] { 1, 1, 1, 1, 2 }, new[] { avatar.HeadArmorId, avatar.TorsoArmorId, avatar.ArmArmorId, avatar.FeetArmorId, avatar.BodyColorId });
            Assert.Subset(preview.Triggers, new System.Collections.Generic.HashSet<string> { "Head", "Chest", "Arms", "Legs" });
            Pick(customize.HeadButton, 0);
            Assert.Equal(0, avatar.HeadArmorId);

            BackButton.Instance.Back();
            Engine.Run(3);
            Assert.Equal(ScreenId.ConquestMap, ScreenManager.Instance.CurrentScreen.Id);
            Assert.Equal(new[] { 0, 1, 1, 1, 2, 1 }, new[] { "arC", "arT", "arB", "arP", "bc", "we" }.Select(sent.GetInt));
        }

        [Fact]
        public void AbilitiesFitTheComputingPowerAndAnErrorRestoresThem()
        {
            ISFSObject sent = null;
            Game.Answer("habilidades_update", p => { sent = p; return Game.Reply(false, ("er", 203)); });
            Game.EnterMenu();
            var abilities = Show<SelectAbilities>(ScreenId.SelectAbilities);
            Avatar avatar = UserManager.Instance.CurrentAvatar;
            Toggle activate = Game.Field<Toggle>(abilities, "activateToggle");
            void Set(Avatar.Ability ability, bool on)
            {
                abilities.UpdateDetailCanvas(ability);
                activate.isOn = on;
            }

            Set(avatar.Abilities[1], true);
            Assert.True(avatar.Abilities[1].IsActivated);
            Assert.Equal(0, UserManager.Instance.RemainingComputingPower);
            Set(avatar.PassiveAbilities[0], true);
            Assert.False(avatar.PassiveAbilities[0].IsActivated);
            Assert.False(activate.isOn);
            Set(avatar.Abilities[1], false);
            Set(avatar.PassiveAbilities[0], true);
            Assert.True(avatar.PassiveAbilities[0].IsActivated);

            BackButton.Instance.Back();
            Engine.Run(3);
            Assert.Equal(2, sent.GetSFSArray("habilidades").Size() + sent.GetSFSArray("habilidades_pasivas").Size());
            Assert.Equal(MLManager.GetString(203), Game.Message(Game.PopUp()));
            Assert.True(avatar.Abilities[0].IsActivated);
            Assert.False(avatar.PassiveAbilities[0].IsActivated);
            Assert.Equal(ScreenId.ConquestMap, ScreenManager.Instance.CurrentScreen.Id);
        }
    }
}
