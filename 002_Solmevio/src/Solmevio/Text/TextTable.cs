using System.Collections.Generic;

namespace Solmevio.Text
{
	/// <summary>
	/// Reads tab-separated text: one row a line, fields split at TAB. Empty lines and lines that
	/// start with '#' are skipped; inside a field, \n (backslash n) stands for a newline and \t for
	/// a tab.
	/// </summary>
	public static class TextTable
	{
		/// <summary>
		/// The rows of sText in order (the header, if any, is the first); none for null.
		/// </summary>
		public static List<string[]> Parse(string sText)
		{
			List<string[]> vRows = new List<string[]>();
			if (sText == null)
			{
				return vRows;
			}
			// A byte-order mark before the first line is not part of it.
			foreach (string sRawLine in sText.TrimStart('\uFEFF').Split('\n'))
			{
				string sLine = sRawLine.TrimEnd('\r');
				if (string.IsNullOrWhiteSpace(sLine) || sLine[0] == '#')
				{
					continue;
				}
				string[] vFields = sLine.Split('\t');
				for (int i = 0; i < vFields.Length; i++)
				{
					vFields[i] = vFields[i].Replace("\\n", "\n").Replace("\\t", "\t");
				}
				vRows.Add(vFields);
			}
			return vRows;
		}
	}
}
