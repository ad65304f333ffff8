/*
 * Shows a scrollable ranking of friends or countries in a pooled grid, and switches to an offline
 * panel when there is no connection or a request fails. OnWake and the tab clicks reset state and
 * call GetMore. For friends, GetMore requests one page from the web service. For countries, it
 * requests the full list once, caches it, and reuses that cache on later calls. Server callbacks
 * parse the replies and start coroutines that spawn pooled rows, assign their indices, reposition
 * the grid and recenter the scroll view. While the user drags, Update spots overscroll at either
 * edge and pages rows in, recycling old rows once MAX_ITEMS is reached; the flags
 * m_bCanUpdateList, isUpdatingList and the two download flags are shared by all these paths.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using Solmevio.Utils;
using Solmevio.Utils.Extensions;
using Solmevio.Diagnostics;
using Solmevio.Localization;
using Solmevio.Spawnpool;
using Solmevio.JSON;
using Solmevio.Web;
using Solmevio.Patterns;


/**
* @class RankingWindow
* @brief Manages the ranking window
*/
public class RankingWindow : UIWindow
{
    /// <summary>
    /// Selects which data set the window shows; GetMore, Update and OnClickFindMe branch on it.
    /// OFFLINE is set only by SetOffLine; a failed request shows the offline panel but keeps the
    /// current state.
    /// </summary>
    public enum RankingWindowState
    {
        OFFLINE     = 0
        ,FRIENDS    = 1
        ,COUNTRY    = 2
    }

    //----------------------------------
    // Private Static Constants
    //----------------------------------

    private const int MAX_ITEMS = 40;
    /// <summary>
    /// Number of country rows added per page when paging or when jumping to the player's country.
    /// </summary>
    private const int COUNTRY_PAGE_SIZE = 30;
    /// <summary>
    /// Size of each friends page request. Paging up also moves the offset back by this many ranks.
    /// </summary>
    private const int ITEMS_STEP = 20;
    /// <summary>
    /// Number of rows recycled from the opposite end before a page is added to a grid that already
    /// holds MAX_ITEMS rows.
    /// </summary>
    private const int ITEMS_PER_UPDATE = 10;

    //----------------------------------
    // Protected Static Constants
    //----------------------------------

#pragma warning disable 0414
    protected const string LOADING_KEY = "RankingWindow";
#pragma warning restore 0414
    

    /// <summary>
    /// True while a friends page below the current rows may be requested; GetMore clears it when
    /// that request goes out.
    /// </summary>
    private bool m_bCanDownloadBot = false;
    /// <summary>
    /// True while a friends page above the current rows may be requested; GetMore clears it when
    /// that request goes out and sets it again after a downward request.
    /// </summary>
    private bool m_bCanDownloadTop = false;
    /// <summary>
    /// Gate for drag paging in Update. It is cleared when a page build starts and set again when
    /// the build coroutine ends.
    /// </summary>
    private bool m_bCanUpdateList = false;
    /// <summary>
    /// Set by the friends tab; while true, the friends branch of Update does not page on drag.
    /// </summary>
    private bool m_bGetFriendsOnly = false;

    private RankingWindowState m_eState = RankingWindowState.OFFLINE;

    /// <summary>
    /// Rank offset passed to the friends ranking request. GetPopulateData moves it to the last
    /// row's index when paging down, or to the first row's index minus ITEMS_STEP when paging up.
    /// </summary>
    private int m_iOffSet = 0;

    /// <summary>
    /// Direction of the last page request: -1 means rows below, 1 means rows above. GetMore and
    /// OnFinishGetMore read it to choose the request and where new rows go.
    /// </summary>
    private int m_iLastDirection = -1;

    /// <summary>
    /// Holds the parsed friends ranking data. It is replaced with a new instance on every reset so
    /// that old pages are not consumed again.
    /// </summary>
    private RankingHelper m_pHelper = null;

    private List<Transform> m_listItems;

    [SerializeField] private ManagedSpawnPool m_poolRankItems = null;
    [SerializeField] private UIScrollView m_scrollRanking = null;
    [SerializeField] private UIGrid m_gridRanking = null;
    [SerializeField] private GameObject m_containerOnline = null;
    [SerializeField] private GameObject m_containerOffLine = null;
    [SerializeField] private GameObject m_pPlayerColumnNames = null;
    [SerializeField] private GameObject m_pCountryColumnNames = null;
    [SerializeField] private UIOktTabManager m_pOnlineTabs = null;
    [SerializeField] private UIOktLabel m_labelFindMeButton;

    private bool isUpdatingList = false;

    /// <summary>
    /// Full country ranking, filled once by OnGetCountriesRank. While it is null, GetMore requests
    /// it from the server.
    /// </summary>
    private List<CountryData> m_lCountryData;
    /// <summary>
    /// Index in m_lCountryData just past the bottom visible country row, where the next downward
    /// page starts.
    /// </summary>
    private int m_iCountryIndex;
    /// <summary>
    /// Index in m_lCountryData of the top visible country row; paging up reads the page that ends
    /// just before it.
    /// </summary>
    private int m_iCountryIndexTop;
    /// <summary>
    /// Height of the first spawned country row before it is halved; used to size the first and last
    /// rows.
    /// </summary>
    private int? m_iInitialHeight;
    /// <summary>
    /// The running _AddItemsToList list build, kept so that a tab switch can stop it.
    /// </summary>
    private IEnumerator m_pAddItems;

    //----------------------------------
    // Messages
    //----------------------------------

    protected void Start()
    {
        // Places a loading animation under the scroll view at half alpha. Other methods show or
        // hide it through LOADING_KEY.
        if (m_scrollRanking != null)
        {
            UISpriteAnimation pLoadingAnim = LoadingUtility.InitSprite(LOADING_KEY, m_scrollRanking.transform);
            if (pLoadingAnim != null && pLoadingAnim.GetSprite() != null)
            {
                pLoadingAnim.GetSprite().alpha = 0.5f;
            }
        }
    }


