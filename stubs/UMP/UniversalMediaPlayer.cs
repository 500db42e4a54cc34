// Stand-in for the Universal Media Player asset (UMP), which plays RTSP camera streams through its
// native VLC library. There is no RTSP decoding here: the player keeps its state (path, caching,
// playing, the objects it renders to) but plays no stream, so no frame arrives from a network link
// and the rendering objects' textures stay as they are (blank). A path to a local PNG file stands in
// for a camera: playing it draws that picture as the frame into the rendering objects' material
// (_MainTex), as the asset draws its video texture. The asset is not on this machine.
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
        public void Play()
        {
            if (string.IsNullOrEmpty(Path)) return;
            IsPlaying = true;
            string file = Path.StartsWith("file://") ? new System.Uri(Path).LocalPath : Path;
            if (!System.IO.File.Exists(file)) return;
            var frame = new Texture2D(2, 2);
            if (!frame.LoadImage(System.IO.File.ReadAllBytes(file))) return;
            foreach (GameObject go in RenderingObjects)
                if (go != null && go.GetComponent<Renderer>() is Renderer r) r.material.mainTexture = frame;
        }
        public void Release() => IsPlaying = false;
    }
}
