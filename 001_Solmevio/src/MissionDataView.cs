/*
 * Shows one mission node on the mission map and the friends stacked on it. SetData fills stars,
 * lock colour and theme icon from a MissionData, and Refresh repeats it with the stored data. The
 * node's half-width gives entry and exit distances along the map path, which MissionMapWindow
 * turns into positions. SetFriends fills the friend views and collapses them, and
 * SetFriendsExpanded toggles and tweens them. SetPlayerDataView moves a player view between the
 * node and the friends panel. Unlock colours and theme colours are static, so every node shares
 * them.
 */
using UnityEngine;

public class MissionDataView : Solmevio.Utils.AutoReferenceMonoBehaviour
{
	[SerializeField] protected UIWidget		m_spriteStageBackground = null;
	[SerializeField] protected UISprite		m_spriteStageState		= null;
	[SerializeField] protected UITexture	m_textureStageIcon = null;
	[SerializeField] protected UISprite[]	m_vSpriteStars			= null;
	[SerializeField] protected UIOktLabel	m_labelStageNumber		= null;

	[SerializeField] protected PlayerDataView[] m_vPlayerDataView		= null;
	[SerializeField] protected UIOktButton		m_buttonFriendDetails	= null;
	[SerializeField] protected GameObject		m_pButtonFriendsHidden	= null;
	[SerializeField] protected GameObject		m_pButtonFriendsShown	= null;
	[SerializeField] protected UIWidget			m_pFriends				= null;


	protected Transform			m_tTitle;

	protected PlayerDataView	m_pPlayerDataView;
	protected bool				m_bExpanded;
	protected bool				m_bIsAnimating;

	protected MissionData		m_pData;
	protected int				m_iMissionNumber;
	/// <summary>
	/// Shared by every node: index 0 colours locked stages and index 1 unlocked ones, and
	/// SetUnlockedColors replaces it for all.
	/// </summary>
	protected static Color[]	m_vUnlockedColors;

	protected float				m_fNodePosition;

	/// <summary>
	/// Static, so the last SetThemeColor call on any node is what GetThemeColor returns.
	/// </summary>
	protected static Color		m_cThemeColor;
	protected static Color		m_cMinigameThemeColor;

	public void OnClickFriendDetails()
	{
		SetFriendsExpanded(!m_bExpanded, true);
	}

	/// <summary>
	/// Activates only the star whose index plus one equals the amount, so 2 shows element 1 alone
	/// and 0 hides all of them.
	/// </summary>
	public void SetStarCount(int iAmount)
	{
		for (int i = 0; i < m_vSpriteStars.Length; ++i) {
			if (m_vSpriteStars[i] != null) {
				m_vSpriteStars[i].gameObject.SetActive(i + 1 == iAmount);
			}
		}
	}

	public void SetStageState(bool bUnlocked)
	{
		if (m_spriteStageState == null) {
			return;
		}

		bool bIsActiveStage = false;
		// With fewer than two colours set, the sprite keeps whatever colour it already had.
		if (m_vUnlockedColors != null && m_vUnlockedColors.Length >= 2) {
			if (bUnlocked) {
				m_spriteStageState.Color = m_vUnlockedColors[1];
				bIsActiveStage = true;
			} else {
				m_spriteStageState.Color = m_vUnlockedColors[0];
				bIsActiveStage = false;
			}
		}
	}

	public Transform GetRoot()
	{
		if (m_spriteStageBackground != null) {
			return m_spriteStageBackground.root.transform;
		}

		return transform.root;
	}

	public void SetStageNumber(int iNumber)
	{
		m_iMissionNumber = iNumber;

		if (m_labelStageNumber != null) {
			// The second argument is passed as false to the project formatter.
			m_labelStageNumber.text = UtilityScript.ThousandFormat(iNumber, false);
		}
	}

	public int GetStageNumber()
	{
		return m_iMissionNumber;
	}

	public MissionData GetData()
	{
		return m_pData;
	}

	public void SetThemeColor(Color cColor)
	{
		m_cThemeColor = cColor;

		if (m_textureStageIcon != null) {
			m_textureStageIcon.Color = cColor;
		}
	}

	public static Color GetThemeColor()
	{
		return m_cThemeColor;
	}

