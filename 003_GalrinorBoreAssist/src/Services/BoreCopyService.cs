/*
 * Builds separate copies of bore-planning models, so callers can change a copy without touching
 * the objects it came from. CopyBorePath assembles a new BorePath from the other helpers, one per
 * member: targets, locations, equipment and topography each have their own copy routine. The
 * target, equipment, location and utility copiers return null for null input. Otherwise they copy
 * the object field by field or through its own copy constructor or method.
 */
using System.Linq;
using Galrinor.BoreAssist.Models;

namespace Galrinor.BoreAssist.Services
{
    public class BoreCopyService
    {
        /// <summary>
        /// Returns null for a null target. Otherwise it builds a new TargetPoint carrying X, Y, Z
        /// and the pitch and azimuth values together with their types, so link settings travel with
        /// the copy.
        /// </summary>
        public static TargetPoint CopyTarget(TargetPoint target)
        {
            TargetPoint newTarget = null;
            if (target != null)
            {
                newTarget = new TargetPoint
                {
                    X = target.X,
                    Y = target.Y,
                    Z = target.Z,
                    Pitch = target.Pitch,
                    PitchType = target.PitchType,
                    Azimuth = target.Azimuth,
                    AzimuthType = target.AzimuthType
                };
            }
            return newTarget;
        }

        /// <summary>
        /// Null in gives null out; otherwise every listed equipment field is assigned onto a fresh
        /// DrillEquipment.
        /// </summary>
        public static DrillEquipment CopyEquipment(DrillEquipment equipment)
        {
            DrillEquipment newEquipment = null;
            if (equipment != null)
            {
                newEquipment = new DrillEquipment
                {
                    RodLength = equipment.RodLength,
                    FirstRodLength = equipment.FirstRodLength,
                    MachineId = equipment.MachineId,
                    RodId = equipment.RodId,
                    DrillBitToolingId = equipment.DrillBitToolingId,
                    DrillBitDiameter = equipment.DrillBitDiameter,
                    PipeTypeId = equipment.PipeTypeId,
                    ReamerToolingId = equipment.ReamerToolingId,
                    ReamerDiameter = equipment.ReamerDiameter,
                    PipeBendLimit = equipment.PipeBendLimit,
                    RodBendLimit = equipment.RodBendLimit,
                    RodDiameter = equipment.RodDiameter,
                    PipeDiameter = equipment.PipeDiameter,
                    PipeThickness = equipment.PipeThickness
                };
            }
            return newEquipment;
        }

        /// <summary>
        /// The path itself must be non-null, and so must its TargetPoints and TopographyPoints
        /// lists, because their copiers call LINQ Select, which throws on a null source. A null
        /// Start, End, location or Equipment is carried over as null.
        /// </summary>
        public static BorePath CopyBorePath(BorePath path)
        {
            return new BorePath()
            {
                Start = CopyTarget(path.Start),
                End = CopyTarget(path.End),
                StartLocation = CopyLocation(path.StartLocation),
                EndLocation = CopyLocation(path.EndLocation),
                TargetPoints = CopyTargets(path.TargetPoints),
                Equipment = CopyEquipment(path.Equipment),
                TopographyPoints = CopyTopography(path.TopographyPoints)
            };
        }

        /// <summary>
        /// Each topography point is copied through its own DeepCopy into a new list, keeping the
        /// original order.
        /// </summary>
        private static System.Collections.Generic.List<TopographyPoint> CopyTopography(System.Collections.Generic.List<TopographyPoint> original)
        {
            return original.Select(t => t.DeepCopy()).ToList();
        }

        /// <summary>
        /// Null stays null; otherwise the Location copy constructor builds the new instance.
        /// </summary>
        private static Location CopyLocation(Location original)
        {
            if (original == null)
            {
                return null;
            }
            return new Location(original);
        }

        /// <summary>
        /// Runs CopyTarget on each entry, so a null entry in the list stays null in the copy.
        /// </summary>
        private static System.Collections.Generic.List<TargetPoint> CopyTargets(System.Collections.Generic.List<TargetPoint> targets)
        {
            return targets.Select(CopyTarget).ToList();
        }

        /// <summary>
        /// The new point is built by passing the same Location reference to the UtilityDataPoint
        /// constructor, then Depth and the two accuracy values are set. A null input returns null.
        /// </summary>
        public static UtilityDataPoint CopyUtilityDataPoint(UtilityDataPoint utilityDataPoint)
        {
            UtilityDataPoint newUtilityDataPoint = null;
            if (utilityDataPoint != null)
            {
                newUtilityDataPoint = new UtilityDataPoint(utilityDataPoint.Location)
                {
                    Depth = utilityDataPoint.Depth,
                    ElevationAccuracy = utilityDataPoint.ElevationAccuracy,
                    GpsAccuracy = utilityDataPoint.GpsAccuracy
                };
            }
            return newUtilityDataPoint;
        }
    }
}
