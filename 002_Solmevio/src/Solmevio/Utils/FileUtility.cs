using System.IO;
using System.Text;
using UnityEngine;

namespace Solmevio.Utils
{
	/// <summary>
	/// Files under Application.persistentDataPath. Text is kept zlib-compressed unless asked
	/// otherwise; bytes are written as they are unless asked otherwise, so the database files
	/// stay raw for SQLite.
	/// </summary>
	public static class FileUtility
	{
		#region Methods
		/// <summary>
		/// The full path of sFile (a full path stays as it is).
		/// </summary>
		public static string GetPath(string sFile)
		{
			return Path.Combine(Application.persistentDataPath, sFile);
		}

		public static bool Exists(string sFile)
		{
			return File.Exists(GetPath(sFile));
		}

		/// <summary>
		/// Writes vData (zlib-compressed if bCompress), replacing the file.
		/// </summary>
		public static void SaveFile(string sFile, byte[] vData, bool bCompress = false)
		{
			string sPath = GetPath(sFile);
			Directory.CreateDirectory(Path.GetDirectoryName(sPath));
			File.WriteAllBytes(sPath, bCompress ? StringCompressionUtility.Deflate(vData) : vData);
		}

		/// <summary>
		/// Writes sData as UTF-8 (zlib-compressed if bCompress), replacing the file.
		/// </summary>
		public static void SaveFile(string sFile, string sData, bool bCompress = true)
		{
			SaveFile(sFile, Encoding.UTF8.GetBytes(sData), bCompress);
		}

		/// <summary>
		/// The file's text (uncompressed first if bCompressed); null when it is missing or is not
		/// compressed as said.
		/// </summary>
		public static string LoadFile(string sFile, bool bCompressed = true)
		{
			string sPath = GetPath(sFile);
			if (!File.Exists(sPath))
			{
				return null;
			}
			byte[] vData = File.ReadAllBytes(sPath);
			if (bCompressed)
			{
				try
				{
					vData = StringCompressionUtility.Inflate(vData);
				}
				catch (InvalidDataException)
				{
					return null;
				}
			}
			return Encoding.UTF8.GetString(vData);
		}
		#endregion
	}
}
