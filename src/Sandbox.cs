/*
 * Exposes one static test method that returns a fixed constant.
 */
using System;

namespace CoveUnmanaged
{
    public class Sandbox
    {
        public static UInt64 Test() {
            return 0x44;
        }
    }
}
