/*
 * Two analytics event categories, EVENT and EVENT_PARAM, valued 0 and 1 by default.
 */
namespace Solmevio.Types {
    public enum AnalyticsEventTypes {

        EVENT,

        EVENT_PARAM,
    }
}
