/*
 * Shows the single-player map for the selected world. OnWake hides the player marker, opens the
 * "MissionMap" loading overlay, styles the map, builds a first background sized to the screen, and
 * subscribes to mission, world and panel-sleep triggers. A scheduled CreateMap after wake rebuilds
 * the line and a background sized to the line, then requests friends. Two frames later the player
 * marker is placed and the view may snap to the last unlocked mission, and on every path the
 * overlay is closed. A completed world's index is held until a panel sleeps with no popup open,
 * and then the stage select window plays its completion animation.
 */
using UnityEngine;
using System;
using System.Collections;
using Solmevio.Spawnpool;
using Solmevio.Localization;
using Solmevio.Input;
using Solmevio.Utils;
using Solmevio.AdSystem.Config;
using Solmevio.BillingSystem.Core;
using Solmevio.AdSystem;
using Spine;
using Bitmask = System.Int64;

#region UI
public class MissionMapWindow : UIWindow, ILineDrawer
{
  /// <summary>
  /// Path template whose every &lt;ID&gt; is replaced by the style's asset name; with an asset name
  /// of Forest, the plane background loads from GUI/Maps/MapForest/MapForestPlaneBG.
  /// </summary>
  public const string RESOURCES_PATH = "GUI/Maps/Map<ID>";

  [SerializeField]
  protected bool m_bSnapToCurrent;

  [SerializeField]
  protected UIGrid m_gridBackgrounds;

  [SerializeField]
  protected Transform m_sampleBackground;

  [SerializeField]
  protected MapLineGenerator m_pMapLineGenerator;

  [SerializeField]
  protected UIScrollView m_pScrollView;

  [SerializeField]
  protected UIWidget m_pContainer;

  [SerializeField]
  protected PlayerDataView m_pPlayerDataView;

  /// <summary>
  /// Copies made by the latest CreateBackground; ClearBackground destroys them and nulls the slots
  /// but keeps the array.
  /// </summary>
  protected Transform[] m_vBackgrounds = null;

  /// <summary>
  /// Plane background currently shown, destroyed before SetMapStyle loads a new one so only one
  /// exists.
  /// </summary>
  protected Transform m_tBackgroundFBX = null;

  /// <summary>
  /// -1 means no pending world completion; OnWorldComplete sets it and OnPanelOnSleep consumes it.
  /// </summary>
  protected int m_iCompletedWorldIndex = -1;

  protected override void OnWake()
  {
    base.OnWake();

    if (m_pPlayerDataView != null)
    {
      // Kept hidden until OnFinishCreateMap fills it with player data and attaches it to a
      // mission.
      m_pPlayerDataView.gameObject.SetActive(false);
    }

    // The key "MissionMap" must match the CloseLoading calls in OnFinishCreateMap and
    // SnapToMission; the 5-second timeout covers a map that never finishes.
    Loading.ShowLoadingWithTimeout("MissionMap", 5f);

    Clear();

    ///////////////////////////
    // Create Map
    ///////////////////////////
    WorldData pWorldData = SinglePlayerModeManager.GetInstance().GetSelectedWorld();
    // The generator gets the world data before its style and before any DrawLine in CreateMap.
    m_pMapLineGenerator.SetData(pWorldData, true);
    int iWorldId = (int)pWorldData.GetWorldId();
    SetMapStyle(iWorldId);

    // this one needs to be created before everything
    CreateBackground(true);

    // listen to event when completing mission
    TriggerManager.OnMissionComplete += OnMissionComplete;
    // These three handlers are removed only in OnClose, so they still run while the window sleeps;
    // that is how OnPanelOnSleep sees other panels going to sleep.
    TriggerManager.OnWorldComplete += OnWorldComplete;
    TriggerManager.OnPanelOnSleep += OnPanelOnSleep;
  }

