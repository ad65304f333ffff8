/*
 * Each code is a distinct bit from 0x2 to 0x80, so codes can be OR-combined.
 */
namespace Solmevio.Web {
    public enum OktWebRequestResponseCode{
        Undefined   = 0x0,
        Passed      = 0x2,
        NotPassed   = 0x4,
        Completed   = 0x8,
        Retry       = 0x10,
        Error       = 0x20,
        Created     = 0x40,
        FatalError  = 0x80,
    }
}
