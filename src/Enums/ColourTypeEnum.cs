using System.ComponentModel;

namespace DaliGatewayConfiguration.Enums
{
    /// <summary>
    /// 需要给驱动返回真实值,所以不能修改数据项
    /// </summary>
    public enum ColourTypeEnum
    {
        #region 色彩类型

        /// <summary>
        /// 未知
        /// </summary>
        [Description("lang2024071001")]
        Unknown = 204,

        /// <summary>
        /// 白色
        /// </summary>
        [Description("lang2024071002")]
        LAM = 0,

        /// <summary>
        /// 双色温
        /// </summary>
        [Description("lang2024071003")]
        CTEM = 1,

        /// <summary>
        /// rgb
        /// </summary>
        [Description("lang2024071004")]
        RGB = 2,

        /// <summary>
        /// rgbw
        /// </summary>
        [Description("lang2024071005")]
        RGBW = 3,

        /// <summary>
        /// xy
        /// </summary>
        [Description("lang2024071006")]
        XY = 4,

        /// <summary>
        /// rgbwa
        /// </summary>
        [Description("lang2024071007")]
        RGBWA = 5,

        /// <summary>
        /// rgbwaf
        /// </summary>
        [Description("lang2024071008")]
        RGBWAF = 6,
        #endregion
    }


}
