/*
 * Reply result code where 0 is Fail and 1 is Success, so the default value reads as Fail.
 */
namespace DaliGatewayConfiguration.Enums
{
    /// <summary>
    /// 应答码
    /// </summary>
    public enum ReceiveAckEnum:int
    {
        Fail=0,
        Success=1
    }
}
