/*
 * Lets the player pick one sharing channel, Facebook, WhatsApp or Twitter, and send an invite
 * through it. InitOptions shows only the channels that are available, lays out the grid and
 * selects its first visible entry. Each click handler records the choice in m_pSelectedOption and
 * shows only that channel's highlight. OnClickOk shares through the recorded channel, then closes
 * on success or opens a GenericPopup error on failure.
 */
using Solmevio.Spawnpool;
using System;
using UnityEngine;

public class InvitePopup : BaseSelectOptionPopup
{
    protected const string FB_OBJECT_ID_INVITE = "YOUR_FB_OBJECT_ID";

    [SerializeField]
    protected UIOktSprite m_pFacebookButton = null;
    [SerializeField]
    protected UIOktSprite m_pWhatsAppButton = null;
    [SerializeField]
    protected UIOktSprite m_pTwitterButton = null;

    [SerializeField]
    protected UISprite m_pFacebookSelected = null;
    [SerializeField]
    protected UISprite m_pWhatsAppSelected = null;
    [SerializeField]
    protected UISprite m_pTwitterSelected = null;

    /// <summary>
    /// Defaults to Facebook. InitOptions and the click handlers overwrite it, and OnClickOk reads
    /// it.
    /// </summary>
    protected InviteOptions m_pSelectedOption = InviteOptions.Facebook;

    protected enum InviteOptions
    {
        Facebook = 0,
        Twitter,
        WhatsApp
    }

    public override void InitOptions()
    {
        base.InitOptions();

        // Facebook is shown only when logged in, and it is preselected at once; the grid pass
        // below can move the selection to the first visible entry.
        if (OktDirect.Facebook.IsLogged())
        {
            m_pFacebookButton.gameObject.SetActive(true);
            OnClickFBButton();
        }
        else
        {
            m_pFacebookButton.gameObject.SetActive(false);
        }
        if (OktDirect.SharingService.IsWhatsAppAvailable())
        {
            m_pWhatsAppButton.gameObject.SetActive(true);
        }
        else
        {
            m_pWhatsAppButton.gameObject.SetActive(false);
        }

        if (OktDirect.SharingService.IsTwitterAvailable())
        {
            m_pTwitterButton.gameObject.SetActive(true);
        }
        else
        {
            m_pTwitterButton.gameObject.SetActive(false);
        }

        m_gridOptions.Reposition();

       // The first child of the grid after repositioning is taken as the default selection; if no
       // channel is available none is chosen.
       Transform selectedOption = m_gridOptions.GetChild(0);
        if (selectedOption == null)
            return;

        //To force the first option move to the function, we need to recall that function this way
        if (selectedOption.name.Contains("Facebook"))
        {
            OnClickFBButton();
        }
        // These checks are independent, so a name that matches several channels ends on the last
        // match, which is Twitter.
        if (selectedOption.name.Contains("WhatsApp"))
        {
            OnClickWhatsAppButton();
        }
        if (selectedOption.name.Contains("Twitter"))
        {
            OnClickTwitterButton();
        }
    }

    public void OnClickFBButton()
    {
        // Each handler sets the selection and turns on only its own highlight sprite, skipping any
        // sprite that is not assigned.
        m_pSelectedOption = InviteOptions.Facebook;

        if (m_pFacebookSelected != null)
        {
            m_pFacebookSelected.gameObject.SetActive(true);
        }
        if (m_pWhatsAppSelected != null)
        {
            m_pWhatsAppSelected.gameObject.SetActive(false);
        }
        if (m_pTwitterSelected != null)
        {
            m_pTwitterSelected.gameObject.SetActive(false);
        }
    }

    public void OnClickWhatsAppButton()
    {
        m_pSelectedOption = InviteOptions.WhatsApp;

        if (m_pFacebookSelected != null)
        {
            m_pFacebookSelected.gameObject.SetActive(false);
        }
        if (m_pWhatsAppSelected != null)
        {
            m_pWhatsAppSelected.gameObject.SetActive(true);
        }
        if (m_pTwitterSelected != null)
        {
            m_pTwitterSelected.gameObject.SetActive(false);
        }
    }

    public void OnClickTwitterButton()
    {
        m_pSelectedOption = InviteOptions.Twitter;

        if (m_pFacebookSelected != null)
        {
            m_pFacebookSelected.gameObject.SetActive(false);
        }
        if (m_pWhatsAppSelected != null)
        {
            m_pWhatsAppSelected.gameObject.SetActive(false);
        }
        if (m_pTwitterSelected != null)
        {
            m_pTwitterSelected.gameObject.SetActive(true);
        }
    }

    public void OnClickOk()
    {
        bool bWasShared = false;

        switch (m_pSelectedOption)
        {
            case InviteOptions.Facebook:
                // The Facebook invite counts as sent without checking a result, while Twitter and
                // WhatsApp report success through their return value.
                OktDirect.Facebook.GetInviteModule().Invite("Default Share Message", FB_OBJECT_ID_INVITE, new string[0]);
                bWasShared = true;
                break;
            case InviteOptions.Twitter:
                bWasShared = OktDirect.SharingService.ShareByTwitter("Default Share Message");
                break;
            case InviteOptions.WhatsApp:
                bWasShared = OktDirect.SharingService.ShareByWhatsApp("Default Share Message");
                break;
            default:
                break;
        }

        // On failure the invite popup stays open beneath an error dialog; only a successful share
        // closes it.
        if (!bWasShared)
        {
            GenericPopup.SpawnConfirm("Sharing Failed", "Failed to Share through the selected method!");
        }
        else
        {
            this.Close();
        }
    }
}
