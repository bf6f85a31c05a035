/*
 * HKDF key derivation over HMAC-SHA512: hashing the key under the salt gives a pseudorandom key.
 * That key then hashes each previous block, the optional context and a one-byte counter until
 * enough bytes exist.
 */
using System;
using System.Linq;
using CoveUnmanaged.NtTypes;
using Microsoft.Win32.SafeHandles;

namespace CoveUnmanaged
{
    public partial class Cng
    {
        public static byte[] HkdfHMACSHA512(int desiredKeyLength, byte[] key, byte[] salt, byte[] optionalContext)
        {
            byte[] lastHmac;

            var prk = HashHMACSHA512(salt, new System.IO.MemoryStream(key));
            // Blocks are 64 bytes, so 100 bytes needs ceiling(100/64) = 2 blocks.
            var blockCount = System.Math.Ceiling(desiredKeyLength / 64.0);
            var memoryStream = new System.IO.MemoryStream();
            lastHmac = new byte[0];

            for (int i = 0; i < blockCount; ++i)
            {
                var hmacin = new System.IO.MemoryStream();
                hmacin.Write(lastHmac, 0, lastHmac.Length);
                if (optionalContext != null)
                    hmacin.Write(optionalContext, 0, optionalContext.Length);
                hmacin.WriteByte((byte)(i + 1));

                lastHmac = HashHMACSHA512(prk, hmacin);

                // The last block is cut short: for 100 bytes, block one adds 64 and block two adds
                // min(36, 64) = 36.
                memoryStream.Write(lastHmac, 0, (int)Math.Min(desiredKeyLength - memoryStream.Length, lastHmac.Length));
            }

            return memoryStream.ToArray();

        }

        /// <summary>
        /// HMAC-SHA512 of the whole stream under key, read from the stream's start.
        /// </summary>
        public static byte[] HashHMACSHA512(byte[] key, System.IO.Stream data)
        {
            // Rewinding matters because callers pass streams they have just written, whose
            // position sits at the end.
            data.Position = 0;
            using (var hmac = new System.Security.Cryptography.HMACSHA512(key))
                return hmac.ComputeHash(data);
        }
    }
}
