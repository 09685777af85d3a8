namespace Bravavia
{
    /// <summary>
    /// A server's status ("st"), as ServerInfo.ServerStatus numbers it: in battle, hacked, free.
    /// </summary>
    public static class Constants
    {
        public const int SERVER_ATTACKED = 1;
        public const int SERVER_OWN = 2;
        public const int SERVER_FREE = 3;
    }
}