    /**
    * @brief Called when the window starts
    */
    protected override void OnWake()
    {
        base.OnWake();

        // Returning to this window from a window opened on top of it keeps the current list.
        // OnSleep also leaves the rows in place when the next window opens forward.
        if (UIWindowManager.GetDirection() == UIWindowManager.DIRECTION.Backward) return;

        if (m_pOnlineTabs != null)
        {
            m_pOnlineTabs.SetTabEnabled(m_pOnlineTabs.m_defaultTab);
        }

        // The list is cleared and every flag is reset before the first load, so a reopened window
        // never shows rows from its last session.
        CleanList();

        m_pHelper = new RankingHelper();
        m_iOffSet = 0;
        m_bCanDownloadBot = true;
        m_bCanDownloadTop = true;
        m_bCanUpdateList = true;
        m_bGetFriendsOnly = false;

        // The grid orders rows by the data index of each row rather than by their order in the
        // hierarchy, so prepended rows still sort above the rest.
        m_gridRanking.sorting = UIGrid.Sorting.Custom;
        m_gridRanking.onCustomSort = CompareRankdDataView;

        m_iLastDirection = -1;

        // The window always opens on the country ranking when online. GetMore then either requests
        // it or rebuilds it from the cache.
        if (!GameManager.GetInstance().IsOnline())
        {
            SetOffLine();
        }
        else
        {
            SetOnline();
            
            m_eState = RankingWindowState.COUNTRY;
            if (m_labelFindMeButton != null) m_labelFindMeButton.text = Lokaki.GetText("HIGH_TURNAMENTS_FIND_ME");
            SetPlayerColumnNamesVisible(false);
            SetCountryColumnNamesVisible(false);
            GetMore();
        }
    }

    /**
    * @brief Called when the window starts
    */
    protected override void AfterWake()
    {
        base.AfterWake();
        if (UIWindowManager.GetDirection() == UIWindowManager.DIRECTION.Backward) return;
    }

    /**
    * @brief Compare two RankingDataView using their index. Used by UIGrid.onCustomSort
    */
    int CompareRankdDataView(Transform a, Transform b)
    {
        RankingDataView AFriendData = a.GetComponent<RankingDataView>();
        RankingDataView BFriendData = b.GetComponent<RankingDataView>();
        // Ascending order: for example, data indices 3 and 7 return a negative value, so the row
        // with 3 is placed first.
        return AFriendData.GetDataIndex().CompareTo(BFriendData.GetDataIndex());
    }

    /**
    * @brief Called when the window ends
    */
    protected override void OnSleep()
    {
        base.OnSleep();
        // A forward move opens a window on top of this one and keeps the rows. Any other move
        // despawns them.
        if (UIWindowManager.GetDirection() != UIWindowManager.DIRECTION.Forward)
            CleanList();
    }

    /**
    * @brief Called when the ranking tab is clicked
    */
    public void OnClickTopRanking()
    {    
        // Starts the current ranking over from its top: the list is cleared, the helper replaced,
        // and the flags reset before GetMore, so an old page cannot be merged into the new list.
        CleanList();

        m_iLastDirection = -1;

        m_pHelper = new RankingHelper();

        ResetDownloadStatus();

        GetMore();
    }

    /**
    * @brief Called when the find me button is clicked
    */
    public void OnClickFindMe()
    {
        // Friends: the list is rebuilt from rank offset 0 and then centered on the player.
        // Countries: the grid is searched first, and FindMyCountry clears the list only when the
        // country is not shown. The two checks are separate ifs, but m_eState is not changed
        // between them.
        if (m_eState == RankingWindowState.FRIENDS)
        {
            CleanList();

            m_iLastDirection = -1;

            m_pHelper = new RankingHelper();

            ResetDownloadStatus();

            FindMe();
        }
        if(m_eState == RankingWindowState.COUNTRY)
        {
            FindMyCountry();
        }

    }

    /**
    * @brief Called when friends ranking is selected on the menu
    */
    public void OnClickFriendsTab()
    {
        // Clicks are ignored while the loading indicator is up, so a friends request is not
        // started over one still running.
        if (LoadingUtility.IsVisible(LOADING_KEY))
        {
            return;
        }

        OktAudioList.Play("click-select", 0.0f);

        // On the web platform the login and online checks are skipped. Elsewhere, a missing login
        // or connection shows the offline panel and leaves the current state unchanged.
        if (!QuizUtility.IsWebPlatform())
        {
            if (!OktDirect.Facebook.IsLogged() || !GameManager.GetInstance().IsOnline())
            {
                SetOffLine();
                return;
            }
        }

        m_eState = RankingWindowState.FRIENDS;

        if (m_labelFindMeButton != null) m_labelFindMeButton.text = Lokaki.GetText("HIGH_TURNAMENTS_FIND_ME_FRIEND");
        m_bGetFriendsOnly = true;
        m_pHelper = new RankingHelper();
        // Stopped by its handle, so the old tab's rows stop coming.
        if (m_pAddItems != null) StopCoroutine(m_pAddItems);

        // The flags are reset before CleanList and GetMore, because GetMore requests a page only
        // while m_bCanDownloadBot is true and m_iLastDirection is negative.
        ResetDownloadStatus();
        CleanList();
        GetMore();

        TriggerManager.GetInstance().TriggerOnButtonClicked(this, TRACKED_BUTTONS.FRIENDS_RANKING.ToString());
    }

