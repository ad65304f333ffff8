/*
 * Unity context for the preloader. Its Start sets up encryption with the serialized secret and
 * initializes the web service with a version header and settings read from GameManager.
 */
using System.Collections.Generic;
using Solmevio.Utils;
using IoC;
using UnityEngine;
using Solmevio.Crypto;
using Solmevio.Persistency;
using Solmevio.Web;

public class PreloaderContext : UnityContext<PreloaderContextMain> 
{

        public string m_sSecret;

        public PreloaderContext ()
	{
	}


        public void Start()
        {

			DESEncryptionUtility encrypt = new DESEncryptionUtility();
			// The static secret is set before the instance is bound, so the bound utility sees it.
			DESEncryptionUtility.m_sSecret = m_sSecret;
			container.Bind <IEncryption>().AsSingle<DESEncryptionUtility>(encrypt);
           
                    
             //Web Service Init
            Dictionary<string, string> vHeaders = new Dictionary<string, string>();
            string sGameVersion = Defs.GAME_VERSION_NUMBER.ToString();

            // The only header passed to the config is "ci", holding the game version number.
            vHeaders.Add("ci", sGameVersion);

            // The same secret drives both the encryption utility and this web server config.
            OktWebServerConfig config = new OktWebServerConfig(m_sSecret,
																 5.0f,
				                                                 1.0f,
																 vHeaders,
               												     true,
               												     "md5",
				                                                 GameManager.GetSettings().IsRequestEncodeEnabled(),
				                                                 GameManager.GetSettings().GetMinEncodeSize());
            
			
            GameWebService.GetInstance().Init(config);
            
            
    }
}
