/*
 * Target mobile platforms, with Android as 0 and iOS as 1.
 */
namespace Solmevio.Types {
    public enum Platform {

        Android,

        iOS
    }
}
