/*
 * Gives the Nt partial class short overloads of native-style file calls. Each overload fills in
 * defaults or picks an information class, then forwards to a fuller NtCreateFile,
 * NtQueryDirectoryFile, NtReadFile, NtWriteFile, NtQueryFullAttributesFile, NtSetInformationFile
 * or NtQueryInformationFile member of the same class. For file creation, the typed access enums
 * are cast to uint and merged with bitwise OR into one access mask. A missing allocation size,
 * attribute set or creation result becomes null, FileAttributes.None or a discard. For directory
 * listing and file information, the managed type of the caller's out parameter or argument selects
 * the FILE_INFORMATION_CLASS value, so type and class always travel together. No state is held:
 * every overload is static, and its outcome, including any exception, comes from the member it
 * calls, except TryNtQueryFullAttributesFile, which turns failures into a false return.
 */
using System;
using System.Collections.Generic;
using System.Security.Principal;
using System.Security.AccessControl;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;
using CoveUnmanaged.NtTypes;

namespace CoveUnmanaged {
    public partial class Nt
    {
        /// <summary>
        /// First of six overloads that take both a standard AccessMasks value and a FileAccessMasks
        /// value. Both are cast to uint and ORed, so the request carries every bit set in either;
        /// for example, masks 0x1 and 0x2 merge to 0x3. This one passes a null allocation size and
        /// FileAttributes.None, and discards the creation information with out _. Callers who need
        /// to know what the open did must use an overload with the out parameter.
        /// </summary>
        public static SafeFileHandle NtCreateFile(string path, AccessMasks desiredAccessMask, FileAccessMasks desiredFileAccess, NtTypes.FileShares shareAccess, CreateDispositions createDisposition, CreateOptions createOptions) { return NtCreateFile(path, (uint)desiredAccessMask | (uint)desiredFileAccess, null, FileAttributes.None, shareAccess, createDisposition, createOptions, out _); }
        public static SafeFileHandle NtCreateFile(string path, AccessMasks desiredAccessMask, FileAccessMasks desiredFileAccess, NtTypes.FileAttributes fileAttributes, NtTypes.FileShares shareAccess, CreateDispositions createDisposition, CreateOptions createOptions) { return NtCreateFile(path, (uint)desiredAccessMask | (uint)desiredFileAccess, null, fileAttributes, shareAccess, createDisposition, createOptions, out _); }
        /// <summary>
        /// The nullable allocationSize is passed through unchanged; null means no size is given,
        /// which is also what the overloads without this parameter pass.
        /// </summary>
        public static SafeFileHandle NtCreateFile(string path, AccessMasks desiredAccessMask, FileAccessMasks desiredFileAccess, long? allocationSize, NtTypes.FileAttributes fileAttributes, NtTypes.FileShares shareAccess, CreateDispositions createDisposition, CreateOptions createOptions) { return NtCreateFile(path, (uint)desiredAccessMask | (uint)desiredFileAccess, allocationSize, fileAttributes, shareAccess, createDisposition, createOptions, out _); }
        /// <summary>
        /// The out overloads hand the callee's CreateInformation straight to the caller. They
        /// differ from the three above only in not discarding it.
        /// </summary>
        public static SafeFileHandle NtCreateFile(string path, AccessMasks desiredAccessMask, FileAccessMasks desiredFileAccess, NtTypes.FileShares shareAccess, CreateDispositions createDisposition, CreateOptions createOptions, out CreateInformation createInformation) { return NtCreateFile(path, (uint)desiredAccessMask | (uint)desiredFileAccess, null, FileAttributes.None, shareAccess, createDisposition, createOptions, out createInformation); }
        public static SafeFileHandle NtCreateFile(string path, AccessMasks desiredAccessMask, FileAccessMasks desiredFileAccess, NtTypes.FileAttributes fileAttributes, NtTypes.FileShares shareAccess, CreateDispositions createDisposition, CreateOptions createOptions, out CreateInformation createInformation) { return NtCreateFile(path, (uint)desiredAccessMask | (uint)desiredFileAccess, null, fileAttributes, shareAccess, createDisposition, createOptions, out createInformation); }
        public static SafeFileHandle NtCreateFile(string path, AccessMasks desiredAccessMask, FileAccessMasks desiredFileAccess, long? allocationSize, NtTypes.FileAttributes fileAttributes, NtTypes.FileShares shareAccess, CreateDispositions createDisposition, CreateOptions createOptions, out CreateInformation createInformation) { return NtCreateFile(path, (uint)desiredAccessMask | (uint)desiredFileAccess, allocationSize, fileAttributes, shareAccess, createDisposition, createOptions, out createInformation); }

