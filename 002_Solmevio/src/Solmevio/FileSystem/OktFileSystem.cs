using System.Text;
using Solmevio.Utils;
using UnityEngine;

namespace Solmevio.FileSystem
{
	/// <summary>
	/// Saves files under Application.persistentDataPath, compressed and encrypted as its
	/// OktFileSystemConfig allows. It sits on a scene object, where the replay system finds it.
	/// </summary>
	public class OktFileSystem : MonoBehaviour
	{
		#region Fields
		protected OktFileSystemConfig m_pConfig;
		#endregion

		#region Properties
		public bool IsInitialized
		{
			get { return m_pConfig != null; }
		}
		#endregion

		#region Methods
		public void Initialize(OktFileSystemConfig pConfig)
		{
			m_pConfig = pConfig;
		}

		/// <summary>
		/// Writes sContents (UTF-8) to sName + sExtension, replacing it. bCompress compresses it when
		/// the config has a compression; bEncrypt encrypts it when the config enables encryption.
		/// </summary>
		public void SaveFile(string sName, string sExtension, string sContents, bool bCompress, bool bEncrypt)
		{
			byte[] vData = Encoding.UTF8.GetBytes(sContents);
			if (bCompress && m_pConfig.m_eCompression == CompressionType.COMPRESSION_ZLIB)
			{
				vData = StringCompressionUtility.Deflate(vData);
			}
			if (bEncrypt && m_pConfig.m_bEncryptionEnabled)
			{
				DESEncryptionUtility pEncryption = new DESEncryptionUtility();
				pEncryption.SetPassword(m_pConfig.m_sSecret);
				vData = pEncryption.Encrypt(vData);
			}
			FileUtility.SaveFile(sName + sExtension, vData);
		}
		#endregion
	}
}
