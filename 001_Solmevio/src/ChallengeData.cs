/*
 * Holds one two-player quiz challenge: the two players in slots 0 and 1, the per-question ids,
 * answers and scores, a running win tally for each slot, the winner id and the challenge state. A
 * new challenge starts from the challenger. A server challenge comes in as a Hashtable. That
 * constructor first takes out the optional opponent and previous-challenge entries, then fills a
 * Challenge model and copies it in through FromModel. ToModel and ToJson go the other way and key
 * the score and scoreboard JSON by each player's id string. The logged-in player decides which
 * slot counts as "mine", whose turn it is and who the opponent is.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using Solmevio;
using Solmevio.Persistency;
using Solmevio.JSON;
using Solmevio.Utils.Extensions;

using Solmevio.Network;

/// <summary>
/// Slot 0 is player 1, the challenger, and slot 1 is player 2, the challenged player. Every two-row
/// array below is indexed by slot first.
/// </summary>
public class ChallengeData : IJsonObject, IModelObject
{
	// Privates

	private Challenge m_pChallenge;

	private bool m_bNotified;
	/// <summary>
	/// Built from the "last_challenge_data" entry and sharing the same logged player.
	/// </summary>
	private ChallengeData m_pLastChallenge;

	/// <summary>
	/// Reference player compared with IsSamePlayer to work out "my" slot, turn and opponent.
	/// </summary>
	private PlayerData m_pLoggedPlayer;
	private PlayerData m_pPlayer1;
	private PlayerData m_pPlayer2;

	private long m_iChallengeId;
	private long m_iNextChallenge;
	private long m_iLastChallenge;
	private long m_iThemeId;
	/// <summary>
	/// -1 (set by Init) means unfinished, 0 (set by SetDraw) means a draw, and any other value is
	/// the winning player's id. IsChallengedFinished and IsDraw depend on this encoding.
	/// </summary>
	private long m_iWinnerId;
	/// <summary>
	/// These ids, not the PlayerData objects, drive GetPlayerSlot(long). They must be filled by
	/// FromModel, the challenger constructor or SetChallenged before any slot lookup by id.
	/// </summary>
	private long m_iPlayer1Id;
	private long m_iPlayer2Id;
	private CHALLENGE_STATE m_eState;

	/// <summary>
	/// Answer id per slot and question, written through SetAnswer for the logged player's slot.
	/// </summary>
	private long[,] m_lAnswers = new long[2, Defs.NUMBER_OF_QUESTIONS_PER_MISSION];
	private long[] m_lQuestions = new long[Defs.NUMBER_OF_QUESTIONS_PER_MISSION];
	private int[,] m_lScores = new int[2, Defs.NUMBER_OF_QUESTIONS_PER_MISSION];
	/// <summary>
	/// Win tally per slot across matches, raised by UpdateScoreBoard.
	/// </summary>
	private int[] m_vScoreBoard = new int[2];

	/// <summary>
	/// Only set by SetQuestions(List&lt;QuestionData&gt;); otherwise it stays null.
	/// </summary>
	private List<QuestionData> m_lQuestionData;
	private ThemeData m_pTheme;

	// Public methods
	public ChallengeData(PlayerData pChallenger)
	{
		// Init runs first so it cannot reset the challenger id assigned below.
		Init();
		m_pPlayer1 = pChallenger;
		m_pLoggedPlayer = pChallenger;

		// With a null challenger, player 1's id stays at Init's 0.
		if (pChallenger != null)
		{
			m_iPlayer1Id = pChallenger.GetId();
		}
	}

	public ChallengeData(Hashtable pChallengeData, PlayerData pPlayer)
	{
		if (pChallengeData == null) return;

		Init();

		m_pLoggedPlayer = pPlayer;

		PlayerData pOppenentData = null;

		// Opponent Data
		if (pChallengeData.ContainsKey("opponent_data"))
		{
			// A malformed opponent entry fails the cast, is logged, and leaves the opponent null.
			try
			{
				Hashtable pOpponentHable = (Hashtable) pChallengeData["opponent_data"];
				if (pOpponentHable != null)
				{
					Player pPlayerModel = new Player();
					pPlayerModel.FromHashtable(pOpponentHable);
					pOppenentData = new PlayerData(pPlayerModel);
					// Removing the entry keeps this nested object out of the Hashtable later read
					// by FromHashtable.
					pChallengeData.Remove("opponent_data");
				}
			}
			catch (Exception)
			{
				UnityEngine.Debug.LogWarning("opponent_data is invalid");
			}
		}

		// Last Challenge Data
		if (pChallengeData.ContainsKey("last_challenge_data"))
		{
			// Unlike the opponent block, a failed cast here is not caught and propagates out of
			// the constructor.
			Hashtable pLastChallengeData = (Hashtable) pChallengeData["last_challenge_data"];
			if(pLastChallengeData != null)
			{
				// Recursive, so the nested challenge can carry its own last challenge.
				m_pLastChallenge = new ChallengeData(pLastChallengeData, m_pLoggedPlayer);
				pChallengeData.Remove("last_challenge_data");
				if(pOppenentData != null)
				{
					// The same opponent object is attached to the previous challenge.
					// GetPlayerSlot throws if the opponent's id is neither player there.
					m_pLastChallenge.SetPlayerData(pOppenentData, m_pLastChallenge.GetPlayerSlot(pOppenentData.GetId()));
				}
			}
		}

		// Challenge Data
		m_pChallenge = new Challenge();
		// FromModel must run before the SetPlayerData calls below, because GetPlayerSlot reads the
		// player ids it fills in.
		m_pChallenge.FromHashtable(pChallengeData);
		FromModel(m_pChallenge);

		// pPlayer must be non-null and its id must match one of the two players, or GetPlayerSlot
		// throws.
		SetPlayerData(pPlayer, GetPlayerSlot(pPlayer.GetId()));

		if(pOppenentData != null)
		{
			SetPlayerData(pOppenentData, GetPlayerSlot(pOppenentData.GetId()));
		}
	}

	void Init()
	{
		m_eState = CHALLENGE_STATE.NONE;
		m_vScoreBoard[0] = m_vScoreBoard[1] = 0;
		m_iLastChallenge = 0;
		m_iNextChallenge = 0;
		m_iPlayer1Id = 0;
		m_iPlayer2Id = 0;
		m_iWinnerId = -1;
		m_bNotified = false;
	}

	public long GetChallengeId()
	{
		return m_iChallengeId;
	}

	public void SetNotified(bool bNotified = true)
	{
		m_bNotified = bNotified;
	}

	public bool IsNotified()
	{
		return m_bNotified;
	}

	// IModelObject
	public void FromModel(IOktModel pModel)
	{
		// Throws InvalidCastException for any model other than Challenge.
		Challenge pChallengeModel = (Challenge) pModel;
		m_iChallengeId = pChallengeModel.id;
		m_iPlayer1Id = pChallengeModel.player1_id;
		m_iPlayer2Id = pChallengeModel.player2_id;
		m_iNextChallenge = pChallengeModel.next_challenge;
		m_iLastChallenge = pChallengeModel.last_challenge;
		m_eState = UtilityScript.ConvertEnum<CHALLENGE_STATE>(pChallengeModel.stage);
		m_iThemeId = pChallengeModel.theme_id;
		m_iWinnerId = pChallengeModel.winner_id;

		// The question ids are taken only when exactly NUMBER_OF_QUESTIONS_PER_MISSION are listed;
		// otherwise m_lQuestions keeps its contents.
		ArrayList vList = (ArrayList) LegacyMiniJSON.JsonDecode(pChallengeModel.questions_json);
		if (vList.Count == Defs.NUMBER_OF_QUESTIONS_PER_MISSION)
		{
			SetQuestions(vList);
		}

		// Any parse failure below is logged, so the scores and scoreboard may end up only partly
		// updated.
		try
		{
			// An empty scores string zeroes both slots. Reusing vTemp for both slots works because
			// SetScores copies the values.
			if(pChallengeModel.scores_json == string.Empty)
			{
				int[] vTemp = new int[Defs.NUMBER_OF_QUESTIONS_PER_MISSION];
				for (int i = 0; i < Defs.NUMBER_OF_QUESTIONS_PER_MISSION; i++)
				{
					vTemp[i] = 0;
				}

				SetScores (0, vTemp);
				SetScores (1, vTemp);
			}
			else 
			{
				// Score rows are looked up by player id string; for example, with player1_id 12,
				// the "12" list fills row 0. If either key is missing, both rows stay unchanged.
				Hashtable vScoreSide = (Hashtable) LegacyMiniJSON.JsonDecode(pChallengeModel.scores_json);
				if (vScoreSide[pChallengeModel.player1_id.ToString()] != null && vScoreSide[pChallengeModel.player2_id.ToString()] != null)
				{
					SetScores (0, (ArrayList) vScoreSide[pChallengeModel.player1_id.ToString()]);
					SetScores (1, (ArrayList) vScoreSide[pChallengeModel.player2_id.ToString()]);
				}
			}

			Hashtable vScoreBoard =	(Hashtable) LegacyMiniJSON.JsonDecode(pChallengeModel.scoreboard_json);
			if (vScoreBoard[pChallengeModel.player1_id.ToString()] != null && vScoreBoard[pChallengeModel.player2_id.ToString()] != null)
			{
				// Going through ToString and int.Parse accepts whatever numeric type the decoder
				// produced.
				m_vScoreBoard[0] = int.Parse(vScoreBoard[pChallengeModel.player1_id.ToString()].ToString());
				m_vScoreBoard[1] = int.Parse(vScoreBoard[pChallengeModel.player2_id.ToString()].ToString());
			}
		}
		catch (Exception e) 
		{
			UnityEngine.Debug.LogWarning("error :" + e);
		}
	}

	public void ToModel(IOktModel pModel)
	{
		Challenge pChallengeModel = (Challenge) pModel;
		pChallengeModel.id = m_iChallengeId;
		pChallengeModel.player1_id = m_iPlayer1Id;
		pChallengeModel.player2_id = m_iPlayer2Id;
		pChallengeModel.theme_id = m_iThemeId;
		pChallengeModel.winner_id = m_iWinnerId;
		pChallengeModel.stage = m_eState.ToString();
		// The question ids are encoded from m_lQuestions as they stand.
		pChallengeModel.questions_json = MiniJSON.JsonEncode(m_lQuestions);
		// These overwrite the ids with those of the player objects, so m_pPlayer1 and m_pPlayer2
		// must both be set.
		pChallengeModel.player1_id = m_pPlayer1.GetId();
		pChallengeModel.player2_id = m_pPlayer2.GetId();
		pChallengeModel.next_challenge = m_iNextChallenge;
		pChallengeModel.last_challenge = m_iLastChallenge;

		// Keyed by player id string, the same shape FromModel reads.
		Hashtable vScore = new Hashtable ();
		vScore[pChallengeModel.player1_id.ToString()] = GetScores(0);
		vScore[pChallengeModel.player2_id.ToString()] = GetScores(1);
		pChallengeModel.scores_json = MiniJSON.JsonEncode(vScore);

		Hashtable vScoreBoard = new Hashtable ();
		vScoreBoard[pChallengeModel.player1_id.ToString()] = m_vScoreBoard[0];
		vScoreBoard[pChallengeModel.player2_id.ToString()] = m_vScoreBoard[1];
		pChallengeModel.scoreboard_json = MiniJSON.JsonEncode(vScoreBoard);
	}

	// IJsonObject
	public void FromJson(string sJson)
	{
		// Loading goes through the Hashtable constructor instead.
		throw new NotSupportedException();
	}

	public string ToJson()
	{
		// Builds a fresh model through ToModel and encodes its dictionary form.
		Challenge pChallengeModel = new Challenge();
		ToModel(pChallengeModel);
		string sJson = MiniJSON.JsonEncode(pChallengeModel.ToDictonary().ToHashtable());
		return sJson;
	}

	/// <summary>
	/// Adds one win to the winner's slot only when the challenge is finished, not a draw, and the
	/// winner is one of the two players. For example, winner id 34 equal to player 2's id gives
	/// m_vScoreBoard[1]++.
	/// </summary>
	void UpdateScoreBoard()
	{
		if(!IsChallengedFinished()) return;

		if(IsDraw()) return;

		PlayerData pWinner = GetWinner();
		if(pWinner == null) return;

		m_vScoreBoard[GetPlayerSlot(GetWinnerId())]++;
	}

	/// <summary>
	/// Any slot other than 0 goes to player 2. The id fields are left alone, so GetPlayerSlot(long)
	/// is unaffected.
	/// </summary>
	public void SetPlayerData(PlayerData pData, int iSlot)
	{
		if(iSlot == 0)
		{
			m_pPlayer1 = pData;
		}
		else
		{
			m_pPlayer2 = pData;
		}
	}
	
	public ChallengeData GetLastChallenge()
	{
		return m_pLastChallenge;
	}

	public int GetMyScoreBoardPoint()
	{
		int iSlot = GetPlayerSlot();
		return m_vScoreBoard[iSlot];
	}

	public int GetOpponentScoreBoardPoint()
	{
		// Resolves the opponent object, then finds its slot by id.
		int iSlot = GetPlayerSlot(GetOpponent().GetId());
		return m_vScoreBoard[iSlot];
	}

	public int GetScoreBoardPoint(int iPlayerSlot)
	{
		return m_vScoreBoard[iPlayerSlot];
	}

	// Winner
	public void SetWinner(int iPlayerSlot)
	{
		if(iPlayerSlot == 0)
		{
			m_iWinnerId = m_pPlayer1.GetId();
		}
		else if(iPlayerSlot == 1)
		{
			m_iWinnerId = m_pPlayer2.GetId();
		}
		UpdateScoreBoard();
	}
	/// <summary>
	/// Marks a draw with 0 and does not touch the scoreboard.
	/// </summary>
	public void SetDraw()
	{
		m_iWinnerId = 0;
	}
	public PlayerData GetWinner()
	{
		// Returns null when the id matches neither player, for example -1 while unfinished.
		return GetPlayerData(GetWinnerId());
	}
	public long GetWinnerId()
	{
		return m_iWinnerId;
	}

	// Scores
	public void SetScores(int iPlayerSlot, ArrayList lScores)
	{
		// Needs at least NUMBER_OF_QUESTIONS_PER_MISSION entries. Each entry is parsed from its
		// string form.
		for(int i = 0; i < Defs.NUMBER_OF_QUESTIONS_PER_MISSION; i++)
		{
			m_lScores[iPlayerSlot, i] = int.Parse(lScores[i].ToString());
		}
	}

	public void SetScores(int iPlayerSlot, int[] vScores)
	{
		for(int i = 0; i < Defs.NUMBER_OF_QUESTIONS_PER_MISSION; i++)
		{
			// Copies values, so the caller's array stays independent.
			m_lScores[iPlayerSlot, i] = vScores[i];
		}
	}

	public int[] GetScores(int iPlayerSlot)
	{
		// Returns a copy of the slot's row.
		int[] vScores = new int[Defs.NUMBER_OF_QUESTIONS_PER_MISSION];
		for(int i = 0; i < Defs.NUMBER_OF_QUESTIONS_PER_MISSION; i++)
		{
			vScores[i] = m_lScores[iPlayerSlot, i];
		}
		return vScores;
	}

	public int GetScoreSum(int iPlayerSlot)
	{
		int[] vScores = GetScores(iPlayerSlot);

		int iSum = 0;
		foreach(int iScore in vScores)
		{
			iSum += iScore;
		}

		return iSum;
	}

	// State
	public bool IsMyTurn()
	{
		// In FIRST_MATCH and REMATCH it is player 2's turn, and in SETUP_REMATCH it is the
		// challenger's turn; every other state returns false.
		if(GetState() == CHALLENGE_STATE.FIRST_MATCH)
		{
			if(m_pPlayer1.IsSamePlayer(m_pLoggedPlayer))
			{
				return false;
			}
			else 
			{
				return true;
			}
		}
		else if(GetState() == CHALLENGE_STATE.REMATCH)
		{
			if(m_pPlayer1.IsSamePlayer(m_pLoggedPlayer))
			{
				return false;
			}
			else 
			{
				return true;
			}
		}
		else if(GetState() == CHALLENGE_STATE.SETUP_REMATCH)
		{
			if(m_pPlayer1.IsSamePlayer(m_pLoggedPlayer))
			{
				return true;
			}
			else 
			{
				return false;
			}
		}

		return false;
	}

	public bool IsChallengedFinished()
	{
		// True for a draw (0) and for any winner id; false only for negative ids such as Init's
		// -1.
		if(m_iWinnerId >= 0)
		{
			return true;
		}

		return false;
	}

	public bool IsDraw()
	{
		return (m_iWinnerId == 0);
	}

	/// ThemeData
	public ThemeData GetTheme()
	{
		return m_pTheme;
	}

	public void SetTheme(ThemeData pTheme)
	{
		m_pTheme = pTheme;
		// pTheme must be non-null.
		SetThemeId(pTheme.GetId());
	}

	public long GetThemeId()
	{
		return m_iThemeId;
	}

	public void SetThemeId(long iTheme)
	{
		m_iThemeId = iTheme;
	}

	public void SetState(CHALLENGE_STATE eState)
	{
		m_eState = eState;
	}

	public CHALLENGE_STATE GetState()
	{
		return m_eState;
	}

	/// <summary>
	/// Fills slot 1 and, for a non-null player, its id for slot lookups.
	/// </summary>
	public void SetChallenged(PlayerData pData)
	{
		m_pPlayer2 = pData;

		if (pData != null)
		{
			m_iPlayer2Id = pData.GetId();
		}
	}

	public PlayerData GetChallenger()
	{
		return m_pPlayer1;
	}

	public PlayerData GetChallenged()
	{
		return m_pPlayer2;
	}

	public PlayerData GetOpponent()
	{
		if (m_pPlayer1.IsSamePlayer(m_pLoggedPlayer))
		{
			return m_pPlayer2;
		}
		else 
		{
			return m_pPlayer1;
		}
	}

	public int GetPlayerSlot()
	{
		// Returns 1 whenever the logged player is not player 1, including a player outside the
		// challenge.
		if (m_pPlayer1.IsSamePlayer(m_pLoggedPlayer))
		{
			return 0;
		}
		else 
		{
			return 1;
		}
	}

	public int GetOpponentSlot()
	{
		// Flips the slot: 0 gives (0+1)%2 = 1, and 1 gives 0.
		return (GetPlayerSlot() + 1) % 2;
	}

	public int GetPlayerSlot(long iPlayerId)
	{
		// Player 1 is checked first; an id matching neither player throws.
		if(m_iPlayer1Id == iPlayerId) return 0;
		if(m_iPlayer2Id == iPlayerId) return 1;

		throw new Exception("THIS PLAYER ID DOESNT MATCH: " + iPlayerId);
	}

	public PlayerData GetPlayerData(long iPlayerId)
	{
		// Compares the player objects' ids, not the id fields.
		if(m_pPlayer1.GetId() == iPlayerId)
		{
			return m_pPlayer1;
		}
		else if(m_pPlayer2.GetId() == iPlayerId)
		{
			return m_pPlayer2;
		}

		return null;
	}

	public void SetQuestions(ArrayList lQuestions)
	{
		for(int i = 0; i < Defs.NUMBER_OF_QUESTIONS_PER_MISSION; i++)
		{
			m_lQuestions[i] = long.Parse(lQuestions[i].ToString());
		}
	}

	public long[] GetQuestionsId()
	{
		return m_lQuestions;
	}

	public void SetQuestions(long[] iQuestions)
	{
		// Stores the array reference itself, and GetQuestionsId hands back that same array.
		m_lQuestions = iQuestions;
	}

	/// <summary>
	/// Needs at least NUMBER_OF_QUESTIONS_PER_MISSION entries. It keeps the list and derives the id
	/// array from it.
	/// </summary>
	public void SetQuestions(List<QuestionData> lQuestions)
	{
		m_lQuestionData = lQuestions;
		long[] vQuestions = new long[Defs.NUMBER_OF_QUESTIONS_PER_MISSION];
		
		for(int i = 0; i < Defs.NUMBER_OF_QUESTIONS_PER_MISSION; i++)
		{
			vQuestions[i] = m_lQuestionData[i].GetQuestionId();
		}
		
		SetQuestions(vQuestions);
	}

	public List<QuestionData> GetQuestionsData()
	{
		return m_lQuestionData;
	}

	public void SetScore(int iQuestionNumber, int iScore)
	{
		if(iQuestionNumber < 0 || iQuestionNumber >= Defs.NUMBER_OF_QUESTIONS_PER_MISSION)
		{
			throw new Exception("iQuestionNumber out of bounds");
		}

		// Always writes into the logged player's slot.
		m_lScores[GetPlayerSlot(), iQuestionNumber] = iScore;
	}

	public void SetAnswer(int iQuestionNumber, long iAnswerId)
	{
		if(iQuestionNumber < 0 || iQuestionNumber >= Defs.NUMBER_OF_QUESTIONS_PER_MISSION)
		{
			throw new Exception("iQuestionNumber out of bounds");
		}

		// Stored in the logged player's slot.
		m_lAnswers[GetPlayerSlot(), iQuestionNumber] = iAnswerId;
	}
}
