/*
 * Lists the player's friends, or their Facebook friends who can be invited, in a scrolling grid,
 * filters the list by the search text, and starts a challenge or sends an invite when an entry is
 * clicked. Waking clears the grid, and AfterWake reloads whichever tab m_eTab holds. Each tab's
 * data is fetched once and cached in m_lFriends or m_lInvites, so later visits only rebuild the
 * views from the cache. LoadPlayers spawns one PlayerDataView per filtered entry; typing in the
 * search box afterwards only switches those views on or off rather than respawning them. A
 * challenge is verified with the server before MultiplayerManager is given the opponent, and
 * m_pSelectedFriend carries the player across that asynchronous call.
 */
using Solmevio.Localization;
using Solmevio.Patterns;
using Solmevio.Social.Facebook;
using Solmevio.Spawnpool;
using Solmevio.Trigger;
using Solmevio.Utils;
using Solmevio.Web;
using System.Collections.Generic;
using UnityEngine;

public class ChallengeFriendWindow : UIWindow
{
    /// <summary>
    /// Decides both which list is shown and what a click on an entry does: Friends starts a
    /// challenge, Invites sends a Facebook request.
    /// </summary>
    public enum TAB
    {
        Friends,
        Invites
    }

    [SerializeField,NoLokalize]
    protected ManagedSpawnPool m_poolPlayerView;

	[SerializeField,NoLokalize]
	protected UIScrollView m_scrollPlayers;

	[SerializeField,NoLokalize]
	protected UIGrid m_gridPlayers;

	[SerializeField,NoLokalize]
	protected UIInput m_inputSearch;

	[SerializeField,NoLokalize]
	protected UILabel m_labelNoPlayers;

    [SerializeField, NoLokalize]
    protected UIWidget m_pContainerBottom;

    [SerializeField, NoLokalize]
    protected UIButton m_buttonRandom;

    [SerializeField, NoLokalize]
    protected UIConnectFacebook m_pConnectFacebook;

    /// <summary>
    /// Views spawned by the most recent LoadPlayers call, at the same indices as the array it was
    /// given; ApplyFilter toggles these. It stays null until a non-empty list has been loaded with
    /// a pool present.
    /// </summary>
    protected PlayerDataView[] m_vPlayerDataView;
    /// <summary>
    /// Starts as Friends, the enum's first value, so the first wake loads friends; the tab buttons
    /// set it before making their requests.
    /// </summary>
    protected TAB m_eTab;
	/// <summary>
	/// Null means friends have not been requested yet. ClearCache sets it back to null to force a
	/// fresh request on the next load.
	/// </summary>
	protected List<PlayerData> m_lFriends;
	/// <summary>
	/// Null when invites were never requested or Facebook is logged out; _RequestInvites resets it
	/// to null on logout so a later login fetches again.
	/// </summary>
	protected List<PlayerData> m_lInvites;
    /// <summary>
    /// Holds the player from StartChallenge until OnVerifyPreChallengeResponse receives the
    /// server's answer.
    /// </summary>
    protected PlayerData m_pSelectedFriend;

	protected void Start()
	{
        if ((m_labelNoPlayers != null))
        {
            // Sets up the "RequestFriends" loading indicator under the parent of the no-players
            // label; ReloadPlayers shows it and LoadFriends or LoadInvites hide it.
            LoadingUtility.InitSprite("RequestFriends", m_labelNoPlayers.cachedTransform.parent);
        }

            m_inputSearch.defaultText =  Lokaki.GetText(193);
    }

    protected override void OnWake()
    {
        base.OnWake();
        // Despawns old views before the window appears, so entries from a previous opening are not
        // seen while the new data loads.
        ClearList();
    }

    protected override void AfterWake()
    {
        base.AfterWake();
        // m_eTab survives sleep, so reopening the window shows the tab that was active last time.
        ReloadPlayers();
    }

    protected override void OnClose()
    {
        base.OnClose();
    }

