/*
 * Presents a whole challenge between the local player and an opponent. SetChallengeData fills the
 * player views, scoreboard points, total scores, a localized result line and one
 * ChallengeDataScoreView row per round, and shows the play button only on the player's turn. Start
 * resolves background style names into colors, and SetListIndex picks a background style by list
 * position. GetChangeSprites collects the sprites behind the totals and the score bars.
 */
using UnityEngine;
using System.Collections.Generic;

using Solmevio.Utils;
using Solmevio.Localization;


public partial class ChallengeDataView : AutoReferenceMonoBehaviour, IAutoReference
{
	[SerializeField]
	protected PlayerDataView m_pPlayerView = null;
	[SerializeField]
	protected PlayerDataView m_pEnemyView = null;
	[SerializeField]
	protected UILabel m_labelVictoryPlayer = null;
	[SerializeField]
	protected UILabel m_labelVictoryEnemy = null;
	[SerializeField]
	protected UIOktButton m_buttonPlay = null;
	[SerializeField]
	protected UILabel m_labelTotalScorePlayer = null;
	[SerializeField]
	protected UILabel m_labelTotalScoreEnemy = null;
	[SerializeField]
	protected ChallengeDataScoreView m_pSampleScoreView = null;
	[SerializeField]
	protected UIScrollView m_scrollScores = null;
	[SerializeField]
	protected ChallengeDataScoreView[] m_vScoreView = null;
	[SerializeField]
	protected UIOktSprite m_spriteBackground = null;
	[Tooltip("Index 0: set when background is invisible. Index 1: set when background is visible")]
	[SerializeField]
	protected Color[] m_vPlayerBackgroundColor = null;
	[SerializeField]
	protected string[] m_vPlayerBackgroundStyle = null;
	[SerializeField]
	protected UISprite[] m_vPlayerBackground = null;
	[SerializeField]
	protected UILabel m_labelScores = null;

	/// <summary>
	/// Holds the last value passed to SetChallengeData, null included; GetChallengeData returns it.
	/// </summary>
	protected ChallengeData m_pChallengeData = null;

	protected void Start()
	{
		if(m_vPlayerBackgroundStyle != null)
		{
			// When styles exist but there are fewer colors, the color array is replaced by a new
			// one sized to the styles, so an index whose style is not found keeps default(Color).
			if(m_vPlayerBackgroundStyle.Length > 0 && m_vPlayerBackgroundColor.Length < m_vPlayerBackgroundStyle.Length)
			{
				m_vPlayerBackgroundColor = new Color[m_vPlayerBackgroundStyle.Length];
			}

			// Setup colors.
			for(int i = 0; i < m_vPlayerBackgroundStyle.Length; i++)
			{
				string sColor = m_vPlayerBackgroundStyle[i];
				Solmevio.UI.SpriteStyle pStyle = Solmevio.UI.SpriteStyleManager.GetInstance().GetStyle(sColor);
				if(pStyle != null)
				{
					if(i >= 0 && i < m_vPlayerBackgroundColor.Length)
					{
						// Each color is the first color of the style at the same index.
						m_vPlayerBackgroundColor[i] = pStyle.GetColor(0);
					}
				}
			}
		}
	}

	/// <summary>
	/// On editor reset, rescans field references and then rebuilds the score views.
	/// </summary>
	protected void Reset()
	{
		OktMonoBehaviourUtility.ScanFieldReferences(this, false);

		CreateScoreViews();
	}

