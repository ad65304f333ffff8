using Solmevio.Localization;

/// <summary>
/// The result of a finished challenge match that is not a draw (a draw is shown with the
/// opponent's-turn popup): the same challenge view, closed to end the turn, under the match's
/// result title.
/// </summary>
public class SummaryPvpPopup : OpponentsTurnPopup
{
	/// <summary>
	/// The opponent's-turn view of the match, titled with its result: Victory! or Defeat.
	/// </summary>
	public override void SetDraw(bool bIsDraw)
	{
		base.SetDraw(bIsDraw);
		if (m_labelTitle != null && !bIsDraw)
		{
			m_labelTitle.text = Lokaki.GetText(m_pChallengeData.GetWinnerId() == PlayerDataManager.GetData().GetId() ? 10 : 15);
		}
	}
}
