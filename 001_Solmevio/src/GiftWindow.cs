/*
 * Shows the player's pending Facebook gift messages as a list and lets them send energy to
 * friends, with a cooldown between sends. On wake the window checks that it is online and logged
 * in to Facebook. When it is, the cooldown timer starts and AfterWake fills the list from
 * MessageDataManager, skipping accepted messages and keeping one view per sender and category.
 * While awake it listens for new messages, which are appended unless their id is already shown,
 * and for accepted-energy events, which consume and delete the matching request. Update polls the
 * cooldown through m_pTimerCooldown until UpdateCooldown sets it to null.
 */
using Solmevio.Collections;
using Solmevio.Localization;
using Solmevio.Social.Facebook;
using Solmevio.Spawnpool;
using Solmevio.Trigger;
using System;
using System.Collections.Generic;
using UnityEngine;

public class GiftWindow : UIWindow
{

	[SerializeField,NoLokalize]
	protected UILabel m_labelNoFriends;

    [SerializeField, NoLokalize]
    protected UILabel m_labelCooldown;

    [SerializeField, NoLokalize]
    protected UIScrollView m_scrollFriends;

	[SerializeField,NoLokalize]
	protected UIGrid m_gridFriends;

	[SerializeField,NoLokalize]
	protected SpawnPool m_poolMessageDataView;

    [SerializeField, NoLokalize]
    protected UIOktButton m_buttonSendEnergy;

    protected Transform m_tTitle;
    /// <summary>
    /// Views currently shown; used to skip duplicates by sender and category, or by id. ClearList
    /// empties it together with the pool.
    /// </summary>
    protected readonly List<MessageDataView> m_lMessageDataView = new List<MessageDataView>();
    /// <summary>
    /// Non-null only while the cooldown may still be running: Update polls it and UpdateCooldown
    /// sets it to null once no time remains.
    /// </summary>
    protected ClbTimingChecker m_pTimerCooldown;
    /// <summary>
    /// Read on wake and again on each message click; while true, LoadFriends disables the buttons
    /// on energy-sent messages.
    /// </summary>
    private bool m_bIsLifeFull;

    protected void Start()
	{
        if (m_labelCooldown != null)
        {
            float fCooldownSeconds = GameManager.GetSettings().GetGiftCooldown();
            // Fills the label with the configured cooldown length in place of the <Time> token.
            string sCoolDown = Lokaki.GetText(260).Replace("<Time>", QuizUtility.ToDateFormatFloat(fCooldownSeconds));
            m_labelCooldown.text = sCoolDown;
        }
    }

    protected override void Update()
    {
        base.Update();
        // Calls UpdateCooldown whenever MayEndFrame reports true; a null timer stops this polling.
        if (m_pTimerCooldown != null && m_pTimerCooldown.MayEndFrame())
        {
            UpdateCooldown();
        }
    }

    protected override void OnWake()
    {
        base.OnWake();

        // Read before AfterWake loads the list, because LoadFriends uses it for the button states.
        m_bIsLifeFull = PlayerDataManager.Data.IsEnergyFull();

        // When unavailable, sending is disabled, text 230 is shown and no cooldown timer exists.
        if (!IsAvailable())
        {
            if (m_buttonSendEnergy != null)
            {
                m_buttonSendEnergy.isEnabled = false;
            }

            if (m_labelNoFriends != null)
            {
                m_labelNoFriends.gameObject.SetActive(true);
                m_labelNoFriends.text = Lokaki.GetText(230);
            }

            m_pTimerCooldown = null;
        }
        else
        {
            if (m_labelNoFriends != null)
            {
                m_labelNoFriends.gameObject.SetActive(false);
            }

            if (m_buttonSendEnergy != null)
            {
                m_buttonSendEnergy.isEnabled = true;
            }

            // UpdateCooldown runs immediately, so the button and label are correct before the
            // first poll.
            m_pTimerCooldown = new ClbTimingChecker(30);
            m_pTimerCooldown.SetDelayRate(1);

            UpdateCooldown();
        }
        // Removed in OnSleep, so each wake registers it once.
        OktTriggerManager.AddEvent(TriggerManager.EVENT.OnFacebookEnergyAccepted.ToString(), OnFacebookEnergyAccepted);
    }

    protected override void AfterWake()
    {
        base.AfterWake();

        // The list loads only when available, but the message listener is always added; OnSleep
        // removes it.
        if (IsAvailable())
        {
            LoadFriends();
        }
        TriggerManager.OnMessageDataReceived += OnMessageDataReceived;
    }

    protected override void OnClose()
    {
        base.OnClose();

    }

    protected override void OnSleep()
    {
        base.OnSleep();
        ClearList();
        TriggerManager.OnMessageDataReceived -= OnMessageDataReceived;
        OktTriggerManager.RemoveEvent(this);
    }

    #region Buttons events

