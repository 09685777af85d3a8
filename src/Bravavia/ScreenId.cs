/*
 * Each value names one Menu screen, and ScreenManager keys its screens by these ids.
 */
namespace Bravavia
{
    /// <summary>
    /// The screens of the Menu scene.
    /// </summary>
    public enum ScreenId
    {
        /// <summary>
        /// Add new ids at the end. Screen keeps its id as a serialized field, and Unity stores
        /// enums by number, so inserting a value would shift every later screen's id.
        /// </summary>
        Menu,
        MatchMenu,
        Matchmaking,
        SelectAvatar,
        SelectAbilities,
        Customize,
        CreatePrivateMatch,
        JoinPrivateMatch,
        PrivateMatchLobby,
        Conquest,
        ConquestMap,
        ConquestMatchLobby,
        ServerInfo,
        MyServers,
        MyServerEdit,
        MyServerMap,
        ViewServerLocationMap,
        MyFaction,
        FactionCreateJoin,
        SearchFaction,
        ShopArmor,
        ShopAvatars,
        ShopSoftware,
        ShopPremium,
        ShopWeapons,
        MyAccount,
        ChangePasswordScreen,
        Settings,
        ScreenCredits,
        Tutorial
    }
}
