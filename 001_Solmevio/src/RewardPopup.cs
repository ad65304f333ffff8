/*
 * Shows a sequence of rewards one at a time in a popup. AddReward queues rewards and, when nothing
 * is shown yet, displays the first at once through SetReward. Each Collect tap dequeues the next
 * reward, slides the widget out to the left and back in from the right with the new content, and
 * closes the popup once the queue is empty. The current reward is cleared on sleep, so the next
 * reward added after reopening is shown immediately.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using Solmevio.Localization;

public class RewardPopup : QuizBasePopup
{
	[SerializeField]
	protected UILabel m_labelRewardName;

	[SerializeField]
	protected UILabel m_labelQuantity;

	[SerializeField]
	protected PowerupSprite m_pSpritePowerup;

	[SerializeField]
	protected GameObject m_pCoinView;

	[SerializeField]
	protected GameObject m_pEnergyView;

	[SerializeField]
	protected UIWidget m_buttonCollect;

	[SerializeField]
	protected UIWidget m_pRewardWidget;

	/// <summary>
	/// Null means nothing is displayed yet; AddReward uses this to decide whether to show a reward
	/// straight away.
	/// </summary>
	protected IRewardItem m_pCurrentReward;

	protected readonly Queue<IRewardItem> m_qRewards = new Queue<IRewardItem>();

	protected override void OnWake()
	{
		base.OnWake();
	}

	protected override void AfterWake()
	{
		base.AfterWake();
	}

	protected override void OnClose()
	{
		base.OnClose();
	}

	protected override void OnSleep()
	{
		base.OnSleep();

		m_pCurrentReward = null;
	}

	protected override void DoShowAnimation()
	{
		DoShowAnimationPattern1();
	}

	protected override void DoHideAnimation()
	{
		DoHideAnimationPattern1();
	}

	public void OnClickCollect()
	{
		OktAudioList.Play("reward-collect");

		// While the tutorial step is running, the step is finished and collection is deferred to
		// the tutorial's finish delegate instead of running now.
		if(Tutorial.IsRunning("CollectionItem_WaitTap", false))
		{
			TutorialMisc.Finish("CollectionItem_WaitTap");
			Tutorial.AddOnFinishDelegate(CollectReward);
		}
		else
		{
			CollectReward();
		}
	}

	public void CollectReward()
	{
		if(m_qRewards.Count > 0)
		{
			IRewardItem pNewReward = m_qRewards.Dequeue();
			AnimateNextReward(pNewReward);
		}
		else
		{
			Close();
		}
	}

	public void AddReward(params IRewardItem[] vRewardItem)
	{
		if(vRewardItem != null)
		{
			for(int i = 0; i < vRewardItem.Length; ++i)
			{
				if(vRewardItem[i] != null)
				{
					m_qRewards.Enqueue(vRewardItem[i]);
				}
			}
		}

		// Only the first reward is shown directly; e.g. adding three rewards to an empty popup
		// shows the first and leaves two for the Collect taps.
		if(m_pCurrentReward == null && m_qRewards.Count > 0)
		{
			SetReward(m_qRewards.Dequeue());
		}
	}

	public void AddReward(IRewardItem pRewardItem)
	{
		m_qRewards.Enqueue(pRewardItem);

		if(m_pCurrentReward == null && m_qRewards.Count > 0)
		{
			SetReward(m_qRewards.Dequeue());
		}
	}

	protected void SetReward(IRewardItem pRewardItem)
	{
		m_pCurrentReward = pRewardItem;

		if(m_labelRewardName != null)
		{
			m_labelRewardName.text = QuizUtility.GetRewardLokakiName(pRewardItem);
		}

		// Quantity
		if(m_labelQuantity != null)
		{
			string sLokakiFormat = Lokaki.GetText("Label_Quantity");
			// The localized format's <quantity> token is replaced by the thousand-formatted
			// quantity.
			m_labelQuantity.text = sLokakiFormat.Replace("<quantity>", UtilityScript.ThousandFormat(pRewardItem.GetRewardQuantity(), false));
		}

		// Sprites ------------------------------------
		ITEM_TYPE eRewardType = pRewardItem.GetRewardType();
		string sRewardName = pRewardItem.GetRewardName();
		if(m_pSpritePowerup != null)
		{
			if(eRewardType == ITEM_TYPE.PowerUp)
			{
				m_pSpritePowerup.gameObject.SetActive(true);

				// The reward name string is converted to the POWER_UP enum to pick the sprite.
				POWER_UP ePowerup = UtilityScript.ConvertEnum<POWER_UP>(sRewardName);

				m_pSpritePowerup.SetPowerup(ePowerup);
			}
			else
			{
				m_pSpritePowerup.gameObject.SetActive(false);
			}
		}

		if(m_pCoinView != null)
		{
			if(eRewardType == ITEM_TYPE.Coin)
			{
				m_pCoinView.gameObject.SetActive(true);
			}
			else
			{
				m_pCoinView.gameObject.SetActive(false);
			}
		}

		if(m_pEnergyView != null)
		{
			if(eRewardType == ITEM_TYPE.Energy)
			{
				m_pEnergyView.gameObject.SetActive(true);
			}
			else
			{
				m_pEnergyView.gameObject.SetActive(false);
			}
		}
	}

	// Animation -----------------------------------
	protected void AnimateNextReward(IRewardItem pNewReward)
	{
		if(m_pRewardWidget != null)
		{
			StartCoroutine(_AnimateNextReward(pNewReward));
		}
	}

	protected IEnumerator _AnimateNextReward(IRewardItem pNewReward)
	{
		Vector3 vScreenExtents = GetScreenExtents();
		if(UIOktCamera.HasInstance())
		{
			UIOktCamera.GetInstance().LockInput("RewardPopup");
		}
		
		// The off-screen x is half of the screen extent plus the widget width: e.g. extents.x 1000
		// and width 400 give 700, so the widget moves to -700 and then comes in from +700 to its
		// start position.
		Vector3 vPos = new Vector3((vScreenExtents.x + m_pRewardWidget.localSize.x) * 0.5f, m_pRewardWidget.GetStartPosition().y);
		float fDuration = 0.2f;

		// Go to left
		vPos.x = -vPos.x;
		AnimatePosition.Do(m_pRewardWidget.gameObject, EZAnimation.ANIM_MODE.To, vPos, EZAnimation.quadraticIn, fDuration);
		// The content is swapped only after the outgoing slide has had its full duration.
		yield return new WaitForSeconds(fDuration);

		SetReward(pNewReward);

		// Merge from right
		vPos.x = -vPos.x;
		AnimatePosition.Do(m_pRewardWidget.gameObject, EZAnimation.ANIM_MODE.FromTo, vPos, m_pRewardWidget.GetStartPosition(), EZAnimation.quadraticOut, fDuration);

		// The input locked above is released as soon as the incoming slide starts, without waiting
		// for it to finish.
		if(UIOktCamera.HasInstance())
		{
			UIOktCamera.GetInstance().UnlockInput("RewardPopup");
		}
	}

	//---------------------------------
	// Getters
	public UIWidget GetButtonCollect(){return m_buttonCollect;}
	public UIWidget GetRewardWidget(){return m_pRewardWidget;}
}
