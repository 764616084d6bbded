namespace Ionic.Zlib
{
    /// <summary>
    ///   Computes an Adler-32 checksum.
    /// </summary>
    /// <remarks>
    ///  The Adler checksum is similar to a CRC checksum, but faster to compute, though less
    ///  reliable.  It is used in producing RFC1950 compressed streams.  The Adler checksum
    ///  is a required part of the "ZLIB" standard.  Applications will almost never need to
    ///  use this class directly.
    /// </remarks>
    internal sealed class Adler
    {
        // largest prime smaller than 65536
        private static readonly uint BASE = 65521;
        // NMAX is the largest n such that 255n(n+1)/2 + (n+1)(BASE-1) <= 2^32-1
        private static readonly int NMAX = 5552;

        /// <summary>
        ///   Calculates the Adler32 checksum.
        /// </summary>
        /// <remarks>
        ///   <para>
        ///     This is used within ZLIB.  You probably don't need to use this directly.
        ///   </para>
        /// </remarks>
        /// <example>
        /// To compute an Adler32 checksum on a byte array:
        /// <code>
        /// var adler = Adler.Adler32(0, null, 0, 0);
        /// adler = Adler.Adler32(adler, buffer, index, length);
        /// </code>
        /// </example>
        internal static uint Adler32(uint adler, byte[] buf, int index, int len)
        {
            // A null buffer yields 1, the starting value (s1 = 1, s2 = 0), whatever adler is
            // passed. This is how callers get the seed.
            if (buf == null)
                return 1;

            // s2 sits in the high 16 bits and s1 in the low 16. A previous result can therefore be
            // passed back to continue over more data.
            uint s1 = adler & 0xffff;
            uint s2 = (adler >> 16) & 0xffff;

            while (len > 0)
            {
                // Blocks of at most NMAX bytes keep both sums within a uint until the modulo
                // below. For example, 5560 bytes run as 5552 and then 8.
                int k = len < NMAX ? len : NMAX;
                len -= k;
                // Sixteen bytes per pass, and the do-while takes the block's last 0 to 15. index +
                // len must stay within buf, or the array access throws.
                while (k >= 16)
                {
                    s1 += buf[index++];
                    s2 += s1;
                    s1 += buf[index++];
                    s2 += s1;
                    s1 += buf[index++];
                    s2 += s1;
                    s1 += buf[index++];
                    s2 += s1;
                    s1 += buf[index++];
                    s2 += s1;
                    s1 += buf[index++];
                    s2 += s1;
                    s1 += buf[index++];
                    s2 += s1;
                    s1 += buf[index++];
                    s2 += s1;
                    s1 += buf[index++];
                    s2 += s1;
                    s1 += buf[index++];
                    s2 += s1;
                    s1 += buf[index++];
                    s2 += s1;
                    s1 += buf[index++];
                    s2 += s1;
                    s1 += buf[index++];
                    s2 += s1;
                    s1 += buf[index++];
                    s2 += s1;
                    s1 += buf[index++];
                    s2 += s1;
                    s1 += buf[index++];
                    s2 += s1;
                    k -= 16;
                }
                if (k != 0)
                {
                    do
                    {
                        s1 += buf[index++];
                        s2 += s1;
                    }
                    while (--k != 0);
                }
                // Reducing once per block rather than per byte is what NMAX makes safe.
                s1 %= BASE;
                s2 %= BASE;
            }
            // For the single byte 97, s1 = 98 and s2 = 98, which gives 0x00620062. If len is zero
            // or less, adler returns unchanged.
            return (s2 << 16) | s1;
        }
    }
}
