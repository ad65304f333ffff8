using System.Security.Cryptography;
using System.Text;
using Solmevio.Crypto;

/// <summary>
/// MD5 hashing and DES encryption through the runtime's cryptography. The DES key and IV are the
/// two halves of the MD5 of the password (SetPassword), or of m_sSecret when none was set.
/// </summary>
public class DESEncryptionUtility : IEncryption
{
	#region Fields
	/// <summary>
	/// The shared secret, used when no password was set on the instance.
	/// </summary>
	public static string m_sSecret = string.Empty;

	protected string m_sPassword;
	#endregion

	#region IEncryption
	public void SetPassword(string sPassword)
	{
		m_sPassword = sPassword;
	}

	public string ToMD5(string sText)
	{
		return System.Convert.ToHexStringLower(MD5.HashData(Encoding.UTF8.GetBytes(sText ?? string.Empty)));
	}
	#endregion

	#region Methods
	/// <summary>
	/// DES (CBC, PKCS7 padding) of vData.
	/// </summary>
	public byte[] Encrypt(byte[] vData)
	{
		byte[] vKey = MD5.HashData(Encoding.UTF8.GetBytes(m_sPassword ?? m_sSecret ?? string.Empty));
		using (DES pDes = DES.Create())
		{
			pDes.Key = vKey[..8];
			return pDes.EncryptCbc(vData, vKey[8..]);
		}
	}
	#endregion
}
