/*
 * Maps between a device type plus colour type and a single unique type, in both directions:
 * TypeToUnique combines the two inputs, while TypeToDeviceType and TypeToColourType split a unique
 * type back apart. The round trip is not exact, because several unique types share one device or
 * colour type and unmatched values fall back to LED, DT6 or LAM. For example, RGBWA splits into
 * DT8 and RGBW, which combine back into RGBW.
 */
namespace DaliGatewayConfiguration.Enums;

public class EnumTypeToUniqueType
{
    /// <summary>
    /// 设备类型转换为唯一类型
    /// </summary>
    public static UniqueTypeEnum TypeToUnique(DeviceTypeEnum type, ColourTypeEnum cty)
    {
        // DT always gives Unknown, and DT1, DT6 and DT7 also ignore cty.
        switch (type)
        {
            case DeviceTypeEnum.DT:
                return UniqueTypeEnum.Unknown;
            case DeviceTypeEnum.DT1:
                return UniqueTypeEnum.DT1NONSWITCH;
            case DeviceTypeEnum.DT6:
                return UniqueTypeEnum.LED;
            case DeviceTypeEnum.DT7:
                return UniqueTypeEnum.RELAY;
            case DeviceTypeEnum.DT8:
                // Only DT8 consults the colour type; for example, DT8 with CTEM gives CW.
                switch (cty)
                {
                    case ColourTypeEnum.LAM:
                        return UniqueTypeEnum.LED;
                    case ColourTypeEnum.CTEM:
                        return UniqueTypeEnum.CW;
                    case ColourTypeEnum.RGB:
                        return UniqueTypeEnum.RGB;
                    case ColourTypeEnum.RGBW:
                        return UniqueTypeEnum.RGBW;
                    case ColourTypeEnum.XY:
                        return UniqueTypeEnum.XY;
                    case ColourTypeEnum.Unknown:
                        return UniqueTypeEnum.Unknown;
                    default:
                        return UniqueTypeEnum.LED;
                }
            default:
                // Any device type without a case here is treated as LED.
                return UniqueTypeEnum.LED;
        }
    }

    /// <summary>
    /// 设备唯一类型转换为设备型号
    /// </summary>
    public static DeviceTypeEnum TypeToDeviceType(UniqueTypeEnum uniqueType)
    {
        switch (uniqueType)
        {
            case UniqueTypeEnum.Unknown:
                return DeviceTypeEnum.DT;
            case UniqueTypeEnum.DT1NONSWITCH:
                return DeviceTypeEnum.DT1;
            case UniqueTypeEnum.LED:
                return DeviceTypeEnum.DT6;
            // All colour variants collapse to DT8, so the colour type alone must tell them apart
            // afterwards.
            case UniqueTypeEnum.CW:
            case UniqueTypeEnum.RGB:
            case UniqueTypeEnum.RGBW:
            case UniqueTypeEnum.XY:
            case UniqueTypeEnum.RGBWA:
            case UniqueTypeEnum.RGBWAF:
                return DeviceTypeEnum.DT8;
            case UniqueTypeEnum.RELAY:
                return DeviceTypeEnum.DT7;
            default:
                return DeviceTypeEnum.DT6;
        }
    }

    /// <summary>
    /// 设备唯一类型转换为设备属性
    /// </summary>
    public static ColourTypeEnum TypeToColourType(UniqueTypeEnum uniqueType)
    {
        switch (uniqueType)
        {
            // DT1NONSWITCH and RELAY have no case here, so they return LAM through the default.
            case UniqueTypeEnum.Unknown:
                return ColourTypeEnum.Unknown;
            case UniqueTypeEnum.LED:
                return ColourTypeEnum.LAM;
            case UniqueTypeEnum.CW:
                return ColourTypeEnum.CTEM;
            case UniqueTypeEnum.RGB:
                return ColourTypeEnum.RGB;
            case UniqueTypeEnum.RGBW:
            case UniqueTypeEnum.RGBWA:
            case UniqueTypeEnum.RGBWAF:
                return ColourTypeEnum.RGBW;
            case UniqueTypeEnum.XY:
                return ColourTypeEnum.XY;
            default:
                return ColourTypeEnum.LAM;
        }
    }
}
