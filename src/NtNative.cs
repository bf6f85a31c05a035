/*
 * Turns managed arguments into ntdll calls and turns their results back into managed values. Each
 * path or name is pinned and wrapped in a UNICODE_STRING inside an OBJECT_ATTRIBUTES built on the
 * stack, and read and write buffers are pinned arrays. Query results land in NativeMemory buffers
 * that the caller's type T parses through FromNative. Set calls take a _NativeBuffer produced by
 * ToNativeBufferNew, and both kinds of buffer are freed in finally blocks. Every status goes
 * through ThrowOnFailure unless a method first maps a known status to an empty, end or retry
 * result.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;
using CoveUnmanaged.NtTypes;

namespace CoveUnmanaged {
    /// <summary>
    /// The core calls that the overloads in Nt.cs forward to. Each one P/Invokes ntdll with its
    /// native signature; a failing NTSTATUS throws an IOException whose HResult is the status.
    /// </summary>
    public partial class Nt
    {
        /// <summary>
        /// As ints, the 0x8 warnings and the 0xC errors are all negative, so ThrowOnFailure would
        /// throw on each. The methods below test for these first wherever they mean a retry, an end
        /// or an empty result.
        /// </summary>
        private const int STATUS_BUFFER_OVERFLOW = unchecked((int)0x80000005);
        private const int STATUS_NO_MORE_FILES = unchecked((int)0x80000006);
        private const int STATUS_INFO_LENGTH_MISMATCH = unchecked((int)0xC0000004);
        private const int STATUS_NO_SUCH_FILE = unchecked((int)0xC000000F);
        private const int STATUS_END_OF_FILE = unchecked((int)0xC0000011);
        private const int STATUS_BUFFER_TOO_SMALL = unchecked((int)0xC0000023);
        /// <summary>
        /// Set by NewObjectAttributes, so names opened or queried here are matched without regard
        /// to case.
        /// </summary>
        private const uint OBJ_CASE_INSENSITIVE = 0x00000040;

        /// <summary>
        /// Length and MaximumLength count bytes, not characters, and no terminating null is
        /// counted, so a pinned .NET string can serve as Buffer directly.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private unsafe struct UNICODE_STRING
        {
            public ushort Length;
            public ushort MaximumLength;
            public char* Buffer;
        }

        /// <summary>
        /// Length must hold the struct's own size. RootDirectory stays zero here, so ObjectName is
        /// resolved as a full path.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private unsafe struct OBJECT_ATTRIBUTES
        {
            public uint Length;
            public IntPtr RootDirectory;
            public UNICODE_STRING* ObjectName;
            public uint Attributes;
            public IntPtr SecurityDescriptor;
            public IntPtr SecurityQualityOfService;
        }

        /// <summary>
        /// Status overlays a pointer in the native union, hence IntPtr. Information is the call's
        /// result count, such as the bytes read, or the create result.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct IO_STATUS_BLOCK
        {
            public IntPtr Status;
            public UIntPtr Information;
        }

        [DllImport("ntdll")] private static unsafe extern int NtCreateFile(IntPtr* fileHandle, uint desiredAccess, OBJECT_ATTRIBUTES* objectAttributes, IO_STATUS_BLOCK* ioStatusBlock, long* allocationSize, uint fileAttributes, uint shareAccess, uint createDisposition, uint createOptions, void* eaBuffer, uint eaLength);
        [DllImport("ntdll")] private static unsafe extern int NtReadFile(SafeFileHandle fileHandle, IntPtr eventHandle, IntPtr apcRoutine, IntPtr apcContext, IO_STATUS_BLOCK* ioStatusBlock, byte* buffer, uint length, long* byteOffset, uint* key);
        [DllImport("ntdll")] private static unsafe extern int NtWriteFile(SafeFileHandle fileHandle, IntPtr eventHandle, IntPtr apcRoutine, IntPtr apcContext, IO_STATUS_BLOCK* ioStatusBlock, byte* buffer, uint length, long* byteOffset, uint* key);
        [DllImport("ntdll")] private static unsafe extern int NtQueryDirectoryFile(SafeFileHandle fileHandle, IntPtr eventHandle, IntPtr apcRoutine, IntPtr apcContext, IO_STATUS_BLOCK* ioStatusBlock, byte* fileInformation, uint length, FILE_INFORMATION_CLASS fileInformationClass, byte returnSingleEntry, UNICODE_STRING* fileName, byte restartScan);
        [DllImport("ntdll")] private static unsafe extern int NtQueryInformationFile(SafeFileHandle fileHandle, IO_STATUS_BLOCK* ioStatusBlock, byte* fileInformation, uint length, FILE_INFORMATION_CLASS fileInformationClass);
        [DllImport("ntdll")] private static unsafe extern int NtSetInformationFile(SafeFileHandle fileHandle, IO_STATUS_BLOCK* ioStatusBlock, byte* fileInformation, uint length, FILE_INFORMATION_CLASS fileInformationClass);
        [DllImport("ntdll")] private static unsafe extern int NtQueryFullAttributesFile(OBJECT_ATTRIBUTES* objectAttributes, byte* fileInformation);

        /// <summary>
        /// Negative means error or warning severity, so success and informational statuses pass.
        /// The status becomes the HResult, which lets callers test for one status, as the tests do
        /// for a name collision.
        /// </summary>
        private static void ThrowOnFailure(string call, int status)
        {
            if (status < 0)
                throw new IOException(String.Format("{0} failed with NTSTATUS 0x{1:X8}.", call, status), status);
        }

        /// <summary>
        /// A null value gives length 0, and pinning a null string with fixed yields a null buffer.
        /// Example: \??\C:\x has 8 characters, so Length and MaximumLength are 16. Length is a
        /// ushort, so a name fits only up to 32767 characters.
        /// </summary>
        private static unsafe UNICODE_STRING NewUnicodeString(char* buffer, string value)
        {
            UNICODE_STRING unicodeString = new UNICODE_STRING();
            unicodeString.Length = (ushort)(value == null ? 0 : value.Length * 2);
            unicodeString.MaximumLength = unicodeString.Length;
            unicodeString.Buffer = buffer;
            return unicodeString;
        }

        /// <summary>
        /// The returned struct holds objectName's address, so that UNICODE_STRING must stay in
        /// scope, with its characters pinned, until the native call returns. Both callers keep all
        /// of it inside one fixed block.
        /// </summary>
        private static unsafe OBJECT_ATTRIBUTES NewObjectAttributes(UNICODE_STRING* objectName)
        {
            OBJECT_ATTRIBUTES objectAttributes = new OBJECT_ATTRIBUTES();
            objectAttributes.Length = (uint)sizeof(OBJECT_ATTRIBUTES);
            objectAttributes.ObjectName = objectName;
            objectAttributes.Attributes = OBJ_CASE_INSENSITIVE;
            return objectAttributes;
        }

        private static unsafe SafeFileHandle NtCreateFile(string path, uint desiredAccess, long? allocationSize, NtTypes.FileAttributes fileAttributes, NtTypes.FileShares shareAccess, CreateDispositions createDisposition, CreateOptions createOptions, out CreateInformation createInformation)
        {
            IntPtr handle;
            IO_STATUS_BLOCK ioStatus;
            // A pointer cannot point into a long?, so the value is copied to size, and a null
            // pointer is passed when no allocation size is given.
            long size = allocationSize.GetValueOrDefault();
            fixed (char* name = path)
            {
                UNICODE_STRING objectName = NewUnicodeString(name, path);
                OBJECT_ATTRIBUTES objectAttributes = NewObjectAttributes(&objectName);
                ThrowOnFailure("NtCreateFile", NtCreateFile(&handle, desiredAccess, &objectAttributes, &ioStatus, allocationSize.HasValue ? &size : null,
                    (uint)fileAttributes, (uint)shareAccess, (uint)createDisposition, (uint)createOptions, null, 0));
            }
            // For a create, Information holds which disposition took place, such as created or
            // opened.
            createInformation = (CreateInformation)ioStatus.Information;
            // Reached only on success, so the new SafeFileHandle wraps a real handle and closes it
            // when disposed.
            return new SafeFileHandle(handle, true);
        }

        private static unsafe void NtReadFile(SafeFileHandle handle, byte[] buffer, int offset, int length, long? fileOffset, out int bytesRead)
        {
            IO_STATUS_BLOCK ioStatus;
            // A null fileOffset passes a null byte offset, so the read starts at the handle's
            // current position; a value reads at that absolute offset. The offset parameter
            // instead picks where in buffer the bytes land.
            long position = fileOffset.GetValueOrDefault();
            fixed (byte* data = buffer)
            {
                int status = NtReadFile(handle, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, &ioStatus, data + offset, (uint)length, fileOffset.HasValue ? &position : null, null);
                // Reading at or past the end gives 0 bytes rather than an exception: a read at
                // offset 11 of an 11-byte file returns 0.
                if (status == STATUS_END_OF_FILE)
                {
                    bytesRead = 0;
                    return;
                }
                ThrowOnFailure("NtReadFile", status);
            }
            // Information is read as soon as the call returns, which holds for handles opened with
            // SynchronousIoNonAlert, as the shown callers do.
            bytesRead = (int)ioStatus.Information;
        }

        private static unsafe void NtWriteFile(SafeFileHandle handle, byte[] buffer, int offset, int length, long? fileOffset)
        {
            IO_STATUS_BLOCK ioStatus;
            // Same offset rules as the read. The number of bytes written is not reported, and any
            // failing status throws.
            long position = fileOffset.GetValueOrDefault();
            fixed (byte* data = buffer)
                ThrowOnFailure("NtWriteFile", NtWriteFile(handle, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, &ioStatus, data + offset, (uint)length, fileOffset.HasValue ? &position : null, null));
        }

        /// <summary>
        /// One native query; the entries are walked by NextOffset, each parsed on the bytes left
        /// from it. No more entries, or none that match the mask, give an empty sequence.
        /// </summary>
        private static unsafe void NtQueryDirectoryFile<T>(SafeFileHandle handle, bool singleEntry, string fileName, bool restartScan, uint bufferSize, FILE_INFORMATION_CLASS fileInformationClass, out IEnumerable<T> fileInformations) where T : struct, IFromNative, INextOffset
        {
            List<T> entries = new List<T>();
            IO_STATUS_BLOCK ioStatus;
            // The buffer holds as many whole entries as fit in bufferSize. This is one call, so a
            // folder with more entries needs further calls with restartScan false to get the rest.
            byte* buffer = (byte*)NativeMemory.Alloc(bufferSize);
            try
            {
                int status;
                fixed (char* name = fileName)
                {
                    UNICODE_STRING mask = NewUnicodeString(name, fileName);
                    // A null fileName passes no mask at all, not an empty one.
                    status = NtQueryDirectoryFile(handle, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, &ioStatus, buffer, bufferSize, fileInformationClass,
                        (byte)(singleEntry ? 1 : 0), fileName == null ? null : &mask, (byte)(restartScan ? 1 : 0));
                }
                // Both statuses mean nothing is left to list, and the method returns the empty
                // list. Any other negative status, STATUS_BUFFER_OVERFLOW included, throws.
                if (status != STATUS_NO_MORE_FILES && status != STATUS_NO_SUCH_FILE)
                {
                    ThrowOnFailure("NtQueryDirectoryFile", status);
                    byte* entry = buffer;
                    // length counts the bytes left from the current entry, so each FromNative can
                    // check its entry against the end of the data. Example: with 200 bytes and a
                    // second entry at 104, that entry is parsed with 96.
                    uint length = (uint)ioStatus.Information;
                    while (true)
                    {
                        T fileInformation = new T();
                        fileInformation.FromNative(entry, length);
                        entries.Add(fileInformation);
                        // A NextOffset of 0 marks the last entry.
                        if (fileInformation.NextOffset == 0)
                            break;
                        entry += fileInformation.NextOffset;
                        length -= fileInformation.NextOffset;
                    }
                }
            }
            finally
            {
                // Runs even when a parser throws, so the buffer is freed on that path too.
                NativeMemory.Free(buffer);
            }
            fileInformations = entries;
        }

        /// <summary>
        /// Starts with the size given and doubles it while the status says the buffer is too small.
        /// </summary>
        private static unsafe void NtQueryInformationFile<T>(SafeFileHandle handle, FILE_INFORMATION_CLASS fileInformationClass, uint size, out T fileInformation) where T : struct, IFromNative
        {
            IO_STATUS_BLOCK ioStatus;
            while (true)
            {
                // Each pass allocates a new buffer, and the finally frees it on the continue path
                // as well. Example: a start of 80 bytes goes to 160, then 320, until the data fit.
                byte* buffer = (byte*)NativeMemory.Alloc(size);
                try
                {
                    int status = NtQueryInformationFile(handle, &ioStatus, buffer, size, fileInformationClass);
                    // STATUS_BUFFER_OVERFLOW comes with partial data; it is discarded like the
                    // other two and the query runs again with a larger buffer.
                    if (status == STATUS_BUFFER_OVERFLOW || status == STATUS_BUFFER_TOO_SMALL || status == STATUS_INFO_LENGTH_MISMATCH)
                    {
                        size *= 2;
                        continue;
                    }
                    ThrowOnFailure("NtQueryInformationFile", status);
                    fileInformation = new T();
                    // Information is the number of bytes filled, given to the parser as the length
                    // it may read.
                    fileInformation.FromNative(buffer, (uint)ioStatus.Information);
                    return;
                }
                finally
                {
                    NativeMemory.Free(buffer);
                }
            }
        }

        private static unsafe void NtSetInformationFile(SafeFileHandle handle, IToNative fileInformation, FILE_INFORMATION_CLASS fileInformationClass)
        {
            IO_STATUS_BLOCK ioStatus;
            // The buffer holds the native layout written by the struct, with its byte length in
            // the header; passing that length tells the call how much to read.
            _NativeBuffer* buffer = fileInformation.ToNativeBufferNew();
            try
            {
                ThrowOnFailure("NtSetInformationFile", NtSetInformationFile(handle, &ioStatus, _NativeBuffer.Data(buffer), buffer->Length, fileInformationClass));
            }
            finally
            {
                // Freed in finally, so a failing status still releases it.
                _NativeBuffer.Free(buffer);
            }
        }

        private static unsafe void NtQueryFullAttributesFile(string path, out FILE_NETWORK_OPEN_INFORMATION_MANAGED fileNetworkOpenInformation)
        {
            // The buffer has one fixed size on the stack, and the same 56 is given to FromNative
            // as the length, so the two values must stay equal.
            byte* buffer = stackalloc byte[56];
            fixed (char* name = path)
            {
                UNICODE_STRING objectName = NewUnicodeString(name, path);
                OBJECT_ATTRIBUTES objectAttributes = NewObjectAttributes(&objectName);
                // A missing path throws here like any other failing status.
                ThrowOnFailure("NtQueryFullAttributesFile", NtQueryFullAttributesFile(&objectAttributes, buffer));
            }
            fileNetworkOpenInformation = new FILE_NETWORK_OPEN_INFORMATION_MANAGED();
            fileNetworkOpenInformation.FromNative(buffer, 56);
        }
    }
}
