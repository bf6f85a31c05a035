/*
 * Decodes a 56-byte native network-open information record into managed fields, reading each value
 * at a fixed byte offset from the supplied pointer.
 */
using System;

namespace CoveUnmanaged.NtTypes
{
    public struct FILE_NETWORK_OPEN_INFORMATION_MANAGED : IFromNative
    {
        public Int64 CreationTimeFileTime;
        public Int64 LastAccessTimeFileTime;
        public Int64 LastWriteTimeFileTime;
        public Int64 ChangeTimeFileTime;
        public Int64 AllocationSize;
        public Int64 EndOfFile;
        public FileAttributes FileAttributes;

        unsafe public void FromNative(void* ptr, uint length)
        {
            // The last field, the 4-byte attributes at offset 48, ends at byte 52. The check
            // demands 56, the record's padded size, before any read happens.
            if (length < 56)
                throw new ArgumentOutOfRangeException("length", String.Format(
                    "Buffer length is {0}, but need at least {1}.", length, 56
                ));

            this.CreationTimeFileTime   = *(Int64*)((byte*)(ptr) + 0);
            this.LastAccessTimeFileTime = *(Int64*)((byte*)(ptr) + 8);
            this.LastWriteTimeFileTime  = *(Int64*)((byte*)(ptr) + 16);
            this.ChangeTimeFileTime     = *(Int64*)((byte*)(ptr) + 24);
            this.EndOfFile              = *(Int64*)((byte*)(ptr) + 40);
            this.AllocationSize         = *(Int64*)((byte*)(ptr) + 32);
            this.FileAttributes         = (FileAttributes)(*(uint*)((byte*)(ptr) + 48));
        }
    }
}
