using UnityEngine;

namespace Solmevio.Web {
    /// <summary>
    /// Only the 5xx server errors are listed here.
    /// </summary>
    public enum HttpErrorCode {
        //Including extended error codes for use with a HTTP server.
        InternalError = 500,
        BadGateway = 502,
        ServiceUnavailable = 503,
    }

    /// <summary>
    /// An item queued for download that converts, validates and applies its own result.
    /// </summary>
    public interface IObjectToLoad {
        object GetTarget ();

        string m_sUrl {
            get;set;
        }
        UtilityWWW.Callback m_Callback {
            get;set;
        }

        /// <summary>
        /// Initializes the download.
        /// </summary>
        /// <returns>The download.</returns>
        UtilityWWW.ADD_RESULT StartDownload ();

        /// <summary>
        /// Cancels the download.
        /// </summary>
        /// <returns><c>true</c>, if download was cancelled, <c>false</c> otherwise.</returns>
        bool CancelDownload ();

        bool bUseCache { get; }

        /// <summary>
        /// Turns the finished WWW object into this item's value type.
        /// </summary>
        object GetWWWValue (WWW wwwObject);

        bool IsLoadable ();

        void OnLoadStart ();

        void OnLoadDone (object obj);

        void OnLoadError (string sError);

        void ApplyContentValue (object value);

        /// <summary>
        /// Result is checked here before ApplyContentValue uses it.
        /// </summary>
        bool IsValidValue (object value);

        UtilityWWW.LOAD_STATE GetLoadState ();

        void SetLoader (Downloader loader);

        Downloader GetLoader ();
        
        /// <summary>
        /// Attempts so far, counting retries.
        /// </summary>
        int GetAttemptCount ();
    }
}
