// This file contains all managed types that are dependencies in the unmanaged code.

using Microsoft.Win32.SafeHandles;
using System;


namespace CoveUnmanaged.NtTypes
{
    /// <summary>
    /// Values are implicit, so VeryLow is 0 and Critical is 4; inserting or reordering members
    /// shifts every number after it.
    /// </summary>
    public enum IoPriority : uint
    {
        VeryLow,
        Low,
        Normal,
        High,
        Critical,
    }

    /// <summary>
    /// Bits combine, so a directory that also has the archive bit is 0x30.
    /// </summary>
    [Flags]
    public enum FileAttributes : uint
    {
        None = 0x00000000,
        Directory = 0x00000010,
        Archive = 0x00000020
    }

    /// <summary>
    /// The native information class numbers.
    /// </summary>
    public enum FILE_INFORMATION_CLASS : uint
    {
        /// <summary>
        /// The numbering skips values such as 15, 19 and 21, so each member states its number
        /// rather than relying on position.
        /// </summary>
        FileDirectoryInformation = 1,
        FileFullDirectoryInformation = 2,
        FileBothDirectoryInformation = 3,
        FileBasicInformation = 4,
        FileStandardInformation = 5,
        FileInternalInformation = 6,
        FileEaInformation = 7,
        FileAccessInformation = 8,
        FileNameInformation = 9,
        FileRenameInformation = 10,
        FileLinkInformation = 11,
        FileNamesInformation = 12,
        FileDispositionInformation = 13,
        FilePositionInformation = 14,
        FileModeInformation = 16,
        FileAlignmentInformation = 17,
        FileAllInformation = 18,
        FileEndOfFileInformation = 20,
        FileStreamInformation = 22,
        FileObjectIdInformation = 29,
        FileReparsePointInformation = 33,
        FileNetworkOpenInformation = 34,
        FileAttributeTagInformation = 35,
        FileIdBothDirectoryInformation = 37,
        FileIdFullDirectoryInformation = 38,
        FileValidDataLengthInformation = 39,
        FileShortNameInformation = 40,
        FileIoPriorityHintInformation = 43
    }

    /// <summary>
    /// Both bits may be set together, giving 0x3.
    /// </summary>
    [Flags]
    public enum FlushFlags : uint
    {
        FileDataOnly = 0x00000001,
        NoSync = 0x00000002,
    }

    /// <summary>
    /// Each value is a power of two minus one, as in Byte512 = 0x1FF = 512 - 1, so it serves as a
    /// mask of low address bits; Byte is 0 and masks nothing.
    /// </summary>
    public enum FileAlignments : uint
	{
		Byte = 0x00000000,
		Word = 0x00000001,
		Long = 0x00000003,
		Quad = 0x00000007,
		Octa = 0x0000000F,
		Byte32 = 0x0000001F,
		Byte64 = 0x0000003F,
		Byte128 = 0x0000007F,
		Byte256 = 0x000000FF,
		Byte512 = 0x000001FF
	}

    /// <summary>
    /// These bits lie between 0x00010000 and 0x01000000, clear of the low bits in FileAccessMasks
    /// and the top bits in GenericAccessMasks, so values from all three can be OR-ed without
    /// collisions.
    /// </summary>
    [Flags]
    public enum AccessMasks : uint
    {
        None = 0x00000000,
        Delete = 0x00010000,
        ReadControl = 0x00020000,
        Synchronize = 0x00100000,
        WriteDac = 0x00040000,
        WriteOwner = 0x00080000,
        AccessSystemSecurity = 0x01000000
    }

    /// <summary>
    /// The generic rights occupy the top four bits. The combined members add Synchronize, e.g.
    /// GenericReadSynchronize = 0x80000000 | 0x00100000 = 0x80100000, and the uint cast is needed
    /// because Synchronize belongs to another enum type.
    /// </summary>
    [Flags]
    public enum GenericAccessMasks : uint
    {
        None = 0x00000000,
        GenericRead = 0x80000000,
        GenericWrite = 0x40000000,
        GenericExecute = 0x20000000,
        GenericAll = 0x10000000,
        GenericReadSynchronize = GenericRead | (uint)AccessMasks.Synchronize,
        GenericWriteSynchronize = GenericWrite | (uint)AccessMasks.Synchronize,
        GenericExecuteSynchronize = GenericExecute | (uint)AccessMasks.Synchronize,
        GenericAllSynchronize = GenericAll | (uint)AccessMasks.Synchronize,
    }

