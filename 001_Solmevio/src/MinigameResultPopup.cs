/*
 * Shows the outcome of one minigame: which medal was earned, the player's result string and the
 * game's localized name. SetTexts first stores the result and sets the medals and title through
 * SetCommonTexts. It then loads the minigame record and writes the stored result and the name in
 * SetMinigameTexts, so the result label depends on that order. The close callback runs from
 * OnSleep rather than from the close button, so it fires once whenever the popup goes to sleep,
 * whatever closed it.
 */
using UnityEngine;
using System;
using Solmevio.Patterns;
using Solmevio.Diagnostics;
using Solmevio.Localization;

/**
 * @details MinigameResultPopup
 */
public class MinigameResultPopup : QuizBasePopup
{
    #region vars
    [SerializeField]
    protected UILabel m_labelTitle = null;
    [SerializeField]
    protected UILabel m_labelName = null;
    [SerializeField]
    protected UILabel m_labelResultValue = null;
    [SerializeField]
    protected UILabel m_labelMessage = null;   
    
    [SerializeField]
    protected UISprite m_spriteGold;
    [SerializeField]
    protected UISprite m_spriteSilver;
    [SerializeField]
    protected UISprite m_spriteBronze;

    protected Action m_delOnClose = null;
    /// <summary>
    /// Holds the result text between SetResultValueText and SetMinigameTexts. It reaches the label
    /// only when a minigame record is found.
    /// </summary>
    protected string m_sResultValue = null;
    #endregion
    #region Main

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

        // call delegate on Sleep!
        if (this.m_delOnClose != null)
        {
            this.m_delOnClose();
            // Cleared after the call so a later sleep of the same popup does not run it again.
            this.m_delOnClose = null;
        }
    }
    #endregion

    protected override void DoShowAnimation()
    {
        DoShowAnimationPattern1();
    }

    protected override void DoHideAnimation()
    {
        DoHideAnimationPattern1();
    }

    protected override void OnInputBack()
    {
        base.OnInputBack();

        OnClickClose();
    }
    #region mine
    public void SetOnCloseDelegate(Action delClose = null)
    {
        this.m_delOnClose = delClose;
    }

    public override void OnClickClose()
    {
        base.OnClickClose();
    }

    protected void SetTitleText(string sText)
    {
        this.m_labelTitle.text = sText;
    }
    protected void SetResultValueText(string sText)
    {
        this.m_sResultValue = sText;
    }
    protected void SetMessageText(string sText)
    {
        this.m_labelMessage.text = sText;
    }

    public void SetTexts(string sMGName, int iMedals, string sResult)
    {
        // A medal count of -42 skips the medal and result step entirely. The sprites, title and
        // stored result from any earlier call stay in place.
        if (iMedals != -42)
        {
            SetCommonTexts(iMedals, sResult);
        }

        MinigameData pMinigameData = GameDataReaderUtility.GetMinigameData(sMGName);
        SetMinigameTexts(pMinigameData);
    }

    protected void SetMinigameTexts(MinigameData pMinigameData)
    {
        // Without a record, neither the result label nor the name label is updated, even when a
        // result was stored.
        if (pMinigameData == null) return;

        // current result
        if (this.m_labelResultValue != null) m_labelResultValue.text = this.m_sResultValue;

        // friendly name
        if (this.m_labelName != null) this.m_labelName.text = Lokaki.GetText(pMinigameData.GetLokakiName());
    }

    protected void SetCommonTexts(int iMedals, string sResult)
    {
        SetResultValueText(sResult);
        SetMedals(iMedals);
    }

    /// <summary>
    /// Exactly one medal sprite is shown for 1, 2 or 3 (bronze, silver, gold); any other value
    /// hides all three. The title uses text 15 only for 0 and text 10 for every other value,
    /// including negatives, and the message label is visible only for 0. For example, 2 shows the
    /// silver sprite, sets title 10 and hides the message.
    /// </summary>
    public void SetMedals(int iMedals)
    {
        if (this.m_spriteGold != null)
        {
            this.m_spriteGold.gameObject.SetActive(iMedals == 3);
        }

        if (this.m_spriteSilver != null)
        {
            this.m_spriteSilver.gameObject.SetActive(iMedals == 2);
        }

        if (this.m_spriteBronze != null)
        {
            this.m_spriteBronze.gameObject.SetActive(iMedals == 1);
        }

        if (iMedals == 0)
        {
            SetTitleText(Lokaki.GetText(15));
        }
        else
        {
            SetTitleText(Lokaki.GetText(10));
        }

        if (m_labelMessage != null)
        {
            if (iMedals == 0)
            {
                this.m_labelMessage.gameObject.SetActive(true);
            }
            else
            {
                this.m_labelMessage.gameObject.SetActive(false);
            }
        }
    }
    #endregion
}
