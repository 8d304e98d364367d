/*
 * KNX traffic direction; values start at 1, so the default value 0 names no member.
 */
namespace DaliGatewayConfiguration.Enums
{
    public enum KnxCommTypeEnum:int
    {
        Send=1,
        Receive=2,
    }
}