    /**
    * @brief Called when country ranking is selected on the menu
    */
    public void OnClickCountryTab()
    {
        OktAudioList.Play("click-select", 0.0f);

        if (!GameManager.GetInstance().IsOnline())
        {
            SetOffLine();
            return;
        }

        SetOnline();
        m_eState = RankingWindowState.COUNTRY;
        if (m_labelFindMeButton != null) m_labelFindMeButton.text = Lokaki.GetText("HIGH_TURNAMENTS_FIND_ME");

        // The offset is cleared here because OnClickTopRanking does not clear it.
        m_iOffSet = 0;

        OnClickTopRanking();

        // GetMore starts the country build without storing its handle, so this stops only an
        // earlier build held in m_pAddItems.
        if (m_pAddItems != null) StopCoroutine(m_pAddItems);

        TriggerManager.GetInstance().TriggerOnButtonClicked(this, TRACKED_BUTTONS.GLOBAL_RANKING.ToString());
    }

    /**
    * @brief Resets download status
    */
    void ResetDownloadStatus()
    {
        // All three gates open and no build is marked as running. Called after every reset and by
        // each successful friends reply.
        m_bCanDownloadBot = true;
        m_bCanDownloadTop = true;
        m_bCanUpdateList = true;
        isUpdatingList = false;
    }

    /**
    * @brief Called when a ranking item is clicked to open the profile for the selected player
    */
    public void OnClickRankItem(RankingDataView pRankingDataView)
    {
        // Rows that show countries have no PlayerData, so clicking them opens nothing.
        if (pRankingDataView != null && pRankingDataView.PlayerData != null)
        {
            OktAudioList.Play("click-positive1", 0.0f);
            ProfileWindow pWindow = UIWindowManager.OpenWindow<ProfileWindow>();
            if (pWindow != null)
            {
                pWindow.SetPlayerData (pRankingDataView.PlayerData);
            }
        }
    }
    //Server

    /**
    * @brief Gets more ranking results from the server
    */
    void GetMore()
    {
        if (m_eState == RankingWindowState.COUNTRY)
        {
            if(GameManager.GetInstance().IsOnline())
            {
                // The first call requests the country ranking. Later calls rebuild all rows from
                // the cached list with no new request. An empty cached list adds nothing.
                if(m_lCountryData == null)
                {
                    GameWebService.GetInstance().CallRequestCountriesRanking(OnGetCountriesRank);
                }
                else if(m_lCountryData.Count > 0)
                {
                    CountryData[] countryArray = m_lCountryData.ToArray();
                    StartCoroutine(_AddItemsToList_SemBugar(true, countryArray));
                }
                
            }
        }
        else if (m_eState == RankingWindowState.FRIENDS)
        {
            // Downward request: the bottom gate closes and the top one opens, so the next request
            // can only go the other way until a reply resets them.
            if (m_bCanDownloadBot && m_iLastDirection < 0)
            {
                isUpdatingList = false;

                m_bCanDownloadBot = false;
                m_bCanDownloadTop = true;

                if (GameManager.GetInstance().IsOnline())
                {
                    GameWebService.GetInstance().CallRequestFriendsRanking(Mathf.Max(0, m_iOffSet), ITEMS_STEP, OnGetRankingData);
                }
            }
            else if (m_bCanDownloadTop && m_iLastDirection > 0)
            {
                isUpdatingList = false;

                m_bCanDownloadBot = true;
                m_bCanDownloadTop = false;

                // Stops paging up at the top of the ranking. For example, a first row at index 1
                // sets m_iOffSet to 1 - 20 = -19, and -19 - 1 = -20 is at or below -ITEMS_STEP, so
                // no request is sent and drag paging is enabled again.
                if (m_iOffSet - 1 <= -ITEMS_STEP)
                {
                    m_bCanUpdateList = true;
                    return;
                }

                // Negative offsets are clamped to 0, so a page near the top starts at rank 0. Only
                // the downward branch checks whether the game is online.
                GameWebService.GetInstance().CallRequestFriendsRanking(Mathf.Max(0, m_iOffSet), ITEMS_STEP, OnGetRankingData);
            }
        }
    }

    /**
    * @brief Centers and finds the current player in the ranking
    */
    void FindMe()
    {
        // Always fetches the first page at offset 0. OnGetFindMe fills the list from it and
        // centers on the player.
        GameWebService.GetInstance().CallRequestFriendsRanking(0, ITEMS_STEP, OnGetFindMe);
    }
    
    /**
    * @brief Centers and finds the current player's country in the ranking
    */
    void FindMyCountry()
    {

        List<Transform> list = m_gridRanking.GetChildList();

        // Despite its name, this holds the grid row that shows the player's representing country,
        // or null if no such row is visible.
        GameObject itemNotFound = null;
        for (int i = 0; i < list.Count; i++)
        {
            var lRankingDataView = list[i].GetComponentInChildren<RankingDataView>();

            if(lRankingDataView != null && lRankingDataView.CountryData != null && lRankingDataView.CountryData.Id == PlayerDataManager.GetData().RepresentingCountryId)
            {
                itemNotFound = list[i].gameObject;
                break;
            }
        }

        // When the row is not visible and the country ranking has not yet arrived, the else branch
        // runs with a null row, and CenterOnItem then does nothing.
        if(itemNotFound == null && m_lCountryData != null)
        {
            // If the player's country is not among the visible rows, the list is rebuilt starting
            // at that country, once the country ranking has arrived. The page holds up to
            // COUNTRY_PAGE_SIZE entries, but fewer near the end: at index 95 of 100, only 5
            // entries. The loop does not stop after a match.
            for (int i = 0; i < m_lCountryData.Count; i++)
            {
                if(m_lCountryData[i].Id == PlayerDataManager.GetData().RepresentingCountryId)
                {
                    CleanList();
                    m_iCountryIndex = i;
                    m_iCountryIndexTop = i;
                    var increase = Mathf.Min(COUNTRY_PAGE_SIZE, m_lCountryData.Count - m_iCountryIndex);
                    StartCoroutine(m_pAddItems = _AddItemsToList(true, m_lCountryData.GetRange(m_iCountryIndex, increase).ToArray(), true));
                    m_iCountryIndex += increase;
                }
            }
        }
        else
        {
            // The country is already on screen, so the view only scrolls to it.
            CenterOnItem(itemNotFound);
        }
    }