    protected override void OnSleep()
    {
        base.OnSleep();
        ClearList();
        // Clears the search so the next opening starts unfiltered.
        ClearInputField();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }

	protected void RequestFriends()
	{
        // The layout is adjusted for the tab before the data arrives.
        SetListView(TAB.Friends);
        // On the first request an empty list is assigned before the asynchronous load starts. A
        // repeated call while it is pending therefore goes to LoadFriends and shows that empty
        // list instead of starting a second load.
        if (m_lFriends == null)
		{
			m_lFriends = new List<PlayerData>();
			GameDataStorageManager.GetInstance().LoadFriends(OnRequestFriends);
		}
		else
		{
			LoadFriends();
		}
	}

	protected void OnRequestFriends(List<PlayerData> lPlayers)
	{
		// Friends who appear as an opponent in the challenge list, matched with IsSamePlayer, are
		// removed so they are not offered again. When the challenge list is null, nothing is
		// removed.
		List<ChallengeData> lChallengeList = MultiplayerManager.GetInstance().GetChallengeList();
		if(lChallengeList != null)
		{
			for(int a = 0; a < lPlayers.Count; a++)
			{
				PlayerData pPlayerData = lPlayers[a];
				if(pPlayerData != null)
				{
					for(int b = 0; b < lChallengeList.Count; b++)
					{
						if(pPlayerData.IsSamePlayer(lChallengeList[b].GetOpponent()))
						{
							// Removing at index a shifts later items left, so a is decremented to
							// check that index again. For example, removing index 2 of 5 moves the
							// old index 3 to index 2, which the next pass then checks.
							lPlayers.RemoveAt(a);
							a--;
							break;
						}
					}
				}
			}
		}
		// The caller's list, already pruned in place, replaces the placeholder list.
		m_lFriends = lPlayers;
		LoadFriends();
	}

	protected void RequestInvites()
	{
        SetListView(TAB.Invites);
		_RequestInvites();
	}

	protected void _RequestInvites()
	{
		// Without a Facebook login the cache is dropped, and LoadInvites shows the empty state,
		// where LoadPlayers offers the Facebook connect widget.
		if(OktDirect.Facebook.IsLogged())
		{
			if(m_lInvites == null)
			{
				// Uses the same placeholder pattern as friends; the loading overlay opened here is
				// closed in OnRequestInvitableFriends.
				m_lInvites = new List<PlayerData>();
				Loading.ShowLoading();
				OktDirect.Facebook.GetFriendsModule().GetInvitableFriends(OnRequestInvitableFriends);
			}
			else
			{
				LoadInvites();
			}
		}else{
			m_lInvites = null;
			LoadInvites();
		}
	}

	protected void OnRequestInvitableFriends(FBUserData[] vUserData)
	{
		Loading.CloseLoading();

		// Empties the placeholder so the response fully replaces the contents.
		m_lInvites.Clear();
		if(vUserData != null)
		{
            //Load max 50 friends with invites
			for(int a = 0; a < Mathf.Min(vUserData.Length, 50); a++)
			{
				// Only the first 50 array slots are read, and null slots still count toward that
				// limit. For example, 60 users with 3 nulls among the first 50 yield 47 invites.
				FBUserData pUserData = vUserData[a];
				if(pUserData != null)
				{
					PlayerData pPlayerData = new PlayerData();
					// Each Facebook user is wrapped in a PlayerData so both tabs can share the
					// filter and view code.
					pPlayerData.SetFacebookData(pUserData);

					m_lInvites.Add(pPlayerData);
				}
			}
		}
		LoadInvites();
	}
    #region BUTTONS EVENTS
    public void OnClickChallenge()
    {
        OktAudioList.Play("click-select");
        // The tab is set and the search cleared before the request, so the fetched list is loaded
        // unfiltered and later clicks use Friends mode.
        m_eTab = TAB.Friends;
        ClearInputField();
        RequestFriends();
    }

