/*
 * Runs a popup shown before a mission starts. It shows the player's stats, the mission's star rank
 * and the mission's themes, then launches either the mission or a minigame. Open stores the
 * mission and player and opens the popup, and AfterWake later builds one of four theme layouts:
 * standard, multi, choice or random. Selected theme names collect in a PreMissionHelper, except
 * for choice missions, where the grid item centred at play time is used. Random missions run a
 * roulette coroutine that locks input, picks a theme, records it and schedules automatic play.
 * DoPlay matches the chosen names against the mission's themes and starts the game once the popup
 * closes.
 */
using Solmevio.Localization;

using Solmevio.Patterns;
using Solmevio.Spawnpool;
using Solmevio.Utils;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;

public class PreMissionPopup : QuizBasePopup
{
    #region Editor Variables
    /// <summary>
    /// Multiplier for the step delay in _StartRandomSelection once its slowdown begins, so with 1.2
    /// the delays go 0.06, 0.072, 0.0864 seconds after the starting 0.05.
    /// </summary>
    [SerializeField]
    protected float m_fDeaccelRate = 1.2f;
    [SerializeField]
    protected int m_iMaxRows = 2;
    [SerializeField]
    protected PlayerDataView m_pPlayerInfo;
    [SerializeField]
    protected UIOktLabel m_labelThemeTitle;
    [SerializeField]
    protected UIOktLabel m_labelStarCount;
    [SerializeField]
    protected UIOktLabel m_labelLifeCount;
    [SerializeField]
    protected UIOktLabel m_labelPlayInfo;
    [SerializeField]
    protected SpawnPool m_pThemeItemPool;
    [SerializeField]
    protected UIScrollView m_scrollThemeList;
    [SerializeField]
    protected UIGrid m_gridThemeList;
    [SerializeField]
    protected UIWidget m_spriteThemeSelectBg;
    [SerializeField]
    protected UIOktButton m_buttonPlay;
    [SerializeField]
    protected UISprite[] m_vSpriteStars;
    [SerializeField]
    protected Transform[] m_vFXVictoryStarGlow;
    [SerializeField]
    private UISprite[] m_imageScrollMasks;
    [SerializeField]
    private UIButton m_buttonStartSpin;
    /// <summary>
    /// Seconds per roulette slide step, and also the wait between steps.
    /// </summary>
    [SerializeField]
    private float m_fSpeedAnim = 0.1f;
    [SerializeField]
    private GameObject m_pContainerSelect;
    [SerializeField]
    private GameObject m_pContainerRandom;
    [SerializeField]
    private GameObject m_pContainerDefault;
    [SerializeField]
    private GameObject m_pContainerMulti;
    /// <summary>
    /// Cell size for the multi layout; SetIcons also sizes each button widget to it there.
    /// </summary>
    [SerializeField]
    private Vector2 m_vGridSizeMulti;
    /// <summary>
    /// Cell size used by both the choice and the standard layouts.
    /// </summary>
    [SerializeField]
    private Vector2 m_vGridChoice;
    /// <summary>
    /// Cell size for the random layout, and also how far the roulette icon slides to each side.
    /// </summary>
    [SerializeField]
    private Vector2 m_vGridRandom;
    [SerializeField]
    private Vector2 m_vImageSizeMulti;
    [SerializeField]
    private Vector2 m_vImageSizeDefault;
    #endregion

    #region Fields
    /// <summary>
    /// The single button spawned by SetRandomIcons; the roulette slides and retextures this one
    /// object.
    /// </summary>
    protected ThemeSelectButton m_pRandomItem;
    private string[] m_vSpriteNames;
    private PreMissionHelper m_pHelper;
    /// <summary>
    /// The current mission's themes, cached by SetupThemes; SetIcons and the roulette read it.
    /// </summary>
    private List<ThemeData> m_vThemeList;
    private MissionData m_pMissionData;
    /// <summary>
    /// Set in SetupThemes. OnClickPlay, PlaySelectedTheme, OnClickStartRandom and SetIcons all
    /// branch on it.
    /// </summary>
    private MISSION_TYPE m_eCurrentType;
    /// <summary>
    /// Lets DisableThemeTypeContainers hide all four layouts in one loop; null entries are skipped
    /// there.
    /// </summary>
    private GameObject[] m_vContainersList;
    /// <summary>
    /// Assigned when a spin starts; the roulette calls it with the chosen theme name.
    /// </summary>
    private Action<string> m_delOnRandomSelectFinish;
    /// <summary>
    /// Set when a roulette starts so a second start returns at once; SetRandomIcons clears it for
    /// the next opening.
    /// </summary>
    private bool m_bSorted;
    #endregion