    /**
    * @brief Called by Central when ranking data is retrieved
    */
    void OnGetRankingData(OktWebRequestData pRequest, OktWebRequestResponse pResponse)
    {
        // The loading indicator is hidden before the result is checked, so it is cleared on both
        // success and error.
        LoadingUtility.SetVisible(LOADING_KEY, false, false);
        if (pResponse.IsError())
        {
            SetConnectionExpired();
        }
        else
        {
            // Any reply that is not an error reopens all gates and shows the player columns. Rows
            // are added only if the reply also completed and passed.
            ResetDownloadStatus();
            SetPlayerColumnNamesVisible(true);
            SetCountryColumnNamesVisible(false);
            if (pResponse.Completed() && pResponse.Passed())
            {
                m_pHelper.ParseResult(pResponse);
                // The page just answered: an empty one asks for no other below it until the next scroll.
                m_bCanDownloadBot = false;
                OnFinishGetMore();
            }
        }
    }

    /**
    * @brief Called by Central when ranking data about countries are retrieved
    */
    void OnGetCountriesRank(OktWebRequestData pRequest, OktWebRequestResponse pResponse)
    {
        // Only a passed reply is parsed. Any other reply shows the unavailable message, and
        // m_lCountryData stays as it was, so a null list is requested again on the next GetMore.
        if(pResponse.Passed())
        {
            ResetDownloadStatus();

            // Both friends download gates are closed, because country paging uses the cached list
            // and not these flags.
            m_bCanDownloadBot = false;
            m_bCanDownloadTop = false;

            m_iCountryIndex = 0;

            SetCountryColumnNamesVisible(true);
            SetPlayerColumnNamesVisible(false);

            // Each entry of the "ranking" array is read as a Hashtable and turned into a
            // CountryData, in server order. That order becomes the row index in the build
            // coroutine.
            var rankingObj = GameWebService.GetJsonObjectResult(pResponse).ToArray("ranking");
            m_lCountryData = new List<CountryData>();
            for (int i = 0; i < rankingObj.Count; i++)
            {
                var countryData = new CountryData();
                Hashtable countryJson = (Hashtable)rankingObj[i];
                countryData.FromJsonObject(new JsonObjectHelper(countryJson));
                m_lCountryData.Add(countryData);
            }

            CountryData[] countryArray = m_lCountryData.ToArray();
            // The handle is not kept in m_pAddItems, so tab switches do not stop this build.
            StartCoroutine(_AddItemsToList_SemBugar(true, countryArray));
            // The whole list was added, so the index moves past its end and paging down adds nothing.
            m_iCountryIndex += m_lCountryData.Count;
        }
        else
        {
            SetConnectionExpired();
        }
    }

    /**
    * @brief Called by Central when ranking data about is available
    */
    void OnGetFindMe(OktWebRequestData pRequest, OktWebRequestResponse pResponse)
    {
        if (pResponse.IsError())
        {
            SetConnectionExpired();
        }
        else
        {
            if (pResponse.Completed() && pResponse.Passed())
            {
                // The parsed page stays cached in the helper; _FillList reads it back with
                // GetFromCached instead of consuming it.
                m_pHelper.ParseResult(pResponse);
                m_bCanDownloadBot = true;
                // Filling must finish before centering, because centering searches the grid for
                // the player's row.
                StartCoroutine(OnFinishFindMe());
            }
        }
    }

    //Others

    /**
    * @brief Get ranking data from the helper
    */
    PlayerData[] GetPopulateData(int iDirection)
    {
        // Reads the current rows so that the new page attaches to the right end. Consuming from
        // the helper and moving m_iOffSet both depend on which end that is.
        List<Transform> list = m_gridRanking.GetChildList();

        bool bDown = (iDirection < 0);
        int iStart;
        PlayerData[] vData = null;

        if (bDown)
        {
            if (list.Count > 0 && list[list.Count - 1] != null)
            {
                iStart = list[list.Count - 1].GetComponent<RankingDataView>().GetIndex();
                m_iOffSet = iStart;

                // With rows present, the offset becomes the last row's index; for example, 40
                // makes the next downward request start at rank 40.
                vData = m_pHelper.ConsumeAllPlayerData(false);
            }

        }
        else
        {
            if (list.Count > 0)
            {
                iStart = list[0].GetComponent<RankingDataView>().GetIndex();
                // The first row's index minus one page. For example, a first row at 25 gives an
                // offset of 5, so the next upward request covers ranks 5 to 24.
                m_iOffSet = (iStart - ITEMS_STEP);

                vData = m_pHelper.ConsumeAllPlayerData(true);
            }
        }

        // An empty grid always takes a downward consume, whatever the direction, so the first page
        // is not placed above nothing.
        if (list.Count == 0)
        {
            vData = m_pHelper.ConsumeAllPlayerData(false);
        }

        // When nothing is cached, a request goes out through GetMore and the caller gets null or
        // empty. The rows then come from the reply's callback.
        if (vData == null || vData.Length == 0)
            GetMore();

        return vData;
    }

    /**
    * @brief Called when the ranking data is consumed to populate the ranking
    */
    void OnFinishGetMore()
    {
        PlayerData[] vData = GetPopulateData(m_iLastDirection);
        // The gates are reopened before rows are added, so the next drag can page again when this
        // build ends.
        ResetDownloadStatus();
        if (vData != null)
        {
            // A negative last direction appends below; otherwise the rows are prepended.
            StartCoroutine(m_pAddItems = _AddItemsToList((m_iLastDirection < 0), vData));
        }
    }

    /**
    * @brief Called when the ranking data is consumed to fill the list
    */
    IEnumerator OnFinishFindMe()
    {
        yield return StartCoroutine(_FillList());
        yield return StartCoroutine(_CenterOnPlayer());
    }

