/*
 * Maps device type numbers 0 to 12, plus 204 and 255, to DeviceTypeEnum members, each carrying a
 * Description attribute string read through System.ComponentModel.
 */
using System.ComponentModel;

namespace DaliGatewayConfiguration.Enums
{
    public enum DeviceTypeEnum:int
    {
        [Description("lang2024092500")]
        DT0 = 0,
        [Description("lang2024092501")]
        DT1 = 1,
        [Description("lang2024092502")]
        DT2 = 2,
        [Description("lang2024092503")]
        DT3 = 3,
        [Description("lang2024092504")]
        DT4 = 4,
        [Description("lang2024092505")]
        DT5 = 5,
        [Description("lang2024092506")]
        DT6 = 6,
        [Description("lang2024092507")]
        DT7 = 7,
        [Description("lang2024092508")]
        DT8 = 8,
        [Description("lang2024092509")]
        DT9 = 9,
        /// <summary>
        /// DT10, DT11, DT12 and DT all share this Description string, so the description alone
        /// cannot tell them apart.
        /// </summary>
        [Description("lang2024071001")]
        DT10 = 10,
        [Description("lang2024071001")]
        DT11 = 11,
        [Description("lang2024071001")]
        DT12 = 12,
        [Description("lang2024071001")]
        DT = 204,
        [Description("lang202409250010")]
        DTX = 255
    }
}