  protected override void AfterWake()
  {
    base.AfterWake();

    // CreateMap is handed to the Scheduler rather than called directly, so it runs after AfterWake
    // returns and not inside the wake sequence.
    Scheduler.Execute(delegate
    {
      CreateMap();
    });
  }

  protected override void OnClose()
  {
    base.OnClose();

    TriggerManager.OnWorldComplete -= OnWorldComplete;
    TriggerManager.OnMissionComplete -= OnMissionComplete;
    TriggerManager.OnPanelOnSleep -= OnPanelOnSleep;
  }

  protected override void OnSleep()
  {
    base.OnSleep();

    if (m_pPlayerDataView != null)
    {
      m_pPlayerDataView.gameObject.SetActive(false);
      // The hidden view is parented back to the window's panel, out of the mission view it may
      // have been attached to in OnFinishCreateMap.
      m_pPlayerDataView.transform.parent = GetPanel().cachedTransform;
    }
  }

  ///////////////////////////
  // Map
  //////////////////////////
  public void SetMapStyle(int iId)
  {
    // styling
    MapStyleData pStyle = GameDataReaderUtility.GetMapStyle(iId);
    // Without a style the generator keeps its current style, while the old plane background below
    // is still destroyed.
    if (pStyle != null)
    {
      m_pMapLineGenerator.SetMapStyle(pStyle);
    }

    // plane BG
    if (m_tBackgroundFBX != null)
    {
      UnityEngine.Object.DestroyImmediate(m_tBackgroundFBX.gameObject);
    }
    // Builds the plane background path by replacing every <ID> with the style's asset name; a world
    // without a style has no plane background.
    if (pStyle == null)
    {
      return;
    }
    string sLoadName = RESOURCES_PATH + "/Map<ID>PlaneBG";
    sLoadName = sLoadName.Replace("<ID>", pStyle.GetAssetName());
    Transform pTargetBG = UtilityScript.SafeInstantiateResource<Transform>(sLoadName, false, false);
    // Setting Transform.parent keeps the world transform and changes local scale, so the loaded
    // scale is saved here and restored after parenting.
    Vector3 tempScale = pTargetBG.localScale;
    Vector3 tempRotation = pTargetBG.localEulerAngles;

    pTargetBG.parent = m_sampleBackground.transform;

    pTargetBG.localScale = tempScale;
    // Fixed placement relative to the sample background: 2 units along local z and turned 180
    // degrees about y.
    pTargetBG.localPosition = new Vector3(0f, 0f, 2);
    pTargetBG.localEulerAngles = new Vector3(0f, 180, 0f);

    m_tBackgroundFBX = pTargetBG;
  }

  public void Clear()
  {
    m_pMapLineGenerator.Clear();
    ClearBackground();
  }

  public void CreateMap()
  {
    // The scroll view is reset before drawing so the line is built from the origin, and reset
    // again after the backgrounds are added so its bounds include the new content.
    Clear();
    m_pScrollView.ResetPosition();
    m_pScrollView.transform.localPosition = Vector3.zero;
    m_pMapLineGenerator.DrawLine();
    CreateBackground(false);
    m_pScrollView.ResetPosition();
    m_pScrollView.transform.localPosition = Vector3.zero;


    // Starts an asynchronous load; friends reach the line generator later through
    // OnRequestFriends.
    RequestFriendList();

    StartCoroutine(OnFinishCreateMap());
  }

  protected IEnumerator OnFinishCreateMap()
  {
    // Null when the generator reports no unlocked mission; then the marker stays unattached and no
    // snap happens.
    MissionDataView pMissionView = m_pMapLineGenerator.GetMissionDataViewLastUnlocked();
    if (m_pPlayerDataView != null)
    {
      m_pPlayerDataView.gameObject.SetActive(true);
      m_pPlayerDataView.SetData(PlayerDataManager.GetData());

      if (pMissionView != null)
      {
        pMissionView.SetPlayerDataView(m_pPlayerDataView, false);
      }
    }

    // Waits two frames so newly created widgets have updated before the panel's anchors are
    // recomputed and the mission position is measured.
    yield return null;
    yield return null;

    m_pScrollView.panel.ResetAndUpdateAnchors();

    // check variable
    if (m_bSnapToCurrent)
    {
      if (pMissionView != null)
      {
        this.SnapToMission(pMissionView);
      }
      else
      {
        Loading.CloseLoading("MissionMap");
      }
    }
    else
    {
      Loading.CloseLoading("MissionMap");
    }

    if (m_pPlayerDataView != null)
    {
      // Brought forward so the marker draws above the mission views created with the line.
      NGUITools.BringForward(m_pPlayerDataView.gameObject);
    }
  }

