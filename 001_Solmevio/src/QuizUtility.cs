using System;
using System.Text;
using System.Text.RegularExpressions;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Solmevio;
using Solmevio.Trigger;
using Solmevio.Patterns;
using Solmevio.Utils;
using Solmevio.Utils.UnityPrefs;
using Solmevio.PlayerSegmentSystem;
using Solmevio.Web;
using Solmevio.Localization;

public abstract class QuizUtility
{
    protected static GenericPopup	m_pExitPopup;

    public static string ToDateFormat(long iTicks, bool bUnprecise = false, int iMaxUnit = 0, bool bSeparate = false)
    {
        TimeSpan pTime = new TimeSpan(iTicks);
        System.Text.StringBuilder strFormat = new System.Text.StringBuilder(string.Empty);
        int iLevel = 0;

        if (iMaxUnit <= 0) {
            iMaxUnit = 42;
        }

        if (pTime.Days > 0) {
            strFormat.Append(Lokaki.GetText(2).Replace("<value>", pTime.Days.ToString()));
            iLevel++;
        }
        if (iLevel >= iMaxUnit) {
            return strFormat.ToString();
        }

        if (pTime.Hours > 0) {
            if (bSeparate && strFormat.Length > 0) {
                strFormat.Append(' ');
            }
            strFormat.Append(Lokaki.GetText(3).Replace("<value>", pTime.Hours.ToString()));
            iLevel++;
        }
        if (iLevel >= iMaxUnit) {
            return strFormat.ToString();
        }

        if (bUnprecise) {
            if (pTime.Minutes > 0 || strFormat.Length == 0) {
                if (bSeparate && strFormat.Length > 0) {
                    strFormat.Append(' ');
                }

                strFormat.Append(Lokaki.GetText(4).Replace("<value>", Mathf.Max(1, pTime.Minutes).ToString()));
            }
        }
        else {

            if (pTime.Minutes > 0) {
                if (bSeparate && strFormat.Length > 0) {
                    strFormat.Append(' ');
                }

                strFormat.Append(Lokaki.GetText(4).Replace("<value>", pTime.Minutes.ToString()));
                iLevel++;
            }
            if (iLevel >= iMaxUnit) {
                return strFormat.ToString();
            }

            if (pTime.Seconds > 0 || strFormat.Length == 0) {
                int iSeconds = pTime.Seconds;
                if (strFormat.Length == 0) {
                    iSeconds++;
                }

                if (bSeparate && strFormat.Length > 0) {
                    strFormat.Append(' ');
                }

                strFormat.Append(Lokaki.GetText(5).Replace("<value>", iSeconds.ToString()));
            }
        }

        return strFormat.ToString();
    }

    public static string ToDateFormat(long iTicks, int iMaxUnit, bool bSeparate = false)
    {
        return ToDateFormat(iTicks, false, iMaxUnit, bSeparate);
    }

    public static string ToDateFormatFloat(float fSeconds, bool bUnprecise = false, int iMaxUnit = 0, bool bSeparate = false)
    {
        long iTicks = TimeSpan.FromSeconds(fSeconds).Ticks;
        return ToDateFormat(iTicks, bUnprecise, iMaxUnit, bSeparate);
    }

    public static Texture2D GetCollectionIcon(string sName)
    {
        string pAtlasPath = ResolutionSwitchController.GetAtlasFolder();
        string pIconPath = pAtlasPath + "Icons/" + sName;
        Texture2D pTexpack = Resources.Load<Texture2D>(pIconPath);
        return pTexpack;
    }

    public static Texture2D GetCollectionIcon(string sName, bool bEnabled)
    {
        sName = QuizUtility.GetCollectionIconName(sName, bEnabled);
        return GetCollectionIcon(sName);
    }

    public static string GetCollectionIconName(string sName, bool bEnabled)
    {
        if (bEnabled) {
            return sName;
        }
        return sName + "_Disabled";
    }

    public static Texture2D GetCountryFlagTexture(int iCountryId)
    {
        string pIconPath = GameDataReaderUtility.GetCountryFlagResourcePath(iCountryId);
        Texture2D pTexpack = Resources.Load<Texture2D>(pIconPath);
        return pTexpack;
    }

    public static string GetRewardLokakiName(IRewardItem pRewardItem)
    {
        ITEM_TYPE eType = pRewardItem.GetRewardType();
        string sName = pRewardItem.GetRewardName();
        switch (eType){
            case ITEM_TYPE.Coin:
            case ITEM_TYPE.EnergyRefill:
            case ITEM_TYPE.Energy:
                return GetEnumLokakiText(eType);
            case ITEM_TYPE.PowerUp:
                POWER_UP ePowerup = sName.ConvertEnum<POWER_UP>();
                return GetEnumLokakiText(ePowerup);
        }
        return eType.ToString() + "." + pRewardItem.GetRewardName();
    }