    /**
    * @brief Get the list of ranking items and populates
    */
    void InitializeItems()
    {
        // Needs the pool, grid and scroll view to be assigned; otherwise nothing is built.
        if (m_poolRankItems != null && m_gridRanking != null && m_scrollRanking != null)
        {
            PlayerData[] vData = GetPopulateData(-1);
            StartCoroutine(m_pAddItems = _AddItemsToList(true, vData));
        }
    }

    /**
    * @brief Adds an item to the list
    */
    void AddItem(RankingDataView pItem, PlayerData pData, List<Transform> list, bool bDown = true)
    {
        if (pItem != null)
        {
            // A player already in the grid is skipped by id, and the freshly spawned row goes
            // straight back to the pool, so overlapping pages add no duplicates.
            if (list.Count > 0)
                for (int i = 0; i < list.Count; i++)
                    if (list[i].GetComponent<RankingDataView>().PlayerData.GetId() == pData.GetId())
                    {
                        m_poolRankItems.Despawn(pItem.gameObject);
                        return;
                    }

            pItem.PlayerData = pData;
            pItem.transform.localScale = m_gridRanking.transform.localScale;

            // Indices continue from the neighbouring row: appending after index 12 gives 13, and
            // prepending before 12 gives 11. An empty list starts at 1 when appending and at -1
            // when prepending.
            int iLastRankIndex = 0;

            if(bDown)
            {
                if (list.Count > 0)
                {
                    iLastRankIndex = list [list.Count - 1].GetComponent<RankingDataView>().GetIndex();
                }

            
                pItem.SetIndex(iLastRankIndex + 1);
                pItem.transform.parent = m_gridRanking.transform;

                // The transform list is kept in step with the grid so that the next item in the
                // same batch reads the row just added as its neighbour.
                list.Add(pItem.transform);
            }
            else
            {

                if (list.Count > 0)
                {
                    iLastRankIndex = list [0].GetComponent<RankingDataView>().GetIndex();
                }

                pItem.SetIndex(iLastRankIndex - 1);
                pItem.transform.parent = m_gridRanking.transform;
            
                list.Insert(0, pItem.transform);
            }
            
        }
    }

    void AddItem(RankingDataView pItem, CountryData pData, List<Transform> list, bool bDown = true)
    {
        if (pItem != null)
        {
            // Skips a country whose id is already shown. This matters when an upward page
            // overlaps: with the top at index 15, the page read is 0 to 29, and rows 15 to 29 are
            // despawned here.
            if (list.Count > 0)
                for (int i = 0; i < list.Count; i++)
                    if (list[i].GetComponent<RankingDataView>().CountryData.Id == pData.Id)
                    {
                        m_poolRankItems.Despawn(pItem.gameObject);
                        return;
                    }

            pItem.transform.localScale = m_gridRanking.transform.localScale;

            int iLastRankIndex = 0;

            if(bDown)
            {
                if (list.Count > 0)
                {
                    iLastRankIndex = list [list.Count - 1].GetComponent<RankingDataView>().GetIndex();
                }

                
                pItem.SetIndex(iLastRankIndex + 1);
                pItem.transform.parent = m_gridRanking.transform;
                
                list.Add(pItem.transform);
            }
            else
            {
                
                if (list.Count > 0)
                {
                    iLastRankIndex = list [0].GetComponent<RankingDataView>().GetIndex();
                }
                
                pItem.SetIndex(iLastRankIndex - 1);
                pItem.transform.parent = m_gridRanking.transform;
                
                list.Insert(0, pItem.transform);
            }
            // The country data is assigned only after parenting and indexing, while the player
            // overload assigns its data first.
            pItem.CountryData = pData;
        }
    }

