/*
 * Describes one module instance by its base offsets, number, name and description as strings, plus
 * its device, sensor and colour types.
 */
using DaliGatewayConfiguration.Enums;

namespace DaliGatewayConfiguration.Models.Model.EtsData
{
    public class EtsModuleInstanceModel
    {
        public string ParamOffsBase { get; set; }

        public string ObjNumberBase { get; set; }

        public string No { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public DeviceTypeEnum Type { get; set; }

        /// <summary>
        /// Starts as Unknown until set.
        /// </summary>
        private SensorTypeEnum sensorType = SensorTypeEnum.Unknown;
        public SensorTypeEnum SensorType
        {
            get { return sensorType; }
            set { sensorType = value; }
        }

        public ColourTypeEnum ColourType { get; set; }

        public bool IsActionDcaConfig { get; set; }

        /// <summary>
        /// Computed on every read from Type and ColourType by EnumTypeToUniqueType.TypeToUnique and
        /// never stored, so it follows any change to either.
        /// </summary>
        public UniqueTypeEnum UniqueType => EnumTypeToUniqueType.TypeToUnique(Type,ColourType);
       
    }
}
