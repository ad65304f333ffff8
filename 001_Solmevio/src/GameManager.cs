/*
 * Holds the game settings and reacts to the app's life cycle. On resume after a long enough pause
 * it restarts through ScenePreload; otherwise it asks GameWebService to recheck the connection.
 * CheckRestart records the time at each pause and, on resume, compares the elapsed time with the
 * settings' restart time. Status queries go to the ScenePreload singleton and answer false when it
 * is absent.
 */
using System;
using UnityEngine;
using UnityEngine.VR;
using Solmevio.Patterns;
using Solmevio.Web;
using Solmevio.Analytics;
using Solmevio.Exceptions;

public class GameManager : SingletonComponent<GameManager>
{
    private GameSettingsData m_GameSettingsData;

    public ErrorExceptionHandler m_pErrorHandler;
    private float m_fPauseTime = 0;
	
	#region life cycle
	
	/// <summary>
	/// Settings are built once here. When client logging is off, the assigned error handler, if
	/// any, is disabled.
	/// </summary>
	protected override void Awake()
    {
        base.Awake();

        m_GameSettingsData = new GameSettingsData();

        if(!m_GameSettingsData.IsClientLogEnabled()){
            if (m_pErrorHandler != null)
            {
                m_pErrorHandler.SetDisabled();
            }
        }
    }
	
	#endregion
	
    public GameSettingsData GetSettingsData()
	{
		return m_GameSettingsData;
    }

    /// <summary>
    /// Without a GameManager instance, each call returns a fresh GameSettingsData.
    /// </summary>
    public static GameSettingsData GetSettings(){
        if(SingletonComponent<GameManager>.GetInstance() != null){
            return SingletonComponent<GameManager>.GetInstance().GetSettingsData();
        }
        return new GameSettingsData();
    }


    public bool IsOnline(){
         if (SingletonComponent<ScenePreload>.GetInstance() != null)
         {
            return  SingletonComponent<ScenePreload>.GetInstance().IsOnline();
         }
         return false;
    }


    public bool IsReady(){
        if (SingletonComponent<ScenePreload>.GetInstance() != null)
        {
             return  SingletonComponent<ScenePreload>.GetInstance().GetState() == ScenePreload.LOADING_STATES.READY;
        }
        return false;
    }  


    public void Restart(){
        if (SingletonComponent<ScenePreload>.GetInstance() != null)
        {
             SingletonComponent<ScenePreload>.GetInstance().Restart();
        }
    }


    /// <summary>
    /// Before any pause m_fPauseTime is 0, so this gives the time since startup.
    /// </summary>
    public float GetElapsedTimePaused()
    {

        return Time.realtimeSinceStartup - m_fPauseTime;
    }

    /// <summary>
    /// Records the time on pause and decides on restart at resume. Example: restart time 300,
    /// paused at 100 s and resumed at 500 s gives 400 &gt; 300, so a restart. A restart time of 0
    /// or less, or a shop that is executing, gives no restart.
    /// </summary>
    private bool CheckRestart(bool paused)
    {
        bool restart = false;
        if(paused)
        {
            m_fPauseTime = Time.realtimeSinceStartup;
        }
        else
        {
            float restartTime = GetSettings().GetRestartTime();
            if(restartTime <= 0)
            {
                restart = false;
            }
            else
            {
                float elapse = GetElapsedTimePaused();
                if (ShopManager.GetInstance() != null && ShopManager.GetInstance().IsExecuting())
                {
                    elapse = 0;
                }
                if (elapse > restartTime)
                {
                    restart = true;
                }
            }
        }
        return restart;
    }
    public bool SendLogToServer()
    {
        bool bDone = false;
        String sLog = string.Empty;
        if (m_pErrorHandler != null)
        {
            sLog = m_pErrorHandler.GetLogs(true);
        }

        // Nothing is sent unless the game is online, the web service is ready and the log is
        // non-empty; GetLogs runs before these checks in any case.
        if (IsOnline() && GameWebService.GetInstance().IsReady() && sLog != string.Empty)
        {
            GameWebService.GetInstance().CallProcessCollectPlayerLog(sLog, null);
            bDone = true;
        }

        return bDone;
    }

    void OnApplicationQuit()
    {    
        // A quit is announced as a pause first, then as a quit.
        SingletonClass<TriggerManager>.GetInstance().TriggerOnApplicationPause(true);
        SingletonClass<TriggerManager>.GetInstance().TriggerOnApplicationQuit();
    }

    void OnApplicationPause(bool paused){
        
        if(CheckRestart(paused)){
            Restart();
        } else if(!paused){
            if (ShopManager.GetInstance() != null && !ShopManager.GetInstance().IsExecuting() && !SingletonComponent<SceneInitializer>.GetInstance().m_bForceOffline)
            {
                bool bCheckServer = true;
                // The server check is skipped while there is no current window, or the loading or
                // splash screen is open.
                if (UIWindowManager.GetCurrentWindow() == null ||
                    UIWindowManager.IsOpen<LoadingScreenWindow>() ||
                      UIWindowManager.IsOpen<SplashScreenWindow>())
                {
                    bCheckServer = false;
                }
                
                GameWebService.GetInstance().CheckConnection(bCheckServer, true);
            }
        }
        // Listeners hear of every pause and resume, after any restart or connection check.
        SingletonClass<TriggerManager>.GetInstance().TriggerOnApplicationPause(paused);
    }
}
