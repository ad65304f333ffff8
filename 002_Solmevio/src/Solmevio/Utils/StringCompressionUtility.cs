using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace Solmevio.Utils
{
	/// <summary>
	/// Compressed text: the zlib stream (the runtime's deflate) of the UTF-8 text, in Base64.
	/// </summary>
	public class StringCompressionUtility
	{
		#region Methods
		/// <summary>
		/// Whether sText is Base64 of a zlib stream (plain JSON, which starts with '{' or '[', is not).
		/// </summary>
		public bool IsCompressed(string sText)
		{
			if (string.IsNullOrEmpty(sText) || sText[0] == '{' || sText[0] == '[')
			{
				return false;
			}
			byte[] vBuffer = new byte[sText.Length];
			int iLength;
			// A zlib stream starts with 0x78 (deflate, 32K window).
			return Convert.TryFromBase64String(sText, vBuffer, out iLength) && iLength > 2 && vBuffer[0] == 0x78;
		}

		public string Compress(string sText)
		{
			return Convert.ToBase64String(Deflate(Encoding.UTF8.GetBytes(sText)));
		}

		public string UnCompress(string sText)
		{
			return Encoding.UTF8.GetString(Inflate(Convert.FromBase64String(sText)));
		}
		#endregion

		#region Static Methods
		/// <summary>
		/// The zlib stream of vData.
		/// </summary>
		internal static byte[] Deflate(byte[] vData)
		{
			using (MemoryStream pOutput = new MemoryStream())
			{
				using (ZLibStream pZip = new ZLibStream(pOutput, CompressionLevel.Optimal))
				{
					pZip.Write(vData, 0, vData.Length);
				}
				return pOutput.ToArray();
			}
		}

		/// <summary>
		/// The data of a zlib stream; throws InvalidDataException when vData is not one.
		/// </summary>
		internal static byte[] Inflate(byte[] vData)
		{
			using (ZLibStream pZip = new ZLibStream(new MemoryStream(vData), CompressionMode.Decompress))
			using (MemoryStream pOutput = new MemoryStream())
			{
				pZip.CopyTo(pOutput);
				return pOutput.ToArray();
			}
		}
		#endregion
	}
}
