/*
 * Lists the player's multiplayer challenges, split into those where it is the player's turn and
 * those waiting on the opponent. OnWake despawns old items, resets the manager's stages and
 * notifications, sets the empty label and new-challenge button for the online state, and listens
 * for connection changes. AfterWake then reuses fetched data, requests fresh data, or shows the
 * offline layout. OnRequestMPDataResponse marks the data as fetched and fills two grids at once.
 * The tab clicks instead re-list one side in the single grid, and only after data has arrived. A
 * connection change drops the cached state and runs the after-wake steps again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Solmevio.Spawnpool;
using Solmevio.Localization;
using Solmevio.AdSystem;
using Solmevio.AdSystem.Config;

#region UI
public class PreChallengeFriendWindow : UIWindow
{
  [SerializeField]
  protected ManagedSpawnPool m_poolChallengeDataView;

  [SerializeField]
  protected UIScrollView m_scrollChallenge;

  [SerializeField]
  protected UIGrid m_gridChallenge;

  [SerializeField]
  protected UIGrid m_gridChallengePlayer;

  [SerializeField]
  protected UIGrid m_gridChallengeEnemy;

  [SerializeField]
  protected UILabel m_labelNoChallenge;

  [SerializeField]
  protected UILabel m_labelNoChallengePlayer;

  [SerializeField]
  protected UILabel m_labelNoChallengeEnemy;

  [SerializeField]
  protected Transform m_tContentPlayer;

  [SerializeField]
  protected Transform m_tContentEnemy;

  [SerializeField]
  protected UILabel m_labelMyTurn;

  [SerializeField]
  protected UILabel m_labelEnemyTurn;

  [SerializeField]
  protected UISprite m_spriteEnemyForeground;

  [SerializeField]
  protected UIOktButton m_buttonNewChallenge;

  /// <summary>
  /// Set by the tab clicks: 0 for the player's turn, 1 for the opponent's.
  /// </summary>
  protected int m_iTab = 0;

  /// <summary>
  /// True once a data response has arrived. It survives sleep, so a later AfterWake reuses the
  /// manager's list without a new request; ClearCache and connection changes reset it.
  /// </summary>
  protected bool m_bDidRefresh = false;

  protected void Start()
  {
    if (m_labelNoChallenge != null)
    {
      // Creates the "RequestChallenges" loading indicator under the empty label's parent; every
      // later SetVisible call uses the same key.
      LoadingUtility.InitSprite("RequestChallenges", m_labelNoChallenge.cachedTransform.parent, null);
    }
  }

  protected override void OnWake()
  {
    base.OnWake();

    ClearList();

    // Not a good idea to let it run around!
    MultiplayerManager.GetInstance().ResetStages();
    MultiplayerManager.GetInstance().ClearNotifications();

    RefreshWindowState();
    
    // listen to event
    TriggerManager.OnConnectionStatusChanged += OnConnectionStatusChanged;
  }

  protected override void AfterWake()
  {
    base.AfterWake();

    // Three cases: online with data already fetched rebuilds from it, online without data requests
    // it, and offline shows the no-connection layout.
    if (m_bDidRefresh && GameManager.GetInstance().IsOnline())
    {
      OnRequestMPDataResponse();
    }
    else if (GameManager.GetInstance().IsOnline())
    {
      LoadingUtility.SetVisible("RequestChallenges", true, false);
      RequestChallenges();
    }
    else
    {
      // Offline, the scroll view is shown only to display the empty label, whose text
      // RefreshWindowState set to the no-connection message, and both turn sections are hidden.
      if (m_labelNoChallenge != null && m_scrollChallenge != null)
      {
        m_scrollChallenge.gameObject.SetActive(true);
        m_labelNoChallenge.gameObject.SetActive(true);
      }

      if (m_tContentEnemy != null)
      {
        m_tContentEnemy.gameObject.SetActive(false);
      }

      if (m_tContentPlayer != null)
      {
        m_tContentPlayer.gameObject.SetActive(false);
      }
    }
  }

  protected override void OnClose()
  {
    base.OnClose();

    // The banner is hidden both here and in OnSleep.
    if (OktDirect.AdSystem != null)
    {
      OktDirect.AdSystem.HideBanner();
    }
  }

  protected override void OnSleep()
  {
    base.OnSleep();
    ClearList();

    // Subscribed in OnWake and removed here and in OnDestroy; removing a handler that is no longer
    // subscribed has no effect.
    TriggerManager.OnConnectionStatusChanged -= OnConnectionStatusChanged;

    if (OktDirect.AdSystem != null)
    {
      OktDirect.AdSystem.HideBanner();
    }
  }

  protected override void OnDestroy()
  {
    base.OnDestroy();

    TriggerManager.OnConnectionStatusChanged -= OnConnectionStatusChanged;
  }

  public void OnClickNewGame()
  {
    OktAudioList.Play("click-positive2", 0f);
    // Passes null instead of an existing challenge, unlike OnClickChallengeDataView.
    MultiplayerManager.GetInstance().StartChallenge(null);
  }

  public void OnClickMyTurn()
  {
    OktAudioList.Play("click-select", 0f);
    m_iTab = 0;

    // Before the first data response a tab click only records the tab.
    if (m_bDidRefresh)
    {
      this.LoadMyTurn();
    }
  }

  public void OnClickEnemyTurn()
  {
    OktAudioList.Play("click-select", 0f);
    m_iTab = 1;

    if (m_bDidRefresh)
    {
      this.LoadEnemyTurn();
    }
  }

  public void OnClickChallengeDataView(ChallengeDataView pView)
  {
    if (pView != null)
    {
      OktAudioList.Play("click-positive1", 0f);
      ChallengeData pData = pView.GetChallengeData();
      MultiplayerManager.GetInstance().StartChallenge(pData);
    }
  }

  /// <summary>
  /// Returns early when the QuizUtility check returns true, and does nothing when the ad system
  /// fails validation. Otherwise it queues a yes/cancel popup. Yes shows a rewarded ad, and only a
  /// Completed result reports the accepted offer and starts pData. Cancel reports the declined
  /// offer and shows an out-of-coins confirmation.
  /// </summary>
  private void OnOutOfCoinsForChallenge(ChallengeData pData = null)
  {
    if (QuizUtility.ShowBemobiNoCoin())
    {
      return;
    }

    if (OktDirect.AdSystem.ValidateOktAdSystem())
    {
      GenericPopup pPopup = GenericPopup.Spawn();
      // The popup is hidden while it is filled, then shown through the popup queue at priority -5.
      pPopup.Hide();
      pPopup.ReadyYesCancel(Lokaki.GetText("Lokaki_OutOfCoins_Watch_Title"),
                            Lokaki.GetText("Lokaki_OutOfCoins_Watch_Message"),
                            null,
                            null,
                            delegate()
                            {
                              OktDirect.AdSystem.ShowRewardAd("Out_of_Coins", (string sServiceName, OktAdSystem.AdResult completed, RewardInfo reward) =>
                              {
                                if (completed == OktAdSystem.AdResult.Completed)
                                {
                                  TriggerManager pTriggerManager = TriggerManager.GetInstance();
                                  pTriggerManager.TriggerOnRewardedAdOffer("Out_of_Coins", true);

                                  // success
                                  MultiplayerManager.GetInstance().StartChallenge(pData);
                                }
                              });
                            },
                            delegate ()
                            {
                              TriggerManager pTriggerManager = TriggerManager.GetInstance();
                              pTriggerManager.TriggerOnRewardedAdOffer("Out_of_Coins", false);

                              GenericPopup.SpawnConfirm("Out of Coins", "You have no coins to play this challenge.");
                            });
      pPopup.Queue(-5);
    }
  }

  ///////////////////////////////
  // Requesting from Multiplayer manager
  //////////////////////////////
  protected void RequestChallenges()
  {
    LoadingUtility.SetVisible("RequestChallenges", true, false);
    // OnRequestMPDataResponse runs when the manager finishes refreshing.
    MultiplayerManager.GetInstance().RefreshData(new System.Action(OnRequestMPDataResponse));
  }

  protected void OnRequestMPDataResponse()
  {
    // Set first so tab clicks work from here on.
    m_bDidRefresh = true;

    LoadingUtility.SetVisible("RequestChallenges", false, false);
    if (m_tContentEnemy != null)
    {
      m_tContentEnemy.gameObject.SetActive(true);
    }

    if (m_tContentPlayer != null)
    {
      m_tContentPlayer.gameObject.SetActive(true);
    }

    LoadAllTurn();
  }

  public List<ChallengeData> GetChallengeList()
  {
    return MultiplayerManager.GetInstance().GetChallengeList();
  }

  public void LoadMyTurn()
  {
    ChallengeData[] vFilterChallengeData = FilterChallenges(GetChallengeList(), true);
    ClearList();

    LoadChallenges(vFilterChallengeData);
  }

  public void LoadEnemyTurn()
  {
    ChallengeData[] vFilterChallengeData = FilterChallenges(GetChallengeList(), false);
    ClearList();

    LoadChallenges(vFilterChallengeData);
  }

  public void LoadAllTurn()
  {
    // Both sides come from the same manager list; the filter keeps the list's order within each
    // side.
    ChallengeData[] vFilterChallengeData = FilterChallenges(GetChallengeList(), true);
    ChallengeData[] vFilterChallengeData2 = FilterChallenges(GetChallengeList(), false);

    LoadAllTurn(vFilterChallengeData, vFilterChallengeData2);
  }

  public void LoadAllTurn(ChallengeData[] vDatasPlayer, ChallengeData[] vDatasEnemy)
  {
    // The two-grid layout replaces the single grid, so that grid and its empty label are hidden.
    if (m_gridChallenge != null)
    {
      m_gridChallenge.gameObject.SetActive(false);
    }

    if (m_labelNoChallenge != null)
    {
      m_labelNoChallenge.gameObject.SetActive(false);
    }

    // Show the normal one!
    if (m_gridChallengePlayer != null)
    {
      LoadChallenges(vDatasPlayer, m_gridChallengePlayer, m_labelNoChallengePlayer);
    }

    Vector3 tempChallengeDataViewSize = Vector3.zero;
    // If either the enemy content or the player grid is missing, the item size stays zero and the
    // foreground below is only as tall as the enemy label.
    if (m_gridChallengeEnemy != null)
    {
      if (m_tContentEnemy != null && m_gridChallengePlayer != null)
      {
        Vector3 tempChallengeEnemyPosition = Vector3.zero;

        // default dummy size
        tempChallengeDataViewSize = new Vector3(0, 500, 0);

        // you can also get the prefab size directly too
        if (m_poolChallengeDataView != null && m_poolChallengeDataView.GetPrefab() != null)
        {
          UIWidget pContainer = m_poolChallengeDataView.GetPrefab().GetComponent<UIWidget>();
          if (pContainer != null)
          {
            tempChallengeDataViewSize = pContainer.localSize;
          }
          else
          {
            Debug.LogWarning("Can't get the correct size of item sample! Need a UIWidget.", m_poolChallengeDataView.GetPrefab());
          }
        }

        if (m_tContentPlayer != null)
        {
          tempChallengeEnemyPosition.y = m_tContentPlayer.localPosition.y;
        }
        // The enemy section starts below the player items and the my-turn label, and an empty list
        // still reserves one slot for its empty label. With the player content at y 0, items 120
        // tall, 3 challenges and a 40-tall label, y is -360 - 40 = -400.
        int iDataCount = Mathf.Max(1, vDatasPlayer.Length);
        tempChallengeEnemyPosition.y -= (tempChallengeDataViewSize.y * iDataCount);

        if (m_labelMyTurn != null)
        {
          tempChallengeEnemyPosition.y -= m_labelMyTurn.localSize.y;
        }

        m_tContentEnemy.localPosition = tempChallengeEnemyPosition;
      }

      LoadChallenges(vDatasEnemy, m_gridChallengeEnemy, m_labelNoChallengeEnemy);
    }


    if (m_spriteEnemyForeground != null)
    {
      Vector3 tempPosition = m_spriteEnemyForeground.cachedTransform.localPosition;
      Vector3 tempSize = m_spriteEnemyForeground.localSize;

      // those with bandwith
      if (m_labelEnemyTurn != null)
      {
        tempPosition.y = m_labelEnemyTurn.cachedTransform.localPosition.y;
        tempSize.y = m_labelEnemyTurn.localSize.y;
      }

      // The foreground spans the enemy label plus one item height per enemy challenge, at least
      // one. A 40-tall label with 2 items of 120 gives a height of 280.
      int iDataCount = Mathf.Max(1, vDatasEnemy.Length);
      tempSize.y += (tempChallengeDataViewSize.y * iDataCount);

      m_spriteEnemyForeground.cachedTransform.localPosition = tempPosition;
      m_spriteEnemyForeground.height = Mathf.RoundToInt(tempSize.y);
    }
  }

  /// <summary>
  /// Without a target grid it uses the single grid and its empty label. It returns with nothing
  /// shown when there is no scroll view or no grid. Items are only added here, so LoadMyTurn and
  /// LoadEnemyTurn call ClearList first.
  /// </summary>
  public void LoadChallenges(ChallengeData[] vChallengeData, UIGrid pTargetGrid = null, UILabel pLabelEmpty = null)
  {
    if (m_scrollChallenge == null)
    {
      return;
    }

    if (pTargetGrid == null)
    {
      // override
      pTargetGrid = m_gridChallenge;
      pLabelEmpty = m_labelNoChallenge;
      if (pTargetGrid != null)
      {
        pTargetGrid.gameObject.SetActive(true);
      }
    }

    if (pTargetGrid == null)
    {
      // Abort!
      return;
    }

    m_scrollChallenge.gameObject.SetActive(true);
    // The scroll view is reset here and again after spawning so its bounds match the new children.
    m_scrollChallenge.ResetPosition();

    // Null and empty arrays both just show the empty label.
    if (vChallengeData == null || vChallengeData.Length <= 0)
    {
      if (pLabelEmpty != null)
      {
        pLabelEmpty.gameObject.SetActive(true);
      }
    }
    else
    {
      if (pLabelEmpty != null)
      {
        pLabelEmpty.gameObject.SetActive(false);
      }

      SpawnPool pPool = m_poolChallengeDataView;
      if (pPool != null)
      {
        for (int i = 0; i < vChallengeData.Length; i++)
        {
          ChallengeData pData = vChallengeData[i];
          ChallengeDataView pView = pPool.Spawn<ChallengeDataView>();
          if (pView != null)
          {
            pView.SetChallengeData(pData);
            pView.transform.localScale = Vector3.one;

            // After AddChild, MarkParentAsChanged makes NGUI widgets under the view find their new
            // panel.
            pTargetGrid.AddChild(pView.transform);
            NGUITools.MarkParentAsChanged(pView.gameObject);

            pView.gameObject.SetActive(true);
            // The index is the item's position within this grid, counted from 0 for each call.
            pView.SetListIndex(i);
          }
        }

        pTargetGrid.Reposition();
      }
    }

    m_scrollChallenge.ResetPosition();
  }

  public ChallengeData[] FilterChallenges(List<ChallengeData> lChallengeData, bool bMyTurn)
  {
    // Keeps only challenges whose IsMyTurn equals bMyTurn.
    var tempData = lChallengeData.Where(pData => pData.IsMyTurn() == bMyTurn);
    return tempData.ToArray();
  }

  public void ClearList()
  {
    if (m_poolChallengeDataView != null)
    {
      m_poolChallengeDataView.DespawnAll();
    }

    if (m_scrollChallenge != null)
    {
      m_scrollChallenge.gameObject.SetActive(false);
    }
  }

  /// <summary>
  /// Forces the next AfterWake to request fresh data when online.
  /// </summary>
  public void ClearCache()
  {
    m_bDidRefresh = false;
  }

  public void RefreshWindowState()
  {
    if (!GameManager.GetInstance().IsOnline())
    {
      if (m_labelNoChallenge != null)
      {
        m_labelNoChallenge.text = Lokaki.GetText("Lokaki_NoConnection");
      }

      if (m_buttonNewChallenge != null)
      {
        // Both the visual state and isEnabled are set so the button looks and acts disabled.
        m_buttonNewChallenge.SetState(UIButtonColor.State.Disabled, true);
        m_buttonNewChallenge.isEnabled = false;
      }

      // Hides the loading indicator, since no request is made while offline.
      LoadingUtility.SetVisible("RequestChallenges", false, false);
    }
    else
    {
      if (m_labelNoChallenge != null)
      {
        m_labelNoChallenge.text = Lokaki.GetText("Lokaki_ChallengeEmpty");
      }

      if (m_buttonNewChallenge != null)
      {
        m_buttonNewChallenge.SetState(UIButtonColor.State.Normal, true);
        m_buttonNewChallenge.isEnabled = true;
      }
    }
  }

  protected void OnConnectionStatusChanged(TriggerManager.EVENT eEvent, params object[] parameters)
  {
    bool bIsOnlineBeforeChange = (bool)parameters[0];
    bool bIsOnline = (bool)parameters[1];

    // Whatever the direction of the change, the fetched flag and list are dropped and AfterWake
    // reruns: online leads to a new request, offline to the offline layout.
    m_bDidRefresh = false;
    ClearList();
    RefreshWindowState();
    AfterWake();
  }
}
#endregion
