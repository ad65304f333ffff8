/*
 * Provides a reusable pooled dialog with a title, a description, and confirm and cancel buttons.
 * Instances come from one static pool, built lazily from a Resources prefab. Static helpers spawn
 * an instance, fill it through the Set and Show methods, and open it. A click records an
 * INPUT_TYPE and closes the popup; OnSleep later runs the callback for that input, then the
 * general close callback, resets the fields and despawns the object back to the pool. Each
 * callback is nulled after it runs, so a reused instance keeps none from its last use.
 */
using UnityEngine;
using System.Collections;
using System;
using Solmevio.Localization;
using Solmevio.Spawnpool;

public class GenericPopup : QuizBasePopup
{
    /// <summary>
    /// Records which control ended the popup. It is None until a click, and OnSleep uses it to pick
    /// which callback to run.
    /// </summary>
    public enum INPUT_TYPE
    {
        None,
        Closed,
        Confirmed,
        Canceled,
        ThirdOption
    }
    private const string RESOURCE_PATH = "Prefabs/Popup/GenericPopup";
    /// <summary>
    /// Shared pool for every GenericPopup; it stays null until first requested, and again after
    /// Clear.
    /// </summary>
    private static ManagedSpawnPool m_GenericPopupPool = null;

    [SerializeField]
    protected Transform m_tContainer = null;
    [SerializeField]
    protected UILabel m_labelTitle = null;
    [SerializeField]
    protected UILabel m_labelDescription = null;
    [SerializeField]
    protected UIOktButton m_buttonConfirm = null;
    [SerializeField]
    protected UIOktButton m_buttonCancel = null;
    [SerializeField]
    protected UIGrid m_gridButtons = null;

    protected Action m_delOnClickClose = null;
    protected Action m_delOnClickConfirm = null;
    protected Action m_delOnClickCancel = null;
    protected Action m_delOnClose = null;
    protected Action m_delOnThirdOption = null;
    /// <summary>
    /// Optional shadow color override. Null makes GetShadowColor fall back to the base color, and
    /// OnSleep clears it after each use.
    /// </summary>
    protected Color? m_cShadowColor = null;
    protected bool m_bDidStart = false;
    protected object m_Data = null;
    protected INPUT_TYPE m_inputType = INPUT_TYPE.None;

    /// <summary>
    /// View size captured on the first Awake only; being nullable keeps a later Awake from
    /// overwriting it.
    /// </summary>
    protected Vector3? m_vDefaultSize = null;

    /// <summary>
    /// Set on the first load attempt. A missing or invalid prefab is therefore reported once, and
    /// later calls return null without retrying until Clear resets the flag.
    /// </summary>
    private static bool m_bAlreadyLoaded = false;
    public static ManagedSpawnPool GetGenericPopupPool()
    {
        // Loads the prefab and builds a persistent pool on the first call; later calls return the
        // cached pool.
        if (m_GenericPopupPool == null && (m_bAlreadyLoaded == false))
        {
            m_bAlreadyLoaded = true;
            String sPath = RESOURCE_PATH;
            GameObject prefab = Resources.Load(sPath, typeof(GameObject)) as GameObject;
            if (prefab == null)
            {
                Debug.LogError("Couldn't find \"" + sPath + "\"! Make sure you have created that prefab correctly!");
                return null;
            }
            if (prefab.GetComponent<GenericPopup>() == null)
            {
                Debug.LogError("Couldn't find GenericPopup Component in this prefab!", prefab);
                return null;
            }
            m_GenericPopupPool = SpawnPool.Create<ManagedSpawnPool>(prefab, prefab.name + "Pool");
            m_GenericPopupPool.m_Persistent = true;
        }
        return m_GenericPopupPool;
    }
    /// <summary>
    /// Empties the pool and resets the load flag, so the next GetGenericPopupPool call loads the
    /// prefab again.
    /// </summary>
    public static void Clear()
    {
        if (m_GenericPopupPool)
        {
            m_GenericPopupPool.Clear(false);
        }
        m_GenericPopupPool = null;
        m_bAlreadyLoaded = false;
    }
    public static GenericPopup Spawn()
    {
        GenericPopup pPopup = GetGenericPopupPool().Spawn<GenericPopup>();
        // Scale is forced to one on each spawn, so an instance starts at full size whatever scale
        // it was left with.
        pPopup.transform.localScale = Vector3.one;
        return pPopup;
    }

    public static GenericPopup SpawnForQueue(UIPopupManager.DelegateCommand delegateOnCall, int? iPriority = null)
    {
        GenericPopup popup = GenericPopup.Spawn();
        // While the popup manager is busy, the new popup is deactivated so it stays hidden while
        // it waits in the queue.
        if (!UIPopupManager.GetInstance().IsFreePopup())
        {
            popup.gameObject.SetActive(false);
        }

        // With no priority given, the Queue overload without a priority is used.
        if (iPriority.HasValue)
        {
            popup.Queue(delegateOnCall, iPriority.Value);
        }
        else
        {
            popup.Queue(delegateOnCall);
        }

        return popup;
    }

