/*
 * Thirteen encoder presets, numbered 0 to 12, covering H.264, HEVC, ProRes, VP8, VP9 and Hap
 * variants.
 */
namespace FFmpegOut
{
    public enum FFmpegPreset
    {
        H264Default = 0,
        H264Nvidia = 1,
        H264Lossless420 = 2,
        H264Lossless444 = 3,
        HevcDefault = 4,
        HevcNvidia = 5,
        ProRes422 = 6,
        ProRes4444 = 7,
        VP8Default = 8,
        VP9Default = 9,
        Hap = 10,
        HapAlpha = 11,
        HapQ = 12
    }
}
