/*
 * Builds the shared persistence services once, links them to each other, and hands them to the
 * data and game-mode managers. Constructing the first instance stores it as the static instance
 * and runs InitInjectionObjects; later constructions leave that instance in place. The SQLite data
 * manager and the game model factory each get a reference to the other plus the DES encryption
 * utility, and the model factory utility gets the data manager. InjectDependency reads these
 * objects through GetInstance, so it has to run after that setup. Quit and preload-download events
 * disconnect the data manager.
 */
using Solmevio.Common;

using Solmevio.Patterns;

public class ServiceLocator : SingletonClass<ServiceLocator> {
    public ServiceLocator()
    {
        ResolveSingleton();
    }

    /// <summary>
    /// Drops the static instance so the next constructed ServiceLocator registers itself and builds
    /// a new set of services; handlers that the previous instance added to TriggerManager stay
    /// subscribed.
    /// </summary>
    public static void ClearInstance()
    {
        m_pInstance = null;
    }

    /// <summary>
    /// Only the first instance to get here runs Init; if an instance already exists, this object is
    /// never registered and its service fields stay null.
    /// </summary>
    public void ResolveSingleton()
    {
        if (m_pInstance == null)
        {
            m_pInstance = this;
            Init();
        }
    }

    public void InitInjectionObjects()
    {
        // Analytics starts before any persistence object is created.
        AnalyticsManager.GetInstance().Start();
        // The data manager and the model factory point at each other, so both are created before
        // either is linked. The casts reach fields that the interface types do not expose.
        m_pDataManager = new SqliteDataManager();
        m_pEncryptionUtility = new DESEncryptionUtility();
        m_pModelFactory = new GameModelFactory();
        m_pModelFactoryUtility = new ModelFactoryUtility();

        (m_pDataManager as SqliteDataManager).m_pEncryptionProvider = m_pEncryptionUtility;
        (m_pDataManager as SqliteDataManager).m_pModelFactory = m_pModelFactory;
 
        (m_pModelFactory as GameModelFactory).m_pDataManager = m_pDataManager;
        (m_pModelFactory as GameModelFactory).m_pEncryptionProvider = m_pEncryptionUtility;
        m_pModelFactoryUtility.m_pDataManager = m_pDataManager;

        TriggerManager.OnApplicationQuit += OnApplicationQuit;
        // When a preload download starts, OnApplicationQuit runs first and OnPreLoadDownloadStart
        // second, in subscription order, so Disconnect is reached twice for that event.
        TriggerManager.OnPreLoadDownloadStart += OnApplicationQuit;
        TriggerManager.OnPreLoadDownloadStart += OnPreLoadDownloadStart;
    }

    public void OnPreLoadDownloadStart(TriggerManager.EVENT eEvent, params object[] vParameters)
    {
        if (m_pDataManager != null)
        {
            m_pDataManager.Disconnect();
        }
    }

    public void OnApplicationQuit(TriggerManager.EVENT eEvent, params object[] vParameters)
    {
        m_pDataManager.Disconnect();
    }

    public void UnloadInjectionObjects()
    {
        m_pDataManager.Disconnect();
    }

    /// <summary>
    /// A manager whose GetInstance returns null is skipped. The order matters: PlayerDataManager is
    /// given the GameDataStorageManager, and both mode managers are given PlayerDataManager, so
    /// each of those is set up before a later manager receives it. Each OnInject runs only after
    /// all of that manager's fields are assigned.
    /// </summary>
    public static void InjectDependency()
    {
        GameDataStorageManager pDataStorageManager = GameDataStorageManager.GetInstance();
        if (pDataStorageManager != null)
        {
            pDataStorageManager.m_pDataManager = GetInstance().GetDataManager();
            pDataStorageManager.m_pModelFactoryUtility = GetInstance().GetModelFactoryUtility();
            pDataStorageManager.m_pEncryptionProvider = GetInstance().GetEncryptionUtility();

            pDataStorageManager.OnInject();
        }

        PlayerDataManager playerDataManager = PlayerDataManager.GetInstance();
        if (playerDataManager != null)
        {
            playerDataManager.m_pDataManager = GetInstance().GetDataManager();
            playerDataManager.m_pModelFactoryUtility = GetInstance().GetModelFactoryUtility();
            playerDataManager.m_pEncryptionProvider = GetInstance().GetEncryptionUtility();
            playerDataManager.m_pDataStorageManager = GameDataStorageManager.GetInstance();

            playerDataManager.OnInject();
        }

        SinglePlayerModeManager pSinglePlayerModeManager = SinglePlayerModeManager.GetInstance();
        if (pSinglePlayerModeManager != null)
        {
            pSinglePlayerModeManager.m_pModelFactoryUtility = GetInstance().GetModelFactoryUtility();
            pSinglePlayerModeManager.m_pPlayerDataManager = PlayerDataManager.GetInstance();
            pSinglePlayerModeManager.m_pDataStorageManager = GameDataStorageManager.GetInstance();
            pSinglePlayerModeManager.OnInject();
        }

        MultiplayerManager miltiplayerManager = MultiplayerManager.GetInstance();
        if (miltiplayerManager != null)
        {
            miltiplayerManager.m_pModelFactoryUtility = GetInstance().GetModelFactoryUtility();
            miltiplayerManager.m_pPlayerDataManager = PlayerDataManager.GetInstance();
            miltiplayerManager.OnInject();
        }
    }

    public Solmevio.Persistency.IOktDataManager GetDataManager()
    {
        return m_pDataManager;
    }

    public Solmevio.Persistency.IOktModelFactory GetModelFactory()
    {
        return m_pModelFactory;
    }

    public ModelFactoryUtility GetModelFactoryUtility()
    {
        return m_pModelFactoryUtility;
    }

    public Solmevio.Crypto.IEncryption GetEncryptionUtility()
    {
        return m_pEncryptionUtility;
    }

    /// <summary>
    /// Runs once for the registered instance, through ResolveSingleton.
    /// </summary>
    private void Init()
    {
        InitInjectionObjects();
    }

    private Solmevio.Persistency.IOktDataManager m_pDataManager;
    private ModelFactoryUtility m_pModelFactoryUtility;
    private Solmevio.Persistency.IOktModelFactory m_pModelFactory;
    private Solmevio.Crypto.IEncryption m_pEncryptionUtility;
}