    protected override void Awake()
    {
        base.Awake();
        if (m_vDefaultSize == null)
        {
            m_vDefaultSize = GetPanel().GetViewSize();
        }
        if (m_buttonConfirm != null)
        {
            // Click handlers are added once per Awake. Pooled reuse keeps them, and the delegate
            // fields supply the behavior for each use.
            m_buttonConfirm.onClick.Add(new EventDelegate(OnClickConfirm));
        }
        if (m_buttonCancel != null)
        {
            m_buttonCancel.onClick.Add(new EventDelegate(OnClickCancel));
        }
    }
    protected override void Reset()
    {
        base.Reset();
        // Reset returns the popup to an empty state: no title or description, both buttons hidden
        // with their callbacks dropped, close button visible, and no data.
        m_inputType = INPUT_TYPE.None;
        SetPosition(Vector3.zero);
        SetTitle(String.Empty);
        SetDescription(String.Empty);
        SetLabelConfirm(String.Empty, null);
        SetLabelCancel(String.Empty, null);
        SetCloseButtonVisible(true);
        SetClickCloseDelegate(null);
        SetOnCloseDelegate(null);
        SetData(null);
    }

    protected override void DoShowAnimation()
    {
        if (m_gridButtons != null)
        {
            // Button layout is handed to the scheduler rather than run inline; then the show
            // animation starts.
            Solmevio.Utils.Scheduler.Execute(new Action(RepositionButton), null);
        }
        DoShowAnimationPattern1();
    }
    protected override void OnSleep()
    {
        // Only the callback for the recorded input runs, and a Closed or None input runs none of
        // these three. After ReadyYesCancel, for example, a background close reaches the cancel
        // action only through m_delOnClickClose.
        if (m_inputType == INPUT_TYPE.Confirmed)
        {
            if (m_delOnClickConfirm != null)
            {
                m_delOnClickConfirm();
                m_delOnClickConfirm = null;
            }
        }
        else if (m_inputType == INPUT_TYPE.Canceled)
        {
            if (m_delOnClickCancel != null)
            {
                m_delOnClickCancel();
                m_delOnClickCancel = null;
            }
        }
        else if (m_inputType == INPUT_TYPE.ThirdOption)
        {
            if (m_delOnThirdOption != null)
            {
                m_delOnThirdOption();
                m_delOnThirdOption = null;
            }
        }
        // The general close callback runs on every sleep, after the callback for the input,
        // whatever that input was.
        if (m_delOnClose != null)
        {
            m_delOnClose();
            m_delOnClose = null;
        }
        base.OnSleep();
        // Modal and shadow settings go back to their defaults, and Reset clears the texts and
        // delegates before the object returns to the pool. This must come after the callbacks
        // above, because Reset would null them before they run.
        m_bModal = true;
        m_cShadowColor = null;
        Reset();
        if (GetGenericPopupPool() != null)
        {
            GetGenericPopupPool().Despawn(gameObject);
        }
    }

    public override Color GetShadowColor()
    {
        if (m_cShadowColor.HasValue)
        {
            return m_cShadowColor.Value;
        }
        return base.GetShadowColor();
    }
    protected void OnClickConfirm()
    {
        m_inputType = INPUT_TYPE.Confirmed;
        Close();
        // The sound plays after Close; the confirm callback itself waits until OnSleep.
        OktAudioList.Play("click-positive1", 0);
    }
    protected void OnClickCancel()
    {
        m_inputType = INPUT_TYPE.Canceled;
        Close();
        OktAudioList.Play("click-negative3", 0);
    }
    protected override void OnClickCloseButton()
    {
        m_inputType = INPUT_TYPE.Closed;
        // The input type is set before the base handler, so OnSleep sees Closed. The close
        // delegate runs once and is then cleared.
        base.OnClickCloseButton();
        if (m_delOnClickClose != null)
        {
            m_delOnClickClose();
            m_delOnClickClose = null;
        }
    }
    protected void OnClickThirdOptionButton()
    {
        m_inputType = INPUT_TYPE.ThirdOption;
        Close();
        if (m_delOnThirdOption != null)
        {
            // Whichever of this block and OnSleep reaches the third-option delegate first runs it
            // and nulls it, so it fires once.
            m_delOnThirdOption();
            m_delOnThirdOption = null;
        }
    }

    public void SetSize(Vector3 vSize)
    {
    }
    public void AutoResize()
    {
    }
    protected bool _AutoResize()
    {
        return false;
    }
    protected void RepositionButton()
    {
        if (m_buttonConfirm != null)
        {
            UIWidget sprite = m_buttonConfirm.GetComponent<UIWidget>();
            if (sprite != null)
            {
                // The cell width is the confirm button's widget width plus 10%; a 200 px button
                // gives 220 px cells.
                m_gridButtons.cellWidth = sprite.width * 1.1f;//add 10% of size
            }
        }
        m_gridButtons.Reposition();
    }

