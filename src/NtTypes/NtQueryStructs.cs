/*
 * Decodes native file-query results into managed structs; each FromNative checks a minimum buffer
 * length and then reads fixed offsets. Most records are a few scalar fields. The all-information
 * record is built by handing each sub-decoder a pointer and the remaining length at its known
 * offset. The streams record instead walks a chain of variable-size entries, advancing by each
 * entry's NextEntryOffset until it reads zero.
 */
using System;
using System.Collections.Generic;

namespace CoveUnmanaged.NtTypes
{
    public struct FILE_ACCESS_INFORMATION_MANAGED : IFromNative
    {
        public AccessMasks AccessFlags;

        unsafe public void FromNative(void* ptr, uint length)
        {
            if (length < 4)
                throw new ArgumentOutOfRangeException("length", 
                    String.Format("Buffer length is {0}, but need at least {1}.", length, 4
                ));

            // The raw 32-bit mask is cast to AccessMasks as-is, so bits without a named member are
            // kept.
            this.AccessFlags = (AccessMasks)(*(uint*)((byte*)(ptr) + 0));
        }
    }

    public struct FILE_ALIGNMENT_INFORMATION_MANAGED : IFromNative
    {
        public FileAlignments AlignmentRequirement;

        unsafe public void FromNative(void* ptr, uint length)
        {
            if (length < 4)
                throw new ArgumentOutOfRangeException("length", String.Format(
                    "Buffer length is {0}, but need at least {1}.", length, 4
                ));

            this.AlignmentRequirement = (FileAlignments)(*(uint*)((byte*) (ptr) + 0));
        }
    }

    public struct FILE_ATTRIBUTE_TAG_INFORMATION_MANAGED : IFromNative
    {
        public FileAttributes FileAttributesValue;
        public uint ReparseTag;

        unsafe public void FromNative(void* ptr, uint length)
        {
            if (length < 8)
                throw new ArgumentOutOfRangeException("length", String.Format(
                    "Buffer length is {0}, but need at least {1}.", length, 8
                ));

            // Attributes occupy bytes 0 to 3 and the reparse tag bytes 4 to 7; the tag stays a
            // plain uint with no enum mapping.
            this.FileAttributesValue = (FileAttributes)(*(uint*)((byte *)(ptr) + 0));
            this.ReparseTag          = *(uint *)((byte *)(ptr) + 4);
        }
    }

    public struct FILE_EA_INFORMATION_MANAGED : IFromNative
    {
        public uint EaSize;

        unsafe public void FromNative(void* ptr, uint length)
        {
            if (length < 4)
                throw new ArgumentOutOfRangeException("length", String.Format(
                    "Buffer length is {0}, but need at least {1}.", length, 4
                ));

            this.EaSize = *(uint*) ((byte*) (ptr) + 0);
        }
    }

    public struct FILE_INTERNAL_INFORMATION_MANAGED : IFromNative
    {
        public Int64 IndexNumber;

        unsafe public void FromNative(void* ptr, uint length)
        {
            if (length < 8)
                throw new ArgumentOutOfRangeException("length", String.Format(
                    "Buffer length is {0}, but need at least {1}.", length, 8
                ));

            this.IndexNumber = *(Int64*)((byte*) (ptr) + 0);
        }
    }

    public struct FILE_MODE_INFORMATION_MANAGED : IFromNative
    {
        public CreateOptions Mode;

        unsafe public void FromNative(void* ptr, uint length)
        {
            if (length < 4)
                throw new ArgumentOutOfRangeException("length", String.Format(
                    "Buffer length is {0}, but need at least {1}.", length, 4
                ));

            this.Mode = (CreateOptions)(*(uint*)((byte*) (ptr) + 0));
        }
    }

    public struct FILE_STANDARD_INFORMATION_MANAGED : IFromNative
    {
        public Int64 AllocationSize;
        public Int64 EndOfFile;
        public uint NumberOfLinks;
        public bool DeletePending;
        public bool Directory;

        unsafe public void FromNative(void* ptr, uint length)
        {
            // The fields end at byte 22; 24 is the padded record size.
            if (length < 24)
                throw new ArgumentOutOfRangeException("length", String.Format(
                    "Buffer length is {0}, but need at least {1}.", length, 24
                ));

            this.AllocationSize = *(Int64*)((byte *)(ptr) + 0);
            this.EndOfFile      = *(Int64*)((byte *)(ptr) + 8);
            this.NumberOfLinks  = *(uint *) ((byte *)(ptr) + 16);
            // Each flag is one byte, and any nonzero value maps to true, so 1 and 255 both read as
            // set.
            this.DeletePending  = *(byte *) ((byte *)(ptr) + 20) == 0 ? false : true;
            this.Directory      = *(byte *) ((byte *)(ptr) + 21) == 0 ? false : true;
        }
    }