        /// <summary>
        /// Six overloads taking only a FileAccessMasks value, cast to uint with no other bits
        /// added. Defaults for allocation size, attributes and creation information follow the same
        /// pattern as the combined-mask group. A change to one default has to be repeated in all
        /// three groups to keep them consistent.
        /// </summary>
        public static SafeFileHandle NtCreateFile(string path, FileAccessMasks desiredFileAccess, NtTypes.FileShares shareAccess, CreateDispositions createDisposition, CreateOptions createOptions) { return NtCreateFile(path, (uint)desiredFileAccess, null, FileAttributes.None, shareAccess, createDisposition, createOptions, out _); }
        public static SafeFileHandle NtCreateFile(string path, FileAccessMasks desiredFileAccess, NtTypes.FileAttributes fileAttributes, NtTypes.FileShares shareAccess, CreateDispositions createDisposition, CreateOptions createOptions) { return NtCreateFile(path, (uint)desiredFileAccess, null, fileAttributes, shareAccess, createDisposition, createOptions, out _); }
        public static SafeFileHandle NtCreateFile(string path, FileAccessMasks desiredFileAccess, long? allocationSize, NtTypes.FileAttributes fileAttributes, NtTypes.FileShares shareAccess, CreateDispositions createDisposition, CreateOptions createOptions) { return NtCreateFile(path, (uint)desiredFileAccess, allocationSize, fileAttributes, shareAccess, createDisposition, createOptions, out _); }
        public static SafeFileHandle NtCreateFile(string path, FileAccessMasks desiredFileAccess, NtTypes.FileShares shareAccess, CreateDispositions createDisposition, CreateOptions createOptions, out CreateInformation createInformation) { return NtCreateFile(path, (uint)desiredFileAccess, null, FileAttributes.None, shareAccess, createDisposition, createOptions, out createInformation); }
        public static SafeFileHandle NtCreateFile(string path, FileAccessMasks desiredFileAccess, NtTypes.FileAttributes fileAttributes, NtTypes.FileShares shareAccess, CreateDispositions createDisposition, CreateOptions createOptions, out CreateInformation createInformation) { return NtCreateFile(path, (uint)desiredFileAccess, null, fileAttributes, shareAccess, createDisposition, createOptions, out createInformation); }
        public static SafeFileHandle NtCreateFile(string path, FileAccessMasks desiredFileAccess, long? allocationSize, NtTypes.FileAttributes fileAttributes, NtTypes.FileShares shareAccess, CreateDispositions createDisposition, CreateOptions createOptions, out CreateInformation createInformation) { return NtCreateFile(path, (uint)desiredFileAccess, allocationSize, fileAttributes, shareAccess, createDisposition, createOptions, out createInformation); }

