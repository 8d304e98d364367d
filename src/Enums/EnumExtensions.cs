/*
 * Extension helpers that turn enum values into localized descriptions, integer strings and ints,
 * and parse strings or objects back into enums. Comparisons go through IntToString, so values of
 * different enum types count as equal when their underlying numbers match.
 */
using DaliGatewayConfiguration.Common;
using System;
using System.ComponentModel;

namespace DaliGatewayConfiguration.Enums;

public static class EnumExtensions
{
    /// <summary>
    /// 获取枚举描述值
    /// </summary>
    public static string ToDescriptionString(this Enum value)
    {
        // Looks up the DescriptionAttribute on the member's field; with none, the plain member
        // name is returned, otherwise the description is used as a key for LangHelper.Lang.
        var attribute = Attribute.GetCustomAttribute(value.GetType().GetField(value.ToString()), typeof(DescriptionAttribute)) as DescriptionAttribute;
        var lang = attribute is null ? "" : LangHelper.Lang(attribute.Description);
        return attribute is null ? value.ToString() : lang;
    }

    /// <summary>
    /// 枚举转string
    /// </summary>
    public static string IntToString(this Enum value)
    {
        return value == null ? "" : Convert.ToInt32(value).ToString();
    }

    /// <summary>
    /// 枚举转int
    /// </summary>
    public static int ToInt(this Enum value)
    {
        return value == null ? 0 : Convert.ToInt32(value);
    }

    /// <summary>
    /// 是否为未知设备类型
    /// </summary>
    public static bool IsNothing(this Enum deviceType)
    {
        // Compares by number, so any enum whose value equals UniqueTypeEnum.Unknown's counts as
        // unknown.
        return IntToString(deviceType) == IntToString(UniqueTypeEnum.Unknown) ? true : false;
    }

    /// <summary>
    /// string转枚举
    /// </summary>
    public static TEnum StringToEnum<TEnum>(this string value, bool ignoreCase = true) where TEnum : struct, Enum
    {
        // Null or empty input falls back to the member Enum.GetValues lists first, as its number
        // string, which Enum.Parse accepts.
        if (string.IsNullOrEmpty(value))
        {
            value = IntToString((TEnum)Enum.GetValues(typeof(TEnum)).GetValue(0));
        }
        return (TEnum)Enum.Parse(typeof(TEnum), value, ignoreCase);
    }

    /// <summary>
    /// object转枚举
    /// </summary>
    public static TEnum ObjectToEnum<TEnum>(this object value, bool ignoreCase = true) where TEnum : struct, Enum
    {
        if (string.IsNullOrEmpty(value?.ToString()))
        {
            value = IntToString((TEnum)Enum.GetValues(typeof(TEnum)).GetValue(0));
        }
        return (TEnum)Enum.Parse(typeof(TEnum), value?.ToString(), ignoreCase);
    }

    /// <summary>
    /// 判断是否相等
    /// </summary>
    public static bool IsEquation(Enum dtype, Enum etype, Enum dctype, Enum ectype)
    {
        // True only when dtype equals etype and dctype equals ectype, both compared by number.
        if (IntToString(dtype) == IntToString(etype))
        {
            if (IntToString(dctype) != IntToString(ectype))
            {
                return false;
            }
        }
        else
        {
            return false;
        }
        return true;
    }
}
