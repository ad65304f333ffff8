using System.Collections;

/// <summary>
/// Object that round-trips through a Hashtable (the JSON object form of MiniJSON).
/// </summary>
public interface IHashtableObject
{
	void FromHashtable(Hashtable pHash);

	Hashtable ToHashtable();
}
