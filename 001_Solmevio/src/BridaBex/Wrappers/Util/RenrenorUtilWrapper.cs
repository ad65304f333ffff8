/*
 * Forwards static calls to a Java utility class through the inherited, lazily created Wrapper,
 * while several of its methods have no body. GetAppLanguage caches its result in a static field
 * after the first call.
 */
using BridaBex;
using BridaBex.Wrappers;
using UnityEngine;

namespace BridaBex.Wrappers.Util
{
	public class RenrenorUtilWrapper : RenrenorWrapperTemplate<RenrenorUtilWrapper>
	{

        static string 		m_sAppLanguage	= null;
		
		protected override string GetClassName()
		{
			return "com.solmeviogames.util.RenrenorUtilWrapper";
		}		

        public static void StartUtil()
        {
            // The bool returned by the Java StartUtil call is discarded.
            Wrapper.CallStatic<bool>( "StartUtil", "Connector", "OktDirect", "Message", false );    
        }

        public static void OpenLinkInBrowser(string sLink)
        {
            Wrapper.CallStatic("OpenLinkInBrowser", sLink);
        }


        public static void Log(string sTag, string sText)
        {
            // In either desktop editor the text also goes to the Unity console as "[tag] text",
            // and the Java call below still runs.
            if ( Application.platform == RuntimePlatform.WindowsEditor	||
                 Application.platform == RuntimePlatform.OSXEditor       )
            {
                UnityEngine.Debug.Log("[" + sTag + "] " + sText);
            }

            Wrapper.CallStatic("Log", sTag, sText);
        }

        public static void LogMemory(string sDesc)
        {
        }


        public static string GetAppLanguage()
        {
            // A null value means nothing is cached yet, so the first call stores "en" and later
            // calls return that string.
            if (m_sAppLanguage == null)
            {
                string s = "en" ;
                if ( s == null )
                    s = "en" ;
                m_sAppLanguage = s;
            }

            return m_sAppLanguage;
        }


        public static void FBOpenActiveSessionWithAllowLoginUI(bool bYes)
        {
        }


        //===================================================================
        // Notifications
        //        
        public static void SetApplicationIconBadgeNumber(int iBadgeNumber)
        {
        }


        //===================================================================
        // Android Utility
        //  
          public static void SetImmersive()
        {
            // Calls Java SetImmersive with no arguments.
            Wrapper.CallStatic("SetImmersive");
        }    
	}
}