    [Obsolete("Please use GetEnumLokakiText instead.")]
    public static string GetEnumLokakiText(System.Enum eEnum)
    {
        int iId = -1;
        System.Type type = eEnum.GetType();
        System.Reflection.MemberInfo[] memInfo = type.GetMember(eEnum.ToString());
        object[] attributes = memInfo[0].GetCustomAttributes(typeof(LokakiID), false);
        if (attributes.Length == 0) {
            attributes = memInfo[0].GetCustomAttributes(typeof(LokakiID), false);
            if (attributes.Length > 0 && attributes[0] is LokakiID) {
                iId = (attributes[0] as LokakiID).m_iId;
            }
        } else if (attributes.Length > 0 && attributes[0] is LokakiID) {
            iId = (attributes[0] as LokakiID).m_iId;
        }
        return Lokaki.GetText(iId);
    }

    public static Color GetPowerupColor(POWER_UP ePowerup)
    {
        Color pColor;
        string sPowerupStype = PowerupSprite.GetPowerupBackgroundStyle(ePowerup);
        Solmevio.UI.SpriteStyle pStyle = Solmevio.UI.SpriteStyleManager.GetInstance().GetStyle(sPowerupStype);
        if (pStyle != null) {
            pColor = pStyle.GetColor(0);
        } else {
            pColor = Color.white;
        }
        return pColor;
    }

    public static void PlayBGM(string sNewBGM)
    {
        var pNewBGMItem = OktAudioList.GetInstance().GetAudioByName(sNewBGM);
        AudioSource pBGMNewAudioSource = null;
        if (pNewBGMItem != null) {
            pBGMNewAudioSource = pNewBGMItem.GetAudioSource();
        }
        float fVolume = 0.5f;
        float fFadeTime = 0.5f;
        float fDelay = 0.3f;
        MusicPlayer.TogglePlaySoundWithFade(pBGMNewAudioSource, fVolume, fFadeTime, fDelay);
    }

    public static string GetPlatform()
    {
        return "Android";
    }

    public static void ShowConfirmExitGamePopup()
    {
        if (m_pExitPopup != null && m_pExitPopup.IsOpen()) {
            m_pExitPopup.Close();
            m_pExitPopup = null;
            return;
        }

        var pPopup = GenericPopup.Spawn();
        if (pPopup == null) return;

        string sText = Lokaki.GetText(160);
        string sMessage = Lokaki.GetText(186);
        string sOK = Lokaki.GetText(161);
        string sNo = Lokaki.GetText(162);
        pPopup.ShowYesCancel(sText, sMessage, sOK, sNo, () => {
            AudioListener.pause = true;
            Scheduler.Execute(MakeBlackScreen());
        }, null);
        pPopup.SetOnCloseDelegate(() => {
            m_pExitPopup = null;
        });
        m_pExitPopup = pPopup;
    }

    protected static IEnumerator MakeBlackScreen()
    {
        UISprite pImg = UIPopupManager.GetInstance().GetBackgroundsPool().Spawn<UISprite>();
        if (pImg != null) {
            pImg.Color = Color.black;
            pImg.transform.parent = UIPopupManager.GetInstance().GetMainPanelParent();
            pImg.transform.localScale = 5f * Vector3.one;

            UIPanel pShadowPanel = pImg.gameObject.AddMissingComponent<UIPanel>();
            pShadowPanel.depth = 999;
            pImg.DoAlpha(EZAnimation.ANIM_MODE.FromTo, 0f, 1f, EZAnimation.linear, 0.25f);
        }
        yield return new WaitForSeconds(0.3f);
        Application.Quit();
    }

    public static void ShowUpdateVersionPopup()
    {
        GenericPopup pPopup = GenericPopup.Spawn();
        if (pPopup != null) {
            pPopup.SetTitle(Lokaki.GetText(160));
            pPopup.SetDescription(Lokaki.GetText(255));
            pPopup.SetLabelCancel(string.Empty);
            pPopup.SetOnCloseDelegate(OnForceUpdateClick);
            pPopup.Open();
        }
    }

    protected static void OnForceUpdateClick()
    {
        Application.OpenURL(GameManager.GetInstance().GetSettingsData().GetStoreUrl());
        GameManager.GetInstance().Restart();
    }

