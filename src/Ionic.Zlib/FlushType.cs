/*
 * Five flush levels; implicit values run from None 0 to Finish 4.
 */
namespace Ionic.Zlib
{
    public enum FlushType
    {
        None = 0,
        Partial,
        Sync,
        Full,
        Finish
    }
}