    public void SetPosition(Vector3 vPos)
    {
        if (m_tContainer != null)
        {
            m_tContainer.localPosition = vPos;
        }
    }
    public void SetTitle(string sText)
    {
        if (m_labelTitle == null)
        {
            return;
        }
        // Only an exact empty string hides the label; any other value shows the label with that
        // text.
        if (sText == String.Empty)
        {
            m_labelTitle.gameObject.SetActive(false);
        }
        else
        {
            m_labelTitle.gameObject.SetActive(true);
            m_labelTitle.text = sText;
        }
    }
    public void SetDescription(string sText)
    {
        if (m_labelDescription == null)
        {
            return;
        }
        if (sText == String.Empty)
        {
            m_labelDescription.gameObject.SetActive(false);
        }
        else
        {
            m_labelDescription.gameObject.SetActive(true);
            m_labelDescription.text = sText;
        }
    }
    public void SetLabelConfirm(string sText, Action delConfirm = null)
    {
        if (m_buttonConfirm == null)
        {
            return;
        }
        // Null or empty text hides the button and drops its callback, so a callback passed without
        // a label never runs.
        if (String.IsNullOrEmpty(sText) == true)
        {
            m_buttonConfirm.gameObject.SetActive(false);
            m_delOnClickConfirm = null;
        }
        else
        {
            m_buttonConfirm.gameObject.SetActive(true);
            m_buttonConfirm.text = sText;
            m_delOnClickConfirm = delConfirm;
        }
    }
    public void SetLabelCancel(string sText, Action delCancel = null)
    {
        if (m_buttonCancel == null)
        {
            return;
        }
        if (String.IsNullOrEmpty(sText) == true)
        {
            m_buttonCancel.gameObject.SetActive(false);
            m_delOnClickCancel = null;
        }
        else
        {
            m_buttonCancel.gameObject.SetActive(true);
            m_buttonCancel.text = sText;
            m_delOnClickCancel = delCancel;
        }
    }

    public void SetClickCloseDelegate(Action delClose = null)
    {
        m_delOnClickClose = delClose;
    }
    public void SetOnCloseDelegate(Action delClose = null)
    {
        m_delOnClose = delClose;
    }
    public void SetData(object data)
    {
        m_Data = data;
    }
    public void SetShadowColor(Color cColor)
    {
        m_cShadowColor = cColor;
    }
    public INPUT_TYPE GetInputType()
    {
        return m_inputType;
    }
    public object GetData()
    {
        return m_Data;
    }

    /// <summary>
    /// Each static helper spawns from the pool, then configures and opens the popup only if the
    /// spawn returned an instance.
    /// </summary>
    public static GenericPopup SpawnConfirm(string sTitle, string sDescription, string sConfirm = null)
    {
        GenericPopup pPopup = GenericPopup.Spawn();
        if (pPopup != null)
        {
            pPopup.ShowConfirm(sTitle, sDescription, sConfirm);
        }
        return pPopup;
    }
    public static GenericPopup SpawnYesCancel(string sTitle, string sDescription, string sConfirm = null, string sCancel = null, Action delConfirm = null, Action delCancel = null)
    {
        GenericPopup pPopup = GenericPopup.Spawn();
        if (pPopup != null)
        {
            pPopup.ShowYesCancel(sTitle, sDescription, sConfirm, sCancel, delConfirm, delCancel);
        }
        return pPopup;
    }
    public void ShowConfirm(string sTitle, string sDescription, string sConfirm = null)
    {
        SetTitle(sTitle);
        SetDescription(sDescription);
        if (string.IsNullOrEmpty(sConfirm))
        {
            // An empty confirm label falls back to the localized OK string.
            sConfirm = Lokaki.GetText((int)GeneralDefine.eGeneralString.Ok);
        }
        SetLabelConfirm(sConfirm);
        // Passing null hides the cancel button, which leaves a dialog with a single button.
        SetLabelCancel(null);
        Open();
    }
    public void ShowYesCancel(string sTitle, string sDescription, string sConfirm = null, string sCancel = null, Action delConfirm = null, Action delCancel = null)
    {
        ReadyYesCancel(sTitle, sDescription, sConfirm, sCancel, delConfirm, delCancel);
        Open();
    }
    /// <summary>
    /// Fills the labels and callbacks without calling Open; ShowYesCancel is this method followed
    /// by Open. Empty labels fall back to the localized OK and Cancel strings.
    /// </summary>
    public void ReadyYesCancel(string sTitle, string sDescription, string sConfirm = null, string sCancel = null, Action delConfirm = null, Action delCancel = null)
    {
        SetTitle(sTitle);
        SetDescription(sDescription);
        if (string.IsNullOrEmpty(sConfirm))
        {
            sConfirm = Lokaki.GetText((int)GeneralDefine.eGeneralString.Ok);
        }
        if (string.IsNullOrEmpty(sCancel))
        {
            sCancel = Lokaki.GetText((int)GeneralDefine.eGeneralString.Cancel);
        }
        SetLabelConfirm(sConfirm, delConfirm);
        SetLabelCancel(sCancel, delCancel);
        if (delCancel != null)
        {
            SetClickCloseDelegate(delCancel);//Make touching background the same as clicking cancel
        }
    }
}
