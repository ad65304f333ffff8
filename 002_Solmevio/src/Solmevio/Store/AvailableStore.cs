/*
 * Lists the store back ends, including a PC test entry.
 */
namespace Solmevio.Store {
    public enum AvailableStore {

        PCTest,

        GoogleIAB,

        AppleStore,

        SyvelixAndroid,

        SyvelixIOS,

        SyvelixCarrier,

        AmazonIAB,
    }
}