    protected override void Update()
    {
        base.Update();

        // Drag paging for friends runs only while the user drags with vertical momentum,
        // m_bCanUpdateList is open, and m_bGetFriendsOnly is false.
        if (m_eState == RankingWindowState.FRIENDS && m_scrollRanking.isDragging)
        {
            if (Mathf.Abs(m_scrollRanking.currentMomentum.y) > 0.0f)
            {
                if (m_bCanUpdateList)
                {
                    Bounds b = m_scrollRanking.bounds;
                    // The constrain offset is how far the content has been pulled past the panel
                    // edges. An axis that cannot scroll is zeroed, so only real vertical
                    // overscroll counts.
                    Vector3 pos = m_scrollRanking.panel.CalculateConstrainOffset(b.min, b.max);

                    bool canX = m_scrollRanking.canMoveHorizontally;
                    bool canY = m_scrollRanking.canMoveVertically;

                    if (!canX) pos.x = 0.0f;
                    if (!canY) pos.y = 0.0f;

                    // The squared threshold of 0.1 means about 0.32 units of overscroll are
                    // needed, which filters out tiny offsets.
                    if (pos.sqrMagnitude > 0.1f)
                    {
                        // Positive y prepends rows above. The top gate stops a second upward load
                        // until GetMore reopens it.
                        if (pos.y > 0.0f && m_bCanDownloadTop && !m_bGetFriendsOnly)
                        {
                            m_bCanUpdateList = false;
                            m_iLastDirection = 1;
                            PlayerData[] vData = GetPopulateData(m_iLastDirection);
                            if (vData != null)
                            {
                                StartCoroutine(m_pAddItems = _AddItemsToList(false, vData));
                            }
                            else
                            {
                                // Nothing is cached for that end: GetPopulateData has already
                                // asked the server, so the gate is reopened and OnFinishGetMore
                                // adds the rows when they arrive.
                                m_bCanUpdateList = true;
                            }
                        }
                        else if (pos.y < 0.0f && m_bCanDownloadBot && !m_bGetFriendsOnly)
                        {
                            m_bCanUpdateList = false;
                            m_iLastDirection = -1;
                            PlayerData[] vData = GetPopulateData(m_iLastDirection);
                            if (vData != null)
                            {
                                StartCoroutine(m_pAddItems = _AddItemsToList(true, vData));
                            }
                            else
                            {
                                m_bCanUpdateList = true;
                            }
                        }
                    }
                }
            }
        }
        // Country paging reads straight from the cached m_lCountryData, with no server request,
        // and uses the two country indices instead of the download gates.
        if (m_eState == RankingWindowState.COUNTRY && m_scrollRanking.isDragging)
        {
            if (Mathf.Abs(m_scrollRanking.currentMomentum.y) > 0.0f)
            {
                if (m_bCanUpdateList)
                {
                    Bounds b = m_scrollRanking.bounds;
                    Vector3 pos = m_scrollRanking.panel.CalculateConstrainOffset(b.min, b.max);

                    bool canX = m_scrollRanking.canMoveHorizontally;
                    bool canY = m_scrollRanking.canMoveVertically;

                    if (!canX) pos.x = 0.0f;
                    if (!canY) pos.y = 0.0f;

                    if (pos.sqrMagnitude > 0.1f)
                    {
                        if (pos.y > 0.0f)
                        {
                            // Paging up steps back one page, clamped at 0. GetRange asks for at
                            // most COUNTRY_PAGE_SIZE entries, fewer when the list ends sooner. The
                            // page is reversed because each item is prepended. Above a first row at
                            // index 0 there is nothing to add.
                            var index = Mathf.Max(0, m_iCountryIndexTop - COUNTRY_PAGE_SIZE);
                            // Nothing is loaded when the top row already sits at index 0.
                            if (index < m_iCountryIndexTop)
                            {
                                m_bCanUpdateList = false;
                                m_iLastDirection = 1;
                                var list = m_lCountryData.GetRange(index, Mathf.Min(COUNTRY_PAGE_SIZE, m_lCountryData.Count - index));
                                if (list != null)
                                {
                                    list.Reverse();
                                    // The top index moves to the page start before the build runs,
                                    // so a second drag starts from the new top.
                                    m_iCountryIndexTop = index;
                                    StartCoroutine(m_pAddItems = _AddItemsToList(false, list.ToArray()));
                                }
                                else
                                {
                                    m_bCanUpdateList = true;
                                }
                            }
                        }
                        if (pos.y < 0.0f)
                        {
                            // Rows remaining below the last page, capped at one page. For example,
                            // with 100 countries and m_iCountryIndex 70, 30 rows are added; at
                            // 100, none are added. After the full build in OnGetCountriesRank this
                            // is always 0.
                            var increase = Mathf.Min(COUNTRY_PAGE_SIZE, m_lCountryData.Count - m_iCountryIndex);
                            if (increase > 0)
                            {
                                m_bCanUpdateList = false;
                                m_iLastDirection = -1;
                                var list = m_lCountryData.GetRange(m_iCountryIndex, increase);
                                if (list != null)
                                {
                                    m_iCountryIndex += increase;
                                    StartCoroutine(m_pAddItems = _AddItemsToList(true, list.ToArray()));
                                }
                                else
                                {
                                    m_bCanUpdateList = true;
                                }
                            }
                        }
                    }
                }
            }
        }

    }

    /**
    * @brief Changes the screen to offline mode. Used when no connection is available and the user is not logged into Facebook
    */
    void SetOffLine()
    {
        // Closes the download and drag gates and switches to the offline container. The title
        // label is looked up by its child name "label title".
        m_eState = RankingWindowState.OFFLINE;
        m_bCanDownloadBot = false;
        m_bCanUpdateList = false;

        m_containerOnline.SetActive(false);
        m_containerOffLine.SetActive(true);

        var lLabel = m_containerOffLine.transform.FindInChildren("label title").GetComponent<UIOktLabel>();
        if (lLabel != null)
        {
            lLabel.useLokakiText = false;
            lLabel.text = Lokaki.GetText("MSG_ERROR_48");
        }
    }

    /**
     * @brief Changes the screen to an expired connection mode
     */
    void SetConnectionExpired()
    {
        // Shows the unavailable message in the offline container, but leaves m_eState unchanged,
        // so a later tab click can still try again.
        SetPlayerColumnNamesVisible(false);
        SetCountryColumnNamesVisible(false);
        m_bCanDownloadBot = false;
        m_bCanUpdateList = false;

        m_containerOnline.SetActive(false);
        m_containerOffLine.SetActive(true);

        var lLabel = m_containerOffLine.transform.FindInChildren("label title").GetComponent<UIOktLabel>();
        if (lLabel != null)
        {
            lLabel.useLokakiText = false;
            lLabel.text = Lokaki.GetText("HIGH_TOURNAMENT_UNAVAILABEL");
        }

    }

    /**
     * @brief Changes the screen to a not ranked message
     */
    void SetNotInRanking()
    {
        SetPlayerColumnNamesVisible(false);
        SetCountryColumnNamesVisible(false);
        m_bCanDownloadBot = false;
        m_bCanUpdateList = false;
        
        m_containerOnline.SetActive(false);
        m_containerOffLine.SetActive(true);
        
        // Unlike the other two message methods, this takes the first label found under the offline
        // container, not the one named "label title".
        var lLabel = m_containerOffLine.GetComponentInChildren<UIOktLabel>();
        if (lLabel != null)
        {
            lLabel.useLokakiText = false;
            lLabel.text = Lokaki.GetText("NOT_PARTICIPATING");
        }
        
    }

    /**
    * @brief Changes the screen to online mode
    */
    void SetOnline()
    {
        // Opens the gates that SetOffLine closed and swaps the containers back. m_eState is left
        // to the caller.
        m_bCanDownloadBot = true;
        m_bCanUpdateList = true;

        m_containerOffLine.SetActive(false);
        m_containerOnline.SetActive(true);
    }

    public void SetPlayerColumnNamesVisible(bool bVisible)
    {
        if (m_pPlayerColumnNames != null)
            m_pPlayerColumnNames.gameObject.SetActive(bVisible);
    }

