/*
 * Holds string codes sent with device calls; each pair reuses "0" and "1", so equal strings carry
 * different meanings.
 */
namespace DaliGatewayConfiguration.Enums;

public static class DeviceStaticType
{
    public static readonly string Control = "0";

    public static readonly string Sensor = "1";

    public static readonly string DeviceInitBus = "0";

    public static readonly string DeviceInitNoAddress = "1";

    public static readonly string ReadGateway = "0";

    public static readonly string ReadDaliBus = "1";
}