    /// <summary>
    /// Fixed layout: basic 0-39, standard 40-63, internal 64-71, EA 72-75, access 76-79, position
    /// 80-87, mode 88-91, alignment 92-95, then the variable name record from 96.
    /// </summary>
    public struct FILE_ALL_INFORMATION_MANAGED : IFromNative
    {
        public FILE_BASIC_INFORMATION_MANAGED BasicInformation;
        public FILE_STANDARD_INFORMATION_MANAGED StandardInformation;
        public FILE_INTERNAL_INFORMATION_MANAGED InternalInformation;
        public FILE_EA_INFORMATION_MANAGED EaInformation;
        public FILE_ACCESS_INFORMATION_MANAGED AccessInformation;
        public FILE_POSITION_INFORMATION_MANAGED PositionInformation;
        public FILE_MODE_INFORMATION_MANAGED ModeInformation;
        public FILE_ALIGNMENT_INFORMATION_MANAGED AlignmentInformation;
        public FILE_NAME_INFORMATION_MANAGED NameInformation;

        unsafe public void FromNative(void* ptr, uint length)
        {
            // 102 reaches past the name record's start at 96. Because length is at least 102, none
            // of the unsigned subtractions below can wrap.
            if (length < 102)
                throw new ArgumentOutOfRangeException("length", String.Format(
                    "Buffer length is {0}, but need at least {1}.", length, 102
                ));

            // Each sub-decoder gets the bytes remaining from its own offset, so its own minimum
            // check still runs; with length 102, StandardInformation sees 62 and NameInformation
            // sees 6.
            this.BasicInformation.FromNative(ptr, length);
            this.StandardInformation.FromNative(((byte *)(ptr) + 40), length - 40);
            this.InternalInformation.FromNative(((byte *)(ptr) + 64), length - 64);
            this.EaInformation.FromNative(((byte *)(ptr) + 72), length - 72);
            this.AccessInformation.FromNative(((byte *)(ptr) + 76), length - 76);
            this.PositionInformation.FromNative(((byte *)(ptr) + 80), length - 80);
            this.ModeInformation.FromNative(((byte *)(ptr) + 88), length - 88);
            this.AlignmentInformation.FromNative(((byte *)(ptr) + 92), length - 92);
            this.NameInformation.FromNative(((byte *)(ptr) + 96), length - 96);
        }
    }

    /// <summary>
    /// Collects every entry of a chained stream-information buffer into a list, exposed as
    /// IEnumerable.
    /// </summary>
    public struct FILE_STREAMS_INFORMATION_MANAGED : IFromNative
    {
        public IEnumerable<FILE_STREAM_INFORMATION_MANAGED> FileStreams;

        unsafe public void FromNative(void* ptr, uint length)
        {
            if (length < 32)
                throw new ArgumentOutOfRangeException("length", String.Format(
                    "Buffer length is {0}, but need at least {1}.", length, 32
                ));

            List<FILE_STREAM_INFORMATION_MANAGED> managedStreams = new List<FILE_STREAM_INFORMATION_MANAGED>();

            // One struct is reused for every entry. Add stores a copy because it is a value type,
            // so later FromNative calls do not alter entries already in the list.
            FILE_STREAM_INFORMATION_MANAGED managedStream = new FILE_STREAM_INFORMATION_MANAGED();
            managedStream.FromNative(ptr, length);
            managedStreams.Add(managedStream);

            // A zero here means the first entry is the only one, giving a one-element list.
            uint nextEntryOffset = managedStream.NextEntryOffset;
            while (nextEntryOffset != 0)
            {
                // Throws before subtracting, so the unsigned remaining length cannot wrap below
                // zero.
                if (length < nextEntryOffset)
                    throw new ArgumentOutOfRangeException(
                        "length", 
                        String.Format(
                            "Buffer length is {0}, but need at least {1}.", 
                            length, 
                            managedStream.NextEntryOffset
                        )
                    );

                // Advancing both together keeps length as the bytes left from the current entry.
                // For example, 200 bytes with a first offset of 48 decodes the second entry at
                // ptr+48 with 152 bytes.
                length = length - nextEntryOffset;
                ptr = ((byte *)(ptr) + nextEntryOffset);

                managedStream.FromNative(ptr, length);
                managedStreams.Add(managedStream);

                // Offsets are relative to the current entry, not the buffer start, which is why
                // the advance above is cumulative.
                nextEntryOffset = managedStream.NextEntryOffset;
            }

            this.FileStreams = managedStreams;
        }
    }
}