    public void SetCountryColumnNamesVisible(bool bVisible)
    {
        if (m_pCountryColumnNames != null)
            m_pCountryColumnNames.gameObject.SetActive(bVisible);
    }

    /**
    * @brief Reset the items of the list
    */
    void CleanList()
    {
        if (m_scrollRanking != null)
        {
            // The scroll position is reset before the rows are despawned, so the next build starts
            // at the top. The transform lists used by the builders are read again from the grid
            // each time.
            m_scrollRanking.ResetPosition();
        }

        if(m_poolRankItems != null)
        {    
            m_poolRankItems.DespawnAll();
        }
    }

    /**
    * @brief Populates the ranking list
    * @param bDown True if should add at the end of list. False if should add at the beginning of the list.
    * @param vData The array of ranking data to be populated
    */
    IEnumerator _AddItemsToList(bool bDown, PlayerData[] vData)
    {
        // If another build is running, this waits one frame and then continues either way.
        if(isUpdatingList)
        {
            yield return null;
        }

        isUpdatingList = true;

        List<Transform> list = m_gridRanking.GetChildList();
        
        GameObject lastViewed = null;
        
        // Once the grid holds 40 or more rows, ten are recycled from the far end: appending
        // removes rows from the top, and prepending removes them from the bottom. This keeps the
        // grid near MAX_ITEMS.
        if (list.Count >= MAX_ITEMS)
        {
            for (int i = 0; i < ITEMS_PER_UPDATE; i++)
            {
                RankingDataView pItem = null;
                if (bDown)
                {
                    pItem = list[0].GetComponent<RankingDataView>();
                    list.RemoveAt(0);
                }
                else
                {                     
                    if(list.Count > 0)
                    {
                        // When prepending, this is the current top row. It stays the top because
                        // removal happens at the bottom, and the view is kept on it after the new
                        // rows go in above it.
                        lastViewed = list[0].gameObject;
                        pItem = list[list.Count - 1].GetComponent<RankingDataView>();
                        list.RemoveAt(list.Count - 1);
                    }
                }
                if (pItem != null)
                {
                    m_poolRankItems.Despawn(pItem.gameObject, true);
                }            
            }
        }
        else if (vData == null)
        {
            isUpdatingList = false;
            yield break;
        }
        
        for (int i = 0; i < vData.Length; i++)
        {        
            RankingDataView rankData = m_poolRankItems.Spawn<RankingDataView>();        
            AddItem(rankData, vData[i], list, bDown);
        }
        
        RepositionItems();
        
        // After an append, lastViewed is null, so the view does not move.
        CenterOnItem(lastViewed);

        m_scrollRanking.RestrictWithinBounds(true);
        yield return new WaitForEndOfFrame();

        isUpdatingList = false;
        // Drag paging is reopened only after a frame has passed, once the grid layout has settled.
        m_bCanUpdateList = true;
    }

    /// <summary>
    /// Builds the whole country list in a single pass, with row indices taken from array position,
    /// so the order of m_lCountryData sets both the sort order and the shown index. Existing rows
    /// are not removed here; callers clear the list first.
    /// </summary>
    IEnumerator _AddItemsToList_SemBugar(bool bDown, CountryData[] vData, bool bCenterOnFirst = false)
    {
        if (m_gridRanking == null) yield break;
        if (m_poolRankItems == null) yield break;
        if (m_scrollRanking == null) yield break;

        // The timing checker spreads spawning over several frames. Whenever it reports the frame
        // should end, the grid is repositioned and the coroutine yields.
        ClbTimingChecker pTimer = new ClbTimingChecker(ITEMS_PER_UPDATE);

        if (isUpdatingList)
        {
            yield return null;
        }
        
        isUpdatingList = true;
        Transform tParent = m_gridRanking.transform;

        RankingDataView pFirst = null;
        RankingDataView pLast = null;
        
        for (var i = 0; i < vData.Length; i++)
        {
            if (pTimer.MayEndFrame(true))
            {
                m_gridRanking.Reposition();
                yield return null;
            }

            CountryData pData = vData[i];
            RankingDataView pRankDataView = m_poolRankItems.Spawn<RankingDataView>();
            if (pRankDataView != null)
            {
                pRankDataView.SetIndex(i);
                pRankDataView.CountryData = pData;
                OktNGUITools.Reparent(tParent, pRankDataView.transform);
                if (pFirst == null)
                {
                    pFirst = pRankDataView;
                    m_iInitialHeight = pRankDataView.GetCountryView().GetComponent<UIWidget>().height;
                }

                pLast = pRankDataView;
            }
            else
            {
                // Spawning stops at the first null from the pool, leaving the rows built so far.
                break;
            }
        }

        // The first and last rows are shown at half the height of the first row: for example, 80
        // becomes 40, and an odd 81 also becomes 40 by integer division.
        if (pFirst != null)
        {
            var pWidget = pFirst.GetCountryView().GetComponent<UIWidget>();
            if (pWidget != null)
            {
                pWidget.height = m_iInitialHeight.Value / 2;;
            }
        }

        if (pLast != null)
        {
            var pWidget = pLast.GetCountryView().GetComponent<UIWidget>();
            if (pWidget != null)
            {
                pWidget.height = m_iInitialHeight.Value / 2;;
            }
        }

        m_gridRanking.Reposition();

       
        // The scroll view object is deactivated and reactivated so it is re-enabled after the
        // rebuild, and the position reset waits one frame after that.
        m_scrollRanking.gameObject.SetActive(false);
        m_scrollRanking.gameObject.SetActive(true);

        yield return null;

        m_scrollRanking.ResetPosition();

        isUpdatingList = false;
        m_bCanUpdateList = true;
    }