        /// <summary>
        /// Six overloads using a GenericAccessMasks value as the whole access mask. The three
        /// groups differ only in the enum type of the access argument, so C# overload resolution
        /// picks the group from that argument's static type.
        /// </summary>
        public static SafeFileHandle NtCreateFile(string path, GenericAccessMasks desiredGenericAccess, NtTypes.FileShares shareAccess, CreateDispositions createDisposition, CreateOptions createOptions) { return NtCreateFile(path, (uint)desiredGenericAccess, null, FileAttributes.None, shareAccess, createDisposition, createOptions, out _); }
        public static SafeFileHandle NtCreateFile(string path, GenericAccessMasks desiredGenericAccess, NtTypes.FileAttributes fileAttributes, NtTypes.FileShares shareAccess, CreateDispositions createDisposition, CreateOptions createOptions) { return NtCreateFile(path, (uint)desiredGenericAccess, null, fileAttributes, shareAccess, createDisposition, createOptions, out _); }
        public static SafeFileHandle NtCreateFile(string path, GenericAccessMasks desiredGenericAccess, long? allocationSize, NtTypes.FileAttributes fileAttributes, NtTypes.FileShares shareAccess, CreateDispositions createDisposition, CreateOptions createOptions) { return NtCreateFile(path, (uint)desiredGenericAccess, allocationSize, fileAttributes, shareAccess, createDisposition, createOptions, out _); }
        public static SafeFileHandle NtCreateFile(string path, GenericAccessMasks desiredGenericAccess, NtTypes.FileShares shareAccess, CreateDispositions createDisposition, CreateOptions createOptions, out CreateInformation createInformation) { return NtCreateFile(path, (uint)desiredGenericAccess, null, FileAttributes.None, shareAccess, createDisposition, createOptions, out createInformation); }
        public static SafeFileHandle NtCreateFile(string path, GenericAccessMasks desiredGenericAccess, NtTypes.FileAttributes fileAttributes, NtTypes.FileShares shareAccess, CreateDispositions createDisposition, CreateOptions createOptions, out CreateInformation createInformation) { return NtCreateFile(path, (uint)desiredGenericAccess, null, fileAttributes, shareAccess, createDisposition, createOptions, out createInformation); }
        public static SafeFileHandle NtCreateFile(string path, GenericAccessMasks desiredGenericAccess, long? allocationSize, NtTypes.FileAttributes fileAttributes, NtTypes.FileShares shareAccess, CreateDispositions createDisposition, CreateOptions createOptions, out CreateInformation createInformation) { return NtCreateFile(path, (uint)desiredGenericAccess, allocationSize, fileAttributes, shareAccess, createDisposition, createOptions, out createInformation); }

