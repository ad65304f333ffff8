/*
 * Defines the callback that receives request data and response, and a server interface. The server
 * is configured through Init and AddServer and sends requests that can carry several callbacks.
 * Requests can be stopped one at a time or all at once, and callbacks can be registered by name.
 */
using UnityEngine;
using Solmevio.Web;
using Solmevio.Utils;

namespace Solmevio.Web {
    public delegate void OktWebRequestCallback (OktWebRequestData pRequest, OktWebRequestResponse pResponse);  

    public interface IOktAsynchronousWebServer{

        void StopAllRequests ();
        void StopRequest (string sAct );
        OktWebRequest CallWebServer (OktWebRequestData pData, params OktWebRequestCallback[] pCallbacks);
        void ClearServers ();
        void AddServer (OktServerConfig pServer);
        void Init (OktWebServerConfig pConfig);
		bool TestServer(OktWebRequestCallback pCallback = null );
        void SetCallbacks(string sCallbackName, OktWebRequestCallback pCallback);
        bool IsReady();
    }
}
