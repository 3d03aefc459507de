using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Galrinor.BoreAssist.Calc;
using Galrinor.BoreAssist.Models;
using Galrinor.BoreAssist.Services;

namespace BorePlannerLite.ViewModels
{
    /// <summary>
    /// View model for adding a utility where it crosses the bore in the profile, or editing the
    /// crossing that was tapped. Distances are shown as whole and part display strings; depth is
    /// below the ground.
    /// </summary>
    public class UtilityInputViewModel : BaseViewModel
    {
        private readonly Worksite _worksite;
        private readonly UnitsService _unitsService;
        private readonly Utility _utility;
        private readonly Point3D _crossing;

        /// <summary>
        /// New utility at the tapped distance; depth is the tap's height against the ground, so
        /// it is negative below ground.
        /// </summary>
        public UtilityInputViewModel(Worksite worksite, UnitsService unitsService, double distance, double depth)
        {
            _worksite = worksite;
            _unitsService = unitsService;
            (DistanceWhole, DistancePart) = ToDisplay(unitsService, distance);
            (DepthWhole, DepthPart) = ToDisplay(unitsService, -depth);
        }

        /// <summary>
        /// Edit mode: the crossing nearest the tap gives the distance and depth shown, and Save
        /// moves that crossing.
        /// </summary>
        public UtilityInputViewModel(Worksite worksite, UnitsService unitsService, Point3D boreTapLocation, Utility utility)
        {
            _worksite = worksite;
            _unitsService = unitsService;
            _utility = utility;
            var bore = worksite.SelectedBore;
            _crossing = utility.ClosestIntersection(boreTapLocation, bore) ?? boreTapLocation;

            name = utility.Label;
            type = utility.Type;
            // A label that is just the type's name was made from the type, so it may follow it.
            NameIsDirty = name != type?.ToString();
            (DistanceWhole, DistancePart) = ToDisplay(unitsService, _crossing.X);
            (DepthWhole, DepthPart) = ToDisplay(unitsService, bore.GetTopographyHeight(_crossing.X) - _crossing.Y);
            (ClearanceWhole, ClearancePart) = ToDisplay(unitsService, utility.Clearance);
            DiameterPart = unitsService.ConvertEntirelyToDisplayPartWithDecimals(utility.Diameter, 2).ToString();
        }

        #region Utility Properties
        public List<UtilityType> UtilityTypes { get; } = new List<UtilityType>
        {
            UtilityType.Gas, UtilityType.Water, UtilityType.Electric, UtilityType.Fiber, UtilityType.Phone,
            UtilityType.Sewer, UtilityType.Cable, UtilityType.Generic, UtilityType.Unknown
        };

        /// <summary>
        /// Set when the user types the name; until then a chosen type also names the utility.
        /// </summary>
        public bool NameIsDirty { get; set; }

        private UtilityType type;
        public UtilityType Type
        {
            get => type;
            set
            {
                if (SetProperty(ref type, value) && !NameIsDirty)
                {
                    Name = value?.ToString();
                }
            }
        }

        private string name;
        public string Name { get => name; set => SetProperty(ref name, value); }

        private string distanceWhole;
        public string DistanceWhole { get => distanceWhole; set => SetProperty(ref distanceWhole, value); }
        private string distancePart;
        public string DistancePart { get => distancePart; set => SetProperty(ref distancePart, value); }
        private string depthWhole;
        public string DepthWhole { get => depthWhole; set => SetProperty(ref depthWhole, value); }
        private string depthPart;
        public string DepthPart { get => depthPart; set => SetProperty(ref depthPart, value); }
        private string clearanceWhole;
        public string ClearanceWhole { get => clearanceWhole; set => SetProperty(ref clearanceWhole, value); }
        private string clearancePart;
        public string ClearancePart { get => clearancePart; set => SetProperty(ref clearancePart, value); }
        private string diameterPart;
        public string DiameterPart { get => diameterPart; set => SetProperty(ref diameterPart, value); }

        public string WholeUnitsLabel { get => _unitsService.GetWholeUnitsLabel(); }
        public string PartUnitsLabel { get => _unitsService.GetPartUnitsLabel(); }
        #endregion Utility Properties

        #region Error Properties
        private bool missingName;
        private bool missingDistance;
        private bool missingDepth;
        private bool missingClearance;
        private bool missingDiameter;