        /// <summary>
        /// Eight overloads with an explicit bufferSize, one per managed directory entry type. Each
        /// forwards to the generic NtQueryDirectoryFile with that type argument and the matching
        /// FILE_INFORMATION_CLASS, so the out parameter's type decides which class is requested.
        /// The result is always an IEnumerable, whether singleEntry is true or false. fileName and
        /// restartScan are passed through untouched.
        /// </summary>
        public static void NtQueryDirectoryFile(SafeFileHandle handle, [MarshalAs(UnmanagedType.U1)] bool singleEntry, string fileName, [MarshalAs(UnmanagedType.U1)] bool restartScan, uint bufferSize, out  IEnumerable<FILE_REPARSE_POINT_INFORMATION_MANAGED> FileReparsePointInformationsManaged) { NtQueryDirectoryFile<FILE_REPARSE_POINT_INFORMATION_MANAGED>(handle, singleEntry, fileName, restartScan, bufferSize, FILE_INFORMATION_CLASS.FileReparsePointInformation, out FileReparsePointInformationsManaged); }
        public static void NtQueryDirectoryFile(SafeFileHandle handle, [MarshalAs(UnmanagedType.U1)] bool singleEntry, string fileName, [MarshalAs(UnmanagedType.U1)] bool restartScan, uint bufferSize, out  IEnumerable<FILE_OBJECTID_INFORMATION_MANAGED> FileObjectIdInformationsManaged) { NtQueryDirectoryFile<FILE_OBJECTID_INFORMATION_MANAGED>(handle, singleEntry, fileName, restartScan, bufferSize, FILE_INFORMATION_CLASS.FileObjectIdInformation, out FileObjectIdInformationsManaged); }
        public static void NtQueryDirectoryFile(SafeFileHandle handle, [MarshalAs(UnmanagedType.U1)] bool singleEntry, string fileName, [MarshalAs(UnmanagedType.U1)] bool restartScan, uint bufferSize, out  IEnumerable<FILE_NAMES_INFORMATION_MANAGED> FileNamesInformationsManaged) { NtQueryDirectoryFile<FILE_NAMES_INFORMATION_MANAGED>(handle, singleEntry, fileName, restartScan, bufferSize, FILE_INFORMATION_CLASS.FileNamesInformation, out FileNamesInformationsManaged); }
        public static void NtQueryDirectoryFile(SafeFileHandle handle, [MarshalAs(UnmanagedType.U1)] bool singleEntry, string fileName, [MarshalAs(UnmanagedType.U1)] bool restartScan, uint bufferSize, out  IEnumerable<FILE_ID_FULL_DIR_INFORMATION_MANAGED> FileIdFullDirInformationsManaged) { NtQueryDirectoryFile<FILE_ID_FULL_DIR_INFORMATION_MANAGED>(handle, singleEntry, fileName, restartScan, bufferSize, FILE_INFORMATION_CLASS.FileIdFullDirectoryInformation, out FileIdFullDirInformationsManaged); }
        /// <summary>
        /// The FILE_ID_BOTH_DIR type maps to FileIdBothDirectoryInformation, and FILE_ID_FULL_DIR
        /// above maps to FileIdFullDirectoryInformation. Class names spell out Directory where type
        /// names shorten it, which matters when adding a new pairing by copying the pattern.
        /// </summary>
        public static void NtQueryDirectoryFile(SafeFileHandle handle, [MarshalAs(UnmanagedType.U1)] bool singleEntry, string fileName, [MarshalAs(UnmanagedType.U1)] bool restartScan, uint bufferSize, out  IEnumerable<FILE_ID_BOTH_DIR_INFORMATION_MANAGED> FileIdBothDirInformationsManaged) { NtQueryDirectoryFile<FILE_ID_BOTH_DIR_INFORMATION_MANAGED>(handle, singleEntry, fileName, restartScan, bufferSize, FILE_INFORMATION_CLASS.FileIdBothDirectoryInformation, out FileIdBothDirInformationsManaged); }
        public static void NtQueryDirectoryFile(SafeFileHandle handle, [MarshalAs(UnmanagedType.U1)] bool singleEntry, string fileName, [MarshalAs(UnmanagedType.U1)] bool restartScan, uint bufferSize, out  IEnumerable<FILE_FULL_DIR_INFORMATION_MANAGED> FileFullDirInformationsManaged) { NtQueryDirectoryFile<FILE_FULL_DIR_INFORMATION_MANAGED>(handle, singleEntry, fileName, restartScan, bufferSize, FILE_INFORMATION_CLASS.FileFullDirectoryInformation, out FileFullDirInformationsManaged); }
        public static void NtQueryDirectoryFile(SafeFileHandle handle, [MarshalAs(UnmanagedType.U1)] bool singleEntry, string fileName, [MarshalAs(UnmanagedType.U1)] bool restartScan, uint bufferSize, out  IEnumerable<FILE_DIRECTORY_INFORMATION_MANAGED> FileDirectoryInformationsManaged) { NtQueryDirectoryFile<FILE_DIRECTORY_INFORMATION_MANAGED>(handle, singleEntry, fileName, restartScan, bufferSize, FILE_INFORMATION_CLASS.FileDirectoryInformation, out FileDirectoryInformationsManaged); }
        public static void NtQueryDirectoryFile(SafeFileHandle handle, [MarshalAs(UnmanagedType.U1)] bool singleEntry, string fileName, [MarshalAs(UnmanagedType.U1)] bool restartScan, uint bufferSize, out  IEnumerable<FILE_BOTH_DIR_INFORMATION_MANAGED> FileBothDirInformationsManaged) { NtQueryDirectoryFile<FILE_BOTH_DIR_INFORMATION_MANAGED>(handle, singleEntry, fileName, restartScan, bufferSize, FILE_INFORMATION_CLASS.FileBothDirectoryInformation, out FileBothDirInformationsManaged); }
        /// <summary>
        /// The same eight entry types without a bufferSize parameter; each supplies the fixed value
        /// 0xfffe in its place. Nothing here changes that value, so a caller that needs a different
        /// size must use the overloads above.
        /// </summary>
        public static void NtQueryDirectoryFile(SafeFileHandle handle, [MarshalAs(UnmanagedType.U1)] bool singleEntry, string fileName, [MarshalAs(UnmanagedType.U1)] bool restartScan, out IEnumerable<FILE_REPARSE_POINT_INFORMATION_MANAGED> FileReparsePointInformationsManaged) { NtQueryDirectoryFile<FILE_REPARSE_POINT_INFORMATION_MANAGED>(handle, singleEntry, fileName, restartScan, 0xfffe, FILE_INFORMATION_CLASS.FileReparsePointInformation, out FileReparsePointInformationsManaged); }
        public static void NtQueryDirectoryFile(SafeFileHandle handle, [MarshalAs(UnmanagedType.U1)] bool singleEntry, string fileName, [MarshalAs(UnmanagedType.U1)] bool restartScan, out IEnumerable<FILE_OBJECTID_INFORMATION_MANAGED> FileObjectIdInformationsManaged) { NtQueryDirectoryFile<FILE_OBJECTID_INFORMATION_MANAGED>(handle, singleEntry, fileName, restartScan, 0xfffe, FILE_INFORMATION_CLASS.FileObjectIdInformation, out FileObjectIdInformationsManaged); }
        public static void NtQueryDirectoryFile(SafeFileHandle handle, [MarshalAs(UnmanagedType.U1)] bool singleEntry, string fileName, [MarshalAs(UnmanagedType.U1)] bool restartScan, out IEnumerable<FILE_NAMES_INFORMATION_MANAGED> FileNamesInformationsManaged) { NtQueryDirectoryFile<FILE_NAMES_INFORMATION_MANAGED>(handle, singleEntry, fileName, restartScan, 0xfffe, FILE_INFORMATION_CLASS.FileNamesInformation, out FileNamesInformationsManaged); }
        public static void NtQueryDirectoryFile(SafeFileHandle handle, [MarshalAs(UnmanagedType.U1)] bool singleEntry, string fileName, [MarshalAs(UnmanagedType.U1)] bool restartScan, out IEnumerable<FILE_ID_FULL_DIR_INFORMATION_MANAGED> FileIdFullDirInformationsManaged) { NtQueryDirectoryFile<FILE_ID_FULL_DIR_INFORMATION_MANAGED>(handle, singleEntry, fileName, restartScan, 0xfffe, FILE_INFORMATION_CLASS.FileIdFullDirectoryInformation, out FileIdFullDirInformationsManaged); }
        public static void NtQueryDirectoryFile(SafeFileHandle handle, [MarshalAs(UnmanagedType.U1)] bool singleEntry, string fileName, [MarshalAs(UnmanagedType.U1)] bool restartScan, out IEnumerable<FILE_ID_BOTH_DIR_INFORMATION_MANAGED> FileIdBothDirInformationsManaged) { NtQueryDirectoryFile<FILE_ID_BOTH_DIR_INFORMATION_MANAGED>(handle, singleEntry, fileName, restartScan, 0xfffe, FILE_INFORMATION_CLASS.FileIdBothDirectoryInformation, out FileIdBothDirInformationsManaged); }
        public static void NtQueryDirectoryFile(SafeFileHandle handle, [MarshalAs(UnmanagedType.U1)] bool singleEntry, string fileName, [MarshalAs(UnmanagedType.U1)] bool restartScan, out IEnumerable<FILE_FULL_DIR_INFORMATION_MANAGED> FileFullDirInformationsManaged) { NtQueryDirectoryFile<FILE_FULL_DIR_INFORMATION_MANAGED>(handle, singleEntry, fileName, restartScan, 0xfffe, FILE_INFORMATION_CLASS.FileFullDirectoryInformation, out FileFullDirInformationsManaged); }
        public static void NtQueryDirectoryFile(SafeFileHandle handle, [MarshalAs(UnmanagedType.U1)] bool singleEntry, string fileName, [MarshalAs(UnmanagedType.U1)] bool restartScan, out IEnumerable<FILE_DIRECTORY_INFORMATION_MANAGED> FileDirectoryInformationsManaged) { NtQueryDirectoryFile<FILE_DIRECTORY_INFORMATION_MANAGED>(handle, singleEntry, fileName, restartScan, 0xfffe, FILE_INFORMATION_CLASS.FileDirectoryInformation, out FileDirectoryInformationsManaged); }
        public static void NtQueryDirectoryFile(SafeFileHandle handle, [MarshalAs(UnmanagedType.U1)] bool singleEntry, string fileName, [MarshalAs(UnmanagedType.U1)] bool restartScan, out IEnumerable<FILE_BOTH_DIR_INFORMATION_MANAGED> FileBothDirInformationsManaged) { NtQueryDirectoryFile<FILE_BOTH_DIR_INFORMATION_MANAGED>(handle, singleEntry, fileName, restartScan, 0xfffe, FILE_INFORMATION_CLASS.FileBothDirectoryInformation, out FileBothDirInformationsManaged); }

