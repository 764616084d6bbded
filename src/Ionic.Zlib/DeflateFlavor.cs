/*
 * Internal three-member enum; members take implicit values 0, 1, 2.
 */
namespace Ionic.Zlib
{
    internal enum DeflateFlavor
    {
        Store,
        Fast,
        Slow
    }

}