    public void OnClickInvite()
    {
        OktAudioList.Play("click-select");
        // Same order as the Friends tab, so invites load unfiltered and clicks send invites.
        m_eTab = TAB.Invites;
        ClearInputField();
        RequestInvites();
    }

    public void OnClickInviteChannels()
    {
        UIPopupManager.OpenPopup<InvitePopup>();
    }

    public void OnClickRandom()
    {
        OktAudioList.Play("click-positive1");
        // Locks input and swaps the random button for a spinner until OnFinishSelectRandom undoes
        // both.
        SetRandomLoadingVisible(true);
        MultiplayerManager.GetInstance().SelectRandomOpponent(OnFinishSelectRandom);
    }

    public void OnClickPlayerDataView(PlayerDataView pPlayerView)
    {
        if (pPlayerView != null)
        {
            PlayerData pPlayer = pPlayerView.GetPlayerData();
            if (pPlayer != null)
            {
                OktAudioList.Play("click-positive1");

                // The action depends on the active tab, not on the view that was clicked.
                switch (m_eTab)
                {
                    case TAB.Friends:
                        {
                            StartChallenge(pPlayer);
                        }
                        break;
                    case TAB.Invites:
                        {
                            InvitePlayer(pPlayer);
                        }
                        break;

                    default:
                        break;
                }
            }
        }
    }

    public void OnChageInput()
    {
        // Debounces typing: each change cancels the pending command and schedules a new one, so
        // the filter runs only after input pauses for the 0.5 delay.
        Scheduler.CancelManagedCommand("ChallengeFriendWindow.OnSubmitInput");
        Scheduler.ManagedExecute("ChallengeFriendWindow.OnSubmitInput", OnSubmitInput, 0.5f);
    }

    public void OnSubmitInput()
    {
        // Cancelling here stops a still-pending delayed call from running the filter a second time
        // after a direct submit.
        Scheduler.CancelManagedCommand("ChallengeFriendWindow.OnSubmitInput");
        ApplyFilter();
    }

    protected void OnOutOfCoinsForChallenge(PlayerData pData = null)
    {
        // Avoid launch bemobi coin popup (exclusively problem in BR)
        if(QuizUtility.ShowBemobiNoCoin())
        {
            return;
        }

        // The ad offer is shown only when ValidateOktAdSystem passes; otherwise the method does
        // nothing.
        if (OktDirect.AdSystem.ValidateOktAdSystem())
        {
            GenericPopup pPopup = GenericPopup.Spawn();
            pPopup.Hide();
            pPopup.ReadyYesCancel
            (
                Lokaki.GetText(282),
                Lokaki.GetText(285),
                null,
                null,
                () =>
                { 
                    OktDirect.AdSystem.ShowRewardAd("Out_of_Coins", (string sServiceName, Solmevio.AdSystem.OktAdSystem.AdResult completed, Solmevio.AdSystem.Config.RewardInfo reward) => {
                        // Only a completed ad logs the accepted offer and retries. A null pData
                        // retries the random-opponent search; otherwise the challenge with pData
                        // is started again.
                        if (completed == Solmevio.AdSystem.OktAdSystem.AdResult.RAN_COMPLETE) {
                            TriggerManager.GetInstance().TriggerOnRewardedAdOffer("Out_of_Coins", true);
                            if (pData == null)
                            {
                                SetRandomLoadingVisible(true);
                                MultiplayerManager.GetInstance().SelectRandomOpponent(OnFinishSelectRandom);
                            }
                            else
                            {
                                StartChallenge(pData);
                            }

                        }
                    });
                },
                () => {                 
                    // Declining logs the refused offer and shows a plain confirmation instead.
                    TriggerManager.GetInstance().TriggerOnRewardedAdOffer("Out_of_Coins", false);
                    GenericPopup.SpawnConfirm("Out of Coins", "You have no coins to play this challenge."); }
            );

            pPopup.Queue(-5);
        }
    }
    #endregion BUTTONS EVENTS