  public void SnapToMission(MissionDataView pView)
  {
    Loading.CloseLoading("MissionMap");

    Vector3 tempPos = m_pScrollView.panel.cachedTransform.localPosition;

    // Negating the mission's position in panel space gives the panel offset that puts the mission
    // at the panel origin; x and z are kept so only vertical scrolling happens.
    Vector3 tempTargetPosition = -m_pScrollView.panel.cachedTransform.InverseTransformPoint(pView.transform.position);
    tempTargetPosition.x = tempPos.x;
    tempTargetPosition.z = tempPos.z;

    // Caps the target at minus half of the panel's parent y. With a parent y of 400, a target of
    // 150 becomes -200.
    tempTargetPosition.y = Mathf.Min(tempTargetPosition.y, -0.5f * m_pScrollView.panel.cachedTransform.parent.localPosition.y);

    // SpringPanel animates the scroll view toward the target, strength 8, instead of jumping.
    SpringPanel.Begin(m_pScrollView.gameObject, tempTargetPosition, 8f);
  }

  public void ClearBackground()
  {
    if (m_vBackgrounds != null)
    {
      for (int i = 0; i < m_vBackgrounds.Length; i++)
      {
        if (m_vBackgrounds[i] != null)
        {
          DestroyImmediate(m_vBackgrounds[i].gameObject);
          m_vBackgrounds[i] = null;
        }
      }
    }
  }

  public void CreateBackground(bool bPreload)
  {
    if (m_sampleBackground == null)
    {
      Debug.Log("Need a m_sampleBackground!");
      return;
    }

    // The sample is briefly activated because GetComponentInChildren skips inactive objects by
    // default, then turned off so the template itself never shows.
    m_sampleBackground.gameObject.SetActive(true);
    MeshRenderer pRenderer = m_sampleBackground.GetComponentInChildren<MeshRenderer>();
    m_sampleBackground.gameObject.SetActive(false);

    if (pRenderer != null && m_gridBackgrounds != null)
    {
      Vector3 tempSize = pRenderer.bounds.size;

      // Divides by the root's x scale to turn the renderer's world-space height into the grid's
      // local cell height.
      float fRepeatableScale = m_pScrollView.panel.root.transform.localScale.x;
      m_gridBackgrounds.cellHeight = (tempSize.y / fRepeatableScale);

      float fTargetLength = 0f;
      if (bPreload)
      {
        // The preload pass has no line yet, so it covers the screen height in world units; the
        // later pass covers the drawn line's height.
        fTargetLength = this.GetScreenExtents().y * this.transform.lossyScale.y;
      }
      else
      {
        fTargetLength = m_pMapLineGenerator.GetLineSize().y;
      }

      // With a length of 2000 and a tile height of 512, ceil(3.9) gives 4, plus 2 gives 6 copies.
      int backgroundCount = Mathf.CeilToInt(fTargetLength / tempSize.y);
      // Add more buffers coz we are going to make it scroll!
      backgroundCount += 2;

      // Any count above 40 or below zero is replaced by 40.
      if (backgroundCount > 40 || backgroundCount < 0)
      {
        Debug.LogWarning("Creating lots of background! Is this valure correct? " + backgroundCount);
        backgroundCount = 40;
      }

      m_vBackgrounds = new Transform[backgroundCount];
      for (int i = 0; i < backgroundCount; i++)
      {
        GameObject tempBackgroundGo = (GameObject)GameObject.Instantiate(m_sampleBackground.gameObject);
        Transform tempBackground = tempBackgroundGo.transform;

        tempBackground.parent = m_sampleBackground.transform.parent;
        tempBackground.localScale = Vector3.one;
        tempBackground.gameObject.SetActive(true);

        m_vBackgrounds[i] = tempBackground;
      }

      // Repositions the grid's children at the cellHeight set above.
      m_gridBackgrounds.Reposition();
    }
  }