    #region Methods

    #region Mono
    protected override void Awake()
    {
        m_vContainersList = new GameObject[] {
            m_pContainerDefault,
            m_pContainerMulti,
            m_pContainerRandom,
            m_pContainerSelect
        };

        // The helper is created once per object and keeps the selected theme names across openings
        // until SetupThemes clears them.
        m_pHelper = new PreMissionHelper(this);

        base.Awake();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        m_pHelper = null;
    }
    #endregion

    #region Frame
    protected override void OnWake()
    {
        base.OnWake();
        // Each wake re-enables play, which a random spin disables.
        SetPlayEnabled(true);

        // Random mission types get a different play label than the others. With no mission yet,
        // the non-random text is used.
        if (m_pMissionData != null && (m_pMissionData.GetMissionType() == MISSION_TYPE.Random || m_pMissionData.GetMissionType() == MISSION_TYPE.RandomMinigame))
            SetPlayLabel(Lokaki.GetText(209));
        else
            SetPlayLabel(Lokaki.GetText(43));


        // The friend list is opened here, shown and asked for this mission's friends in AfterWake,
        // and closed in OnClose. Every step is skipped when no such frame exists.
        FriendListFrame pFrame = UIFrameManager.GetFrame<FriendListFrame>();
        if (pFrame)
            pFrame.Open();
    }

    protected override void AfterWake()
    {
        base.AfterWake();

        FriendListFrame pFrame = UIFrameManager.GetFrame<FriendListFrame>();
        if (pFrame != null)
        {
            pFrame.Show();
            pFrame.RequestFriends(m_pMissionData);
        }

        // The theme layout is built only after wake, using the mission that Open stored.
        SetupThemes(m_pMissionData);

    }

    protected override void OnClickCloseButton()
    {
        // Closing costs nothing: energy is charged when a mission starts.
        base.OnClickCloseButton();
    }

    protected override void OnClose()
    {
        base.OnClose();

        FriendListFrame pFrame = UIFrameManager.GetFrame<FriendListFrame>();
        if (pFrame != null)
        {
            pFrame.Close();
        }
    }

    protected override void DoShowAnimation()
    {
        DoShowAnimationPattern1();
    }
    #endregion

    #region Custom
    /// <summary>
    /// pData is used without a null check in SetupPlayer. Clearing the pool, containers, labels and
    /// stars first keeps the previous mission's content from showing while the popup opens; rank 0
    /// hides every star sprite.
    /// </summary>
    public void Open(MissionData pMission, PlayerData pData)
    {
        CleanList();
        DisableThemeTypeContainers();

        if (m_labelThemeTitle != null)
            m_labelThemeTitle.text = string.Empty;

        if (m_labelPlayInfo != null)
            m_labelPlayInfo.text = string.Empty;

        SetRankLevel(0);

        // Stored before the base Open call, so anything that call triggers already sees the
        // incoming mission.
        m_pMissionData = pMission;

        Open();

        SetupPlayer(pData);
    }

    private void SetupPlayer(PlayerData pData)
    {
        m_pPlayerInfo.SetData(pData);

        // Energy fills the life label and coins fill the star label, both through ThousandFormat.
        m_labelLifeCount.text = UtilityScript.ThousandFormat(pData.GetEnergy());
        m_labelStarCount.text = UtilityScript.ThousandFormat(pData.GetCoin());
    }

