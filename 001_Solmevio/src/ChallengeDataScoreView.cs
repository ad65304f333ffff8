/*
 * Shows one round of a challenge as a row: the round number, then the player's and the opponent's
 * scores as text and as progress bars scaled against the maximum score for a correct answer.
 */
using UnityEngine;

using Solmevio.Utils;
using Solmevio.Localization;

public class ChallengeDataScoreView : AutoReferenceMonoBehaviour
{
	[SerializeField]
	protected UILabel m_labelIndex = null;
	[SerializeField]
	protected UILabel m_labelScore1 = null;
	[SerializeField]
	protected UIProgressBar m_barScore1 = null;
	[SerializeField]
	protected UILabel m_labelScore2 = null;
	[SerializeField]
	protected UIProgressBar m_barScore2 = null;

	protected UIWidget m_pWidget = null;
	protected ChallengeData m_pData = null;
	protected int m_iIndex = 0;

	protected void Awake()
	{
		m_pWidget = GetComponent<UIWidget>();
	}

	/// <summary>
	/// iIndex is the zero-based round and must be valid in both slots' score arrays; the label
	/// shows it one-based, so index 0 reads as 1.
	/// </summary>
	public void SetChallengeScoreData(ChallengeData pChallengeData, int iIndex)
	{
		if(m_labelIndex != null)
		{
            m_labelIndex.text = Lokaki.GetText("Lbl_Challenge_Score_Amount").Replace("<Number>", UtilityScript.ThousandFormat(iIndex + 1, false));
		}

		int iPlayerSlot = pChallengeData.GetPlayerSlot();
		int iOpponentSlot = pChallengeData.GetOpponentSlot();

		int iPlayerScore = pChallengeData.GetScores(iPlayerSlot)[iIndex];
		SetScore(iPlayerScore, m_labelScore1, m_barScore1);

		iPlayerScore = pChallengeData.GetScores(iOpponentSlot)[iIndex];
		SetScore(iPlayerScore, m_labelScore2, m_barScore2);
	}

	public UISprite[] GetChangeSprites()
	{
		return new UISprite[]{m_barScore1.foregroundWidget.GetComponent<UISprite>(), m_barScore2.foregroundWidget.GetComponent<UISprite>()};
	}

	protected void SetScore(int iScore, UILabel pLabel, UIProgressBar pProgressBar)
	{
		float fMaxScore = GameManager.GetSettings().GetQuestionScoreCorrectMax();

		if(pLabel != null)
		{
			string sText;
			// A score at or above the maximum uses the localized win text; otherwise the bare
			// placeholder is used, so the replace leaves just the formatted number.
			if(iScore >= fMaxScore)
			{
				sText = Lokaki.GetText("Lbl_CardChallenge_Score_Amount_Win");
			}
			else
			{
				sText = "<Score>";
			}
			sText = sText.Replace("<Score>", UtilityScript.ThousandFormat(iScore, false));

			pLabel.text = sText;
		}

		if(pProgressBar)
		{
			// The bar never drops below 0.1, so an empty score still shows: with a maximum of 100,
			// a score of 0 gives 0.1 and a score of 45 gives 0.45.
			float fValue = (float)iScore / fMaxScore;
			fValue = Mathf.Max(0.1f, fValue);

			pProgressBar.Value = fValue;
		}
	}
}
