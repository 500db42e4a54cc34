/*
 * Shared capture constants: a live slice length, a mic interval and a last-video key.
 */
namespace Evereal.VideoCapture
{
    public static class Constants
    {
        public const int LIVE_VIDEO_SLICE_SECONDS = 6;
        public const int MIC_AUDIO_INTERVAL_SECONDS = 100;
        public const string LAST_VIDEO_FILE_KEY = "VIDEO_CAPTURE_LAST_VIDEO_FILE_KEY";
    }
}