    /// <summary>
    /// Builds the layout for a mission.
    /// </summary>
    private void SetupThemes(MissionData pMission)
    {
        SetRankLevel(pMission.GetStars());

        if (m_pContainerSelect != null)
            m_pContainerSelect.SetActive(false);

        if (m_pContainerRandom != null)
            m_pContainerRandom.SetActive(false);

        m_eCurrentType = pMission.GetMissionType();

        // Selections are cleared on both the mission and the helper, so names from an earlier
        // opening do not reach DoPlay.
        pMission.ClearSelectedThemes();
        m_pHelper.ClearSelectedThemes();

        // The theme list and type are cached before dispatch because the layout methods read these
        // fields, not the mission.
        m_vThemeList = pMission.GetThemeList();

        m_pMissionData = pMission;

        SetCurrentMissionType(m_eCurrentType);
    }

    /// <summary>
    /// The minigame variants share the random and choice layouts. Any other value leaves the
    /// current layout unchanged.
    /// </summary>
    public void SetCurrentMissionType(MISSION_TYPE eMissionType)
    {
        switch (eMissionType)
        {
            case MISSION_TYPE.Multi:
                SetMultiIcons();
                break;
            case MISSION_TYPE.Random:
            case MISSION_TYPE.RandomMinigame:
                SetRandomIcons();
                break;
            case MISSION_TYPE.Choice:
            case MISSION_TYPE.ChoiceMinigame:
                SetChoiceIcons();
                break;
            case MISSION_TYPE.Standard:
                SetStandardIcons();
                break;
        }
    }

