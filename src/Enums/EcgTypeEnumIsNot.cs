/*
 * ECG type codes 0 to 5, plus Unknown at 204; apart from Unknown, each Description string repeats
 * or nearly repeats the member name.
 */
using System.ComponentModel;

namespace DaliGatewayConfiguration.Enums
{
    public enum EcgTypeEnumIsNot:int
    {
        [Description("lang2024071001")]
        Unknown=204,
        [Description("DT6")]
        DT6=0,
        [Description("DT8")]
        DT8=1,
        [Description("Relay")]
        Relay=2,
        [Description("DT6NONSWITCH")]
        DT6NONSWITCH=3,
        [Description("DT6SWITCH")]
        DT6SWITCH=4,
        [Description("DT6SWITCHCOLOURE")]
        DT6SWITCHCOLOUR=5
    }
}