	public void SetMinigameThemeColor(Color cColor)
	{
		m_cMinigameThemeColor = cColor;
	}

	public static Color GetMinigameThemeColor()
	{
		return m_cMinigameThemeColor;
	}

	/// <summary>
	/// A null argument is stored, so GetData and Refresh see null, but the widgets keep what an
	/// earlier call showed.
	/// </summary>
	public void SetData(MissionData pData)
	{
		m_pData = pData;

		if (pData != null) {
			SetStarCount(pData.GetStars());

			if (pData.IsUnlocked()) {
				SetStageState(true);
			} else {
				SetStageState(false);
			}

			if(m_textureStageIcon != null)
			{
				string nameTexture = null;

				switch(pData.GetMissionType())
				{
					case MISSION_TYPE.Random:
					case MISSION_TYPE.Choice:
					case MISSION_TYPE.Multi:
						// The enum name is the texture name, so Random looks up "Random".
						nameTexture = pData.GetMissionType().ToString();
						break;
					case MISSION_TYPE.RandomMinigame:
						nameTexture = "Random Minigame";
						break;
					case MISSION_TYPE.ChoiceMinigame:
						nameTexture = "Choice Minigame";
						break;
					case MISSION_TYPE.Standard:
						// Standard missions take the texture name of their first theme.
						nameTexture = pData.GetTheme(0).GetNameTexture();
						break;
					default:
						nameTexture = null;
						break;
				}
				// A mission type outside the switch leaves the name null, and the icon is then cleared.
				Texture2D currentTextureTheme = nameTexture != null ? QuizTextureFactory.GetThemeTexture(nameTexture.Replace(" ", string.Empty)) : null;
				m_textureStageIcon.mainTexture = currentTextureTheme;
			}
		}
	}

	public void SetNodePosition(float fNodePosition)
	{
		m_fNodePosition = fNodePosition;
	}

	public float GetNodePosition()
	{
		return m_fNodePosition;
	}

	public float GetNodeDistanceIn()
	{
		// Half the background's world width on each side of the node. With position 40 and size 25
		// the node spans 15 to 65 along the path, and a position of 10 clamps the entry to 0.
		return Mathf.Max(0.0f, m_fNodePosition - GetNodeSize());
	}

	public float GetNodeDistanceOut()
	{
		return Mathf.Max(0.0f, m_fNodePosition + GetNodeSize());
	}

	public Vector3 GetNodePositionIn()
	{
		Vector3 vPosition = Vector3.zero;

		float fDistance = GetNodeDistanceIn();

		// When no map window is found, both node positions fall back to the zero vector.
		MissionMapWindow pMissionMapWindow = UIWindowManager.GetWindow<MissionMapWindow>(true);
		if (pMissionMapWindow != null) {
			vPosition = pMissionMapWindow.GetPositionAtDistance(fDistance);
		}

		return vPosition;
	}

	public Vector3 GetNodePositionOut()
	{
		Vector3 vPosition = Vector3.zero;

		float fDistance = GetNodeDistanceOut();

		MissionMapWindow pMissionMapWindow = UIWindowManager.GetWindow<MissionMapWindow>(true);
		if (pMissionMapWindow != null) {
			vPosition = pMissionMapWindow.GetPositionAtDistance(fDistance);
		}

		return vPosition;
	}

	protected float GetNodeSize()
	{
		float fNodeSize = 0.0f;

		if (m_spriteStageBackground != null) {
			// Half the widget width times its world x scale, so width 100 at scale 0.5 gives 25.
			// With no background the node has no size and both distances equal the position.
			fNodeSize = 0.5f * m_spriteStageBackground.width * m_spriteStageBackground.cachedTransform.lossyScale.x;
		} else {
			fNodeSize = 0.0f;
		}

		return fNodeSize;
	}

	public void SetIconTexture(Texture2D pTexture)
	{
		// Only a background that is a UITexture accepts a texture; a plain widget ignores the
		// call.
		if (m_spriteStageBackground is UITexture) {
			m_spriteStageBackground.mainTexture = pTexture;
		}
	}

	public void SetUnlockedColors(params Color[] vColors)
	{
		m_vUnlockedColors = vColors;
	}

	public void Refresh()
	{
		SetData(m_pData);
	}

