namespace Bravavia
{
    /// <summary>
    /// The pop-up layouts; PopUp.Builder picks the prefab for each.
    /// </summary>
    public enum PopUpType
    {
        NoButton,
        OneButton,
        TwoButtons,
        ThreeButtons,
        FourButtons,
        ListContainer,
        Details,
        SmithMessage,
        OneInputFieldTwoButtons,
        TwoButtonsTitle
    }
}
