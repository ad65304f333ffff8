namespace Solmevio.FileSystem
{
	/// <summary>
	/// How OktFileSystem compresses the files it is asked to compress.
	/// </summary>
	public enum CompressionType
	{
		COMPRESSION_NONE,
		COMPRESSION_ZLIB
	}
}