    protected void ApplyFilter()
	{
		// Does nothing if no views were loaded, a widget is missing or the window is closed.
		if(m_vPlayerDataView == null)
		{
			return;
		}
		if(m_gridPlayers == null)
		{
			return;
		}
		if(m_scrollPlayers == null)
		{
			return;
		}
        if(!IsOpen())
        {
            return;
        }

		// The tab's cached list is filtered again with the current text, and each view is kept if
		// IsSamePlayer matches any result. For example, with views A, B and C and a result of only
		// B, A and C are hidden rather than despawned.
		PlayerData[] vPlayerData = null;
        switch (m_eTab)
        {
        case TAB.Friends:
            {
                vPlayerData = FilterPlayerData(m_lFriends);
            }
            break;
        case TAB.Invites:
            {
                vPlayerData = FilterPlayerData(m_lInvites);
            }
            break;
        default:
            break;
        }

        // A null result leaves every view's visibility as it was.
        if (vPlayerData == null)
		{
			return;
		}

		for(int a = 0; a < m_vPlayerDataView.Length; a++)
		{
			PlayerDataView pPlayerView = m_vPlayerDataView[a];
			PlayerData pPlayerData = pPlayerView.GetPlayerData();
			bool bIsSelected = false;

			for(int b = 0; b < vPlayerData.Length; b++)
			{
				if(pPlayerData.IsSamePlayer(vPlayerData [b]))
				{
					bIsSelected = true;
					break;
				}
			}

			if(bIsSelected)
			{
				pPlayerView.gameObject.SetActive(true);
			}
			else
			{
				pPlayerView.gameObject.SetActive(false);
			}
		}
		
		// hideInactive makes Reposition skip hidden views, so the visible ones close up without
		// gaps; the scroll then returns to its start.
		m_gridPlayers.hideInactive = true;
		m_gridPlayers.Reposition();

		m_scrollPlayers.ResetPosition();
	}

	public void ReloadPlayers()
	{
        // Hidden again by LoadFriends or LoadInvites once data is shown.
        LoadingUtility.SetVisible("RequestFriends", true);

        switch (m_eTab)
        {
            case TAB.Friends:
                {
                    RequestFriends();
                }
                break;
            case TAB.Invites:
                {
                    RequestInvites();
                }
                break;
            default:
                break;
        }
    }

	public void LoadFriends()
	{
		ClearList();

		// Sets the empty-state text for friends; LoadPlayers decides whether the label is visible.
		m_labelNoPlayers.text = Lokaki.GetText(191);
		if(m_pConnectFacebook != null)
		{
			m_pConnectFacebook.gameObject.SetActive(false);
		}

        LoadingUtility.SetVisible("RequestFriends", false);

		PlayerData[] vPlayerData;

		if(m_lFriends != null)
		{
			vPlayerData = FilterPlayerData(m_lFriends);
		}
		else
		{
			// A null cache becomes an empty array, which leads to the empty state.
			vPlayerData = new PlayerData[0];
		}
		
		LoadPlayers(vPlayerData);
	}

	public void LoadInvites()
	{
		ClearList();

		// Empty-state text for the invites tab.
		m_labelNoPlayers.text = Lokaki.GetText(192);

		if(m_pConnectFacebook != null)
		{
			m_pConnectFacebook.gameObject.SetActive(false);
		}

        LoadingUtility.SetVisible("RequestFriends", false);

        if (m_lInvites != null)
        {
            PlayerData[] vPlayerData = FilterPlayerData(m_lInvites);
            LoadPlayers(vPlayerData);
        }else{
            LoadPlayers(new PlayerData[0]);
        }
	}

    public void ClearList()
    {
        // Returns every view to the pool and hides the scroll view and the connect widget;
        // m_vPlayerDataView keeps its old references.
        if (m_poolPlayerView != null)
        {
            m_poolPlayerView.DespawnAll();
        }
        if (m_scrollPlayers != null)
        {
            m_scrollPlayers.gameObject.SetActive(false);
        }

        if (m_pConnectFacebook != null)
        {
            m_pConnectFacebook.gameObject.SetActive(false);
        }
    }

