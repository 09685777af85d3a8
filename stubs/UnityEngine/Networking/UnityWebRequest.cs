// Stand-in for the Unity engine's web requests (UnityEngine.Networking), imported by the faction
// screens; nothing of it is called there.
namespace UnityEngine.Networking
{
    public class UnityWebRequest { }
}
