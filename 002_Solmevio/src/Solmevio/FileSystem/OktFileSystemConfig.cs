namespace Solmevio.FileSystem
{
	/// <summary>
	/// Settings of an OktFileSystem.
	/// </summary>
	public class OktFileSystemConfig
	{
		#region Fields
		/// <summary>
		/// Whether files asked to be encrypted are (DES with m_sSecret).
		/// </summary>
		public bool m_bEncryptionEnabled;

		public string m_sSecret;

		public CompressionType m_eCompression;

		public HashType m_eHash;

		/// <summary>
		/// The folder for file metadata. Kept with the hash type; the file system writes neither,
		/// since nothing reads them.
		/// </summary>
		public string m_sMetaFolder;
		#endregion

		public OktFileSystemConfig(bool bEncryptionEnabled, string sSecret, CompressionType eCompression, HashType eHash, string sMetaFolder)
		{
			m_bEncryptionEnabled = bEncryptionEnabled;
			m_sSecret = sSecret;
			m_eCompression = eCompression;
			m_eHash = eHash;
			m_sMetaFolder = sMetaFolder;
		}
	}
}