	protected PlayerData[] FilterPlayerData(List<PlayerData> lPlayers)
	{
		string sName = null;
		if(m_inputSearch != null)
		{
			sName = m_inputSearch.value;
		}

		// When there is no input field, a null search text is passed on.
		return QuizUtility.FilterPlayerName(lPlayers, sName);
	}

	public void LoadPlayers(PlayerData[] vPlayerData)
	{
		if(m_scrollPlayers == null)
		{
			return;
		}
		if(m_gridPlayers == null)
		{
			return;
		}

		// Cell width is the x of GetScreenExtents divided by maxPerLine. For example, 1000 with 2
		// per line gives cells 500 wide.
		m_gridPlayers.cellWidth = GetScreenExtents().x / m_gridPlayers.maxPerLine;

		m_scrollPlayers.gameObject.SetActive(true);
		m_scrollPlayers.ResetPosition();

		// In the empty state the label is shown, and the connect widget appears only when a
		// Facebook object exists and is not logged in.
		if(vPlayerData == null || vPlayerData.Length <= 0)
		{
			if(m_labelNoPlayers != null)
			{
				m_labelNoPlayers.gameObject.SetActive(true);
			}
            ZendaLia pFBConnect = OktDirect.Facebook;
            if (pFBConnect != null && !pFBConnect.IsLogged() && m_pConnectFacebook != null)
            {
                m_pConnectFacebook.gameObject.SetActive(true);
            }
        }
		else
		{
            if (m_labelNoPlayers != null)
            {
                m_labelNoPlayers.gameObject.SetActive(false);
            }
            SpawnPool pSpawnPool = m_poolPlayerView;
			if(pSpawnPool != null)
			{
				// The view array is rebuilt at the filtered length, so ApplyFilter only ever works
				// on views from the latest load.
				m_vPlayerDataView = new PlayerDataView[vPlayerData.Length];
				for(int a = 0; a < vPlayerData.Length; a++)
				{
					PlayerData pPlayerData = vPlayerData[a];
					PlayerDataView pPlayerView = pSpawnPool.Spawn<PlayerDataView>();
					if(pPlayerView != null)
					{
						pPlayerView.SetData(pPlayerData);
						pPlayerView.transform.localScale = Vector3.one;
						m_gridPlayers.AddChild(pPlayerView.transform);
						// NGUI requires this after reparenting so the widgets find their new
						// panel.
						NGUITools.MarkParentAsChanged(pPlayerView.gameObject);
						pPlayerView.gameObject.SetActive(true);
						m_vPlayerDataView[a] = pPlayerView;

                        // Gives each view a name that includes its index, such as
                        // "m_vPlayerDataView[3]".
                        pPlayerView.name = "m_vPlayerDataView[" + a +"]";

                        // Shows the Facebook indicator only for invite entries.
                        if (m_eTab == TAB.Invites)
                        {
                            pPlayerView.SetFacebookVisible(true);
                        }
                        else
                        {
                            pPlayerView.SetFacebookVisible(false);
                        }
					}
				}
				m_gridPlayers.Reposition();
			}
		}

		// Resets the scroll again now that the content has changed.
		m_scrollPlayers.ResetPosition();
	}

    protected void OnVerifyPreChallengeResponse(OktWebRequestData pRequest, OktWebRequestResponse pResponse){
        // On success the stored friend is passed to MultiplayerManager; on failure a confirm popup
        // appears and no challenge starts.
        if(pResponse.Passed()){
            MultiplayerManager.GetInstance().OnOpponentSelected(m_pSelectedFriend);
        }else{
            GenericPopup pPopup = GenericPopup.Spawn();
            pPopup.ShowConfirm(string.Empty, Lokaki.GetText(249));
        }
    }