    public static T[] FilterPlayerName<T>(List<T> lPlayers, string sNameFilter) where T : INamedObject
    {
        if (lPlayers == null) {
            return null;
        }

        if (string.IsNullOrEmpty(sNameFilter.Trim())) {
            return lPlayers.ToArray();
        }

        List<T> lValidPlayers = new List<T>(lPlayers.Count);

        string sRegex = GetRegexMatchAllWords(sNameFilter);
        for (int i = 0 ; i < lPlayers.Count ; i++) {
            T pItem = lPlayers[i];
            if (pItem != null) {
                bool bIsValid = false;
                string sName = pItem.GetName();
                try {
                    bIsValid = Regex.IsMatch(pItem.GetName(), sRegex, RegexOptions.IgnoreCase);
                }
                catch (ArgumentException) {
                    bIsValid = sName.Contains(sNameFilter);
                }

                if (bIsValid) {
                    lValidPlayers.Add(pItem);
                }
            }
        }
        return lValidPlayers.ToArray();
    }

    public static string GetRegexMatchAllWords(string sWords)
    {
        sWords = sWords.Trim();
        sWords = Regex.Replace(sWords, "[ ]+", " ", RegexOptions.IgnoreCase);
        string[] sWordItems = sWords.Split(' ');

        StringBuilder sbRegex = new StringBuilder(string.Empty);
        for (int i = 0 ; i < sWordItems.Length ; i++) {
            sbRegex.Append("(?=.*").Append(Regex.Escape(sWordItems[i])).Append(")");
        }
        return sbRegex.ToString();
    }

    public static float GetRemainingCooldownGift()
    {
        DateTime pGiftDate			= QuizGameSaver.GetGiftCooldownDate();
        float fCooldownMax			= GameManager.GetSettings().GetGiftCooldown();
        TimeSpan pDif = DateTime.UtcNow - pGiftDate;

        float fTimeRemaining = Mathf.Max(0f, fCooldownMax - (float)pDif.TotalSeconds);
        return fTimeRemaining;
    }

    public static GenericPopup GetNoConnectionPopup()
    {
        GenericPopup pPopup = GenericPopup.SpawnConfirm(Lokaki.GetText(160), Lokaki.GetText(276), null);
        return pPopup;
    }

    public static void ShowConfirmGoToShopping()
    {
        GenericPopup.SpawnYesCancel(Lokaki.GetText(274), Lokaki.GetText(562), Lokaki.GetText(161), Lokaki.GetText(90),
            () => {
                ShopWindow pWindow = UIWindowManager.GetWindow<ShopWindow>();
                if (pWindow != null) {
                    pWindow.Open(ITEM_TYPE.Coin);
                }
        }, null);
    }

    public static int GetIntegerInString(string sText)
    {
        MatchCollection vMatches = Regex.Matches(sText, "\\d+");
        int iNumber = 0;
        for (int i = 0 ; i < vMatches.Count ; i++) {
            int iParsed;
            if (int.TryParse(vMatches[i].Value, out iParsed)) {
                iNumber = iParsed;
                break;
            }
        }
        return iNumber;
    }

    public static void StartImageDownloadWithGif(ImageToDownload pImageToDownload)
    {
        pImageToDownload.m_Callback += OnDownloadImage;
        UtilityWWW.ADD_RESULT eResult = UtilityWWW.AddToList(pImageToDownload);

        UITexture pTexture = pImageToDownload.GetUITexture();
        if (eResult == UtilityWWW.ADD_RESULT.AlreadyLoaded) {
        } else if (pTexture.mainTexture == null) {
            Transform pParent = pTexture.cachedTransform;
            if (pParent != null) {
                var pSprite = LoadingUtility.InitSprite(pTexture, pParent, pParent.localPosition);
                if (pSprite != null) {
                    LoadingUtility.SetVisible(pTexture, true);
                    pSprite.GetSprite().depth = pTexture.depth + 1;
                }
            }
        }
    }

    protected static void OnDownloadImage(IObjectToLoad loadedImage)
    {
        bool bReload = false;
        if (loadedImage.GetLoadState() == UtilityWWW.LOAD_STATE.Removed
        ||  loadedImage.GetLoadState() == UtilityWWW.LOAD_STATE.ToDelete
        ) {
        } else if (loadedImage.GetLoadState() == UtilityWWW.LOAD_STATE.LOADED) {
        } else {
            UtilityWWW.AddToList(loadedImage);
            bReload = true;
        }

        if (bReload == false) {
            var pTexture = ((ImageToDownload)loadedImage).GetUITexture();
            var pSprite = LoadingUtility.SetVisible(pTexture, false);
            if (pSprite != null) {
                GameObject.Destroy(pSprite.gameObject);
            }
        }
    }

    public static void OpenURL(string sURL)
    {
        int iWebViewIndex = sURL.IndexOf("webview:");
        if (iWebViewIndex != -1) {
            WebViewPopup.OpenUrl(sURL.Substring("webview:".Length));
        } else {
            Application.OpenURL(sURL);
        }
    }