    /// <summary>
    /// Builds one button with the generic random texture, carrying the first theme's data until the
    /// roulette replaces it. With an empty theme list no button or spin button appears.
    /// </summary>
    private void SetRandomIcons()
    {
        SetScrollMasksEnabled(false);
        DisableThemeTypeContainers();

        if (m_pContainerRandom != null)
            m_pContainerRandom.SetActive(true);

        // Clearing the guard allows one roulette run for this opening.
        m_bSorted = false;

        if (m_gridThemeList != null)
        {
            m_gridThemeList.cellWidth = m_vGridRandom.x;
            m_gridThemeList.cellHeight = m_vGridRandom.y;

            m_gridThemeList.Reposition();
        }

        if (m_labelPlayInfo != null)
            m_labelPlayInfo.LokakiID = 48;

        if (m_labelThemeTitle != null)
            m_labelThemeTitle.LokakiID = 49;

        if (m_gridThemeList != null && m_pThemeItemPool != null && m_vThemeList != null && m_vThemeList.Count > 0)
        {
            CleanList();

            // The texture is looked up by the enum name, not by a theme's texture name.
            Texture2D pTexture = QuizTextureFactory.GetThemeTexture(MISSION_TYPE.Random.ToString());
            ThemeSelectButton pBtn = m_pThemeItemPool.Spawn<ThemeSelectButton>();
            if (pBtn != null)
            {
                pBtn.transform.localScale = Vector3.one;
                pBtn.SetTexture(pTexture);
                pBtn.SetThemeData(m_vThemeList[0]);
                m_gridThemeList.AddChild(pBtn.transform);
                pBtn.SetButtonEnabled(true);
                pBtn.SetNameVisible(false);
                pBtn.SetSize(m_vImageSizeDefault);
                pBtn.SetBgStyle("ButtonCircular1");

                // Kept so _StartRandomRoulette can animate this button.
                m_pRandomItem = pBtn;
            }

            m_gridThemeList.Reposition();
            m_scrollThemeList.ResetPosition();

            if (m_buttonStartSpin != null)
                m_buttonStartSpin.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Shows every theme as a disabled button behind the scroll masks. It then centres the grid on
    /// the first child, so PlaySelectedTheme has a centred object to read.
    /// </summary>
    private void SetChoiceIcons()
    {
        SetScrollMasksEnabled(true);
        DisableThemeTypeContainers();
        m_pContainerSelect.SetActive(true);

        if (m_gridThemeList != null)
        {
            m_gridThemeList.cellWidth = m_vGridChoice.x;
            m_gridThemeList.cellHeight = m_vGridChoice.y;

            m_gridThemeList.Reposition();
        }

        if (m_pContainerSelect != null)
            m_pContainerSelect.SetActive(true);

        SetIcons(false, false, false);

        if (m_labelPlayInfo != null)
            m_labelPlayInfo.LokakiID = 51;

        if (m_labelThemeTitle != null)
            m_labelThemeTitle.LokakiID = 50;

        // The child list is read before Reposition; it indexes the first child to centre on.
        List<Transform> list = m_gridThemeList.GetChildList();
        m_gridThemeList.Reposition();

        if (m_gridThemeList != null)
        {
            if (m_gridThemeList.GetChild(0) != null)
            {
                UICenterOnChild tCenter = m_gridThemeList.GetComponent<UICenterOnChild>();
                if (tCenter != null)
                    tCenter.CenterOn(list[0]);
            }
        }
    }

    /// <summary>
    /// Shows every theme with its name hidden and adds every theme name to the helper, so DoPlay
    /// receives the whole list.
    /// </summary>
    private void SetMultiIcons()
    {
        SetScrollMasksEnabled(false);
        DisableThemeTypeContainers();

        m_pContainerMulti.SetActive(true);

        if (m_gridThemeList != null)
        {
            m_gridThemeList.cellWidth = m_vGridSizeMulti.x;
            m_gridThemeList.cellHeight = m_vGridSizeMulti.y;

            m_gridThemeList.Reposition();
        }

        SetIcons(false, false, true);

        if (m_labelPlayInfo != null)
            m_labelPlayInfo.text = string.Empty;

        if (m_labelThemeTitle != null)
            m_labelThemeTitle.LokakiID = 52;

        // Selects all and disable them
        if (m_pMissionData != null)
        {
            List<ThemeData> vList = m_pMissionData.GetThemeList();
            if (vList != null)
                for (int i = 0; i < vList.Count; i++)
                    m_pHelper.AddSelectedTheme(vList[i].GetName());
        }
    }

    /// <summary>
    /// Shows only the mission's first theme as a disabled button and pre-selects its name, so play
    /// needs no choice.
    /// </summary>
    private void SetStandardIcons()
    {
        SetScrollMasksEnabled(false);
        DisableThemeTypeContainers();

        m_pContainerDefault.SetActive(true);

        if (m_gridThemeList != null)
        {
            m_gridThemeList.cellWidth = m_vGridChoice.x;
            m_gridThemeList.cellHeight = m_vGridChoice.y;
        }

        SetPlayEnabled(true);
        if (m_labelPlayInfo != null)
            m_labelPlayInfo.text = string.Empty;

        if (m_labelThemeTitle != null)
            m_labelThemeTitle.LokakiID = 44;

        if (m_gridThemeList != null && m_pThemeItemPool != null && m_pMissionData != null)
        {
            CleanList();

            Texture2D pTexture = QuizTextureFactory.GetThemeTexture(m_pMissionData.GetTheme(0).GetNameTexture());
            ThemeSelectButton pBtn = m_pThemeItemPool.Spawn<ThemeSelectButton>();
            if (pBtn != null)
            {
                pBtn.SetTexture(pTexture);
                pBtn.SetThemeData(m_pMissionData.GetTheme(0));
                pBtn.SetButtonEnabled(false);
                pBtn.SetSize(m_vImageSizeDefault);

                Solmevio.Utils.OktNGUITools.Reparent(m_gridThemeList.transform, pBtn.transform);
            }
            m_gridThemeList.Reposition();
            m_scrollThemeList.ResetPosition();

            // Theme 0 becomes the selection that DoPlay sends on.
            m_pHelper.AddSelectedTheme(m_pMissionData.GetTheme(0).GetName());
        }

        m_gridThemeList.Reposition();
    }
    #endregion

    /// <summary>
    /// Clears the pool and spawns one button per cached theme; the whole block is skipped if any
    /// needed reference is null.
    /// </summary>
    private void SetIcons(bool bEnabled, bool bSelected, bool bHideNameLabel = false)
    {
        if (m_vThemeList != null && m_gridThemeList != null && m_pThemeItemPool != null && m_scrollThemeList != null)
        {
            CleanList();
            m_scrollThemeList.ResetPosition();
            for (int i = 0; i < m_vThemeList.Count; i++)
            {
                Texture2D pTexture = QuizTextureFactory.GetThemeTexture(m_vThemeList[i].GetNameTexture());
                ThemeSelectButton pBtn = m_pThemeItemPool.Spawn<ThemeSelectButton>();
                if (pBtn != null)
                {
                    // ThemeName is what PlaySelectedTheme reads from the centred button in choice
                    // mode.
                    pBtn.ThemeName = m_vThemeList[i].GetName();
                    pBtn.SetTexture(pTexture);
                    pBtn.SetThemeData(m_vThemeList[i]);
                    if (bHideNameLabel)
                        pBtn.SetNameVisible(false);
                    pBtn.SetSize(m_vImageSizeDefault);
                    pBtn.SetBgStyle("ButtonCircular2");
                    pBtn.SetButtonEnabled(false);

                    UIWidget tSpriteWidget = pBtn.GetComponent<UIWidget>();
                    if (tSpriteWidget != null)
                    {
                        // Multi sizes the widget to the multi grid cell with the multi image.
                        // Random sizes it to the random cell and enables it with the first
                        // circular style. Every other type keeps the default image size.
                        if (m_eCurrentType == MISSION_TYPE.Multi)
                        {
                            tSpriteWidget.width = (int)m_vGridSizeMulti.x;
                            tSpriteWidget.height = (int)m_vGridSizeMulti.y;
                            pBtn.SetSize(m_vImageSizeMulti);

                        }
                        else if (m_eCurrentType != MISSION_TYPE.Random)
                        {
                            tSpriteWidget.width = (int)m_vImageSizeDefault.x;
                            tSpriteWidget.height = (int)m_vImageSizeDefault.y;
                        }
                        else
                        {
                            tSpriteWidget.width = (int)m_vGridRandom.x;
                            tSpriteWidget.height = (int)m_vGridRandom.y;
                            pBtn.SetBgStyle("ButtonCircular1");
                            pBtn.SetButtonEnabled(true);
                        }
                        tSpriteWidget.ResetAndUpdateAnchors();
                    }

                    // Names run "m_gridThemeList[0]", "m_gridThemeList[1]" and so on, following
                    // theme order.
                    pBtn.name = "m_gridThemeList[" + i + "]";
                    Solmevio.Utils.OktNGUITools.Reparent(m_gridThemeList.transform, pBtn.transform);
                }
            }

            m_gridThemeList.Reposition();
            m_scrollThemeList.ResetPosition();

            // Lets widgets under the scroll view refresh after being reparented.
            m_scrollThemeList.BroadcastMessage("ParentHasChanged");
        }
    }

    [Obsolete("Dont use this(does nothing now)")]
    public void OnClickSelectTheme(ThemeSelectButton pBtn)
    {
    }

    /// <summary>
    /// Only random mission types spin. The spin button is hidden and play is disabled until the
    /// roulette's automatic play.
    /// </summary>
    public void OnClickStartRandom()
    {
        if (m_eCurrentType == MISSION_TYPE.Random || m_eCurrentType == MISSION_TYPE.RandomMinigame)
        {
            m_delOnRandomSelectFinish = this.OnThemeSelectionFinish;
            StartCoroutine(_StartRandomRoulette());

            if (m_buttonStartSpin != null)
                m_buttonStartSpin.gameObject.SetActive(false);

            SetPlayEnabled(false);
        }
    }

    /// <summary>
    /// For random missions the play button starts the spin; play itself follows automatically after
    /// the roulette.
    /// </summary>
    public void OnClickPlay()
    {
        if (m_eCurrentType == MISSION_TYPE.Random || m_eCurrentType == MISSION_TYPE.RandomMinigame)
        {
            OnClickStartRandom();
        }
        else
        {
            PlaySelectedTheme();
        }
    }

    /// <summary>
    /// Target of m_delOnRandomSelectFinish, which adds the chosen name to the helper.
    /// </summary>
    private void OnThemeSelectionFinish(string sName)
    {
        m_pHelper.AddSelectedTheme(sName);
    }

    /// <summary>
    /// Called by the Scheduler after the roulette. It releases the input lock the roulette took
    /// under the same key before playing.
    /// </summary>
    protected void AutoPlaySelectedTheme()
    {
        if (UIOktCamera.HasInstance())
        {
            UIOktCamera.GetInstance().UnlockInput("PreMissionPopup._StartRandomSelection", false);
        }

        PlaySelectedTheme();
    }

    /// <summary>
    /// Choice missions read the button at the centre of the scroll. Every other type uses the names
    /// collected in the helper.
    /// </summary>
    public void PlaySelectedTheme()
    {
        if (m_eCurrentType == MISSION_TYPE.Choice || m_eCurrentType == MISSION_TYPE.ChoiceMinigame)
        {
            UICenterOnChild tCenter = m_gridThemeList.GetComponent<UICenterOnChild>();
            if (tCenter != null)
            {
                GameObject pCenteredObject = tCenter.centeredObject;
                // Only the centred object's ThemeSelectButton matters; if it has none, nothing is
                // played.
                ThemeSelectButton pBtn = pCenteredObject.GetComponent<ThemeSelectButton>();
                if (pBtn != null)
                {
                    DoPlay(new string[] { pBtn.ThemeName });
                }
            }
        }
        else
        {
            DoPlay(m_pHelper.GetSelectedThemes());
        }
    }

    /// <summary>
    /// The outer loop walks the mission's themes, so the result follows mission order, not
    /// selection order. For themes [A, B, C] and selected [C, A], the result is [A, C]. A name
    /// listed twice adds its theme twice. The comparison is case-sensitive.
    /// </summary>
    private void DoPlay(string[] vSelectedThemes)
    {

        SinglePlayerModeManager pInstance = SinglePlayerModeManager.GetInstance();
        if (pInstance != null && m_pMissionData != null)
        {
            List<ThemeData> vSelected = new List<ThemeData>();

            for (int t = 0; t < m_pMissionData.GetThemeList().Count; t++)
            {
                ThemeData pData = m_pMissionData.GetThemeList()[t];
                for (int i = 0; i < vSelectedThemes.Length; i++)
                {
                    if (string.Compare(pData.GetName(), vSelectedThemes[i]) == 0)
                    {
                        vSelected.Add(pData);
                    }
                }
            }

            // The themes are stored only when a selected mission exists; the event reports the
            // first matched theme's name.
            if (pInstance.GetSelectedMission() != null)
            {
                pInstance.GetSelectedMission().SetThemeSelectedList(vSelected);
                TriggerManager.GetInstance().TriggerOnThemeSelectedEvent("SinglePlayerMode", vSelected[0].GetName());
            }
        }

        // The launch runs through CloseAndDoSomething. It checks the mission's full theme list,
        // not the selection: only when every theme is a minigame does a minigame start. An empty
        // list passes TrueForAll, so it also starts a minigame.
        CloseAndDoSomething(() =>
        {
            if(m_pMissionData.GetThemeList().TrueForAll(theme => theme.IsMinigame()))
            {
                MinigameManager.StartMinigame(m_pMissionData);
            }
            else
            {
                MissionManager.StartMission(m_pMissionData);
            }
        });

    }

    private void ShowInfo(bool bShow = true)
    {
        if (m_labelPlayInfo != null)
            m_labelPlayInfo.gameObject.SetActive(bShow);
    }

    /// <summary>
    /// Returns all pooled buttons and empties the list returned by the grid's GetChildList. Every
    /// layout calls this before spawning.
    /// </summary>
    private void CleanList()
    {
        if (m_pThemeItemPool != null)
            m_pThemeItemPool.DespawnAll();

        if (m_gridThemeList != null)
            m_gridThemeList.GetChildList().Clear();

    }

    /// <summary>
    /// Input stays locked from here until AutoPlaySelectedTheme unlocks it.
    /// </summary>
    IEnumerator _StartRandomRoulette()
    {
        if (m_bSorted)
            yield break;

        m_bSorted = true;

        if (UIOktCamera.HasInstance())
        {
            UIOktCamera.GetInstance().LockInput("PreMissionPopup._StartRandomSelection");
        }

        #region VIEW ANIMATION
        ThemeSelectButton icon = m_pRandomItem;
        icon.gameObject.SetActive(true);

        Vector3 vOriginalPos = icon.transform.localPosition;
        Transform originalPos = icon.transform;
        // The final theme is chosen up front, uniformly from 0 to Count minus 1, because the
        // integer Range excludes its maximum.
        int iFinalIconIndex = UnityEngine.Random.Range(0, m_vThemeList.Count);
        ThemeData pSelected = m_vThemeList[iFinalIconIndex];
        m_scrollThemeList.BroadcastMessage("ParentHasChanged");

        int iPassCount = 0;
        // The counter starts at 2. Each step shows the theme at counter modulo Count, and a pass
        // is counted whenever the counter hits a multiple of Count. With four themes and two
        // passes, the counter runs 3 to 8. That is six steps showing indices 3, 0, 1, 2, 3, 0.
        int iIconsPassedCount = 2;

        // Two or three passes, since the integer Range excludes 4.
        int iMaxPassCount = UnityEngine.Random.Range(2, 4);
        OktAudioList.Play("random-scroll", 0.0f, null);

        while (iPassCount < iMaxPassCount)
        {
            // Each step slides the icon linearly from one cell left to one cell right over
            // m_fSpeedAnim, then waits that long.
            AnimatePosition.Do(icon.gameObject, EZAnimation.ANIM_MODE.FromTo, vOriginalPos - new Vector3(m_vGridRandom.x, 0.0f), vOriginalPos + new Vector3(m_vGridRandom.x, 0.0f), new EZAnimation.Interpolator(EZAnimation.linear), m_fSpeedAnim);
            yield return new WaitForSeconds(m_fSpeedAnim);

            iIconsPassedCount++;

            if (iIconsPassedCount % m_vThemeList.Count == 0)
                iPassCount++;

            ThemeData pThemeData = m_vThemeList[iIconsPassedCount % m_vThemeList.Count];

            string tex = pThemeData.GetNameTexture();
            icon.SetTexture(QuizTextureFactory.GetThemeTexture(tex));
            icon.SetThemeData(pThemeData);
        }

        // Whatever the loop last showed, the icon settles on the chosen theme with an easing slide
        // back to its place.
        icon.SetTexture(QuizTextureFactory.GetThemeTexture(pSelected.GetNameTexture()));
        icon.SetThemeData(pSelected);

        AnimatePosition.Do(icon.gameObject, EZAnimation.ANIM_MODE.FromTo, vOriginalPos - new Vector3(m_vGridRandom.x, 0.0f), vOriginalPos, new EZAnimation.Interpolator(EZAnimation.quadraticOut), m_fSpeedAnim * 1.5f);

        yield return new WaitForSeconds(m_fSpeedAnim);

        OktAudioList.Stop("random-scroll", 0.0f);
        OktAudioList.Play("random-select", 0f, null);

        #endregion

        // The name goes to the delegate and also to the helper directly.
        if (m_delOnRandomSelectFinish != null)
        {
            m_delOnRandomSelectFinish(pSelected.GetName());
            m_pHelper.AddSelectedTheme(pSelected.GetName());
        }

        // Play starts on its own after 1.5 seconds; the player cannot press play in between
        // because input is still locked.
        Scheduler.Execute(AutoPlaySelectedTheme, 1.5f);
    }

    [Obsolete("Used by the old screen")]
    IEnumerator _StartRandomSelection()
    {

        OktAudioList.Play("random-scroll", 0.0f, null);

        if (UIOktCamera.HasInstance())
        {
            UIOktCamera.GetInstance().LockInput("PreMissionPopup._StartRandomSelection");
        }

        float fSelectedDurations = 0.05f;
        List<Transform> list = m_gridThemeList.GetChildList();
        int iSelectedTheme = UnityEngine.Random.Range(0, (list.Count - 1));
        int count = 0;
        int maxSpins = 3;
        int passedCount = 0;
        bool bSpin = true;
        while (bSpin)
        {
            count++;
            for (int i = 0; i < list.Count; i++)
            {
                for (int j = 0; j < list.Count; j++)
                {
                    ThemeSelectButton pBtn = list[j].GetComponent<ThemeSelectButton>();
                    if (pBtn != null)
                        pBtn.SetSelected(false);
                }

                ThemeSelectButton pBtnSelected = list[i].GetComponent<ThemeSelectButton>();
                if (pBtnSelected != null)
                    pBtnSelected.SetSelected(true);

                if (i == iSelectedTheme)
                    passedCount++;

                // From the third sweep on, each delay grows by m_fDeaccelRate. The spin stops when
                // the target is reached for the fifth time (passedCount above 4), that is, on the
                // fifth sweep.
                if (count >= maxSpins)
                {
                    if (passedCount > (maxSpins + 1))
                    {
                        OktAudioList.Stop("random-scroll", 0.0f);
                        OktAudioList.Play("random-select", 0f, null);


                        bSpin = false;

                        yield return new WaitForSeconds(1.0f);

                        if (m_delOnRandomSelectFinish != null)
                            m_delOnRandomSelectFinish(pBtnSelected.ThemeName);

                        // The break leaves only the inner loop; clearing bSpin ends the outer one.
                        // The count cap of 99 bounds the loop otherwise.
                        break;
                    }

                    fSelectedDurations *= m_fDeaccelRate;
                    yield return new WaitForSeconds(fSelectedDurations);
                }
                else
                {
                    yield return new WaitForSeconds(fSelectedDurations);
                }
            }

            yield return null;

            if (count > 99)
                break;
        }

        if (UIOktCamera.HasInstance())
        {
            UIOktCamera.GetInstance().UnlockInput("PreMissionPopup._StartRandomSelection", false);
        }
    }

    /// <summary>
    /// The style state is applied as well as isEnabled, so the disabled look shows at once.
    /// </summary>
    private void SetPlayEnabled(bool bEnabled)
    {
        if (m_buttonPlay != null)
        {
            m_buttonPlay.ApplyStyleState(bEnabled ? UIButtonColor.State.Normal : UIButtonColor.State.Disabled, true);
            m_buttonPlay.isEnabled = bEnabled;
        }
    }

    public void SetPlayLabel(string sText)
    {
        if (m_buttonPlay != null && m_buttonPlay.m_pTextLabel != null)
        {
            m_buttonPlay.m_pTextLabel.text = sText;
        }
    }

    /// <summary>
    /// Only the sprite at index rank minus one stays active. For example, rank 2 shows index 1
    /// only, and rank 0 hides all sprites. Glow entries at or above the rank are hidden, and lower
    /// ones are left as they are.
    /// </summary>
    public void SetRankLevel(int iRank)
    {
        for (int i = 0; i < m_vSpriteStars.Length; i++)
        {
            UISprite sprite = m_vSpriteStars[i];

            if (sprite != null)
            {
                if (i + 1 != iRank)
                {
                    sprite.gameObject.SetActive(false);
                }
                else
                {
                    sprite.gameObject.SetActive(true);
                }
            }

            if (m_vFXVictoryStarGlow[i] != null)
            {
                if (i >= iRank)
                    m_vFXVictoryStarGlow[i].gameObject.SetActive(false);
            }
        }
    }

    private void DisableThemeTypeContainers()
    {
        if (m_vContainersList != null)
        {
            for (int i = 0; i < m_vContainersList.Length; i++)
            {
                if (m_vContainersList[i] != null)
                    m_vContainersList[i].SetActive(false);
            }
        }
    }

    /// <summary>
    /// Entries are used without null checks, unlike the array itself.
    /// </summary>
    private void SetScrollMasksEnabled(bool bEnabled)
    {
        if (m_imageScrollMasks != null)
            for (int i = 0; i < m_imageScrollMasks.Length; i++)
            {
                m_imageScrollMasks[i].gameObject.SetActive(bEnabled);
            }
    }

    /// <summary>
    /// Calls are dropped from builds without the DEBUG symbol, and the body does nothing.
    /// </summary>
    [Conditional("DEBUG")]
    private void Log(string sMessage)
    {
    }
    #endregion
}
