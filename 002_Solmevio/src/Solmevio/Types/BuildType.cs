/*
 * Build kinds with implicit values, running from DEV as 0 to NIGHTLY as 3.
 */
namespace Solmevio.Types {

    public enum BuildType {

        DEV,

        RELEASE,

        DEBUG,

        NIGHTLY,
    }
}
