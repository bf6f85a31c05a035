/*
 * Numbers the HMAC hash choices from zero, SHA-1 through SHA-512.
 */
namespace CoveUnmanaged
{
    public enum HmacHashAlgorithms : int
    {
        SHA1 = 0,
        SHA256 = 1,
        SHA384 = 2,
        SHA512 = 3
    }
}
