// Stand-in for the Master Audio package (DarkTonic.MasterAudio), imported by the menu; nothing of
// it is called there.
namespace DarkTonic.MasterAudio
{
    public static class MasterAudio { }
}
