namespace DaliGatewayConfiguration.Common
{
    /// <summary>
    /// Splits the gateway's frames "sid;cmd=C;fun=F;pst=P;k=v,k=v;crc*" and the values they carry.
    /// </summary>
    public static class SplitHelper
    {
        /// <summary>
        /// The fields of a frame, split on ';'.
        /// </summary>
        public static string[] DataFrameSplit(this string data)
        {
            return data.Split(';');
        }

        /// <summary>
        /// The parameters of a field, split on ','.
        /// </summary>
        public static string[] ParameterSplit(this string data)
        {
            return data.Split(',');
        }

        /// <summary>
        /// A parameter as key (index 0) and value (index 1), split on '='.
        /// </summary>
        public static string[] KeyValueSplit(this string data)
        {
            return data.Split('=');
        }

        /// <summary>
        /// Only a field that holds a ',' is a list of parameters.
        /// </summary>
        public static bool ParameterContains(this string data)
        {
            return data.Contains(",");
        }

        /// <summary>
        /// A value list "|a|b|c", split on '|'; the leading '|' leaves an empty entry 0.
        /// </summary>
        public static string[] ArraySplit(this string data)
        {
            return data.Split('|');
        }
    }
}