    public void OnClickSendEnergy()
    {
        OktAudioList.Play("click-positive1");
        // When Facebook is logged out, the click only plays the sound.
        if (OktDirect.Facebook.IsLogged())
        {
            string [] to= null;
            ZendaLia pFBConnect = OktDirect.Facebook;
            // Every "name" in text 235 is replaced with the player's name. The recipient array is
            // null and OnRequestSent handles the result.
            pFBConnect.GetRequestModule().SendRequest(Solmevio.Types.OktFBRequestType.Sent, Lokaki.GetText(235).Replace("name", PlayerDataManager.Data.Name), "YOUR_FACEBOOK_GIFT_APP_ID", to, OnRequestSent);
        }
    }

    private void OnRequestSent(string request, string[] to)
    {
        if (string.IsNullOrEmpty(request))
        {
            // User canceled the dialog if request is null or empty
            return;
        }
        else
        {
            // User clicked the Submit button if request is not null or empty
            if (to != null && to.Length > 0)
            {
                // Reports the recipient count, for example 3 when sent to three friends, then
                // restarts the cooldown.
                TriggerManager.GetInstance().TriggerOnFacebookSendEnergy(to.Length);
                OnSendGift();
            }
        }
    }

    public void OnClickMessageView(MessageDataView pMessageDataView)
    {
        if (pMessageDataView != null)
        {
            m_bIsLifeFull = PlayerDataManager.Data.IsEnergyFull();
            // && binds tighter than ||, so an energy-sent message is consumed only while energy is
            // not full, and a request-energy message is consumed regardless of energy.
            if (!m_bIsLifeFull && pMessageDataView.GetMessageData().GetData().category == MESSAGE_CATEGORY.ENERGY_SENT || pMessageDataView.GetMessageData().GetData().category == MESSAGE_CATEGORY.REQUEST_ENERGY)
            {
                OktAudioList.Play("reward-collect");
                pMessageDataView.RequestConsume();
            }else{
                // Any other click disables the message's button without consuming it.
                pMessageDataView.SetButtonEnabled(false);
            }
        }
    }
    #endregion Buttons events

    public void LoadFriends()
    {
        ClearList();
        MessageData[] vMessageData;
        // A null manager list becomes an empty array, which shows the empty state.
        if (MessageDataManager.GetInstance().GetMessageDataList() != null)
        {
            vMessageData = FilterMessageData(MessageDataManager.GetInstance().GetMessageDataList());
        }
        else
        {
            vMessageData = new MessageData[0];
        }

        LoadFriends(vMessageData);
    }

    protected MessageData[] FilterMessageData(List<MessageData> lMessageData)
    {
        // Skips nulls and accepted messages; the capacity avoids regrowing the list.
        List<MessageData> lData = new List<MessageData>(lMessageData.Count);
        for (int a = 0; a < lMessageData.Count; a++)
        {
            var pData = lMessageData[a];
            if (pData != null)
            {
                MESSAGE_CATEGORY eMessageCategory = pData.GetCategory();
                MESSAGE_STATE eMessage_State = pData.GetState();
                // Only messages that have not been accepted (unread or read) are listed. The category
                // is read but does not affect the filter.
                if (eMessage_State != MESSAGE_STATE.ACCEPTED)
                {
                    lData.Add(pData);
                }
            }
        }

        return lData.ToArray();
    }

    public void ClearList()
    {
        if (m_poolMessageDataView != null)
        {
            m_poolMessageDataView.DespawnAll();
        }
        if (m_scrollFriends != null)
        {
            m_scrollFriends.gameObject.SetActive(false);
        }
        m_lMessageDataView.Clear();
    }

    public void LoadFriends(MessageData[] vMessageData)
    {
        if (m_scrollFriends == null)
        {
            return;
        }
        if (m_gridFriends == null)
        {
            return;
        }

        m_scrollFriends.gameObject.SetActive(true);
        m_scrollFriends.ResetPosition();

        // Parsed as null || (empty && no views). A null array always shows the label, while an
        // empty array shows it only when nothing is listed yet, so an empty append keeps the
        // current list.
        if (vMessageData == null || vMessageData.Length <= 0 && m_lMessageDataView.Count == 0)
        {
            if (m_labelNoFriends != null)
            {
                m_labelNoFriends.text = Lokaki.GetText(233);
                m_labelNoFriends.gameObject.SetActive(true);
            }
        }
        else
        {
            if (m_labelNoFriends != null)
            {
                m_labelNoFriends.gameObject.SetActive(false);
            }
            SpawnPool pSpawnPool = m_poolMessageDataView;
            if (pSpawnPool != null)
            {
                for (int a = 0; a < vMessageData.Length; a++)
                {
                    var data = vMessageData[a];
                    // If there is another MessageData with the same senderID and same message category do nothing.
                    var temmageData = GetMessageData(data.GetSenderID(), data.GetCategory()); ;
                    if (temmageData != null)
                    {
                        continue;
                    }

                    MessageDataView pMessageDataView = pSpawnPool.Spawn<MessageDataView>();
                    if (pMessageDataView != null)
                    {
                        pMessageDataView.SetMessageData(data);
                        pMessageDataView.transform.localScale = Vector3.one;
                        m_gridFriends.AddChild(pMessageDataView.transform);
                        NGUITools.MarkParentAsChanged(pMessageDataView.gameObject);
                        pMessageDataView.gameObject.SetActive(true);
                        m_lMessageDataView.Add(pMessageDataView);
                        // Each message is marked read once it gets a view.
                        data.Read();
                        // Energy-sent buttons are disabled while energy is full.
                        if (pMessageDataView.GetMessageData().GetData().category == MESSAGE_CATEGORY.ENERGY_SENT)
                        {
                            pMessageDataView.SetButtonEnabled(!m_bIsLifeFull);
                        }
                    }
                }

                m_gridFriends.Reposition();
            }
        }

        m_scrollFriends.ResetPosition();
    }

