/*
 * App request categories, implicitly numbered from Any as 0 to Invite as 4.
 */
namespace Solmevio.Types {

    public enum OktFBRequestType {

        Any,

        Default,

        Sent,

        AskFor,

        Invite
    }
}
