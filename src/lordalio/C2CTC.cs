using System;

namespace lordalio
{
    /// <summary>
    /// Conversions of C-layout bytes to C# values.
    /// </summary>
    public static class C2CTC
    {
        /// <summary>
        /// The int at the start of the buffer, in the byte order BitConverter.GetBytes wrote it
        /// (the length prefix of each frame in a recorded frame file).
        /// </summary>
        public static int BitConvertToint32(byte[] buffer)
        {
            return BitConverter.ToInt32(buffer, 0);
        }
    }
}
