using UnityEngine;
using Solmevio.Patterns;

/// <summary>
/// This class schedules the push notification for the player's energy refill
/// and keeps the application badge up to date.
/// </summary>
public class PushNotificationTriggerer : SingletonComponent<PushNotificationTriggerer> 
{
	//----------------------------------------------------
	// Use this for initialization
	protected void Start () 
	{
		this.RegisterTrigger();

		// Clears the badge once at startup, separately from the clear done on each pause event.
		PushNotificationManager.ClearApplicationBadge();
	}
	
	//----------------------------------------------------
	// Update is called once per frame
	protected void Update () {
	}

	//----------------------------------------------------
	protected void OnDestroy()
	{
		this.CancelTrigger();
	}

	//----------------------------------------------------
	protected void RegisterTrigger()
	{
		TriggerManager.OnApplicationPause	+= this.OnTriggerApplicationPause;
		TriggerManager.OnGameRestart		+= this.OnGameRestart;
	}

	//----------------------------------------------------
	protected void CancelTrigger()
	{
		TriggerManager.OnApplicationPause	-= this.OnTriggerApplicationPause;
		TriggerManager.OnGameRestart		-= this.OnGameRestart;
	}

	//----------------------------------------------------
	protected void OnTriggerApplicationPause(TriggerManager.EVENT eEvent, params System.Object[] parameters)
	{
		// The pause event must pass the paused flag as its first parameter; the cast fails
		// otherwise.
		bool	bPaused	= (bool) parameters[0];

		//Always cancelling the Icon after starting App.
		PushNotificationManager.ClearApplicationBadge();

		//---------------------------------------------
		// Player Energy Refill
		if(GameManager.GetSettings().IsPushNotificationsEnabled() == true)
		{
			this.UpdateEnergyRefill();
		}

		PushNotificationManager.BadgeOrderUpdate();
	}

	//----------------------------------------------------
	protected void OnGameRestart(TriggerManager.EVENT eEvent, params System.Object[] parameters)
	{
		// On a game restart the singleton object is destroyed, and OnDestroy then unregisters the
		// handlers.
		DestroyImmediate( this.gameObject);
	}

	//----------------------------------------------------
	/// <summary>
	/// Checking Player Energy and potentially re-starting the Timer for his Energy Refill PN.
	/// </summary>
	public void UpdateEnergyRefill()
	{
		//NOTE: Removing all previous FullEnergy Refill PNs, to avoid having multiple scheduled for different times.
		PushNotificationManager.CancelPushNotificationByName( "FullEnergy");

		//---------------------------------------------
		// Escaping, if Player is unloaded

		bool	bScheduled	= false;
		PlayerData	data	= PlayerDataManager.GetData();
		if(data != null &&
			data.IsLoaded() == true)
		{
			float	fFintishing	= data.GetRemainingTimeEnergyFillFull();
			// Schedules only when energy is not already full.
			if( fFintishing > 0)
			{
				bScheduled	= true;

				double	fSeconds	= fFintishing;
				string	sText		= Solmevio.Localization.Lokaki.GetText(224);

				// iOS schedules by delay in seconds under the name; other platforms use id 0 and a
				// delay in milliseconds, e.g. 90.5 s gives 90500.
				if ( Application.platform == RuntimePlatform.IPhonePlayer)
				{
					PushNotificationManager.SchedulePN( fSeconds, sText, "FullEnergy");
				}
				else
				{
					//http://answers.unity3d.com/questions/902888/can-android-pending-notifications-message-be-modif.html?sort=oldest
					long	mills = System.Convert.ToInt64(System.TimeSpan.FromSeconds(fSeconds).TotalMilliseconds);
					PushNotificationManager.SchedulePN( 0, mills, sText, sText);
				}
			}
		}

		//---------------------------------------------
		// Fallback: Deleting all un-scheduled remind PNs
		if(bScheduled == false)
		{
			// Nothing was scheduled, so the id-0 notification from the non-iOS path is also
			// removed.
			PushNotificationManager.CancelPushNotificationById( 0);
		}
	}
}
