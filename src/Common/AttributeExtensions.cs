/*
 * Builds a display label from a pipe-separated colour string. The first part is ignored, three
 * parts give X/Y, four give RGB and five give RGBW; null or any other count returns an empty
 * string.
 */
namespace DaliGatewayConfiguration.Common
{
    public static class AttributeExtensions
    {
        public static string ColourViewFormat(this string colour)
        {
            var colourStrs = colour?.Split('|');
            string viewStr = "";
            if (colourStrs is { Length: 3 })
            {
                // For example "x|3127|3290" with a divisor of 10000 gives "X:0.3127;Y:0.329".
                viewStr = $"X:{double.Parse(colourStrs[1]) / DcaConfiguration.XyConvertValue};Y:{double.Parse(colourStrs[2]) / DcaConfiguration.XyConvertValue}";
            }
            if (colourStrs is { Length: 4 })
            {
                viewStr = $"R:{colourStrs[1]};G:{colourStrs[2]};B:{colourStrs[3]}";
            }
            if (colourStrs is { Length: 5 })
            {
                viewStr = $"R:{colourStrs[1]};G:{colourStrs[2]};B:{colourStrs[3]};W:{colourStrs[4]}";
            }

            return viewStr;
        }
    }
}
