/*
 * Capture contracts: ICapture exposes a status and start, stop and cancel calls that return bool.
 * IVideoCapture adds completion callbacks that each take a file path, plus access to its encoder.
 * IRecorder is a separate contract whose result is read from GetRecordedAudio.
 */
namespace Evereal.VideoCapture
{
    public interface ICapture
    {
        CaptureStatus status { get; }
        bool StartCapture();
        bool StopCapture();
        bool CancelCapture();
    }

    public interface IRecorder
    {
        bool RecordStarted();
        bool StartRecord();
        bool StopRecord();
        bool CancelRecord();
        string GetRecordedAudio();
    }

    public interface IVideoCapture : ICapture
    {
        void OnEncoderComplete(string path);
        void OnMuxerComplete(string path);
        void OnTranscodeComplete(string path);
        EncoderBase GetEncoder();
    }
}