        private bool missingInformation;
        /// <summary>
        /// Raising the colour properties here refreshes the labels, because the missing flags are
        /// plain fields.
        /// </summary>
        public bool MissingInformation
        {
            get => missingInformation;
            set
            {
                SetProperty(ref missingInformation, value);
                OnPropertyChanged(nameof(NameLabelColor));
                OnPropertyChanged(nameof(DistanceLabelColor));
                OnPropertyChanged(nameof(DepthLabelColor));
                OnPropertyChanged(nameof(ClearanceLabelColor));
                OnPropertyChanged(nameof(DiameterLabelColor));
            }
        }

        public Color NameLabelColor { get => missingName ? Color.Red : Color.Black; }
        public Color DistanceLabelColor { get => missingDistance ? Color.Red : Color.Black; }
        public Color DepthLabelColor { get => missingDepth ? Color.Red : Color.Black; }
        public Color ClearanceLabelColor { get => missingClearance ? Color.Red : Color.Black; }
        public Color DiameterLabelColor { get => missingDiameter ? Color.Red : Color.Black; }
        #endregion Error Properties

        /// <summary>
        /// Returns false and flags what is missing when the type, name, distance, depth, clearance
        /// or diameter is not given. A new utility is added to the worksite as a straight line
        /// across the bore at the distance, 50 m to each side, like a pothole's utility; an edited
        /// one moves its crossing by shifting the two points around it.
        /// </summary>
        public bool Save()
        {
            missingName = string.IsNullOrWhiteSpace(name);
            missingDistance = !TryParseWholePart(_unitsService, distanceWhole, distancePart, out var distance);
            missingDepth = !TryParseWholePart(_unitsService, depthWhole, depthPart, out var depth);
            missingClearance = !TryParseWholePart(_unitsService, clearanceWhole, clearancePart, out var clearance);
            missingDiameter = !double.TryParse(diameterPart, out var diameter) || diameter < 0;
            if (type == null || missingName || missingDistance || missingDepth || missingClearance || missingDiameter)
            {
                MissingInformation = true;
                return false;
            }
            MissingInformation = false;

            var bore = _worksite.SelectedBore;
            var utility = _utility ?? new Utility();
            utility.Label = name;
            utility.Type = type;
            utility.Clearance = (float)clearance;
            utility.Diameter = (float)_unitsService.ConvertPartToMetricDoubleValue(diameter);

            var rodPlan = bore.GetRodByRodPlan().ToList();
            var y = bore.GetTopographyHeight(distance) - depth;
            var z = BoreLineIntersections.BoreZAtBoreXAlongRodPlan(distance, rodPlan);
            if (_utility == null)
            {
                utility.Points = new List<UtilityDataPoint>
                {
                    new UtilityDataPoint(bore, new Point3D { X = distance, Y = y, Z = z - 50 }),
                    new UtilityDataPoint(bore, new Point3D { X = distance, Y = y, Z = z + 50 })
                };
                _worksite.Utilities.Add(utility);
            }
            else
            {
                var dz = z - BoreLineIntersections.BoreZAtBoreXAlongRodPlan(_crossing.X, rodPlan);
                utility.FindAdjacentUtilityPoints(_crossing, bore).ForEach(p =>
                {
                    var point = p.PointOn(bore);
                    p.UpdateLocation(bore, new Point3D { X = point.X + distance - _crossing.X, Y = point.Y + y - _crossing.Y, Z = point.Z + dz });
                });
            }
            return true;
        }

        /// <summary>
        /// A length in metres as whole and part display strings. The minus sign goes on the whole,
        /// or on the part when the whole is zero.
        /// </summary>
        internal static (string, string) ToDisplay(UnitsService unitsService, double meters)
        {
            var value = unitsService.ConvertToDisplayValue(meters);
            return (value.Whole.ToString(), (value.Whole == 0 ? value.Part : Math.Abs(value.Part)).ToString());
        }

        /// <summary>
        /// A length in metres from whole and part display strings. One of the two is enough; a
        /// blank or unreadable one counts as zero.
        /// </summary>
        internal static bool TryParseWholePart(UnitsService unitsService, string whole, string part, out double meters)
        {
            var hasWhole = int.TryParse(whole, out var wholeValue);
            var hasPart = int.TryParse(part, out var partValue);
            meters = unitsService.ConvertToMetricDoubleValue(wholeValue, partValue);
            return hasWhole || hasPart;
        }
    }
}
