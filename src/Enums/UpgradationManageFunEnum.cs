/*
 * Upgrade function codes numbered 1 to 7; FirmwareStart has 6, after FirmwareFinish at 5.
 */
namespace DaliGatewayConfiguration.Enums
{
    public enum UpgradationManageFunEnum:int
    {
        HostType = 1,
        HostInfo = 2,
        FirmwareLen = 3,
        FirmwareData = 4,
        FirmwareFinish = 5,
        FirmwareStart = 6,
        Check = 7
    }
}