  public Vector3 GetContainerOffset()
  {
    if (m_pContainer != null)
    {
      return m_pContainer.cachedTransform.localPosition;
    }
    return Vector3.zero;
  }

  /// <summary>
  /// Locked missions play a negative sound and stop here; an item with no data still goes on to the
  /// ad, and StartMission then returns on the null data.
  /// </summary>
  public void OnClickMissionItem(MissionDataView pItemView)
  {
    if (pItemView != null)
    {
      if (pItemView.GetData() != null)
      {
        if (pItemView.GetData().IsUnlocked())
        {
          OktAudioList.Play("click-positive1", 0f);
        }
        else
        {
          // locked! no ad, no mission
          OktAudioList.Play("click-negative4", 0f);
          return;
        }
      }

      // The mission opens whatever the ad result is.
      OktDirect.AdSystem.ShowAd("PreMissionEvent", (string sServiceName, OktAdSystem.AdResult eResult) =>
      {
        StartMission(pItemView.GetData());
      });
    }
  }

  public void OnClicKBack()
  {
    OktAudioList.Play("click-negative3", 0f);
    Close();
  }

  public void StartMission(MissionData pMissionData)
  {
    if (pMissionData == null)
    {
      return;
    }

    if (pMissionData.IsUnlocked())
    {
      // select mission!
      SinglePlayerModeManager pSPManager = SinglePlayerModeManager.GetInstance();
      pSPManager.SelectMission(pMissionData);

      WorldData pWorldData = pSPManager.GetSelectedWorld();
      // Only the first mission of the first world also opens the gameplay rules popup.
      if (pWorldData != null && pWorldData.GetIndex() == 0 && pMissionData.GetIndex() == 0)
      {
        // open PopupGameplayRule
        UIPopupManager.OpenPopup<GameplayRulesPopup>();
      }

      // open pre-mission view
      PreMissionPopup pRulesWindow = UIPopupManager.GetPopup<PreMissionPopup>();
      if (pRulesWindow != null)
      {
        int iPriority = -5;
        // The popup is opened through the queue at priority -5, and the player data is read when
        // the queued delegate runs, not when it is queued.
        pRulesWindow.Queue(delegate (UIPopup popup)
        {
          ((PreMissionPopup)popup).Open(pMissionData, PlayerDataManager.GetData());
        }, iPriority);
      }

    }
  }

  protected void OnMissionComplete(TriggerManager.EVENT eEvent, params object[] parameters)
  {
    // Matches the view by mission id and replaces its data only on a higher score. With views 0 to
    // 4 and a match at 2, views 2 and 3 are refreshed; a match at 4 refreshes only 4.
    if (parameters.Length > 0 && parameters[0] is MissionData )
    {
      MissionData pData = (MissionData)parameters[0];
      // View Update
      MissionDataView[] vViews = m_pMapLineGenerator.GetMissionDataViewAll();
      int iTargetSelectedView = -1;
      for (int i = 0; i < vViews.Length; i++)
      {
        if (vViews[i] != null && vViews[i].GetData().GetMissionId() == pData.GetMissionId())
        {
          if (pData.GetScore() > vViews[i].GetData().GetScore())
          {
            // totally update
            vViews[i].SetData(pData);
          }
          iTargetSelectedView = i;
          break;
        }
      }

      // Unlock next view too
      if (iTargetSelectedView != -1)
      {
        vViews[iTargetSelectedView].Refresh();

        if (iTargetSelectedView < vViews.Length - 1)
        {
          vViews[iTargetSelectedView + 1].Refresh();
        }
      }
    }
  }

