/*
 * Block kinds numbered 0 to 2, and a compress-or-decompress mode.
 */
namespace Unity.IO.Compression
{
    internal enum BlockType
    {
        Uncompressed = 0,
        Static = 1,
        Dynamic = 2
    }

    public enum CompressionMode
    {
        Decompress = 0,
        Compress = 1
    }
}
