/*
 * Checks HkdfHMACSHA512 against the framework's HKDF.DeriveKey with SHA-512 for 100 bytes, which
 * takes two 64-byte blocks, and checks that a length of zero gives an empty array.
 */
using System.Security.Cryptography;
using System.Text;
using Xunit;

namespace CoveUnmanaged.Tests
{
    public class CngTests
    {
        [Fact]
        public void HkdfMatchesTheFrameworkOverTwoBlocksAndIsEmptyForZero()
        {
            byte[] key = Encoding.ASCII.GetBytes("input key material");
            byte[] salt = Encoding.ASCII.GetBytes("salt");
            byte[] context = Encoding.ASCII.GetBytes("context");

            Assert.Equal(HKDF.DeriveKey(HashAlgorithmName.SHA512, key, 100, salt, context), Cng.HkdfHMACSHA512(100, key, salt, context));
            Assert.Empty(Cng.HkdfHMACSHA512(0, key, salt, context));
        }
    }
}
