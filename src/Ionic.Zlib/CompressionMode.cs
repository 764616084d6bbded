/*
 * Two-member enum selecting compression or decompression, valued zero and one.
 */
namespace Ionic.Zlib
{
    public enum CompressionMode
    {
        Compress = 0,
        Decompress = 1,
    }

}
