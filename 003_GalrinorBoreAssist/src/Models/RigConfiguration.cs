/*
 * Holds the unit choices and the selected machine, rod and first rod length; the enums give the
 * allowed unit values.
 */
namespace Galrinor.BoreAssist.Models
{
    /// <summary>
    /// As a struct this is copied by value, so changing a copy leaves the original alone. A default
    /// instance has every enum at 0 (Imperial, Degrees, WGS84) and every id null.
    /// </summary>
    public struct RigConfiguration
    {
        public RigConfigurationEnums.DistanceUnitType DistanceUnitType { get; set; }

        public RigConfigurationEnums.AngleUnitType AngleUnitType { get; set; }

        public RigConfigurationEnums.GpsUnitType GpsUnitType { get; set; }

        public int? MachineId { get; set; }

        public int? RodId { get; set; }

        public double? FirstRodLength { get; set; }
    }

    public class RigConfigurationEnums
    {
        public enum DistanceUnitType
        {
            Imperial = 0,
            Metric = 1
        }

        public enum AngleUnitType
        {
            Degrees = 0,
            Percent = 1
        }

        public enum GpsUnitType
        {
            WGS84 = 0,
            NAD83 = 1
        }
    }
}
