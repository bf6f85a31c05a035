/*
 * Checks the FromNative parsers on byte arrays laid out by hand, with no system call. Put and
 * PutName write integers and UTF-16 names at chosen offsets. Parse pins the array and hands it to
 * a new T with a length that may be shorter than the array, so a minimum-length check can be hit
 * without reading past the array. The tests cover the length checks, a both-dir entry with short
 * and long names, a chained stream list and the block offsets of the all-information layout.
 */
using System;
using System.Linq;
using System.Text;
using CoveUnmanaged.NtTypes;
using Xunit;

namespace CoveUnmanaged.Tests
{
    /// <summary>
    /// The parsers' rules on hand-made native buffers.
    /// </summary>
    public class ParserTests
    {
        private static unsafe T Parse<T>(byte[] bytes, int length) where T : struct, IFromNative
        {
            T value = new T();
            fixed (byte* ptr = bytes)
                value.FromNative(ptr, (uint)length);
            return value;
        }

        /// <summary>
        /// Writes the low size bytes of value in the machine's byte order, the order the parsers
        /// read back with plain pointer loads. Example: Put(bytes, 40, 1234, 8) fills bytes 40 to
        /// 47.
        /// </summary>
        private static void Put(byte[] bytes, int offset, long value, int size)
        {
            BitConverter.GetBytes(value).AsSpan(0, size).CopyTo(bytes.AsSpan(offset));
        }

        /// <summary>
        /// The length field counts bytes, two per character, as the native structs do;
        /// Encoding.Unicode writes little-endian UTF-16 characters.
        /// </summary>
        private static void PutName(byte[] bytes, int lengthOffset, int lengthSize, int nameOffset, string name)
        {
            Put(bytes, lengthOffset, name.Length * 2, lengthSize);
            Encoding.Unicode.GetBytes(name).CopyTo(bytes, nameOffset);
        }

        [Fact]
        public void ABufferShorterThanTheMinimumThrows()
        {
            byte[] bytes = new byte[128];
            // 5 and 25 are one below the name and stream parsers' minimums of 6 and 26. 95 and 101
            // are likewise too short for the both-dir and all-information layouts.
            Assert.Throws<ArgumentOutOfRangeException>(() => Parse<FILE_NAME_INFORMATION_MANAGED>(bytes, 5));
            Assert.Throws<ArgumentOutOfRangeException>(() => Parse<FILE_STREAM_INFORMATION_MANAGED>(bytes, 25));
            Assert.Throws<ArgumentOutOfRangeException>(() => Parse<FILE_BOTH_DIR_INFORMATION_MANAGED>(bytes, 95));
            Assert.Throws<ArgumentOutOfRangeException>(() => Parse<FILE_ALL_INFORMATION_MANAGED>(bytes, 101));
        }

        [Fact]
        public void ABothDirEntryGivesItsShortAndLongNames()
        {
            // The long name starts at 94, so its 21 characters need 42 more bytes, 136 in all.
            byte[] bytes = new byte[94 + 2 * "a long file name.text".Length];
            Put(bytes, 40, 1234, 8);
            Put(bytes, 56, 0x20, 4);
            // The short name's length sits in a 1-byte field at 68 with its characters at 70, so
            // 12 characters are written as 24. The long name's length is a 4-byte field at 60.
            PutName(bytes, 68, 1, 70, "ALONGF~1.TEX");
            PutName(bytes, 60, 4, 94, "a long file name.text");

            FILE_BOTH_DIR_INFORMATION_MANAGED entry = Parse<FILE_BOTH_DIR_INFORMATION_MANAGED>(bytes, bytes.Length);

            Assert.Equal("ALONGF~1.TEX", entry.ShortName);
            Assert.Equal("a long file name.text", entry.FileName);
            Assert.Equal(1234, entry.EndOfFile);
            // The 0x20 written at 56 reads back as Archive.
            Assert.Equal(FileAttributes.Archive, entry.FileAttributes);
        }

        [Fact]
        public void AStreamChainIsWalkedByNextEntryOffset()
        {
            byte[] bytes = new byte[40 + 24 + 2 * ":extra:$DATA".Length];
            // The first NextEntryOffset, 40, points at the second entry, whose own offset stays 0
            // and ends the chain. ::$DATA takes 14 bytes from 24, ending before 40.
            Put(bytes, 0, 40, 4);
            Put(bytes, 8, 100, 8);
            Put(bytes, 16, 4096, 8);
            PutName(bytes, 4, 4, 24, "::$DATA");
            Put(bytes, 40 + 8, 5, 8);
            PutName(bytes, 40 + 4, 4, 40 + 24, ":extra:$DATA");

            FILE_STREAMS_INFORMATION_MANAGED streams = Parse<FILE_STREAMS_INFORMATION_MANAGED>(bytes, bytes.Length);

            Assert.Equal(new[] { "::$DATA", ":extra:$DATA" }, streams.FileStreams.Select(s => s.StreamName));
            Assert.Equal(new[] { 100L, 5L }, streams.FileStreams.Select(s => s.StreamSize));
            Assert.Equal(4096, streams.FileStreams.First().StreamAllocationSize);
        }

        [Fact]
        public void AllInformationReadsEachBlockAtItsOffset()
        {
            // Each value sits at its block's offset in the all-information layout. The
            // 10-character name takes 20 bytes from 100, 120 in all.
            byte[] bytes = new byte[100 + 2 * @"\dir\a.txt".Length];
            Put(bytes, 16, 11, 8);
            Put(bytes, 32, 0x10, 4);
            Put(bytes, 48, 100, 8);
            Put(bytes, 56, 2, 4);
            // Byte 61 is the Directory flag; byte 60 stays 0, so DeletePending reads false.
            bytes[61] = 1;
            Put(bytes, 64, 77, 8);
            Put(bytes, 76, 0x00100000, 4);
            Put(bytes, 80, 9, 8);
            // As the asserts below show, 0x20 at 88 reads as SynchronousIoNonAlert and 0x1FF at 92
            // as Byte512.
            Put(bytes, 88, 0x20, 4);
            Put(bytes, 92, 0x1FF, 4);
            PutName(bytes, 96, 4, 100, @"\dir\a.txt");

            FILE_ALL_INFORMATION_MANAGED all = Parse<FILE_ALL_INFORMATION_MANAGED>(bytes, bytes.Length);

            Assert.Equal(11, all.BasicInformation.LastWriteTimeFileTime);
            Assert.Equal(FileAttributes.Directory, all.BasicInformation.FileAttributesValue);
            Assert.Equal(100, all.StandardInformation.EndOfFile);
            Assert.Equal(2u, all.StandardInformation.NumberOfLinks);
            Assert.True(all.StandardInformation.Directory);
            Assert.False(all.StandardInformation.DeletePending);
            Assert.Equal(77, all.InternalInformation.IndexNumber);
            Assert.Equal(AccessMasks.Synchronize, all.AccessInformation.AccessFlags);
            Assert.Equal(9, all.PositionInformation.CurrentByteOffset);
            Assert.Equal(CreateOptions.SynchronousIoNonAlert, all.ModeInformation.Mode);
            Assert.Equal(FileAlignments.Byte512, all.AlignmentInformation.AlignmentRequirement);
            Assert.Equal(@"\dir\a.txt", all.NameInformation.FileName);
        }
    }
}
