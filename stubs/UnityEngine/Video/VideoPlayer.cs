// Stand-in for the Unity engine's video player (UnityEngine.Video): nothing is shown; a video
// plays from Play until Stop.
namespace UnityEngine.Video
{
    public class VideoPlayer : Behaviour
    {
        public bool isPlaying { get; private set; }
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
    }
}