    [Flags]
    public enum FileAccessMasks : uint
    {
        None = 0x00000000,
        ReadData = 0x00000001,
        /// <summary>
        /// Aliases share a value with another member, so formatting 1 may show either ReadData or
        /// ListDirectory.
        /// </summary>
        ListDirectory = ReadData,
        ReadAttributes = 0x00000080,
        ReadEa = 0x00000008,
        WriteData = 0x00000002,
        AddFile = WriteData,
        WriteAttributes = 0x00000100,
        WriteEa = 0x00000010,
        AppendData = 0x00000004,
        AddSubdirectory = AppendData,
        Execute = 0x00000020,
        Traverse = Execute
    }

    /// <summary>
    /// These are plain sequential values 0 to 5 with no Flags attribute, so they are not meant to
    /// be combined.
    /// </summary>
    public enum CreateDispositions : uint
    {
        Supersede = 0x00000000, Open = 0x00000001, Create = 0x00000002, OpenIf = 0x00000003, Overwrite = 0x00000004, OverwriteIf = 0x00000005
    }

    [Flags]
    public enum CreateOptions : uint
    {
        /// <summary>
        /// None leaves every option off; each other member is a single bit that may be OR-ed with
        /// the rest.
        /// </summary>
        None = 0x00000000,
        DirectoryFile = 0x00000001,
        WriteThrough = 0x00000002,
        SequentialOnly = 0x00000004,
        NoIntermediateBuffering = 0x00000008,
        SynchronousIoAlert = 0x00000010,
        SynchronousIoNonAlert = 0x00000020,
        NonDirectoryFile = 0x00000040,
        CreateTreeConnection = 0x00000080,
        CompleteIfOplocked = 0x00000100,
        NoEaKnowledge = 0x00000200,
        OpenRemoteInstance = 0x00000400,
        RandomAccess = 0x00000800,
        DeleteOnClose = 0x00001000,
        OpenByFileId = 0x00002000,
        OpenForBackupIntent = 0x00004000,
        NoCompression = 0x00008000,
        OpenRequiringOplock = 0x00010000,
        ReserveOpfilter = 0x00100000,
        OpenReparsePoint = 0x00200000,
        OpenNoRecall = 0x00400000,
        OpenForFreeSpaceQuery = 0x00800000
    }

    [Flags]
    public enum FileShares : uint
    {
        /// <summary>
        /// All is Read | Write | Delete = 0x7.
        /// </summary>
        None = 0x00000000, Read = 0x00000001, Write = 0x00000002, Delete = 0x00000004, All = Read | Write | Delete
    }

    /// <summary>
    /// The only ulong-backed enum here; its values run 0 to 5, one per outcome.
    /// </summary>
    public enum CreateInformation : ulong
    {
        FileSuperseded = 0x00000000,
        FileOpened = 0x00000001,
        FileCreated = 0x00000002,
        FileOverwritten = 0x00000003,
        FileExists = 0x00000004,
        FileDoesNotExist = 0x00000005
    }

    /// <summary>
    /// Exposes a single UInt32 offset through a getter, with no setter in the contract.
    /// </summary>
    public interface INextOffset
    {
        UInt32 NextOffset
        {
            get;
        }
    }

    public partial struct FILE_DISPOSITION_INFORMATION_MANAGED : IToNative
    {
        public bool DeleteFile;
    }

    public partial struct FILE_END_OF_FILE_INFORMATION_MANAGED : IToNative
    {
        /// <summary>
        /// Signed 64-bit, like the other size and length fields in these structs.
        /// </summary>
        public Int64 EndOfFile;
    }

    public partial struct FILE_LINK_INFORMATION_MANAGED : IToNative
    {
        public bool ReplaceIfExists;
        public SafeFileHandle RootDirectory;
        public string FileName;
    }

	public partial struct FILE_NAME_INFORMATION_MANAGED : IToNative, IFromNative
	{
		public string FileName;
	}

    public partial struct FILE_RENAME_INFORMATION_MANAGED : IToNative
    {
        public bool ReplaceIfExists;
        /// <summary>
        /// Same three fields as the link struct: the replace flag, the root directory handle and
        /// the file name.
        /// </summary>
        public SafeFileHandle RootDirectory;
        public string FileName;
    }

    public partial struct FILE_STREAM_INFORMATION_MANAGED : IFromNative
    {
        /// <summary>
        /// Internal, unlike the other fields, so code outside this assembly cannot read the offset.
        /// </summary>
        internal UInt32 NextEntryOffset;
        public Int64 StreamSize;
        public Int64 StreamAllocationSize;
        public string StreamName;
    }

    public partial struct FILE_VALID_DATA_LENGTH_INFORMATION_MANAGED : IToNative
    {
        public Int64 ValidDataLength;
    }
}