    /// <summary>
    /// Same paging build as the player version, with one addition: it can center on the top row
    /// recorded before recycling, instead of the last one.
    /// </summary>
    IEnumerator _AddItemsToList(bool bDown, CountryData[] vData, bool bCenterOnFirst = false)
    {
        if(isUpdatingList)
        {
            yield return null;
        }
        
        isUpdatingList = true;
        
        List<Transform> list = m_gridRanking.GetChildList();
        
        GameObject lastViewed = null;
        GameObject firstViewed = null;
        
        if (list.Count >= MAX_ITEMS)
        {
            for (int i = 0; i < ITEMS_PER_UPDATE; i++)
            {
                RankingDataView pItem = null;
                if (bDown)
                {
                    pItem = list[0].GetComponent<RankingDataView>();
                    list.RemoveAt(0);
                }
                else
                {                     
                    if(list.Count > 0)
                    {
                        // Recorded on the first recycle pass only. Removal happens at the bottom,
                        // so this and lastViewed point to the same top row.
                        if(firstViewed == null)
                        {
                            firstViewed = list[0].gameObject;
                        }

                        lastViewed = list[0].gameObject;
                        pItem = list[list.Count - 1].GetComponent<RankingDataView>();
                        list.RemoveAt(list.Count - 1);
                    }
                }
                if (pItem != null)
                {
                    m_poolRankItems.Despawn(pItem.gameObject, true);
                }            
            }
        }
        else if (vData == null)
        {
            isUpdatingList = false;
            yield break;
        }
        
        for (int i = 0; i < vData.Length; i++)
        {        
            RankingDataView rankData = m_poolRankItems.Spawn<RankingDataView>();        
            AddItem(rankData, vData[i], list, bDown);
        }
        
        RepositionItems();
        
        // Both targets stay null unless an upward page recycled rows. In that case, CenterOnItem
        // does nothing.
        if(bCenterOnFirst)
        {
            CenterOnItem(firstViewed);
        }
        else
        {
            CenterOnItem(lastViewed);
        }
        
        m_scrollRanking.RestrictWithinBounds(true);
        yield return new WaitForEndOfFrame();
        
        isUpdatingList = false;
        m_bCanUpdateList = true;
    }

    /**
     * @brief Fill the list internally, so the center will be on the right item and you will be able to scroll up and down
     */
    IEnumerator _FillList()
    {
        List<Transform> list = m_gridRanking.GetChildList();

        // Reads the first page from the helper's cache without consuming it and appends it after
        // any rows already in the grid. Rows already shown are skipped by player id.
        PlayerData[] vData = m_pHelper.GetFromCached(0, ITEMS_STEP, false);

        for (int i = 0; i < vData.Length; i++)
        {
            RankingDataView rankData = m_poolRankItems.Spawn<RankingDataView>();
            AddItem(rankData, vData[i], list);
        }

        if(list.Count > 0)
        {
            // The rows are reindexed from the first row's server rank, so the shown index matches
            // the rank: a first rank of 7 gives 7, 8, 9 and so on.
            int baseIndex = list[0].GetComponent<RankingDataView>().PlayerData.GetRank();
            for (int i = 0; i < list.Count; i++)
            {
                list[i].GetComponent<RankingDataView>().SetIndex(baseIndex + i );
            }
        }

        RepositionItems();

        yield return new WaitForEndOfFrame();
    }

    /**
     * @brief Centers in the selected player
     */
    IEnumerator _CenterOnPlayer()
    {
        List<Transform> list = m_gridRanking.GetChildList();

        // Every row whose id matches the local player starts a spring toward it, and the last
        // match wins.
        for (int i = 0; i < list.Count; i++)
        {
            RankingDataView rankDataView = list[i].GetComponent<RankingDataView>();
            if (rankDataView != null && rankDataView.PlayerData.GetId () == PlayerDataManager.Data.GetId())
            {
                CenterOnItem(rankDataView.gameObject);
            }
        }

        yield return new WaitForEndOfFrame();
        // The view is pulled back within its bounds one frame after centering starts, so the
        // spring cannot leave it overscrolled.
        m_scrollRanking.RestrictWithinBounds(true);

    }

    /**
    * @brief Centers in an item of the list
    */
    void CenterOnItem(GameObject pObj)
    {
        if (pObj != null)
        {
            UIScrollView pScrollVisualizer = m_scrollRanking;
            
            // Moving the panel by the negative of the item's local position brings the item to the
            // panel origin. An axis that cannot scroll keeps its current panel position.
            var localPos = -m_scrollRanking.panel.cachedTransform.InverseTransformPoint(pObj.transform.position);

            if (!pScrollVisualizer.canMoveHorizontally) localPos.x = m_scrollRanking.panel.cachedTransform.localPosition.x;
            if (!pScrollVisualizer.canMoveVertically) localPos.y = m_scrollRanking.panel.cachedTransform.localPosition.y;

            // The target is lowered by two fifths of a cell height; for example, with a cell
            // height of 100, the item rests 40 units off the panel origin.
            localPos.y -= 2.0f * m_gridRanking.cellHeight / 5.0f;

            SpringPanel.Begin(m_scrollRanking.panel.cachedGameObject, localPos, 30.0f);
        }
    }

    /**
    * @brief Reposition the grid and ranking items inside the parent
    */
    void RepositionItems()
    {
        // Clearing momentum stops a drag that is still in progress from carrying on into the
        // rebuilt layout and starting another page load.
        m_scrollRanking.currentMomentum = Vector3.zero;
        m_scrollRanking.BroadcastMessage("ParentHasChanged"); // This was made to fix the focal point.
        m_gridRanking.Reposition();
    }

    protected override void OnDestroy()
    {
        // The rows are despawned before the pool itself is cleared, so no pooled row stays
        // parented to the grid.
        CleanList();
        if (m_poolRankItems != null)
        {
            m_poolRankItems.Clear(false);
        }
        
        base.OnDestroy();
    }

    /// <summary>
    /// Calls to this method are dropped unless the DEBUG symbol is defined; the body is empty
    /// either way.
    /// </summary>
    [System.Diagnostics.Conditional("DEBUG")]
    private void Log(string sMsg)
    {
    }

}
