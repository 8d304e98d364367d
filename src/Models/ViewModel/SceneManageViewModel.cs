/*
 * Holds one editable entry of scene data: names, brightness, colour temperature, colour, fade
 * time, keep flags and identifiers. Most setters store the value and notify unconditionally, but
 * two normalise their input. Brightness keeps a whole number from 0 to 100, and ColourTemperature
 * rounds integer text to the nearest hundred. Setting DeviceType can also mark brightness
 * read-only and refreshes DeviceTypeDescription, and both of those notifications come before its
 * own. SceneManageCache bundles a list of these entries with a list of EtsModule records.
 */
using DaliGatewayConfiguration.Enums;
using DaliGatewayConfiguration.Models.Model.EtsData;
using System;
using System.Collections.Generic;

namespace DaliGatewayConfiguration.Models.ViewModel
{
    /// <summary>
    /// 灯光/背景/动画管理数据类
    /// </summary>
    public class SceneManageViewModel : ViewModelBase
    {
        /// <summary>
        /// 灯光ID
        /// </summary>
        public string Id { get; set; }

        private string _NoName;
        /// <summary>
        /// 灯光原始名称
        /// </summary>
        public string NoName
        {
            get
            {
                return _NoName;
            }
            set
            {
                _NoName = value;
                OnPropertyChanged("NoName");
            }
        }

        private string _Description;
        /// <summary>
        /// 灯光名称
        /// </summary>
        public string Description
        {
            get
            {
                return _Description;
            }
            set
            {
                _Description = value;
                OnPropertyChanged("Description");
            }
        }

        private string _Brightness;
        /// <summary>
        /// 灯光亮度
        /// </summary>
        public string Brightness
        {
            get
            {
                return _Brightness;
            }
            set
            {
                // Only the text before the first '.' is parsed, so decimals are truncated rather
                // than rounded, and a failed parse leaves 0. For example, "87.6" gives "87", "150"
                // gives "100", "-5" gives "0" and "abc" gives "0". The value must not be null,
                // since Split is called on it directly.
                int a;
                int.TryParse(value.Split('.')[0], out a);
                if (a < 0)
                {
                    a = 0;
                }
                if (a > 100)
                {
                    a = 100;
                }
                // The stored string is always the clamped whole number, never the caller's own
                // text, so the getter can return something different from what was set.
                _Brightness = a.ToString();
                OnPropertyChanged("Brightness");
            }
        }

        private bool _IsReadOnlyBrightness;
        /// <summary>
        /// 亮度是否只读
        /// </summary>
        public bool IsReadOnlyBrightness
        {
            get
            {
                return _IsReadOnlyBrightness;
            }
            set
            {
                _IsReadOnlyBrightness = value;
                OnPropertyChanged("IsReadOnlyBrightness");
            }
        }

        private string _ColourTemperature;
        /// <summary>
        /// 色温
        /// </summary>
        public string ColourTemperature
        {
            get
            {
                return _ColourTemperature;
            }
            set
            {
                // Non-integer text, including decimals such as "2750.5", fails int.TryParse and is
                // kept exactly as given.
                _ColourTemperature = value;
                if (int.TryParse(value, out int colourTemperature))
                {
                    // Divides by 100, rounds halves away from zero and scales back up. For
                    // example, "2750" gives 27.5, then 28, then "2800", while "2749" gives "2700".
                    int roundedColourTemperature = (int)(Math.Round(Convert.ToDouble(colourTemperature) / 100, MidpointRounding.AwayFromZero)) * 100;
                    _ColourTemperature = roundedColourTemperature.ToString();
                }
                OnPropertyChanged("ColourTemperature");
            }
        }

        private string _ColourTemperatureBackground;
        /// <summary>
        /// 色温背景
        /// </summary>
        public string ColourTemperatureBackground
        {
            get
            {
                return _ColourTemperatureBackground;
            }
            set
            {
                _ColourTemperatureBackground = value;
                OnPropertyChanged("ColourTemperatureBackground");
            }
        }


        private string _Colour;
        /// <summary>
        /// 颜色
        /// </summary>
        public string Colour
        {
            get
            {
                return _Colour;
            }
            set
            {
                _Colour = value;
                OnPropertyChanged("Colour");
            }
        }

