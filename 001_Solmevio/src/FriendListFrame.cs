/*
 * Shows the ranking of the player's friends for a mission, as a scrolling list at the bottom of
 * the screen that slides in and out. OnWake defers InitDepth, which fixes panel depths and
 * computes the hidden position that Show and Hide need. RequestFriends either shows the offline
 * state or clears the list and asks for the mission rank, with PlayerDataRequestResponse as the
 * callback. That callback picks the no-friend or online state and hands the players to
 * LoadFriendList. LoadFriendList starts a coroutine that sorts the players by score and spawns one
 * pooled view per player into the grid.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FriendListFrame : UIFrame 
{
    public const float ANIM_DURATION = 0.3f;

    [SerializeField]
    protected GameObject m_pOnline;

    [SerializeField]
    protected GameObject m_pOffline;

    [SerializeField]
    protected GameObject m_pNoFriend;

    [SerializeField]
    protected UIScrollView m_scrollFriends;

    [SerializeField]
    protected UIGrid m_gridFriends;

    [SerializeField]
    protected Solmevio.Spawnpool.SpawnPool m_poolFriendItemView;

    [SerializeField]
    protected UIWidget m_pContainer;

    [SerializeField]
    protected PlayerDataView m_pPlayerPrefab;

    [SerializeField]
    protected UISprite m_spriteBackground;

    [SerializeField]
    protected UILabel m_labelOfflineDescription;

    protected Transform m_tTitle;
    protected Vector3? m_vHiddenPosition = null;

    protected void Awake()
    {
        //Disable panel to make sure this doesn't appear before Start();
        this.GetPanel().alpha = 0;

        // Registers a loading indicator on the online group under the key FriendListFrame.
        // RequestFriends and PlayerDataRequestResponse turn it on and off by the same key.
        if(m_pOnline != null)
            LoadingUtility.InitSprite("FriendListFrame", m_pOnline.transform);
    }

    protected override void OnWake()
    {
        base.OnWake();
        // Deferred through the Scheduler. Until InitDepth has run, m_vHiddenPosition is null and
        // both Show and Hide log an error instead of moving the container.
        Solmevio.Utils.Scheduler.Execute(InitDepth);

        
        SetPlayerData(PlayerDataManager.GetData());

        // All three state groups start hidden; only a later RequestFriends or its response turns
        // one of them on.
        SetOnlineVisible(false);
        SetOfflineVisible(false);
        SetNoFriendVisible(false);
    }

    protected override void OnClose()
    {
        base.OnClose();
        // Closing despawns every friend row back into the pool and hides the scroll view.
        this.ClearFriendList();
    }


    protected void InitDepth()
    {
        // The frame takes the depth of the current popup, or of the current window when no popup
        // is open, and the scroll panel goes one above it. Example: a popup at depth 10 gives this
        // frame 10 and the scroll panel 11.
        if(m_scrollFriends != null)
        {
            UIPopup pCurrentPopup = UIPopupManager.GetInstance().GetCurrentPopup();
            if(pCurrentPopup != null)
            {
                this.GetPanel().depth = pCurrentPopup.GetPanel().depth;
            }
            else
            {
                if(UIWindowManager.GetCurrentWindow() != null)
                {
                    this.GetPanel().depth = UIWindowManager.GetCurrentWindow().GetPanel().depth;
                }
                
            }

            if(m_scrollFriends.panel != null)
            {
                m_scrollFriends.panel.depth = this.GetPanel().depth + 1;
            }
            
        }

        // Computed only once, from the container's start position moved down by its height.
        // Example: start y 0 with a height of 200 gives a hidden y of -200.
        if(m_vHiddenPosition == null)
        {
            if(this.GetContainer() != null)
            {
                Vector3 vHiddenPosition = this.GetContainer().GetStartPosition();
                vHiddenPosition.y += (-1 * this.GetContainer().localSize.y);
                m_vHiddenPosition = vHiddenPosition;
            }
            else
            {
                Debug.LogWarning("Need a container to calculate bottom position of FriendList!");
            }
        }

        if(m_spriteBackground != null)
        {
            // Depth 0 keeps the background sprite behind the other widgets of this panel.
            m_spriteBackground.depth = 0;
        }
    }


    //*** EVENTS **************************************************************
    public void OnClickRankFirst()
    {
        
    }

    public void OnClickRankMe()
    {

    }

    public void OnClickSendEnergy()
    {
     
    }

    public void OnClickRankPlayer()
    {

    }


    //*** CONTENTS ************************************************************
    public void RequestFriends(MissionData pMissionData)
    {
        GameManager pGameManager = GameManager.GetInstance();
        // The offline message is shown when either the game is offline or the Facebook session is
        // not logged in; the rank request is only made when both are available.
        if (!pGameManager.IsOnline() || !OktDirect.Facebook.IsLogged())
        {
            SetOfflineVisible(true);
            SetOfflineDescription(Solmevio.Localization.Lokaki.GetText(116)); //Facebook friend only for online users
        } 
        else
        {
            if (m_scrollFriends != null && pMissionData != null)
            {
                // Old rows are despawned and the scroll hidden before the request, so stale
                // entries do not show while the loading indicator is up.
                ClearFriendList();

                LoadingUtility.SetVisible("FriendListFrame", true);
                GameDataStorageManager.GetInstance().LoadMissionRank(PlayerDataRequestResponse, pMissionData.GetMissionId());
            }
        }
    }

    public void PlayerDataRequestResponse(List<PlayerData> lPlayers)
    {
        LoadingUtility.SetVisible("FriendListFrame", false);

        PlayerData pMe = PlayerDataManager.GetData();
        // An empty result, or a single entry that is the current player, counts as having no
        // friends. Example: a one-element list holding only the player's own record shows the
        // no-friend group.
        if (lPlayers.Count == 0 || (lPlayers.Count == 1 && pMe.IsSamePlayer(lPlayers[0])))
        {
            SetNoFriendVisible(true);
        }
        else
        {
            SetOnlineVisible(true);
            LoadFriendList(lPlayers.ToArray());
        }
        
    }

    protected void OnCompleteRequestFriendList()
    {
        // === CREATE DUMMY DATA ===
        PlayerData[] vPlayerData = new PlayerData[UnityEngine.Random.Range(4, 50)];
        for (int i = 0; i < vPlayerData.Length; i++)
        {
            vPlayerData[i] = new PlayerData();
            vPlayerData[i].SetFake(-1);
        }

        LoadFriendList(vPlayerData);
    }

    public void ClearFriendList()
    {
        // Unlike LoadFriendList, this does not null-check the pool or the scroll view, so both
        // must be assigned before OnClose or RequestFriends reach it.
        m_poolFriendItemView.DespawnAll();

        //Hide friend scroll
        m_scrollFriends.gameObject.SetActive(false);
    }

    /// <summary>
    /// Returns silently when the pool, grid, scroll view or data is missing, so no coroutine starts
    /// and the list stays as it was.
    /// </summary>
    protected void LoadFriendList(PlayerData[] vPlayerData)
    {
        if (m_poolFriendItemView == null)
        {
            return;
        }

        if (m_gridFriends == null)
        {
            return;
        }

        if (m_scrollFriends == null)
        {
            return;
        }

        if (vPlayerData == null)
        {
            return;
        }
        StartCoroutine(_LoadFriendList(vPlayerData));
    }

    protected IEnumerator _LoadFriendList(PlayerData[] vPlayerData)
    {
        //This break is to give time from Window animation before triggering the sorting of Player. 
        //This is to make the animation smooth.
        yield return null; 

        // === SORT BY SCORE ===
        System.Array.Sort<PlayerData>(vPlayerData, (PlayerData p1, PlayerData p2) =>
        {
            // The comparison is reversed (p2 against p1), so the sort is descending. Example:
            // scores 5, 9, 2 come out as 9, 5, 2. Array.Sort is not stable, so players with equal
            // scores may appear in any order.
            int iScore = p1.GetScore();
            return p2.GetScore().CompareTo(iScore);
        });
        
        // === RESET POSITION ===
        m_scrollFriends.ResetPosition();
        
        for (int i = 0; i < vPlayerData.Length; i++)
        {
            PlayerData pPlayer = vPlayerData[i];
            if (pPlayer != null)
            {
                bool bIsMe = false;
                // The current player's record also updates the separate player view and brings it
                // forward. That player still gets a normal row in the grid as well.
                if (pPlayer.IsSamePlayer(PlayerDataManager.GetData()))
                {
                    if (m_pPlayerPrefab != null)
                    {
                        m_pPlayerPrefab.SetData(pPlayer);
                        bIsMe = true;

                        //I need to bring this up front to make sure the tooltip is not hidden by other element.
                        NGUITools.BringForward(m_pPlayerPrefab.gameObject); 
                    }
                }

                PlayerDataView pItem = m_poolFriendItemView.Spawn<PlayerDataView>();
                if (pItem != null)
                {
                    pItem.SetData(pPlayer);

                }
                pItem.gameObject.SetActive(true);
                m_gridFriends.AddChild(pItem.transform, false);
                NGUITools.MarkParentAsChanged(pItem.gameObject);
                pItem.transform.localScale = Vector3.one;
                // The index is taken from the sorted array, so row names follow rank order.
                pItem.name = "m_gridFriends[" + i + "]";
            }
        }

        //Show friend scroll
        m_scrollFriends.gameObject.SetActive(true);


        //Break for delay.
        yield return null;

        //Reposition
        m_gridFriends.Reposition();
        // Reposition runs after a further frame's wait, once the rows have been added and the
        // scroll view made active. The scroll position is then reset again to fit the new content.
        m_scrollFriends.ResetPosition();
    }


    // === ANIMATION AND POSITION ==============================================
    public void Show(bool bWithAnimation = true)
    {
        // The panel becomes visible before the hidden-position check, so the alpha is set even
        // when the animation is refused.
        GetPanel().alpha = 1;
        if (bWithAnimation)
        {
            if (m_vHiddenPosition == null)
            {
                Debug.LogError("Can't call Show before anchors initializes! FriendListFrame will not show;");
                return;
            }

            if (this.GetContainer() != null)
            {
                // The container is first placed at the hidden position so that the FromTo slide
                // starts there. It moves up to its start position over ANIM_DURATION, after a 0.02
                // delay, with quadratic easing out.
                GetContainer().cachedTransform.localPosition = m_vHiddenPosition.Value;
                AnimatePosition.Do(
                    GetContainer().gameObject,
                    EZAnimation.ANIM_MODE.FromTo,
                    m_vHiddenPosition.Value,
                    GetContainer().GetStartPosition(),
                    new EZAnimation.Interpolator(EZAnimation.quadraticOut),
                    ANIM_DURATION,
                    0.02f,
                    null,
                    null);
            }
        }
        else
        {
            if (this.GetContainer() != null)
            {
                this.GetContainer().cachedTransform.localPosition = this.GetContainer().GetStartPosition();
            }
        }
    }

    /// <summary>
    /// Animated hiding slides the container down to the hidden position with quadratic easing in.
    /// It can close the frame once the slide completes. Non-animated hiding turns the panel alpha
    /// to 0 and snaps the container straight to the hidden position.
    /// </summary>
    protected void Hide(bool bWithAnimation, bool bCloseOnEnd)
    {
        if (m_vHiddenPosition == null)
        {
            Debug.LogError("Can't call Hide before anchors initializes! FriendListFrame will not hide.");
            return;
        }

        if (bWithAnimation)
        {
            if (this.GetContainer() != null)
            {
                EZAnimation.CompletionDelegate pOnComplete = null;
                if (bCloseOnEnd)
                {
                    pOnComplete = (EZAnimation animationInstance) =>
                    {
                        this.Close(false); //No Animation to prevent infinite recursive
                    };
                }

                AnimatePosition.Do(
                    this.GetContainer().gameObject, 
                    EZAnimation.ANIM_MODE.To, 
                    m_vHiddenPosition.Value, 
                    new EZAnimation.Interpolator(EZAnimation.quadraticIn), 
                    ANIM_DURATION, 
                    0f, 
                    null, 
                    pOnComplete);
            }
        }
        else
        {
            GetPanel().alpha = 0;
            if (this.GetContainer() != null)
            {
                this.GetContainer().cachedTransform.localPosition = m_vHiddenPosition.Value;
            }
        }
    }

    public void Hide(bool bWithAnimation)
    {
        // Public hiding never closes the frame; only Close(true) passes bCloseOnEnd.
        Hide(bWithAnimation, false);
    }

    public UIWidget GetContainer()
    {
        return m_pContainer;
    }

    public void Close(bool bAnimate)
    {
        if (bAnimate)
        {
            // With bAnimate true the close happens in two steps: the slide-out completes, then the
            // completion callback calls Close(false), which runs the parameterless Close.
            this.Hide(true, true);
        }
        else
        {
            Close();
        }
    }

    // === GETTER ==============================================================
    public void SetPlayerData(PlayerData pPlayerData)
    {
        // Only the separate player view is updated here; the rows in the grid are filled by
        // _LoadFriendList.
        if (m_pPlayerPrefab != null)
        {
            m_pPlayerPrefab.SetData(pPlayerData);
        }
    }

    public void SetOnlineVisible(bool bVisible)
    {
        // Each visibility setter is null-safe, so a frame without one of these groups simply
        // ignores the call.
        if (m_pOnline != null)
        {
            m_pOnline.gameObject.SetActive(bVisible);
        }
    }

    public void SetOfflineVisible(bool bVisible)
    {
        if (m_pOffline != null)
        {
            m_pOffline.gameObject.SetActive(bVisible);
        }
    }

    public void SetNoFriendVisible(bool bVisible)
    {
        if (m_pNoFriend != null)
        {
            m_pNoFriend.gameObject.SetActive(bVisible);
        }
    }

    public void SetOfflineDescription(string sText)
    {
        if (m_labelOfflineDescription != null)
        {
            // Used by RequestFriends to fill in the offline reason text.
            m_labelOfflineDescription.text = sText;
        }
    }
}