	public void SetChallengeData(ChallengeData pChallengeData)
	{
		m_pChallengeData = pChallengeData;

		// A null challenge is stored, but every label and view keeps its previous content.
		if(pChallengeData == null)
		{
			return;
		}

		if(m_labelVictoryPlayer != null)
		{
			// Scoreboard points are read separately from the per-slot score sums used for the
			// totals below.
			m_labelVictoryPlayer.text = UtilityScript.ThousandFormat(pChallengeData.GetMyScoreBoardPoint(), false);
		}

		if(m_labelVictoryEnemy != null)
		{
			m_labelVictoryEnemy.text = UtilityScript.ThousandFormat(pChallengeData.GetOpponentScoreBoardPoint(), false);
		}

		if(m_pPlayerView != null)
		{
			m_pPlayerView.SetData(PlayerDataManager.GetData());
		}

		if(m_pEnemyView != null)
		{
			m_pEnemyView.SetData(pChallengeData.GetOpponent());
		}

		SetPlayVisible(pChallengeData.IsMyTurn());

		int iPlayerSlot = pChallengeData.GetPlayerSlot();
		int iOpponentSlot = pChallengeData.GetOpponentSlot();

		if(m_labelTotalScorePlayer != null)
		{
			int iCount = pChallengeData.GetScoreSum(iPlayerSlot);
			m_labelTotalScorePlayer.text = Lokaki.GetText("Lbl_CardChallenge_Score_Total").Replace("<Score>", UtilityScript.ThousandFormat(iCount, false));
		}

		if(m_labelTotalScoreEnemy != null)
		{
			int iCount = pChallengeData.GetScoreSum(iOpponentSlot);
			m_labelTotalScoreEnemy.text = Lokaki.GetText("Lbl_CardChallenge_Score_Total").Replace("<Score>", UtilityScript.ThousandFormat(iCount, false));
		}

		if(m_vScoreView != null)
		{
			// Row i shows round i, so the number of rows decides how many rounds appear.
			for(int i = 0; i < m_vScoreView.Length; i++)
			{
				if(m_vScoreView[i] != null)
				{
					m_vScoreView[i].SetChallengeScoreData(pChallengeData, i);
				}
			}
		}

		if(m_labelScores != null)
		{
			PlayerData pPlayerData = PlayerDataManager.GetData();
			PlayerData pOpponentData = pChallengeData.GetOpponent();

			// The result line uses only the first word of each player's name.
			string sText = Lokaki.GetText("Lbl_Challenge_Result_Points").Replace("<PlayerName>", UtilityScript.GetFirstWord(pPlayerData.GetName())).Replace("<PlayerScore>", UtilityScript.ThousandFormat(pChallengeData.GetMyScoreBoardPoint(), false)).Replace("<EnemyScore>", UtilityScript.ThousandFormat(pChallengeData.GetOpponentScoreBoardPoint(), false)).Replace("<EnemyName>", UtilityScript.GetFirstWord(pOpponentData.GetName()));

			m_labelScores.text = sText;
		}
	}

	public ChallengeData GetChallengeData()
	{
		return m_pChallengeData;
	}

	public void SetPlayVisible(bool bVisible)
	{
		if(m_buttonPlay != null)
		{
			m_buttonPlay.gameObject.SetActive(bVisible);
		}
	}

	public UISprite[] GetChangeSprites()
	{
		// Capacity allows two sprites per score row plus two for the totals.
		List<UISprite> vChangeSprites = new List<UISprite>((m_vScoreView.Length + 1) * 2);

		if(m_labelTotalScorePlayer != null)
		{
			// Prefers a UISprite found from the label upward and falls back to one on the direct
			// parent.
			UISprite pSpriteBackground = NGUITools.FindInParents<UISprite>(m_labelTotalScorePlayer.cachedTransform);
			if(pSpriteBackground == null)
			{
				pSpriteBackground = m_labelTotalScorePlayer.cachedTransform.parent.GetComponent<UISprite>();
			}
			vChangeSprites.Add(pSpriteBackground);
		}

		if(m_labelTotalScoreEnemy != null)
		{
			UISprite pSpriteBackground = NGUITools.FindInParents<UISprite>(m_labelTotalScoreEnemy.cachedTransform);
			if(pSpriteBackground == null)
			{
				pSpriteBackground = m_labelTotalScoreEnemy.cachedTransform.parent.GetComponent<UISprite>();
			}
			vChangeSprites.Add(pSpriteBackground);
		}

		for(int i = 0; i < m_vScoreView.Length; i++)
		{
			// Each row adds the foreground sprites of its two bars.
			vChangeSprites.AddRange(m_vScoreView[i].GetChangeSprites());
		}

		return vChangeSprites.ToArray();
	}

	public UIScrollView GetScrollView()
	{
		return m_scrollScores;
	}

	public void SetBackgroundVisible(bool bVisible)
	{
	}

	public void SetListIndex(int iIndex)
	{
		if(m_spriteBackground != null && m_vPlayerBackgroundStyle.Length > 0)
		{
			// Cycles the styles by list position: with three styles, index 4 uses style 1.
			string sStyle = m_vPlayerBackgroundStyle[iIndex % m_vPlayerBackgroundStyle.Length];
			m_spriteBackground.SetStyle(sStyle);
		}
	}
}
