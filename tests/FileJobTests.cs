/*
 * Runs the file jobs through Nt's public overloads on real files in a temporary folder: create,
 * read and write, directory listing, information query, set information and full attributes. xUnit
 * builds a new instance for each test, so each test gets its own folder, created by the field
 * initializer and deleted with its contents in Dispose. Files are either opened through Open,
 * which gives a synchronous read-write handle, or written ahead with the File class so the NT
 * calls find them by path. Failures are checked by the NTSTATUS that the library puts in
 * IOException.HResult.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Microsoft.Win32.SafeHandles;
using CoveUnmanaged.NtTypes;
using Xunit;

namespace CoveUnmanaged.Tests
{
    /// <summary>
    /// One test a file job, through Nt's public overloads on a temporary folder; here the calls
    /// reach the ntdll stand-in of stubs/.
    /// </summary>
    public class FileJobTests : IDisposable
    {
        private const int STATUS_OBJECT_NAME_COLLISION = unchecked((int)0xC0000035);

        private readonly string folder = Directory.CreateTempSubdirectory().FullName;

        public void Dispose()
        {
            Directory.Delete(this.folder, true);
        }

        /// <summary>
        /// The folder path in NT form. Example: folder /tmp/abc and name a.txt give
        /// \??\C:\tmp\abc\a.txt; an empty name gives the folder itself.
        /// </summary>
        private string NtPath(string name)
        {
            return @"\??\C:" + Path.Combine(this.folder, name).Replace('/', '\\');
        }

        /// <summary>
        /// SynchronousIoNonAlert is needed because the read and write overloads take their counts
        /// from the status block as soon as the call returns.
        /// </summary>
        private SafeFileHandle Open(string name, CreateDispositions createDisposition, out CreateInformation createInformation)
        {
            return Nt.NtCreateFile(NtPath(name), GenericAccessMasks.GenericReadSynchronize | GenericAccessMasks.GenericWriteSynchronize, FileShares.All,
                createDisposition, CreateOptions.NonDirectoryFile | CreateOptions.SynchronousIoNonAlert, out createInformation);
        }

        [Fact]
        public void CreateGivesCreatedThenOpenedAndRefusesAnExistingFile()
        {
            CreateInformation createInformation;
            // Each handle is disposed before the next open, so the second open only meets an
            // existing file.
            using (Open("a.txt", CreateDispositions.Create, out createInformation))
                Assert.Equal(CreateInformation.FileCreated, createInformation);
            using (Open("a.txt", CreateDispositions.OpenIf, out createInformation))
                Assert.Equal(CreateInformation.FileOpened, createInformation);

            // Create on an existing name fails rather than opening it, and the status arrives as
            // the exception's HResult.
            IOException refused = Assert.Throws<IOException>(() => Open("a.txt", CreateDispositions.Create, out createInformation));
            Assert.Equal(STATUS_OBJECT_NAME_COLLISION, refused.HResult);
        }

        [Fact]
        public void WrittenBytesReadBackAtAnOffsetAndFromTheCurrentPosition()
        {
            CreateInformation createInformation;
            using (SafeFileHandle handle = Open("a.txt", CreateDispositions.Create, out createInformation))
            {
                byte[] buffer = new byte[5];
                int bytesRead;
                // After writing 11 bytes the position is 11.
                Nt.NtWriteFile(handle, Encoding.ASCII.GetBytes("hello world"));

                // Offset 0 rereads from the start into the 5-byte buffer and leaves the position
                // at 5, so the next read, with no offset, continues with " worl".
                Nt.NtReadFile(handle, buffer, 0, out bytesRead);
                Assert.Equal("hello", Encoding.ASCII.GetString(buffer, 0, bytesRead));
                Nt.NtReadFile(handle, buffer, out bytesRead);
                Assert.Equal(" worl", Encoding.ASCII.GetString(buffer, 0, bytesRead));
                // Offset 11 is the end of the file, where the end-of-file status becomes 0 bytes
                // instead of an exception.
                Nt.NtReadFile(handle, buffer, 11, out bytesRead);
                Assert.Equal(0, bytesRead);
            }
        }

        [Fact]
        public void ListingWithAMaskGivesTheMatchingNames()
        {
            // Written with the File class, each file holding one byte; c.log is the one the mask
            // leaves out.
            File.WriteAllText(Path.Combine(this.folder, "a.txt"), "a");
            File.WriteAllText(Path.Combine(this.folder, "b.txt"), "b");
            File.WriteAllText(Path.Combine(this.folder, "c.log"), "c");
            using (SafeFileHandle directory = Nt.NtCreateFile(NtPath(""), FileAccessMasks.ListDirectory, FileShares.All, CreateDispositions.Open,
                CreateOptions.DirectoryFile | CreateOptions.SynchronousIoNonAlert))
            {
                IEnumerable<FILE_BOTH_DIR_INFORMATION_MANAGED> entries;
                Nt.NtQueryDirectoryFile(directory, false, "*.txt", true, out entries);
                // The call does not fix the listing order, so the names are sorted before
                // comparing.
                Assert.Equal(new[] { "a.txt", "b.txt" }, entries.Select(e => e.FileName).OrderBy(n => n));
                Assert.All(entries, e => Assert.Equal(1, e.EndOfFile));

                // restartScan false continues after the first scan, which already returned every
                // match, so the no-more-files status gives an empty sequence.
                Nt.NtQueryDirectoryFile(directory, false, null, false, out entries);
                Assert.Empty(entries);
            }
        }

        [Fact]
        public void StandardAndAllInformationDescribeAWrittenFile()
        {
            CreateInformation createInformation;
            using (SafeFileHandle handle = Open("a.txt", CreateDispositions.Create, out createInformation))
            {
                FILE_STANDARD_INFORMATION_MANAGED standard;
                FILE_ALL_INFORMATION_MANAGED all;
                // 100 zero bytes, so EndOfFile is 100, and the position after the write is 100
                // too.
                Nt.NtWriteFile(handle, new byte[100]);

                Nt.NtQueryInformationFile(handle, out standard);
                Assert.Equal(100, standard.EndOfFile);
                Assert.Equal(1u, standard.NumberOfLinks);
                Assert.False(standard.Directory);

                Nt.NtQueryInformationFile(handle, out all);
                Assert.Equal(100, all.StandardInformation.EndOfFile);
                Assert.Equal(100, all.PositionInformation.CurrentByteOffset);
                Assert.Equal(NtTypes.FileAttributes.Archive, all.BasicInformation.FileAttributesValue);
                // The name information holds the path without the volume prefix, so \??\C: is cut
                // from the NT path before comparing.
                Assert.Equal(NtPath("a.txt").Substring(@"\??\C:".Length), all.NameInformation.FileName);
            }
        }

        [Fact]
        public void SetInformationEndsRenamesAndDeletesAFile()
        {
            CreateInformation createInformation;
            File.WriteAllText(Path.Combine(this.folder, "taken.txt"), "x");
            using (SafeFileHandle handle = Open("a.txt", CreateDispositions.Create, out createInformation))
            {
                FILE_END_OF_FILE_INFORMATION_MANAGED endOfFile = new FILE_END_OF_FILE_INFORMATION_MANAGED();
                FILE_RENAME_INFORMATION_MANAGED rename = new FILE_RENAME_INFORMATION_MANAGED();
                FILE_DISPOSITION_INFORMATION_MANAGED disposition = new FILE_DISPOSITION_INFORMATION_MANAGED();
                Nt.NtWriteFile(handle, new byte[100]);

                endOfFile.EndOfFile = 10;
                // Cuts the 100 written bytes to 10, and FileInfo reads the new length from disk.
                Nt.NtSetInformationFile(handle, endOfFile);
                Assert.Equal(10, new FileInfo(Path.Combine(this.folder, "a.txt")).Length);

                // ReplaceIfExists is left false, so renaming onto taken.txt is refused with the
                // name-collision status and the file keeps its name.
                rename.FileName = NtPath("taken.txt");
                IOException refused = Assert.Throws<IOException>(() => Nt.NtSetInformationFile(handle, rename));
                Assert.Equal(STATUS_OBJECT_NAME_COLLISION, refused.HResult);
                rename.FileName = NtPath("b.txt");
                Nt.NtSetInformationFile(handle, rename);
                Assert.True(File.Exists(Path.Combine(this.folder, "b.txt")));
                Assert.False(File.Exists(Path.Combine(this.folder, "a.txt")));

                disposition.DeleteFile = true;
                Nt.NtSetInformationFile(handle, disposition);
                // b.txt is expected to be gone while the handle is still open.
                Assert.False(File.Exists(Path.Combine(this.folder, "b.txt")));
            }
        }

        [Fact]
        public void FullAttributesAreFoundForAFileAndNotForAMissingPath()
        {
            FILE_NETWORK_OPEN_INFORMATION_MANAGED information;
            File.WriteAllBytes(Path.Combine(this.folder, "a.txt"), new byte[7]);

            // The 7 bytes written ahead give EndOfFile 7; a missing name gives false rather than
            // an exception.
            Assert.True(Nt.TryNtQueryFullAttributesFile(NtPath("a.txt"), out information));
            Assert.Equal(7, information.EndOfFile);
            Assert.False(Nt.TryNtQueryFullAttributesFile(NtPath("missing.txt"), out information));
        }
    }
}