        /// <summary>
        /// The fade time is kept as text with no parsing or range check, unlike Brightness.
        /// </summary>
        private string _GradientTime;
        /// <summary>
        /// 渐变时间
        /// </summary>
        public string GradientTime
        {
            get
            {
                return _GradientTime;
            }
            set
            {
                _GradientTime = value;
                OnPropertyChanged("GradientTime");
            }
        }

        private string _SceneDescription;
        /// <summary>
        /// 场景描述
        /// </summary>
        public string SceneDescription
        {
            get
            {
                return _SceneDescription;
            }
            set
            {
                _SceneDescription = value;
                OnPropertyChanged("SceneDescription");
            }
        }

        /// <summary>
        /// 灯光类型
        /// </summary>
        public string Type { get; set; }

        /// <summary>
        /// 亮度是否保持不变
        /// </summary>
        private bool keepBrightness;
        /// <summary>
        /// The keep flags are plain booleans. Setting one does not clear or lock the matching
        /// value, such as Brightness.
        /// </summary>
        public bool KeepBrightness
        {
            get
            {
                return keepBrightness;
            }
            set
            {
                keepBrightness = value;
                OnPropertyChanged("KeepBrightness");
            }
        }

        /// <summary>
        /// 色温是否保持不变
        /// </summary>
        private bool keepColourTemperature;
        public bool KeepColourTemperature
        {
            get
            {
                return keepColourTemperature;
            }
            set
            {
                keepColourTemperature = value;
                OnPropertyChanged("KeepColourTemperature");
            }
        }

        /// <summary>
        /// 颜色是否保持不变
        /// </summary>
        private bool keepcolour;
        public bool KeepColour
        {
            get
            {
                return keepcolour;
            }
            set
            {
                keepcolour = value;
                OnPropertyChanged("KeepColour");
            }
        }

        /// <summary>
        /// 通道号
        /// </summary>
        public string Channel { get; set; }

        /// <summary>
        /// 设备ID
        /// </summary>
        public string SceneId { get; set; }

        /// <summary>
        /// 是否可用
        /// </summary>
        public bool IsEnable { get; set; }

        /// <summary>
        /// 设备ETS关联ID
        /// </summary>
        public string KnxSceneId { get; set; }

        /// <summary>
        /// 设备ID方便查询
        /// </summary>
        public int Sequence { get; set; }

        private UniqueTypeEnum deviceType;
        /// <summary>
        ///  设备类型
        /// </summary>
        public UniqueTypeEnum DeviceType
        {
            get
            {
                return deviceType;
            }
            set
            {
                deviceType = value;
                // This only ever sets IsReadOnlyBrightness to true. Switching to any other type
                // leaves the flag as it was, so brightness stays read-only after a change away
                // from RGB or RGBW unless the flag is cleared elsewhere.
                if (deviceType == UniqueTypeEnum.RGB || deviceType == UniqueTypeEnum.RGBW)
                {
                    IsReadOnlyBrightness = true;
                }
                // Recomputed on every assignment, so DeviceTypeDescription follows the latest
                // DeviceType. A value written directly to DeviceTypeDescription is overwritten at
                // the next DeviceType change.
                DeviceTypeDescription = deviceType.ToDescriptionString();
                OnPropertyChanged("DeviceType");
            }
        }

        private string deviceTypeDescription;
        /// <summary>
        /// 设备类型描述
        /// </summary>
        public string DeviceTypeDescription
        {
            get
            {
                return deviceTypeDescription;
            }
            set
            {
                deviceTypeDescription = value;
                OnPropertyChanged("DeviceTypeDescription");
            }
        }
    }

    /// <summary>
    /// 场景缓存
    /// </summary>
    public class SceneManageCache
    {
        /// <summary>
        /// 所有场景/背景/动画
        /// </summary>
        public List<SceneManageViewModel> AllSceneList = new List<SceneManageViewModel>();

        /// <summary>
        /// Filled and read by callers. The class adds no logic, and both lists start empty rather
        /// than null.
        /// </summary>
        public List<EtsModule> EtsDataInfos = new List<EtsModule>();
    }
}
