using System;
using UnityEngine;
using System.Collections.Generic;
using Solmevio.JSON;
using Solmevio.Patterns;
using Solmevio.Types;

namespace Solmevio.Social.Facebook
{
	public class ZendaLiaInviteModule
	{
		public struct ModuleConfig
		{
			public bool RewardableInvitesEnabled;
			public bool UseLocalSave;

			public ModuleConfig(bool bRewardEnabled, bool bUseLocalSave)
			{
				RewardableInvitesEnabled = bRewardEnabled;
				UseLocalSave = bUseLocalSave;
			}
		};

		protected IFBImplementation m_pFBImpl;
		protected ZendaLia m_pZendaLia;
		protected ModuleConfig m_Config;
		/// <summary>
		/// Only one pending callback is held. A second Invite before the first completes replaces
		/// it, and the first caller is never notified.
		/// </summary>
		private System.Action<string, string[]> m_delOnSendObject;

		public ZendaLiaInviteModule(ZendaLia pZendaLia)
		{
			m_pZendaLia = pZendaLia;
			m_pFBImpl = pZendaLia.GetFBImplementation();
			
			m_Config = new ModuleConfig(false, false);
		}

		/// <summary>
		/// Setup the specified bRewardableInvitesEnabled and bUseLocalSave.
		/// </summary>
		/// <param name="bRewardableInvitesEnabled">check if reward invites are enabled</param>
		/// <param name="bUseLocalSave">whether the module uses local saving.</param>
		public void Setup( bool bRewardableInvitesEnabled, bool bUseLocalSave)
		{
			m_Config.RewardableInvitesEnabled = bRewardableInvitesEnabled;
			m_Config.UseLocalSave = bUseLocalSave;
		}

		/// <summary>
		/// Invite specified sMessage, vFacebookIds, sObjectId and delOnSendObject.
		/// </summary>
		/// <param name="sMessage">S message.</param>
		/// <param name="vFacebookIds">V facebook identifiers.</param>
		/// <param name="sObjectId">S object identifier.</param>
		/// <param name="delOnSendObject">Del on send object.</param>
		public void Invite(string sMessage, string sObjectId, string[] vFacebookIds, Action<string, string[]> delOnSendObject = null)
		{
			// A null callback keeps any callback still pending from an earlier Invite, and that
			// callback will receive this invite's result.
			if (delOnSendObject != null)
			{
				m_delOnSendObject = delOnSendObject;
			}

			m_pZendaLia.GetRequestModule().SendRequest(OktFBRequestType.Invite, sMessage, sObjectId, vFacebookIds, OnInvite);
		}

		public void Invite(string sMessage, string sObjectId, List<object> lFilters, Action<string, string[]> delOnSendObject = null )
		{
			if (delOnSendObject != null)
			{
				m_delOnSendObject = delOnSendObject;
			}


			m_pZendaLia.GetRequestModule().SendRequest(OktFBRequestType.Invite, sMessage, sObjectId , lFilters, OnInvite);
		}


		public void OnInvite(string sRequestId, string[] vFbIds)
		{
			if (m_delOnSendObject != null)
			{
				m_delOnSendObject(sRequestId, vFbIds);
				// Cleared after one call, so each stored callback fires once.
				m_delOnSendObject = null;
			}
		}
	}
}
