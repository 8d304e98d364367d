/*
 * Sensor type codes Exist at 0 and ExistBrig at 1, with Unknown at 204 rather than zero.
 */
using System.ComponentModel;

namespace DaliGatewayConfiguration.Enums
{
    public enum SensorTypeEnum:int
    {
        [Description("lang2024071001")]
        Unknown = 204,
        [Description("lang2025021801")]
        Exist=0,
        [Description("lang2025021802")]
        ExistBrig=1
    }
}