  protected void OnWorldComplete(TriggerManager.EVENT eEvent, params object[] parameters)
  {
    if (parameters.Length > 0 && parameters[0] is WorldData)
    {
      WorldData pData = (WorldData)parameters[0];
      m_iCompletedWorldIndex = pData.GetIndex();
    }
  }

  protected void OnPanelOnSleep(TriggerManager.EVENT eEvent, params object[] parameters)
  {
    // Waits for a moment with no popup open; the index is reset only if the stage window opened,
    // otherwise the next panel sleep tries again.
    if (m_iCompletedWorldIndex >= 0 && UIPopupManager.GetInstance().IsFreePopup())
    {
      // there's world complete at the map
      StageSelectWindow pStageWindow = UIWindowManager.OpenWindow<StageSelectWindow>();
      if (pStageWindow != null)
      {
        pStageWindow.StartCompleteAnimation(m_iCompletedWorldIndex);
        m_iCompletedWorldIndex = -1;
      }
    }
  }

  ///////////////////////////////
  // Player Data
  //////////////////////////////
  public void RequestFriendList()
  {
    WorldData pWorldData = SinglePlayerModeManager.GetInstance().GetSelectedWorld();
    if (pWorldData != null)
    {
      // Friends are cleared first, so the map shows none until the response for this world
      // arrives.
      SetFriends(null);

      GameDataStorageManager.GetInstance().LoadMissionFriends(new GameDataStorageManager.PlayerDataRequestResponse(OnRequestFriends), pWorldData.GetWorldId(), -1);
    }
  }

  public PlayerDataView GetPlayerDataView()
  {
    return m_pPlayerDataView;
  }

  public MapLineGenerator GetMapLineGenerator()
  {
    return m_pMapLineGenerator;
  }

  public void OnRequestFriends(System.Collections.Generic.List<PlayerData> lPlayers)
  {
    this.SetFriends(lPlayers.ToArray());
  }

  public void SetFriends(PlayerData[] vPlayerData)
  {
    if (m_pMapLineGenerator != null)
    {
      m_pMapLineGenerator.SetFriends(vPlayerData);
    }

    if (m_pPlayerDataView != null)
    {
      NGUITools.BringForward(m_pPlayerDataView.gameObject);
    }
  }

  public Vector3 GetPositionAtDistance(float fDistance)
  {
    if (m_pMapLineGenerator != null)
    {
      return m_pMapLineGenerator.GetPositionAtDistance(fDistance);
    }
    return Vector3.zero;
  }

  // _test_missions
  protected bool _test_mission(MissionDataView pItemView)
  {
    if (!Input.anyKey)
    {
      return false;
    }
    if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
    {
      // Start player walk popup!
      PlayerWalkPopup pWalkPopup = UIPopupManager.GetPopup<PlayerWalkPopup>();
      if (pWalkPopup != null && !pWalkPopup.IsOpen())
      {

        pWalkPopup.SetMissionToGo(pItemView.GetData());
        pWalkPopup.Open();
      }

      return true;
    }

    int iTargetStars = -1;
    if (Input.GetKey(KeyCode.Alpha0))
    {
      iTargetStars = 0;
    }

    if (Input.GetKey(KeyCode.Alpha1))
    {
      iTargetStars = 1;
    }

    if (Input.GetKey(KeyCode.Alpha2))
    {
      iTargetStars = 2;
    }

    if (Input.GetKey(KeyCode.Alpha3))
    {
      iTargetStars = 3;
    }

    if (iTargetStars != -1)
    {
      pItemView.GetData().SetStars(iTargetStars);
      pItemView.Refresh();
      return true;
    }

    return false;
  }
}
#endregion
