/*
 * Serializable setting, status and error enums for video capture and encoding. Every member has an
 * explicit value, so stored numbers keep their meaning only while these values stay unchanged.
 * Names such as _1 or _360 start with an underscore because C# identifiers cannot begin with a
 * digit.
 */
using System;

namespace Evereal.VideoCapture
{
    [Serializable]
    public enum AntiAliasingSetting
    {
        /// <summary>
        /// Values are indices, not sample counts: _8 is stored as 3 and _4 as 2.
        /// </summary>
        _1 = 0,
        _2 = 1,
        _4 = 2,
        _8 = 3
    }

    [Serializable]
    public enum CaptureErrorCode
    {
        /// <summary>
        /// These codes share some names with EncoderErrorCode but not their numbers:
        /// INVALID_STREAM_URI is 9 here and 6 there. A cast between the two enums therefore gives
        /// the wrong member, so map them by name.
        /// </summary>
        FFMPEG_NOT_FOUND = 0,
        VIDEO_AUDIO_MUX_START_FAILED = 1,
        CAPTURE_CAMERA_NOT_FOUND = 2,
        CAPTURE_ALREADY_IN_PROGRESS = 3,
        VIDEO_CAPTURE_START_FAILED = 4,
        AUDIO_CAPTURE_START_FAILED = 5,
        INPUT_TEXTURE_NOT_FOUND = 6,
        SCREENSHOT_START_FAILED = 7,
        SCREENSHOT_ALREADY_IN_PROGRESS = 8,
        INVALID_STREAM_URI = 9,
        SEQUENCE_ENCODE_START_FAILED = 10
    }

    [Serializable]
    public enum CaptureMode
    {
        REGULAR = 0,
        _360 = 1
    }

    [Serializable]
    public enum CaptureSource
    {
        CAMERA = 0,
        SCREEN = 1,
        RENDERTEXTURE = 2
    }

    [Serializable]
    public enum CaptureStatus
    {
        READY = 0,
        STARTED = 1,
        STOPPED = 2,
        PENDING = 3
    }

    [Serializable]
    public enum CaptureType
    {
        VOD = 0,
        LIVE = 1
    }

    [Serializable]
    public enum CubemapFaceSize
    {
        /// <summary>
        /// The stored value is an index: _4096 is 3, not 4096.
        /// </summary>
        _512 = 0,
        _1024 = 1,
        _2048 = 2,
        _4096 = 3,
        _8192 = 4
    }

    [Serializable]
    public enum EncoderCaptureType
    {
        /// <summary>
        /// VOD and LIVE have the same numbers as in CaptureType, so casting a CaptureType value
        /// here keeps its meaning; SCREENSHOT = 2 has no counterpart there.
        /// </summary>
        VOD = 0,
        LIVE = 1,
        SCREENSHOT = 2
    }

    [Serializable]
    public enum EncoderErrorCode
    {
        /// <summary>
        /// CAPTURE_ALREADY_IN_PROGRESS is 9 here but 3 in CaptureErrorCode.
        /// </summary>
        UNSUPPORTED_SPEC = 0,
        VOD_FAILED_TO_START = 1,
        AUD_FAILED_TO_START = 2,
        LIVE_FAILED_TO_START = 3,
        PREVIEW_FAILED_TO_START = 4,
        SCREENSHOT_FAILED_TO_START = 5,
        INVALID_STREAM_URI = 6,
        TEXTURE_ENCODE_FAILED = 7,
        SCREENSHOT_FAILED = 8,
        CAPTURE_ALREADY_IN_PROGRESS = 9,
        MUXING_FAILED_TO_START = 10,
        MUXING_FAILED = 11,
        TRANSCODE_FAILED_TO_START = 12,
        TRANSCODE_FAILED = 13,
        CAMERA_SET_FAILED = 14,
        MIC_DEVICE_NOT_FOUND = 15
    }

    [Serializable]
    public enum EncoderPreset
    {
        H264_MP4 = 0,
        H264_LOSSLESS_MP4 = 1,
        H265_MP4 = 2,
        FFV1_MKV = 3,
        VP8_WEBM = 4,
        VP9_WEBM = 5
    }

    [Serializable]
    public enum GraphicsCard
    {
        NVIDIA = 0,
        AMD = 1,
        UNSUPPORTED_DEVICE = 2
    }

    [Serializable]
    public enum ImageFormat
    {
        PNG = 0,
        JPEG = 1
    }

    [Serializable]
    public enum ProjectionType
    {
        NONE = 0,
        EQUIRECT = 1,
        CUBEMAP = 2
    }

    [Serializable]
    public enum ResolutionPreset
    {
        /// <summary>
        /// CUSTOM is 0, and the other names read width x height; for example _1920x1080 is stored
        /// as 3.
        /// </summary>
        CUSTOM = 0,
        _720x480 = 1,
        _1280x720 = 2,
        _1920x1080 = 3,
        _2048x1024 = 4,
        _2560x1280 = 5,
        _2560x1440 = 6,
        _3840x1920 = 7,
        _3840x2160 = 8,
        _4096x2048 = 9,
        _4096x2160 = 10,
        _7680x3840 = 11,
        _7680x4320 = 12,
        _15360x8640 = 13,
        _16384x8192 = 14
    }

    [Serializable]
    public enum StereoMode
    {
        NONE = 0,
        TOP_BOTTOM = 1,
        LEFT_RIGHT = 2
    }

    [Serializable]
    public enum VRDeviceType
    {
        UNKNOWN = 0,
        OCULUS_RIFT = 1,
        HTC_VIVE = 2
    }
}
