/*
 * Named callback slots for retry, load screens, request finish and server test.
 */
namespace Solmevio.Web {

    public enum OktWSStandardCallback {

        OnRetry,
        OnShowLoadScreen,
        OnCloseLoadScreen,
        OnRequestFinish,
		OnTestServer,
    }
}
