/*
 * Declares an empty NVMe class with no members.
 */
namespace CoveUnmanaged
{
    public class NVMe
    {


    }
}
