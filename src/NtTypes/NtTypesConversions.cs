using System;

namespace CoveUnmanaged.NtTypes
{
    /// <summary>
    /// Writes the delete flag, 1 byte.
    /// </summary>
    public partial struct FILE_DISPOSITION_INFORMATION_MANAGED
    {
        unsafe public _NativeBuffer* ToNativeBufferNew()
        {
            _NativeBuffer* buffer = _NativeBuffer.New(1);
            *(byte*)(_NativeBuffer.Data(buffer) + 0) = (byte)(this.DeleteFile ? 1 : 0);
            return buffer;
        }
    }

    /// <summary>
    /// Writes the new end of file, 8 bytes.
    /// </summary>
    public partial struct FILE_END_OF_FILE_INFORMATION_MANAGED
    {
        unsafe public _NativeBuffer* ToNativeBufferNew()
        {
            _NativeBuffer* buffer = _NativeBuffer.New(8);
            *(Int64*)(_NativeBuffer.Data(buffer) + 0) = this.EndOfFile;
            return buffer;
        }
    }

    /// <summary>
    /// A link has the rename layout, so it is written as one.
    /// </summary>
    public partial struct FILE_LINK_INFORMATION_MANAGED
    {
        unsafe public _NativeBuffer* ToNativeBufferNew()
        {
            FILE_RENAME_INFORMATION_MANAGED rename = new FILE_RENAME_INFORMATION_MANAGED();
            rename.ReplaceIfExists = this.ReplaceIfExists;
            rename.RootDirectory = this.RootDirectory;
            rename.FileName = this.FileName;
            return rename.ToNativeBufferNew();
        }
    }

    /// <summary>
    /// The name length in bytes at 0, then the UTF-16 name at 4.
    /// </summary>
    public partial struct FILE_NAME_INFORMATION_MANAGED
    {
        unsafe public void FromNative(void* ptr, uint length)
        {
            // 6 is the 4-byte length plus one name character.
            if (length < 6)
                throw new ArgumentOutOfRangeException("length", String.Format(
                    "Buffer length is {0}, but need at least {1}.", length, 6
                ));

            uint fileNameLength = *(uint *)((byte*)(ptr) + 0);
            if (fileNameLength > 0)
                this.FileName = new String((char*)((byte*)(ptr) + 4), 0, (int)(fileNameLength >> 1));
        }

        unsafe public _NativeBuffer* ToNativeBufferNew()
        {
            _NativeBuffer* buffer = _NativeBuffer.New(4 + (uint)this.FileName.Length * 2);
            void* ptr = _NativeBuffer.Data(buffer);

            *(uint*)((byte*)(ptr) + 0) = (uint)this.FileName.Length * 2;
            fixed (char* name = this.FileName)
                Buffer.MemoryCopy(name, (byte*)(ptr) + 4, this.FileName.Length * 2, this.FileName.Length * 2);
            return buffer;
        }
    }

    /// <summary>
    /// ReplaceIfExists byte at 0, RootDirectory handle at 8 (zero when none), the name length in
    /// bytes at 16 and the UTF-16 name at 20.
    /// </summary>
    public partial struct FILE_RENAME_INFORMATION_MANAGED
    {
        unsafe public _NativeBuffer* ToNativeBufferNew()
        {
            _NativeBuffer* buffer = _NativeBuffer.New(20 + (uint)this.FileName.Length * 2);
            void* ptr = _NativeBuffer.Data(buffer);

            *(byte*)((byte*)(ptr) + 0)    = (byte)(this.ReplaceIfExists ? 1 : 0);
            *(IntPtr*)((byte*)(ptr) + 8)  = this.RootDirectory == null ? IntPtr.Zero : this.RootDirectory.DangerousGetHandle();
            *(uint*)((byte*)(ptr) + 16)   = (uint)this.FileName.Length * 2;
            fixed (char* name = this.FileName)
                Buffer.MemoryCopy(name, (byte*)(ptr) + 20, this.FileName.Length * 2, this.FileName.Length * 2);
            return buffer;
        }
    }

    /// <summary>
    /// Parses one FILE_STREAM_INFORMATION entry; FILE_STREAMS_INFORMATION_MANAGED walks the chain.
    /// </summary>
    public partial struct FILE_STREAM_INFORMATION_MANAGED
    {
        unsafe public void FromNative(void* ptr, uint length)
        {
            // 26 is the 24-byte header plus one name character.
            if (length < 26)
                throw new ArgumentOutOfRangeException("length", String.Format(
                    "Buffer length is {0}, but need at least {1}.", length, 26
                ));

            this.NextEntryOffset      = *(uint *)((byte*)(ptr) +  0);
            this.StreamSize           = *(Int64*)((byte*)(ptr) +  8);
            this.StreamAllocationSize = *(Int64*)((byte*)(ptr) + 16);

            // The caller reuses one struct for the whole chain, so an empty name is set too.
            uint streamNameLength = *(uint *)((byte*)(ptr) + 4);
            this.StreamName = streamNameLength > 0 ? new String((char*)((byte*)(ptr) + 24), 0, (int)(streamNameLength >> 1)) : null;
        }
    }

    /// <summary>
    /// Writes the valid data length, 8 bytes.
    /// </summary>
    public partial struct FILE_VALID_DATA_LENGTH_INFORMATION_MANAGED
    {
        unsafe public _NativeBuffer* ToNativeBufferNew()
        {
            _NativeBuffer* buffer = _NativeBuffer.New(8);
            *(Int64*)(_NativeBuffer.Data(buffer) + 0) = this.ValidDataLength;
            return buffer;
        }
    }
}
