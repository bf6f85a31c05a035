/*
 * Decodes native directory-enumeration and file-index records into managed structs. Each record is
 * a set of fixed-offset fields, and most also carry a variable-length UTF-16 name. Every
 * FromNative first checks the buffer length against the fixed header plus one name character, then
 * copies fields by pointer arithmetic from the record start. Name lengths are stored in bytes and
 * halved to get character counts, so a 10-byte name becomes a 5-character string. NextOffset
 * exposes the byte distance to the next record in a chained buffer; the object-id and
 * reparse-point records report zero instead.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;

namespace CoveUnmanaged.NtTypes
{
    /// <summary>
    /// Mirrors the both-directory record: the common timestamps and sizes, an EA size, a short name
    /// of up to 12 UTF-16 characters held in a fixed 24-byte field at offset 70, and the long name
    /// starting at offset 94.
    /// </summary>
    public struct FILE_BOTH_DIR_INFORMATION_MANAGED : IFromNative, INextOffset
    {
        public uint NextEntryOffset;
        public uint FileIndex;
        public Int64 CreationTimeFileTime;
        public Int64 LastAccessTimeFileTime;
        public Int64 LastWriteTimeFileTime;
        public Int64 ChangeTimeFileTime;
        public Int64 EndOfFile;
        public Int64 AllocationSize;
        public FileAttributes FileAttributes;
        public uint EaSize;


        public String ShortName;
        public String FileName;


        /// <summary>
        /// Exposes NextEntryOffset through the shared interface; in the native chain a zero value
        /// marks the last record.
        /// </summary>
        public uint NextOffset { get { return this.NextEntryOffset; } }

        unsafe public void FromNative(void *ptr, uint length)
        {
            // 96 is the long-name offset 94 plus one two-byte character, the smallest record that
            // holds a non-empty name.
            if (length < 96)
                throw new ArgumentOutOfRangeException("length", String.Format(
                    "Buffer length is {0}, but need at least {1}.", length, 96
                ));

            this.NextEntryOffset     = *(uint *)((byte*)(ptr) +  0);
            this.FileIndex           = *(uint *)((byte*)(ptr) +  4);
            this.CreationTimeFileTime   = *(Int64*)((byte*)(ptr) +  8);
            this.LastAccessTimeFileTime = *(Int64*)((byte*)(ptr) + 16);
            this.LastWriteTimeFileTime  = *(Int64*)((byte*)(ptr) + 24);
            this.ChangeTimeFileTime  = *(Int64*)((byte*)(ptr) + 32);
            this.EndOfFile           = *(Int64*)((byte*)(ptr) + 40);
            this.AllocationSize      = *(Int64*)((byte*)(ptr) + 48);
            this.FileAttributes      = (FileAttributes)(*(uint *)((byte*)(ptr) + 56));
            this.EaSize              = *(uint *)((byte*)(ptr) + 64);

            // The short-name length is a single signed byte counting bytes, not characters, so 24
            // bytes yields 12 characters; a zero or negative value leaves ShortName null.
            sbyte shortNameLength = *(sbyte*)((byte*)(ptr) + 68);
            if (shortNameLength > 0)
                this.ShortName = new String((char*)((byte*)(ptr) + 70), 0, (shortNameLength >> 1));

            // The long-name length sits at offset 60, between the attributes and EaSize, and is
            // read only after the fixed fields; a zero length leaves FileName null rather than
            // empty.
            uint fileNameLength = *(uint *)((byte*)(ptr) + 60);
            if (fileNameLength > 0)
                this.FileName = new String((char*)((byte*)(ptr) + 94), 0, (int)(fileNameLength >> 1));
        }
    }

    /// <summary>
    /// Smallest directory record: it has no EA size and no short name, so the name starts right
    /// after the fixed part at offset 64.
    /// </summary>
    public struct FILE_DIRECTORY_INFORMATION_MANAGED : IFromNative, INextOffset
    {
        public uint NextEntryOffset;
        public uint FileIndex;
        public Int64 CreationTimeFileTime;
        public Int64 LastAccessTimeFileTime;
        public Int64 LastWriteTimeFileTime;
        public Int64 ChangeTimeFileTime;
        public Int64 EndOfFile;
        public Int64 AllocationSize;
        public FileAttributes FileAttributes;

        public String FileName;

        public uint NextOffset { get { return this.NextEntryOffset; } }

        unsafe public void FromNative(void* ptr, uint length)
        {
            // 66 covers the 64-byte fixed part plus one name character.
            if (length < 66)
                throw new ArgumentOutOfRangeException("length", 
                    String.Format("Buffer length is {0}, but need at least {1}.", length, 66
                ));

            this.NextEntryOffset     = *(uint *)((byte*)(ptr) +  0);
            this.FileIndex           = *(uint *)((byte*)(ptr) +  4);
            this.CreationTimeFileTime   = *(Int64*)((byte*)(ptr) +  8);
            this.LastAccessTimeFileTime = *(Int64*)((byte*)(ptr) + 16);
            this.LastWriteTimeFileTime  = *(Int64*)((byte*)(ptr) + 24);
            this.ChangeTimeFileTime  = *(Int64*)((byte*)(ptr) + 32);
            this.EndOfFile           = *(Int64*)((byte*)(ptr) + 40);
            this.AllocationSize      = *(Int64*)((byte*)(ptr) + 48);
            this.FileAttributes      = (FileAttributes)(*(uint *)((byte*)(ptr) + 56));

            // A zero length leaves FileName null; a length of 20 bytes would yield a 10-character
            // name read from offset 64.
            uint fileNameLength = *(uint *)((byte*)(ptr) + 60);
            if (fileNameLength > 0)
                this.FileName = new String((char*)((byte*)(ptr) + 64), 0, (int)(fileNameLength >> 1));
        }
    }

    /// <summary>
    /// Same as the directory record plus EaSize at 64, which pushes the name out to offset 68.
    /// </summary>
    public struct FILE_FULL_DIR_INFORMATION_MANAGED : IFromNative, INextOffset
    {
        public uint NextEntryOffset;
        public uint FileIndex;
        public Int64 CreationTimeFileTime;
        public Int64 LastAccessTimeFileTime;
        public Int64 LastWriteTimeFileTime;
        public Int64 ChangeTimeFileTime;
        public Int64 EndOfFile;
        public Int64 AllocationSize;
        public FileAttributes FileAttributes;
        public uint EaSize;

        public String FileName;

        public uint NextOffset { get { return this.NextEntryOffset; } }

        unsafe public void FromNative(void* ptr, uint length)
        {
            // 70 is the name offset 68 plus one two-byte character.
            if (length < 70)
                throw new ArgumentOutOfRangeException("length", String.Format(
                    "Buffer length is {0}, but need at least {1}.", length, 70
                ));

            this.NextEntryOffset     = *(uint *)((byte*)(ptr) +  0);
            this.FileIndex           = *(uint *)((byte*)(ptr) +  4);
            this.CreationTimeFileTime   = *(Int64*)((byte*)(ptr) +  8);
            this.LastAccessTimeFileTime = *(Int64*)((byte*)(ptr) + 16);
            this.LastWriteTimeFileTime  = *(Int64*)((byte*)(ptr) + 24);
            this.ChangeTimeFileTime  = *(Int64*)((byte*)(ptr) + 32);
            this.EndOfFile           = *(Int64*)((byte*)(ptr) + 40);
            this.AllocationSize      = *(Int64*)((byte*)(ptr) + 48);
            this.FileAttributes      = (FileAttributes)(*(uint *)((byte*)(ptr) + 56));
            this.EaSize              = *(uint *)((byte*)(ptr) + 64);

            uint fileNameLength = *(uint *)((byte*)(ptr) + 60);
            if (fileNameLength > 0)
                this.FileName = new String((char*)((byte*)(ptr) + 68), 0, (int)(fileNameLength >> 1));
        }
    }

    /// <summary>
    /// Combines the both-directory layout with a 64-bit file id. The id at 96 follows two padding
    /// bytes after the short-name field, which ends at 94, and the name then starts at 104.
    /// </summary>
    public struct FILE_ID_BOTH_DIR_INFORMATION_MANAGED : IFromNative, INextOffset
    {
        public uint NextEntryOffset;
        public uint FileIndex;
        public Int64 CreationTimeFileTime;
        public Int64 LastAccessTimeFileTime;
        public Int64 LastWriteTimeFileTime;
        public Int64 ChangeTimeFileTime;
        public Int64 EndOfFile;
        public Int64 AllocationSize;
        public FileAttributes FileAttributes;
        public uint EaSize;

        public String ShortName;
        public Int64 FileId;
        public String FileName;

        public uint NextOffset { get { return this.NextEntryOffset; } }

        unsafe public void FromNative(void* ptr, uint length)
        {
            // 106 is the name offset 104 plus one character.
            if (length < 106)
                throw new ArgumentOutOfRangeException("length", String.Format(
                    "Buffer length is {0}, but need at least {1}.", length, 106
                ));

            this.NextEntryOffset     = *(uint *)((byte*)(ptr) +  0);
            this.FileIndex           = *(uint *)((byte*)(ptr) +  4);
            this.CreationTimeFileTime   = *(Int64*)((byte*)(ptr) +  8);
            this.LastAccessTimeFileTime = *(Int64*)((byte*)(ptr) + 16);
            this.LastWriteTimeFileTime  = *(Int64*)((byte*)(ptr) + 24);
            this.ChangeTimeFileTime  = *(Int64*)((byte*)(ptr) + 32);
            this.EndOfFile           = *(Int64*)((byte*)(ptr) + 40);
            this.AllocationSize      = *(Int64*)((byte*)(ptr) + 48);
            this.FileAttributes      = (FileAttributes)(*(uint *)((byte*)(ptr) + 56));
            this.EaSize              = *(uint *)((byte*)(ptr) + 64);

            // Signed byte length in bytes, halved to get characters; only a positive value
            // produces a ShortName.
            sbyte shortNameLength = *(sbyte*)((byte*)(ptr) + 68);
            if (shortNameLength > 0)
                this.ShortName = new String((char*)((byte*)(ptr) + 70), 0, shortNameLength >> 1);

            // Read at 96, the next multiple of 8 after the short-name field ends at 94, not at 94
            // itself.
            this.FileId = *(Int64*)((byte*)(ptr) + 96);

            uint fileNameLength = *(uint *)((byte*)(ptr) + 60);
            if (fileNameLength > 0)
                this.FileName = new String((char*)((byte*)(ptr) + 104), 0, (int)(fileNameLength >> 1));
        }
    }

    /// <summary>
    /// Full-directory layout plus a 64-bit file id at 72, after four padding bytes following
    /// EaSize; the name moves to offset 80.
    /// </summary>
    public struct FILE_ID_FULL_DIR_INFORMATION_MANAGED : IFromNative, INextOffset
    {
        public uint NextEntryOffset;
        public uint FileIndex;
        public Int64 CreationTimeFileTime;
        public Int64 LastAccessTimeFileTime;
        public Int64 LastWriteTimeFileTime;
        public Int64 ChangeTimeFileTime;
        public Int64 EndOfFile;
        public Int64 AllocationSize;
        public FileAttributes FileAttributes;
        public uint EaSize;

        public Int64 FileId;
        public String FileName;



        public uint NextOffset { get { return this.NextEntryOffset; } }

        unsafe public void FromNative(void* ptr, uint length)
        {
            // 82 is the name offset 80 plus one character.
            if (length < 82)
                throw new ArgumentOutOfRangeException("length", String.Format(
                    "Buffer length is {0}, but need at least {1}.", length, 82
                ));

            this.NextEntryOffset     = *(uint *)((byte*)(ptr) +  0);
            this.FileIndex           = *(uint *)((byte*)(ptr) +  4);
            this.CreationTimeFileTime   = *(Int64*)((byte*)(ptr) +  8);
            this.LastAccessTimeFileTime = *(Int64*)((byte*)(ptr) + 16);
            this.LastWriteTimeFileTime  = *(Int64*)((byte*)(ptr) + 24);
            this.ChangeTimeFileTime  = *(Int64*)((byte*)(ptr) + 32);
            this.EndOfFile           = *(Int64*)((byte*)(ptr) + 40);
            this.AllocationSize      = *(Int64*)((byte*)(ptr) + 48);
            this.FileAttributes      = (FileAttributes)(*(uint *)((byte*)(ptr) + 56));
            this.EaSize              = *(uint *)((byte*)(ptr) + 64);
            this.FileId              = *(Int64*)((byte*)(ptr) + 72);

            uint fileNameLength = *(uint *)((byte*)(ptr) + 60);
            if (fileNameLength > 0)
                this.FileName = new String((char*)((byte*)(ptr) + 80), 0, (int)(fileNameLength >> 1));
        }
    }

    /// <summary>
    /// Holds only the chain link, the file index, the name length at 8 and the name itself at 12;
    /// there are no timestamps or attributes.
    /// </summary>
    public struct FILE_NAMES_INFORMATION_MANAGED : IFromNative, INextOffset
    {
        public uint NextEntryOffset;
        public uint FileIndex;

        public String FileName;

        public uint NextOffset { get { return this.NextEntryOffset; } }

        unsafe public void FromNative(void* ptr, uint length)
        {
            // 14 is the name offset 12 plus one two-byte character.
            if (length < 14)
                throw new ArgumentOutOfRangeException("length", String.Format("Buffer length is {0}, but need at least {1}.", length,
                    14));

            this.NextEntryOffset = *(uint *)((byte*)(ptr) + 0);
            this.FileIndex       = *(uint *)((byte*)(ptr) + 4);

            uint fileNameLength = *(uint *)((byte*)(ptr) + 8);
            if (fileNameLength > 0)
                this.FileName = new String((char*)((byte*)(ptr) + 12), 0, (int)(fileNameLength >> 1));
        }
    }

    /// <summary>
    /// Object-id record: a 64-bit file reference, a 16-byte object id and a 48-byte extended-info
    /// block, decoded from a 72-byte span at the record start.
    /// </summary>
    public struct FILE_OBJECTID_INFORMATION_MANAGED : IFromNative, INextOffset
    {
        /// <summary>
        /// Filled only by FromNative. Until then it is null and the three Guid getters below throw,
        /// since LINQ rejects a null source.
        /// </summary>
        private Byte[] _extendedInfo;

        public Int64 FileReference;

        public Guid ObjectId;

        public Byte[] ExtendedInfo { get { return this._extendedInfo; } }

        /// <summary>
        /// Bytes 0 to 15 of the extended block, copied into a new array and a new Guid on each
        /// call.
        /// </summary>
        public Guid BirthVolumeId {
            get { return new Guid(_extendedInfo.Take(16).ToArray()); }
        }

        /// <summary>
        /// Bytes 16 to 31 of the extended block, rebuilt as a fresh Guid on each call.
        /// </summary>
        public Guid BirthObjectId {
            get { return new Guid(this._extendedInfo.Skip(16).Take(16).ToArray()); }
        }

        /// <summary>
        /// Bytes 32 to 47, the final slice of the 48-byte block.
        /// </summary>
        public Guid DomainId {
            get { return new Guid(this._extendedInfo.Skip(32).Take(16).ToArray()); }
        }

        public uint FileIndex;
        public String FileName;

        /// <summary>
        /// Always zero: this record type carries no chain link of its own.
        /// </summary>
        public uint NextOffset { get { return 0; } }

        unsafe public void FromNative(void* ptr, uint length)
        {
            // 72 is 8 bytes of reference, 16 of object id and 48 of extended info.
            if (length < 72)
                throw new ArgumentOutOfRangeException("length", String.Format(
                    "Buffer length is {0}, but need at least {1}.", length,
                    72));

            this.FileReference = *(Int64*)ptr;
            // The Guid is copied as 16 raw bytes in its in-memory layout.
            this.ObjectId = *(Guid*)((byte*)(ptr) + 8);

            // A fresh 48-byte array is made on each call, so an array returned earlier by
            // ExtendedInfo keeps its old contents.
            this._extendedInfo = new Byte[48];
            Marshal.Copy(new IntPtr((byte*)(ptr) + 24), this._extendedInfo, 0, 48);
        }
    }

    /// <summary>
    /// Reparse-point record: a 64-bit file reference followed by a 32-bit tag, with NextOffset
    /// fixed at zero.
    /// </summary>
    public struct FILE_REPARSE_POINT_INFORMATION_MANAGED : IFromNative, INextOffset
    {
        public Int64 FileReference;
        public UInt32 Tag;

        public uint NextOffset { get { return 0; } }

        unsafe public void FromNative(void* ptr, uint length)
        {
            // 12 is exactly the two fields, 8 plus 4 bytes, with no trailing padding required.
            if (length < 12)
                throw new ArgumentOutOfRangeException("length", String.Format(
                    "Buffer length is {0}, but need at least {1}.", length,
                    12));

            this.FileReference = *(Int64*)((byte*)(ptr) + 0);
            this.Tag           = *(UInt32*)((byte*)(ptr) + 8);
        }
    }
}
