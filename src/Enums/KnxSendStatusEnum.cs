/*
 * KNX send progress from Preparation to Complete, numbered 1 to 3 in that order.
 */
namespace DaliGatewayConfiguration.Enums
{
    public enum KnxSendStatusEnum: int
    {
        Preparation=1,
        Sending=2,
        Complete=3
    }
}
