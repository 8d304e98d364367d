/*
 * Colour type codes 0 to 3, plus Unknown at 204, each with a Description string; declaration order
 * differs from numeric order.
 */
using System.ComponentModel;

namespace DaliGatewayConfiguration.Enums
{
    public enum EcgColourTypeEnumIsNot:int
    {
        [Description("lang2024071001")]
        Unknown=204,
        [Description("lang2024071003")]
        CTEM=0,
        [Description("lang2024071004")]
        RGB=1,
        [Description("lang2024071005")]
        RGBW=2,
        [Description("lang2024071006")]
        XY=3,
    }
}
