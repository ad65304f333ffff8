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
			// Each request keeps its own callback, so its result reaches its own caller only.
			m_pZendaLia.GetRequestModule().SendRequest(OktFBRequestType.Invite, sMessage, sObjectId, vFacebookIds, delOnSendObject);
		}

		public void Invite(string sMessage, string sObjectId, List<object> lFilters, Action<string, string[]> delOnSendObject = null )
		{
			m_pZendaLia.GetRequestModule().SendRequest(OktFBRequestType.Invite, sMessage, sObjectId , lFilters, delOnSendObject);
		}
	}
}
