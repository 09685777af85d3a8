namespace Bravavia
{
    /// <summary>
    /// Which game-server connection a listener follows; Main, the default, is the one the login
    /// opens.
    /// </summary>
    public enum SFSConnectionType
    {
        Main
    }
}