	protected void StartChallenge(PlayerData pPlayer)
	{
        m_pSelectedFriend = pPlayer;
        // The response handler reads the field, not this argument, so it uses whichever player was
        // stored last.
        MultiplayerManager.GetInstance().VerifyPreChallenge(pPlayer.GetId(), OnVerifyPreChallengeResponse);
	}

	protected void InvitePlayer(PlayerData pPlayer)
	{
        ZendaLia pFBConnect = OktDirect.Facebook;
        if(pFBConnect != null && pFBConnect.IsLogged()){
            // Sends the request to this one Facebook id, then fires the invite trigger and adds 1
            // to the achievement when GameCenter exists. When logged out, only an error is logged.
            string[] to = { pPlayer.GetFacebookData().fbId };

            pFBConnect.GetRequestModule().SendRequest(Lokaki.GetText(204), "YOUR_FACEBOOK_INVITE_APP_ID", to);
            TriggerManager.GetInstance().TriggerOnFacebookFriendInvited(PlayerDataManager.Data, pPlayer);

            if(OktDirect.GameCenter != null)
            {
                OktDirect.GameCenter.PushAchievement("YOUR_INVITER_ACHIEVEMENT_ID", 1);
            }
        }else{
            Debug.LogError("Player is not logged");
        }
	}

    protected void ClearInputField()
    {
        if(m_inputSearch != null)
        {
            m_inputSearch.value = string.Empty;
        }
    }

	public void ClearCache()
	{
		// Only the friends cache is dropped; cached invites are kept.
		m_lFriends = null;
	}

    public void SetRandomLoadingVisible(bool bVisible)
    {
        // Lock and unlock use the same key, so each lock must be paired with an unlock.
        if (UIOktCamera.HasInstance())
        {
            if (bVisible)
            {
                UIOktCamera.GetInstance().LockInput("ChallengeFriendWindow");
            }
            else
            {
                UIOktCamera.GetInstance().UnlockInput("ChallengeFriendWindow", true);
            }
        }

        if (m_buttonRandom != null)
        {
            if (bVisible)
            {
                m_buttonRandom.gameObject.SetActive(false);

                // The spinner is moved under the button's parent, at that parent's origin and at
                // scale 1.
                UISpriteAnimation pUISpriteAnimation = LoadingUtility.SetVisible("Challenge.SelectRandom", true);
                if (pUISpriteAnimation != null)
                {
                    Transform tTransform = pUISpriteAnimation.transform;
                    tTransform.parent = m_buttonRandom.transform.parent;
                    tTransform.localScale = Vector3.one;
                    tTransform.localPosition = Vector3.zero;
                }
            }
            else
            {
                LoadingUtility.SetVisible("Challenge.SelectRandom", false);
                m_buttonRandom.gameObject.SetActive(true);
            }
        }
    }

    protected void OnFinishSelectRandom()
    {
        SetRandomLoadingVisible(false);
    }

    public void SetListView(TAB eTab)
    {
        // The bottom container is lowered by its own height from its start position for invites,
        // and the Friends tab restores its start position.
        if (eTab == TAB.Invites)
        {
            if (m_pContainerBottom != null)
            {
                // For example, a start y of 0 and a height of 120 place the container at y = -120.
                Vector3 vPosition = m_pContainerBottom.GetStartPosition();
                vPosition.y += -m_pContainerBottom.localSize.y;
                m_pContainerBottom.cachedTransform.localPosition = vPosition;
            }
        }
        else
        {
            switch (eTab)
            {
                case TAB.Friends:
                    {
                        if (m_pContainerBottom != null)
                        {
                            m_pContainerBottom.cachedTransform.localPosition = m_pContainerBottom.GetStartPosition();
                        }
                    }
                    break;
                default:
                    break;
            }
        }

        if (m_scrollPlayers != null)
        {
            // Anchors are recomputed because the bottom container may have moved.
            m_scrollPlayers.panel.ResetAndUpdateAnchors();
        }
    }
}
