/*
 * Three structs convert between managed fields and the fixed-size native byte layouts of file
 * information structs. FromNative first checks that the caller's length covers the whole layout,
 * then reads each field at a fixed byte offset from the pointer. ToNativeBufferNew allocates a
 * zeroed _NativeBuffer of that same size and writes the fields back at the same offsets. The
 * caller owns each returned buffer and releases it with _NativeBuffer.Free.
 */
using System;

namespace CoveUnmanaged.NtTypes
{
    /// <summary>
    /// Parses and writes the four timestamps and the attributes.
    /// </summary>
    public struct FILE_BASIC_INFORMATION_MANAGED : IToNative, IFromNative
    {
        /// <summary>
        /// The four timestamps are copied as raw Int64 values, with no conversion to DateTime in
        /// either direction.
        /// </summary>
        public Int64 CreationTimeFileTime;
        public Int64 LastAccessTimeFileTime;
        public Int64 LastWriteTimeFileTime;
        public Int64 ChangeTimeFileTime;
        public FileAttributes FileAttributesValue;

        unsafe public void FromNative(void* ptr, uint length)
        {
            // 40 is four Int64 fields plus the 4-byte attributes and 4 bytes of padding. This size
            // is also the offset of the standard-info block inside FILE_ALL_INFORMATION.
            if (length < 40)
                throw new ArgumentOutOfRangeException("length", String.Format(
                    "Buffer length is {0}, but need at least {1}.", length, 40
                ));

            this.CreationTimeFileTime   = *(Int64*)((byte*)(ptr) +  0);
            this.LastAccessTimeFileTime = *(Int64*)((byte*)(ptr) +  8);
            this.LastWriteTimeFileTime  = *(Int64*)((byte*)(ptr) + 16);
            this.ChangeTimeFileTime     = *(Int64*)((byte*)(ptr) + 24);
            // The attributes are read as a uint at offset 32. Bytes 36 to 39 are the padding
            // counted in the 40 and are not read.
            this.FileAttributesValue    = (FileAttributes)(*(uint*)((byte*)(ptr) + 32));
        }

        unsafe public _NativeBuffer* ToNativeBufferNew()
        {
            // The buffer comes from AllocZeroed, so the padding bytes 36 to 39 are zero in the
            // written struct.
            _NativeBuffer* buffer = _NativeBuffer.New(40);
            void* ptr = _NativeBuffer.Data(buffer);

            *(Int64*)((byte*)(ptr) +  0) = this.CreationTimeFileTime;
            *(Int64*)((byte*)(ptr) +  8) = this.LastAccessTimeFileTime;
            *(Int64*)((byte*)(ptr) + 16) = this.LastWriteTimeFileTime;
            *(Int64*)((byte*)(ptr) + 24) = this.ChangeTimeFileTime;
            *(uint*)((byte*)(ptr) + 32)  = (uint)this.FileAttributesValue;
            return buffer;
        }
    }

    /// <summary>
    /// Reads the priority hint as a 32-bit value and casts it to IoPriority.
    /// </summary>
    public struct FILE_IO_PRIORITY_HINT_INFORMATION_MANAGED : IToNative, IFromNative
    {
        public IoPriority PriorityHint;

        unsafe public void FromNative(void* ptr, uint length)
        {
            if (length < 4)
                throw new ArgumentOutOfRangeException("length", String.Format(
                    "Buffer length is {0}, but need at least {1}.", length, 4
                ));

            // The enum cast does no range check, so a value outside IoPriority's named members is
            // kept as it is.
            this.PriorityHint = (IoPriority)(*(uint*)((byte*)(ptr) +  0));
        }

        unsafe public _NativeBuffer* ToNativeBufferNew()
        {
            // Data already returns a byte pointer, so the offset is added to it without a further
            // cast.
            _NativeBuffer* buffer = _NativeBuffer.New(4);
            *(uint*)(_NativeBuffer.Data(buffer) + 0) = (uint)this.PriorityHint;
            return buffer;
        }
    }

    /// <summary>
    /// Reads the current byte offset, 8 bytes.
    /// </summary>
    public struct FILE_POSITION_INFORMATION_MANAGED : IToNative, IFromNative
    {
        public Int64 CurrentByteOffset;

        unsafe public void FromNative(void* ptr, uint length)
        {
            if (length < 8)
                throw new ArgumentOutOfRangeException("length", String.Format(
                    "Buffer length is {0}, but need at least {1}.", length, 8
                ));

            this.CurrentByteOffset = *(Int64*)((byte*) (ptr) + 0);
        }

        /// <summary>
        /// The buffer is exactly 8 bytes, the one signed offset, which is written back unchanged.
        /// </summary>
        unsafe public _NativeBuffer* ToNativeBufferNew()
        {
            _NativeBuffer* buffer = _NativeBuffer.New(8);
            *(Int64*)(_NativeBuffer.Data(buffer) + 0) = this.CurrentByteOffset;
            return buffer;
        }
    }
}
