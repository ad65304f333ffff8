/*
 * Fills an intro popup for one minigame from that minigame's data record and runs an optional
 * callback when the player closes it. SetTexts looks the record up by name. SetMinigameTexts then
 * writes the localized title, the joined tip lines, the per-medal score hints and the theme icon
 * into whichever labels are assigned. The back key also goes through OnClickClose, so the close
 * callback fires on both paths and is cleared after one call.
 */
using UnityEngine;
using System;
using Solmevio.Patterns;
using Solmevio.Diagnostics;
using Solmevio.Localization;

/**
 * @details MinigameIntroPopup
 */
public class MinigameIntroPopup : QuizBasePopup
{
    #region vars
    [SerializeField]
    protected UILabel m_labelTitle = null;
    [SerializeField]
    protected UILabel m_labelMedalExplanation = null;
    [SerializeField]
    protected UILabel m_labelTip = null;
    [SerializeField]
    protected UITexture m_textureIcon = null;
    [Tooltip("0: Bronze, 1: Silver, 2: Gold")]
    [SerializeField]
    protected UILabel[] m_vLabelTips = null;

    /// <summary>
    /// Set by SetOnCloseDelegate. OnClickClose clears it right after calling it, so each assignment
    /// runs at most once.
    /// </summary>
    protected Action m_delOnClose = null;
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

        // Routing back input here makes the back key run the same close callback as the close
        // button.
        OnClickClose();
    }
    #region mine
    public void SetOnCloseDelegate(Action delClose = null)
    {
        this.m_delOnClose = delClose;
    }

    public override void OnClickClose()
    {
        if (this.m_delOnClose != null)
        {
            // The callback runs before the base close logic in the next lines.
            this.m_delOnClose();
            // Cleared so a second close does not repeat it; a new delegate must be set for the
            // next opening.
            this.m_delOnClose = null;
        }

        base.OnClickClose();
    }

    protected void SetTitleText(string sText)
    {
        if (this.m_labelTitle != null) this.m_labelTitle.text = sText;
    }

    protected void SetMedalText(string sText)
    {
        if (this.m_labelMedalExplanation != null) this.m_labelMedalExplanation.text = sText;
    }

    protected void SetTipText(string sText)
    {
        if (this.m_labelTip != null) this.m_labelTip.text = sText;
    }

    protected void SetTipsText(string sText)
    {
    }

    public void SetTexts(string sMGName)
    {
        MinigameData pMinigameData = GameDataReaderUtility.GetMinigameData(sMGName);
        // If the lookup gives null, SetMinigameTexts returns at once and every label keeps its
        // previous text.
        SetMinigameTexts(pMinigameData);
    }

    protected void SetMinigameTexts(MinigameData pMinigameData)
    {
        if (pMinigameData == null) return;

        // title
        if (this.m_labelTitle != null) this.m_labelTitle.text = Lokaki.GetText(pMinigameData.GetLokakiName());

        // tip
        if (this.m_labelTip != null)
        {
            // Each tip id is localized and the results are joined with newlines into the single
            // tip label, so three ids give three lines.
            int[] viTips = pMinigameData.GetLokakiTips();
            string[] vsTips = new string[viTips.Length];
            for (int i=0; i<vsTips.Length; i++)
            {
                vsTips[i] = Lokaki.GetText(viTips[i]);
            }
            string sTip = UtilityScript.Join("\n", vsTips);
            this.m_labelTip.text = sTip;
        }

        // tips
        if (this.m_vLabelTips != null && this.m_vLabelTips.Length > 0)
        {
            int[] viLokakiScores = pMinigameData.GetLokakiScores();
            if (viLokakiScores != null)
            {
                float fBronze = pMinigameData.GetScoreRangeBronze();
                float fSilver = pMinigameData.GetScoreRangeSilver();
                float fGold   = pMinigameData.GetScoreRangeGold();

                // Only as many hint labels are filled as there are both score ids and labels. With
                // three ids and two labels the third id is ignored, and extra labels keep their
                // old text.
                int iLength = Mathf.Min(viLokakiScores.Length, this.m_vLabelTips.Length);
                for (int i=0; i<iLength; i++)
                {
                    UILabel pLabelTip = m_vLabelTips[i];
                    if (pLabelTip!= null)
                    {
                        string sText = Lokaki.GetText(viLokakiScores[i]);
                        // The localized hint may contain the tokens <BronzeValue>, <SilverValue>
                        // and <GoldValue>. Each is replaced with the matching threshold from the
                        // record, formatted with thousands separators; text without a token passes
                        // through unchanged.
                        sText =
                            sText
                                .Replace("<BronzeValue>", UtilityScript.ThousandFormatFloat(fBronze))
                                .Replace("<SilverValue>", UtilityScript.ThousandFormatFloat(fSilver))
                                .Replace("<GoldValue>"  , UtilityScript.ThousandFormatFloat(fGold))
                                ;

                        pLabelTip.text = sText;
                    }
                }
            }
        }

        if (this.m_textureIcon != null)
        {
            string sThemeName = pMinigameData.GetIconName();
            Texture2D pIconTexture = QuizTextureFactory.GetThemeTexture(sThemeName);
            // If no texture is found for the icon name, the icon keeps the texture it already had.
            if (pIconTexture != null) this.m_textureIcon.mainTexture = pIconTexture;
        }
    }
    #endregion
}
