/*
 * HTTP verbs for API calls, with implicit values GET 0, POST 1 and DELETE 2.
 */
namespace Solmevio.Types {

    public enum OktFBApiMethod {

        GET,

        POST,

        DELETE
    }
}
