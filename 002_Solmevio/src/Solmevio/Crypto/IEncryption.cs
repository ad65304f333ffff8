namespace Solmevio.Crypto
{
	/// <summary>
	/// The hashing/encryption service the game is given (DESEncryptionUtility).
	/// </summary>
	public interface IEncryption
	{
		/// <summary>
		/// Sets the secret the encryption keys come from.
		/// </summary>
		void SetPassword(string sPassword);

		/// <summary>
		/// The MD5 of sText (UTF-8) as 32 lowercase hex digits.
		/// </summary>
		string ToMD5(string sText);
	}
}