	public void SetFriends(PlayerData[] vPlayerData)
	{
		if (m_vPlayerDataView == null) {
			return;
		}

		if (m_buttonFriendDetails != null) {
			// The details button is offered only when there are at least two players to expand
			// into.
			if (vPlayerData != null && vPlayerData.Length > 1) {
				m_buttonFriendDetails.gameObject.SetActive(true);
			} else {
				m_buttonFriendDetails.gameObject.SetActive(false);
			}
		}

		for (int i = 0; i < m_vPlayerDataView.Length; ++i) {
			if (m_vPlayerDataView[i] != null) {
				if (vPlayerData != null && vPlayerData.Length > i && vPlayerData[i] != null) {
					PlayerData pPlayerData = vPlayerData[i];

					m_vPlayerDataView[i].SetData(pPlayerData);
				} else {
					m_vPlayerDataView[i].SetData(null);
					m_vPlayerDataView[i].gameObject.SetActive(false);
				}
			}
		}

		// Every fill ends collapsed and unanimated, so only the first friend view is left visible.
		SetFriendsExpanded(false, false);
	}

	public void SetFriendsExpanded(bool bExpand, bool bAnimate = false)
	{
		// A toggle with animation is dropped while tweens run, but an unanimated call still goes
		// through and changes state mid-tween.
		if (bAnimate && m_bIsAnimating) {
			return;
		}
		
		m_bExpanded = bExpand;
		
		if (m_vPlayerDataView == null) {
			return;
		}
		
		if (m_pButtonFriendsHidden != null) {
			m_pButtonFriendsHidden.gameObject.SetActive(!bExpand);
		}
		if (m_pButtonFriendsShown != null) {
			m_pButtonFriendsShown.gameObject.SetActive(bExpand);
		}
		
		int iCount = 0;
		if (bExpand) {
			iCount = m_vPlayerDataView.Length;
		} else {
			// Collapsed shows the first view only, and only if it holds data.
			iCount = 1;
		}
		
		for (int i = 0; i < m_vPlayerDataView.Length; ++i) {
			if (m_vPlayerDataView[i] != null) {
				if (i < iCount && m_vPlayerDataView[i].GetPlayerData() != null) {
					m_vPlayerDataView[i].gameObject.SetActive(true);
				} else {
					// When animating, hidden views stay active so they can tween back first; the
					// completion callback then deactivates them.
					if (!bAnimate) {
						m_vPlayerDataView[i].gameObject.SetActive(false);
					}
				}
			}
		}
		
		if (bAnimate) {
			m_bIsAnimating = true;
			int iTweens = 0;
			
			// Starts at index 1, so the first view stays put and the rest slide out from or back
			// into local zero, where it sits.
			for (int i = 1; i < m_vPlayerDataView.Length; ++i) {
				if (m_vPlayerDataView[i] != null && m_vPlayerDataView[i].gameObject.activeSelf) {
					Vector3 vStart;
					Vector3 vEnd;
					
					UIWidget pWidget = m_vPlayerDataView[i].GetComponent<UIWidget>();
					EZAnimation.Interpolator pInterpolator = null;
					if (pWidget != null) {
						if (bExpand) {
							vEnd = pWidget.GetStartPosition();
							vStart = Vector3.zero;
							
							pInterpolator = new EZAnimation.Interpolator(EZAnimation.quadraticOut);
						} else {
							vEnd = Vector3.zero;
							vStart = pWidget.GetStartPosition();
							
							pInterpolator = new EZAnimation.Interpolator(EZAnimation.quadraticIn);
						}
						
						++iTweens;
						// Every callback shares the captured iTweens, so the count reaches zero
						// only when the last of the 0.2-second tweens ends.
						AnimatePosition.Do(m_vPlayerDataView[i].gameObject, EZAnimation.ANIM_MODE.FromTo, vStart, vEnd, pInterpolator, 0.2f, 0.0f, null, (EZAnimation pAnim) => {
							// The last tween to finish clears the flag, so a new toggle begins
							// only once all have ended.
							if (--iTweens == 0) {
								m_bIsAnimating = false;
							}
							if (!bExpand) {
								((GameObject)pAnim.GetSubject()).SetActive(false);
							}
						});
					}
				}
			}
		}
	}