        /// <summary>
        /// Reads into the whole array: it passes start index 0, count buffer.Length and null in
        /// place of a file offset, and bytesRead comes back from the fuller method. A null buffer
        /// throws NullReferenceException here, when buffer.Length is read, before any native call.
        /// An empty array passes a count of 0.
        /// </summary>
        public static void NtReadFile(SafeFileHandle handle, byte[] buffer, out int bytesRead) { NtReadFile(handle, buffer, 0, buffer.Length, null, out bytesRead); }
        /// <summary>
        /// Like the overload above, but with an explicit byteOffset. For example, byteOffset 4096
        /// with a 512-byte array asks for 512 bytes into indexes 0 to 511, starting at file offset
        /// 4096, and BytesRead reports how many arrived.
        /// </summary>
        public static void NtReadFile(SafeFileHandle handle, byte[] buffer, long byteOffset, out int BytesRead) { NtReadFile(handle, buffer, 0, buffer.Length, byteOffset, out BytesRead); }

        /// <summary>
        /// Writes the whole array, from index 0 for buffer.Length bytes, with null in place of a
        /// file offset. A null array fails at buffer.Length the same way as in NtReadFile.
        /// </summary>
        public static void NtWriteFile(SafeFileHandle handle, byte[] buffer) { NtWriteFile(handle, buffer, 0, buffer.Length, null); }
        /// <summary>
        /// Whole-array write at an explicit byteOffset. The array's own start index stays 0, so
        /// writing only part of an array needs the fuller overload.
        /// </summary>
        public static void NtWriteFile(SafeFileHandle handle, byte[] buffer, long byteOffset) { NtWriteFile(handle, buffer, 0, buffer.Length, byteOffset); }
        /// <summary>
        /// Wraps NtQueryFullAttributesFile so that failure shows in the return value. Any Exception
        /// from the call is caught, the out value is set to default, and false is returned. Every
        /// exception type is handled alike, so a false result does not say why the query failed.
        /// The out value is meaningful only when true is returned.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)] public static bool TryNtQueryFullAttributesFile(string path, out FILE_NETWORK_OPEN_INFORMATION_MANAGED FileNetworkOpenInformationManaged) { try { NtQueryFullAttributesFile(path, out FileNetworkOpenInformationManaged); return true; } catch (Exception) { FileNetworkOpenInformationManaged = default(FILE_NETWORK_OPEN_INFORMATION_MANAGED); return false; } }

