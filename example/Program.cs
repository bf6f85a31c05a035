/*
 * Runs each library job once on a folder named on the command line. It opens the folder, then
 * creates hello.txt in it, writes it and reads it back, queries its size, lists the folder,
 * renames the file and marks it for deletion. Next it looks up both names by path, and last it
 * derives an HKDF key from the other three arguments. Each step prints its result, and an NT call
 * that fails throws an IOException that ends the program. The folder handle opened first stays
 * open across the file steps because the listing needs it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Microsoft.Win32.SafeHandles;
using CoveUnmanaged.NtTypes;

namespace CoveUnmanaged.Example
{
    /// <summary>
    /// Shows the library's jobs on a folder: a file is created, written, read back, queried,
    /// listed, renamed and deleted through Nt's overloads; then an HKDF key is derived.
    /// </summary>
    public class Program
    {
        public static void Main(string[] args)
        {
            // Four arguments are needed: the folder, then the key material, salt and context for
            // the key at the end. With fewer, only the usage line is printed.
            if (args.Length < 4)
            {
                Console.WriteLine("Usage: dotnet run --project example -- FOLDER KEY SALT CONTEXT");
                return;
            }

            // The volume \??\C:\ is this machine's / here.
            string folder = @"\??\C:" + Path.GetFullPath(args[0]).TrimEnd('/').Replace('/', '\\');
            CreateInformation createInformation;
            int bytesRead;

            // folder is the full path in NT form: for FOLDER /tmp/x, GetFullPath keeps /tmp/x and
            // the result is \??\C:\tmp\x. OpenIf creates the folder if it is missing, and
            // ListDirectory is the right the listing below needs on this handle.
            using (SafeFileHandle directory = Nt.NtCreateFile(folder, FileAccessMasks.ListDirectory, FileShares.All, CreateDispositions.OpenIf,
                CreateOptions.DirectoryFile | CreateOptions.SynchronousIoNonAlert, out createInformation))
            {
                Console.WriteLine(String.Format("folder {0}: {1}", folder, createInformation));

                // OverwriteIf empties an existing hello.txt, so the read below sees only this
                // run's bytes. SynchronousIoNonAlert lets the read and write calls take their
                // counts as soon as they return.
                using (SafeFileHandle file = Nt.NtCreateFile(folder + @"\hello.txt", GenericAccessMasks.GenericReadSynchronize | GenericAccessMasks.GenericWriteSynchronize,
                    FileShares.All, CreateDispositions.OverwriteIf, CreateOptions.NonDirectoryFile | CreateOptions.SynchronousIoNonAlert, out createInformation))
                {
                    Console.WriteLine(String.Format("create hello.txt: {0}", createInformation));

                    Nt.NtWriteFile(file, Encoding.UTF8.GetBytes("Hello, world!"));
                    byte[] buffer = new byte[64];
                    // The write leaves the position at 13, so the read passes offset 0 to start
                    // from the beginning; bytesRead, 13 here, bounds the decoded text within the
                    // 64-byte buffer.
                    Nt.NtReadFile(file, buffer, 0, out bytesRead);
                    Console.WriteLine(String.Format("read back: {0}", Encoding.UTF8.GetString(buffer, 0, bytesRead)));

                    FILE_STANDARD_INFORMATION_MANAGED standard;
                    // EndOfFile here is the 13 bytes just written.
                    Nt.NtQueryInformationFile(file, out standard);
                    Console.WriteLine(String.Format("standard information: EndOfFile {0}, AllocationSize {1}, NumberOfLinks {2}, Directory {3}",
                        standard.EndOfFile, standard.AllocationSize, standard.NumberOfLinks, standard.Directory));

                    IEnumerable<FILE_NAMES_INFORMATION_MANAGED> names;
                    // No mask and restartScan true list the folder's entries from the start,
                    // hello.txt among them; singleEntry false allows more than one entry per call.
                    Nt.NtQueryDirectoryFile(directory, false, null, true, out names);
                    Console.WriteLine(String.Format("folder lists: {0}", String.Join(", ", names.Select(n => n.FileName))));

                    // RootDirectory stays null, which the conversion writes as a zero handle, so
                    // FileName must be the full NT path. ReplaceIfExists lets the rename replace a
                    // renamed.txt left from an earlier run.
                    FILE_RENAME_INFORMATION_MANAGED rename = new FILE_RENAME_INFORMATION_MANAGED();
                    rename.ReplaceIfExists = true;
                    rename.FileName = folder + @"\renamed.txt";
                    Nt.NtSetInformationFile(file, rename);
                    FILE_NAME_INFORMATION_MANAGED name;
                    // Querying the name through the same handle shows the new name.
                    Nt.NtQueryInformationFile(file, out name);
                    Console.WriteLine(String.Format("renamed to: {0}", name.FileName));

                    // Setting DeleteFile marks the file through the open handle; DeletePending in
                    // the standard information then reports that mark.
                    FILE_DISPOSITION_INFORMATION_MANAGED disposition = new FILE_DISPOSITION_INFORMATION_MANAGED();
                    disposition.DeleteFile = true;
                    Nt.NtSetInformationFile(file, disposition);
                    Nt.NtQueryInformationFile(file, out standard);
                    Console.WriteLine(String.Format("deleted: DeletePending {0}", standard.DeletePending));
                }
            }

            FILE_NETWORK_OPEN_INFORMATION_MANAGED attributes;
            // Both names are looked up by path after the handles are closed; the Try overload
            // reports a name that is not found as false instead of throwing.
            foreach (string path in new[] { folder + @"\hello.txt", folder + @"\renamed.txt" })
                Console.WriteLine(String.Format("{0} found: {1}", path, Nt.TryNtQueryFullAttributesFile(path, out attributes)));

            // The three remaining arguments are taken as UTF-8 bytes for the input key material,
            // the salt and the context, and 32 bytes are derived.
            byte[] key = Cng.HkdfHMACSHA512(32, Encoding.UTF8.GetBytes(args[1]), Encoding.UTF8.GetBytes(args[2]), Encoding.UTF8.GetBytes(args[3]));
            // Convert.ToHexString gives upper-case digits, so the key is lowered before printing:
            // 64 hex characters for 32 bytes.
            Console.WriteLine(String.Format("HKDF-HMAC-SHA512, 32 bytes: {0}", Convert.ToHexString(key).ToLowerInvariant()));
        }
    }
}
