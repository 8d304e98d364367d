/*
 * Sensor detection states with Unknown at 0, so an unset value reads as Unknown; each member
 * carries a Description string.
 */
using System.ComponentModel;

namespace DaliGatewayConfiguration.Enums
{
    /// <summary>
    /// 传感器检测状态
    /// </summary>
    public enum SensorStatusEnum : int
    {
        [Description("lang2024071001")]
        Unknown = 0,
        [Description("lang2024092515")]
        Move = 1,
        [Description("lang2024092514")]
        Exist = 2,
        [Description("lang2024092513")]
        Sensor = 3
    }
}