	public void SetPlayerDataView(PlayerDataView pPlayerDataView, bool bAnimate = false)
	{
		if (m_pFriends == null) {
			return;
		}

		if (bAnimate) {
			float fAnimationTime = 0.5f;
			
			if (pPlayerDataView == null) {
				if (m_pPlayerDataView != null) {
					// The outgoing view is reparented to the enclosing scroll view before it
					// curves back toward the node's exit point.
					m_pPlayerDataView.transform.parent = NGUITools.FindInParents<UIScrollView>(gameObject).transform;
					
					Vector3 vMapSurface = GetNodePositionOut();
					
					Vector3 vOutterPosition = m_pPlayerDataView.transform.localPosition;
					
					float fOrthogonalStepDistance = Vector3.Distance(vMapSurface, vOutterPosition);
					// The bezier control point is raised by the straight-line distance, so the
					// path arcs upward.
					Vector3 vCPointPosition = new Vector3(0.0f, fOrthogonalStepDistance, 0.0f);
					ClbAnimatePositionBezier.Do(m_pPlayerDataView.gameObject, EZAnimation.ANIM_MODE.To, vMapSurface, vCPointPosition, new EZAnimation.Interpolator(EZAnimation.linear), fAnimationTime, 0.0f);
				}
				
				Vector3 vDestiny = m_pFriends.GetStartPosition();
				
				// The friends panel waits half the animation time and then returns to its start
				// over the other half, 0.25 s each.
				AnimatePosition.Do(m_pFriends.gameObject, EZAnimation.ANIM_MODE.To, vDestiny, new EZAnimation.Interpolator(EZAnimation.linear), fAnimationTime * 0.5f, fAnimationTime * 0.5f);
			} else {
				Transform pTransform = pPlayerDataView.transform;
				// Position is set before reparenting; Unity's parent setter keeps the world
				// position, so the view starts at the node's entry point.
				pTransform.localPosition = GetNodePositionIn();
				
				pTransform.parent = m_pFriends.cachedTransform.parent;
				
				Vector3 vOutterPosition = m_pFriends.GetStartPosition();
				
				float fOrthogonalStepDistance = Vector3.Distance(pTransform.localPosition, vOutterPosition);
				Vector3 vCPointPosition = new Vector3(0.0f, fOrthogonalStepDistance, 0.0f);
				ClbAnimatePositionBezier.Do(pPlayerDataView.gameObject, EZAnimation.ANIM_MODE.To, vOutterPosition, vCPointPosition, new EZAnimation.Interpolator(EZAnimation.linear), fAnimationTime, 0.0f);
				
				vOutterPosition = GetFriendsUpPosition(pPlayerDataView);
				
				AnimatePosition.Do(m_pFriends.gameObject, EZAnimation.ANIM_MODE.To, vOutterPosition, new EZAnimation.Interpolator(EZAnimation.linear), fAnimationTime, 0.0f);
			}
		} else {
			if (pPlayerDataView == null) {
				if (m_pPlayerDataView != null) {
					NGUITools.MarkParentAsChanged(m_pPlayerDataView.gameObject);
				}
				m_pFriends.cachedTransform.localPosition = m_pFriends.GetStartPosition();
			} else if (m_pPlayerDataView == null) {
				Transform pTransform = pPlayerDataView.transform;
				pTransform.parent = m_pFriends.cachedTransform.parent;
				
				pTransform.localPosition = m_pFriends.cachedTransform.localPosition;
				NGUITools.MarkParentAsChanged(pPlayerDataView.gameObject);
				m_pFriends.cachedTransform.localPosition = GetFriendsUpPosition(pPlayerDataView);
			}
		}

		m_pPlayerDataView = pPlayerDataView;
	}

	public PlayerDataView GetPlayerDataView()
	{
		return m_pPlayerDataView;
	}

	protected Vector3 GetFriendsUpPosition(PlayerDataView pPlayerDataView)
	{
		Vector3 vPosition = m_pFriends.GetStartPosition();
		
		UIWidget pPlayerDataWidget = pPlayerDataView.GetComponent<UIWidget>();
		
		if (pPlayerDataWidget != null) {
			// The panel rises by the view's height beyond 42, scaled, so height 100 at scale 1
			// lifts it by 58.
			vPosition.y += (pPlayerDataWidget.height - 42) * pPlayerDataWidget.cachedTransform.localScale.y;
		}

		return vPosition;
	}
}
