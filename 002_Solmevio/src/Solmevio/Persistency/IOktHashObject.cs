using System.Collections;

namespace Solmevio.Persistency
{
	/// <summary>
	/// An object that reads itself from and writes itself to a Hashtable (the form JSON data takes).
	/// </summary>
	public interface IOktHashObject
	{
		void FromHashtable(Hashtable pHash);

		Hashtable ToHashtable();
	}
}
