using System.Collections.Generic;

/// <summary>
/// Draws items of a fixed set at random. Next() draws like a shuffled deck: no item comes again
/// before every item was drawn, then the deck is full again.
/// </summary>
public class ClbRandom<T>
{
	#region Fields
	protected readonly List<T> m_lItems;
	protected readonly List<T> m_lDeck = new List<T>();
	#endregion

	#region Constructor
	public ClbRandom(IEnumerable<T> vItems)
	{
		m_lItems = new List<T>(vItems);
	}
	#endregion

	#region Methods
	/// <summary>
	/// The next item of the deck.
	/// </summary>
	public T Next()
	{
		if (m_lDeck.Count == 0)
		{
			m_lDeck.AddRange(m_lItems);
		}
		int iIndex = UnityEngine.Random.Range(0, m_lDeck.Count);
		T pItem = m_lDeck[iIndex];
		m_lDeck.RemoveAt(iIndex);
		return pItem;
	}

	/// <summary>
	/// iCount items. With bUnique they are all different items (so at most as many as the set
	/// holds); otherwise each is drawn from the whole set and may repeat.
	/// </summary>
	public T[] Next(int iCount, bool bUnique)
	{
		List<T> lResult = new List<T>();
		List<T> lLeft = new List<T>(m_lItems);
		while (lResult.Count < iCount && lLeft.Count > 0)
		{
			int iIndex = UnityEngine.Random.Range(0, lLeft.Count);
			lResult.Add(lLeft[iIndex]);
			if (bUnique)
			{
				lLeft.RemoveAt(iIndex);
			}
		}
		return lResult.ToArray();
	}
	#endregion
}