        /// <summary>
        /// Each NtSetInformationFile overload pairs its managed struct with one
        /// FILE_INFORMATION_CLASS and forwards to the fuller method, so the argument's type alone
        /// picks the class.
        /// </summary>
        public static void NtSetInformationFile(SafeFileHandle handle, FILE_VALID_DATA_LENGTH_INFORMATION_MANAGED FileValidDataLengthInformationManaged) { NtSetInformationFile(handle, FileValidDataLengthInformationManaged, FILE_INFORMATION_CLASS.FileValidDataLengthInformation); }
        /// <summary>
        /// FILE_NAME_INFORMATION_MANAGED is sent as FileShortNameInformation here, while the query
        /// overload for the same type below requests FileNameInformation. The same struct maps to a
        /// different class depending on direction.
        /// </summary>
        public static void NtSetInformationFile(SafeFileHandle handle, FILE_NAME_INFORMATION_MANAGED FileShortNameInformationManaged) { NtSetInformationFile(handle, FileShortNameInformationManaged, FILE_INFORMATION_CLASS.FileShortNameInformation); }
        public static void NtSetInformationFile(SafeFileHandle handle, FILE_RENAME_INFORMATION_MANAGED FileRenameInformationManaged) { NtSetInformationFile(handle, FileRenameInformationManaged, FILE_INFORMATION_CLASS.FileRenameInformation); }
        public static void NtSetInformationFile(SafeFileHandle handle, FILE_POSITION_INFORMATION_MANAGED FilePositionInformationManaged) { NtSetInformationFile(handle, FilePositionInformationManaged, FILE_INFORMATION_CLASS.FilePositionInformation); }
        /// <summary>
        /// Link and rename use separate struct types, so the argument's type keeps
        /// FileLinkInformation and FileRenameInformation from being swapped.
        /// </summary>
        public static void NtSetInformationFile(SafeFileHandle handle, FILE_LINK_INFORMATION_MANAGED FileLinkInformationManaged) { NtSetInformationFile(handle, FileLinkInformationManaged, FILE_INFORMATION_CLASS.FileLinkInformation); }
        public static void NtSetInformationFile(SafeFileHandle handle, FILE_IO_PRIORITY_HINT_INFORMATION_MANAGED FileIoPriorityHintInformationManaged) { NtSetInformationFile(handle, FileIoPriorityHintInformationManaged, FILE_INFORMATION_CLASS.FileIoPriorityHintInformation); }
        public static void NtSetInformationFile(SafeFileHandle handle, FILE_END_OF_FILE_INFORMATION_MANAGED FileEndOfFileInformationManaged) { NtSetInformationFile(handle, FileEndOfFileInformationManaged, FILE_INFORMATION_CLASS.FileEndOfFileInformation); }
        /// <summary>
        /// Disposition, end-of-file, valid-data-length and basic-information changes all take the
        /// same forwarding path. Nothing is caught here, so any failure comes straight from the
        /// fuller method.
        /// </summary>
        public static void NtSetInformationFile(SafeFileHandle handle, FILE_DISPOSITION_INFORMATION_MANAGED FileDispositionInformationManaged) { NtSetInformationFile(handle, FileDispositionInformationManaged, FILE_INFORMATION_CLASS.FileDispositionInformation); }
        public static void NtSetInformationFile(SafeFileHandle handle, FILE_BASIC_INFORMATION_MANAGED FileBasicInformationManaged) { NtSetInformationFile(handle, FileBasicInformationManaged, FILE_INFORMATION_CLASS.FileBasicInformation); }
        /// <summary>
        /// Each NtQueryInformationFile overload names the class and passes a fixed integer as the
        /// third argument to the generic method, then returns its result through the out parameter.
        /// The integer differs per type: 32 here, 104 for the all-information type and 4 for
        /// several others. A new overload must pass whatever the generic method expects for its own
        /// type rather than copy a neighbour's value. Here the plural FILE_STREAMS type maps to the
        /// singular FileStreamInformation class.
        /// </summary>
        public static void NtQueryInformationFile(SafeFileHandle handle, out FILE_STREAMS_INFORMATION_MANAGED FileStreamsInformationManaged) { NtQueryInformationFile<FILE_STREAMS_INFORMATION_MANAGED>(handle, FILE_INFORMATION_CLASS.FileStreamInformation, 32, out FileStreamsInformationManaged); }
        public static void NtQueryInformationFile(SafeFileHandle handle, out FILE_ALL_INFORMATION_MANAGED FileAllInformationManaged) { NtQueryInformationFile<FILE_ALL_INFORMATION_MANAGED>(handle, FILE_INFORMATION_CLASS.FileAllInformation, 104, out FileAllInformationManaged); }
        public static void NtQueryInformationFile(SafeFileHandle handle, out FILE_STANDARD_INFORMATION_MANAGED FileStandardInformationManaged) { NtQueryInformationFile<FILE_STANDARD_INFORMATION_MANAGED>(handle, FILE_INFORMATION_CLASS.FileStandardInformation, 24, out FileStandardInformationManaged); }
        /// <summary>
        /// FILE_POSITION_INFORMATION_MANAGED has both this query overload and a set overload above,
        /// with FilePositionInformation in both directions, so a value read here has the type the
        /// setter takes.
        /// </summary>
        public static void NtQueryInformationFile(SafeFileHandle handle, out FILE_POSITION_INFORMATION_MANAGED FilePositionInformationManaged) { NtQueryInformationFile<FILE_POSITION_INFORMATION_MANAGED>(handle, FILE_INFORMATION_CLASS.FilePositionInformation, 8, out FilePositionInformationManaged); }
        public static void NtQueryInformationFile(SafeFileHandle handle, out FILE_NETWORK_OPEN_INFORMATION_MANAGED FileNetworkOpenInformationManaged) { NtQueryInformationFile<FILE_NETWORK_OPEN_INFORMATION_MANAGED>(handle, FILE_INFORMATION_CLASS.FileNetworkOpenInformation, 56, out FileNetworkOpenInformationManaged); }
        public static void NtQueryInformationFile(SafeFileHandle handle, out FILE_NAME_INFORMATION_MANAGED FileNameInformationManaged) { NtQueryInformationFile<FILE_NAME_INFORMATION_MANAGED>(handle, FILE_INFORMATION_CLASS.FileNameInformation, 8, out FileNameInformationManaged); }
        public static void NtQueryInformationFile(SafeFileHandle handle, out FILE_MODE_INFORMATION_MANAGED FileModeInformationManaged) { NtQueryInformationFile<FILE_MODE_INFORMATION_MANAGED>(handle, FILE_INFORMATION_CLASS.FileModeInformation, 4, out FileModeInformationManaged); }
        /// <summary>
        /// FILE_IO_PRIORITY_HINT_INFORMATION_MANAGED also has a matching set overload above with
        /// the same class, so the read and write sides use one type.
        /// </summary>
        public static void NtQueryInformationFile(SafeFileHandle handle, out FILE_IO_PRIORITY_HINT_INFORMATION_MANAGED FileIoPriorityHintInformationManaged) { NtQueryInformationFile<FILE_IO_PRIORITY_HINT_INFORMATION_MANAGED>(handle, FILE_INFORMATION_CLASS.FileIoPriorityHintInformation, 4, out FileIoPriorityHintInformationManaged); }
        public static void NtQueryInformationFile(SafeFileHandle handle, out FILE_INTERNAL_INFORMATION_MANAGED FileInternalInformationManaged) { NtQueryInformationFile<FILE_INTERNAL_INFORMATION_MANAGED>(handle, FILE_INFORMATION_CLASS.FileInternalInformation, 8, out FileInternalInformationManaged); }
        public static void NtQueryInformationFile(SafeFileHandle handle, out FILE_EA_INFORMATION_MANAGED FileEaInformationManaged) { NtQueryInformationFile<FILE_EA_INFORMATION_MANAGED>(handle, FILE_INFORMATION_CLASS.FileEaInformation, 4, out FileEaInformationManaged); }
        /// <summary>
        /// FILE_BASIC_INFORMATION_MANAGED appears in a set overload with the same
        /// FileBasicInformation class, so a query, modify and set round trip uses one struct type.
        /// </summary>
        public static void NtQueryInformationFile(SafeFileHandle handle, out FILE_BASIC_INFORMATION_MANAGED FileBasicInformationManaged) { NtQueryInformationFile<FILE_BASIC_INFORMATION_MANAGED>(handle, FILE_INFORMATION_CLASS.FileBasicInformation, 40, out FileBasicInformationManaged); }
        public static void NtQueryInformationFile(SafeFileHandle handle, out FILE_ATTRIBUTE_TAG_INFORMATION_MANAGED FileAttributeTagInformationManaged) { NtQueryInformationFile<FILE_ATTRIBUTE_TAG_INFORMATION_MANAGED>(handle, FILE_INFORMATION_CLASS.FileAttributeTagInformation, 8, out FileAttributeTagInformationManaged); }
        public static void NtQueryInformationFile(SafeFileHandle handle, out FILE_ALIGNMENT_INFORMATION_MANAGED FileAlignmentInformationManaged) { NtQueryInformationFile<FILE_ALIGNMENT_INFORMATION_MANAGED>(handle, FILE_INFORMATION_CLASS.FileAlignmentInformation, 4, out FileAlignmentInformationManaged); }
        /// <summary>
        /// Like every query overload here, this catches nothing, so errors from the generic method
        /// reach the caller unchanged.
        /// </summary>
        public static void NtQueryInformationFile(SafeFileHandle handle, out FILE_ACCESS_INFORMATION_MANAGED FileAccessInformationManaged) { NtQueryInformationFile<FILE_ACCESS_INFORMATION_MANAGED>(handle, FILE_INFORMATION_CLASS.FileAccessInformation, 4, out FileAccessInformationManaged); }
    }
}
