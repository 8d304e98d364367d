namespace DaliGatewayConfiguration.Enums
{
    /// <summary>
    /// A yes or no flag encoded as 0 and 1 for the upgrade exchange.
    /// </summary>
    public enum UpgradeSpaceEnum : int
    {
        /// <summary>
        /// 否
        /// </summary>
        NOT = 0,

        /// <summary>
        /// 是
        /// </summary>
        YES = 1,
    };
}
