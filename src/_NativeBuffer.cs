using System.Runtime.InteropServices;

namespace CoveUnmanaged
{
    /// <summary>
    /// One unmanaged allocation: this 8-byte header, then the Length bytes of a native
    /// information struct. Whoever gets it from ToNativeBufferNew frees it with Free.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 8)]
    public unsafe struct _NativeBuffer
    {
        public uint Length;

        /// <summary>
        /// Allocates a zeroed buffer for length bytes of native struct.
        /// </summary>
        public static _NativeBuffer* New(uint length)
        {
            _NativeBuffer* buffer = (_NativeBuffer*)NativeMemory.AllocZeroed((nuint)sizeof(_NativeBuffer) + length);
            buffer->Length = length;
            return buffer;
        }

        /// <summary>
        /// The native struct's bytes, right after the header.
        /// </summary>
        public static byte* Data(_NativeBuffer* buffer)
        {
            return (byte*)(buffer + 1);
        }

        public static void Free(_NativeBuffer* buffer)
        {
            NativeMemory.Free(buffer);
        }
    }
}
