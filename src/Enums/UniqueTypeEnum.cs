/*
 * Type codes 0 to 8, plus Unknown at 204, each with a Description string.
 */
using System.ComponentModel;

namespace DaliGatewayConfiguration.Enums
{
    public enum UniqueTypeEnum:int
    {
        [Description("lang2024071001")]
        Unknown=204,
        [Description("lang2024071002")]
        LED=0,
        /// <summary>
        /// CW, RGB, RGBW and XY reuse the Description strings of CTEM, RGB, RGBW and XY in
        /// EcgColourTypeEnumIsNot, though their numbers here are each one higher.
        /// </summary>
        [Description("lang2024071003")]
        CW=1,
        [Description("lang2024071004")]
        RGB=2,
        [Description("lang2024071005")]
        RGBW=3,
        [Description("lang2024071006")]
        XY=4,
        [Description("lang2024071007")]
        RGBWA=5,
        [Description("lang2024071008")]
        RGBWAF=6,
        [Description("lang2024071009")]
        RELAY=7,
        [Description("lang2024100902")]
        DT1NONSWITCH=8,
    }
}
