using UnityEngine;

public partial class ChallengeDataView
{
	/// <summary>
	/// Wires the score views: one per round, the ones that sit under this view (the sample among them).
	/// </summary>
	protected void CreateScoreViews()
	{
		m_vScoreView = GetComponentsInChildren<ChallengeDataScoreView>(true);
	}
}
