namespace Solmevio.FileSystem
{
	/// <summary>
	/// The hash named in an OktFileSystemConfig.
	/// </summary>
	public enum HashType
	{
		HASH_NONE,
		HASH_MURMUR3
	}
}
