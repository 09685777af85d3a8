// Stand-in for the YouTube video player asset: the component that names the video its player
// plays.
using UnityEngine;

public class HighQualityPlayback : MonoBehaviour
{
    public string videoId;
}
