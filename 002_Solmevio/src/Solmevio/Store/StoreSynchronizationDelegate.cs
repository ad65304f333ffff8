/*
 * Delegate taking a web request callback plus any number of extra arguments.
 */
using Solmevio.Web;

namespace Solmevio.Store
{
    public delegate void StoreSynchronizationDelegate( OktWebRequestCallback callback, params object[] args) ;
}