    public static string GetIOSDeviceGeneration()
    {
        return string.Empty;
    }

    public static string GetIOSDeviceSystemVersion()
    {
        return string.Empty;
    }

    public static bool IsBemobiBuild()
    {
        return false;
    }

    public static bool ShowBemobiNoCoin()
    {
        if (IsBemobiBuild()) {
            GenericPopup.SpawnConfirm(
                Lokaki.GetText(274),
                Lokaki.GetText(286),
                null);
            return true;
        }
        return false;
    }

    public static bool HasFacebook()
    {
        bool bHasFacebook = false;
        if (OktDirect.Facebook == null || !OktDirect.Facebook.IsAvailable()) {
	        bHasFacebook = false;
        } else {
	        bHasFacebook = true;
        }

        return bHasFacebook;
    }

    public static bool IsWebPlatform()
    {
        bool bIsWebPlatform = false;

        #if UNITY_WEBGL || PLATFORM_WINRT || UNITY_WP8 || UNITY_BLACKBERRY || AMAZON_PLATFORM || UNITY_EDITOR
        bIsWebPlatform = true;
        #endif

        return bIsWebPlatform;
    }

    public static bool HasShoppingIAP()
    {
        bool bHasShopping = false;
        if (IsWebPlatform()) {
            bHasShopping = false;
        } else if (QuizUtility.IsBemobiBuild()) {
            bHasShopping = false;
        } else {
            bHasShopping = true;
        }
        return bHasShopping;
    }

    public static bool IsFirstLogin()
    {
        return Solmevio.Utils.UnityPrefs.PlayerPrefsX.GetBool("FirstLogin", true);
    }

    public static string ParseURLTags(string sURL)
    {
        PlayerData pPlayerData = PlayerDataManager.GetData();
        long iPlayerId = pPlayerData.GetId();
        string sPlayerFBId = pPlayerData.GetFacebookId();
        string sSystemLanguage = Lokaki.GetSystemLanguage().ToString();
        string sLanguage = Lokaki.GetUsingLanguage().ToString();
        string sPlatform = Application.platform.ToString();
        string sCI = GameWebService.GetInstance().GetCi();

        sURL = sURL.Replace("%PLAYER_ID%", iPlayerId.ToString())
                .Replace("%FACEBOOK_ID%", sPlayerFBId)
                .Replace("%SYSTEM_LANGUAGE%", sSystemLanguage)
                .Replace("%APP_LANGUAGE%", sLanguage)
                .Replace("%PLATFORM%", sPlatform)
                .Replace("%ORIENTATION%", Screen.orientation.ToString())
                .Replace("%CI%", sCI)
        ;

        return sURL;
    }

    public static UIPopup ShowMoreGamesPopup()
    {
        string sURL = GameManager.GetSettings().GetMoreGamesUrl();
        sURL = QuizUtility.ParseURLTags(sURL);
        WebViewPopup pPopup = WebViewPopup.OpenUrl(sURL);
        if (pPopup != null) {
            pPopup.SetSizeFullScreen();
            OktTriggerManager.AddEvent(TriggerManager.EVENT.OnPanelOnSleep.ToString(), OnSleepPopup);
        }
        return pPopup;
    }

    protected static Action m_delMoreGamesClosed;
    public static void ShowMoreGamesPopupWithCooldown(Action delOnClose)
    {
        bool bShowMoreGamesPopup = true;

        if (bShowMoreGamesPopup) {
            int iCooldownSeconds = GameManager.GetSettings().GetMoreGamesCooldown();
            if (CooldownPrefs.IsInCooldown("MoreGames", iCooldownSeconds)) {
                bShowMoreGamesPopup = false;
            }
        }

        if (bShowMoreGamesPopup) {
            string sSegment = GameManager.GetSettings().GetMoreGamesSegment();
            if (!PlayerSegmentSystem.HasTag(sSegment)) {
                bShowMoreGamesPopup = false;
            }
        }

        if (bShowMoreGamesPopup) {
            m_delMoreGamesClosed = delOnClose;
            QuizUtility.ShowMoreGamesPopup();
        } else {
            if (delOnClose != null) {
                delOnClose();
            }
        }
    }

    protected static void OnSleepPopup(OktTriggerEvent pEvent)
    {
        if (pEvent.HasParam<WebViewPopup>(0)) {
            CooldownPrefs.SetCooldown("MoreGames");
            if (m_delMoreGamesClosed != null) {
                m_delMoreGamesClosed();
                m_delMoreGamesClosed = null;
            }
            pEvent.Cancel();
        }
    }
}
