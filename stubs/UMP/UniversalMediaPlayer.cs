// Stand-in for the Universal Media Player asset (UMP), which plays RTSP camera streams through its
// native VLC library. There is no RTSP decoding here: the player keeps its state (path, caching,
// playing, the objects it renders to) but plays nothing, so no frame ever arrives and the rendering
// objects' textures stay as they are (blank). The asset is not on this machine.
using UnityEngine;

namespace UMP
{
    public class UniversalMediaPlayer : MonoBehaviour
    {
        public string Path { get; set; } = "";
        /// <summary>Objects whose material the frames would be drawn into.</summary>
        public GameObject[] RenderingObjects { get; set; } = new GameObject[0];
        /// <summary>Network caching in milliseconds (the project's own setter for the desktop option).</summary>
        public int DesktopNetworkCaching { get; private set; } = 300;
        public bool IsPlaying { get; private set; }

        public void Change_desktopNetworkCaching(int milliseconds) => DesktopNetworkCaching = milliseconds;
        public void Play() { if (!string.IsNullOrEmpty(Path)) IsPlaying = true; }
        public void Release() => IsPlaying = false;
    }
}