    protected bool IsAvailable()
    {
        bool bAvailable = false;

        // Facebook login is checked only when online; offline always counts as unavailable.
        if (GameManager.GetInstance().IsOnline())
        {
            bAvailable = OktDirect.Facebook.IsLogged();
        }

        return bAvailable;
    }

    protected void UpdateCooldown()
    {
        // While time remains, the button is disabled and the label counts down. At zero, the timer
        // is set to null and the button is enabled again.
        float fCooldown = QuizUtility.GetRemainingCooldownGift();

        if (fCooldown > 0)
        {
            if (m_buttonSendEnergy != null)
            {
                m_buttonSendEnergy.isEnabled = false;
            }
            if (m_labelCooldown != null)
            {
                m_labelCooldown.text = Lokaki.GetText(234).Replace("<RemainingTime>", QuizUtility.ToDateFormatFloat(fCooldown));
            }
        }else{
            m_pTimerCooldown = null;
            if (m_buttonSendEnergy != null)
            {
                m_buttonSendEnergy.isEnabled = true;
            }
        }
    }

    protected void OnMessageDataReceived(TriggerManager.EVENT eEvent, params object[] parameters)
    {
        List<MessageData> messageDataList = null;
        // Data whose first parameter is not a List<MessageData> is ignored.
        if (parameters[0] is List<MessageData>)
        {
            messageDataList = (List<MessageData>)parameters[0];
        }
        if (messageDataList != null)
        {
            List<MessageData> newMessageDataList = new List<MessageData>();
            for(int i = 0; i < messageDataList.Count; i++)
            {
                var pMessageData = messageDataList[i];
                bool bAddNew = true;
                // Compares each incoming message id against every shown view, so messages already
                // listed are not added again.
                for (int j = 0; j < m_lMessageDataView.Count ; j++)
                {
                    if (pMessageData.GetId() == m_lMessageDataView[j].GetMessageData().GetId())
                    {
                        bAddNew = false;
                        break;
                    }
                }
                if(bAddNew == true)
                {
                    newMessageDataList.Add(pMessageData);
                }
            }
            if(newMessageDataList.Count > 0)
            {
                // Appends only the new messages without clearing the list; these are still
                // deduplicated by sender and category, but not filtered by state.
                LoadFriends(newMessageDataList.ToArray());
            }
        }
    }

    public void OnSendGift()
    {
        // Records the send time in UTC, then restarts polling so the countdown appears at once.
        QuizGameSaver.SetGiftCooldownDate(DateTime.UtcNow);
        m_pTimerCooldown = new ClbTimingChecker(30);
        m_pTimerCooldown.SetDelayRate(1);

        UpdateCooldown();
    }

    protected MessageData GetMessageData(string sSenderID, MESSAGE_CATEGORY eMessageCategory)
    {
        // Returns the first shown message with the same category and sender, or null if there is
        // none.
        MessageData pTemp = null;

        for (int i = 0; i < m_lMessageDataView.Count; i++)
        {
            MessageDataView pView = m_lMessageDataView[i];
            if(pView != null)
            {
                MessageData pMessageData = pView.GetMessageData();
                if(pMessageData != null && pMessageData.GetCategory() == eMessageCategory && pMessageData.GetSenderID() == sSenderID)
                {
                    pTemp = pMessageData;
                    break;
                }
            }
        }

        return pTemp;
    }

    /// <summary>
    /// Accepting energy consumes and deletes the accepted message only; the sender's other messages stay.
    /// </summary>
    protected void OnFacebookEnergyAccepted(Solmevio.Trigger.OktTriggerEvent pEvent)
    {
        // Every unaccepted message in the manager's list with this id is consumed and its request
        // deleted by id; accepted ones are skipped. The list's views are not removed here.
        MessageData messageData = pEvent.GetParam<MessageData>(0);
        if(messageData != null)
        {
            List<MessageData> lMessageData = MessageDataManager.GetInstance().GetMessageDataList();
            string sId = messageData.GetId();
            for(int i = 0; i < lMessageData.Count; i++)
            {
                MessageData message = lMessageData[i];
                if(message != null)
                {
                    if(message.GetState() == MESSAGE_STATE.ACCEPTED)
                    {
                        continue;
                    }
                    if (message.GetId() == sId)
                    {
                        message.Consume();
                        OktDirect.Facebook.GetRequestModule().DeleteRequest(message.GetId(), null);
                    }
                }
            }
        }
    }
}
