using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Esri.ArcGISRuntime.Geometry;
using Galrinor.BoreAssist.Models;
using Galrinor.BoreAssist.Services;

namespace BorePlannerLite.ViewModels
{
    /// <summary>
    /// View model for a utility drawn on the aerial map: a new one from the tapped map points, with
    /// one depth below ground for all of them, or an existing one, whose points keep their depths.
    /// </summary>
    public class AerialUtilityInputViewModel : BaseViewModel
    {
        private readonly Worksite _worksite;
        private readonly UnitsService _unitsService;
        private readonly Utility _utility;
        private readonly List<MapPoint> _mapPoints;

        public AerialUtilityInputViewModel(Worksite worksite, Utility utility, UnitsService unitsService)
        {
            _worksite = worksite;
            _utility = utility;
            _unitsService = unitsService;
            label = utility.Label;
            type = utility.Type;
            // A label that is just the type's name was made from the type, so it may follow it.
            NameIsDirty = label != type?.ToString();
            (ClearanceWhole, ClearancePart) = UtilityInputViewModel.ToDisplay(unitsService, utility.Clearance);
            Diameter = unitsService.ConvertEntirelyToDisplayPartWithDecimals(utility.Diameter, 2).ToString();
        }

        /// <summary>
        /// The points are copied, because the map clears its list of in-progress points once the
        /// utility is saved.
        /// </summary>
        public AerialUtilityInputViewModel(Worksite worksite, List<MapPoint> mapPoints, UnitsService unitsService)
        {
            _worksite = worksite;
            _mapPoints = mapPoints.ToList();
            _unitsService = unitsService;
        }

        #region Utility Properties
        public List<UtilityType> UtilityTypes { get; } = new List<UtilityType>
        {
            UtilityType.Gas, UtilityType.Water, UtilityType.Electric, UtilityType.Fiber, UtilityType.Phone,
            UtilityType.Sewer, UtilityType.Cable, UtilityType.Generic, UtilityType.Unknown
        };

        /// <summary>
        /// Set when the user types the label; until then a chosen type also names the utility.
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
                    Label = value?.ToString();
                }
            }
        }

        private string label;
        public string Label { get => label; set => SetProperty(ref label, value); }

        private string clearanceWhole;
        public string ClearanceWhole { get => clearanceWhole; set => SetProperty(ref clearanceWhole, value); }
        private string clearancePart;
        public string ClearancePart { get => clearancePart; set => SetProperty(ref clearancePart, value); }
        private string diameter;
        public string Diameter { get => diameter; set => SetProperty(ref diameter, value); }
        private string depthWhole;
        public string DepthWhole { get => depthWhole; set => SetProperty(ref depthWhole, value); }
        private string depthPart;
        public string DepthPart { get => depthPart; set => SetProperty(ref depthPart, value); }

        /// <summary>
        /// Only a new utility takes a depth; an existing one may have a different depth at each
        /// point.
        /// </summary>
        public bool ShowDepth { get => _utility == null; }

        public string WholeUnitsLabel { get => _unitsService.GetWholeUnitsLabel(); }
        public string PartUnitsLabel { get => _unitsService.GetPartUnitsLabel(); }
        #endregion Utility Properties

        #region Error Properties
        private bool missingLabel;
        private bool missingClearance;
        private bool missingDiameter;
        private bool missingDepth;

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
                OnPropertyChanged(nameof(LabelColor));
                OnPropertyChanged(nameof(ClearanceLabelColor));
                OnPropertyChanged(nameof(DiameterLabelColor));
                OnPropertyChanged(nameof(DepthLabelColor));
            }
        }

        public Color LabelColor { get => missingLabel ? Color.Red : Color.Black; }
        public Color ClearanceLabelColor { get => missingClearance ? Color.Red : Color.Black; }
        public Color DiameterLabelColor { get => missingDiameter ? Color.Red : Color.Black; }
        public Color DepthLabelColor { get => missingDepth ? Color.Red : Color.Black; }
        #endregion Error Properties

        /// <summary>
        /// Returns null and flags what is missing when the type, label, clearance, diameter or (for
        /// a new utility) depth is not given or does not read as a number. Otherwise updates the
        /// utility, or builds the new one on the map points and adds it to the worksite, and
        /// returns it.
        /// </summary>
        public Utility Save()
        {
            missingLabel = string.IsNullOrWhiteSpace(label);
            missingClearance = !UtilityInputViewModel.TryParseWholePart(_unitsService, clearanceWhole, clearancePart, out var clearance);
            missingDiameter = !double.TryParse(diameter, out var diameterPart) || diameterPart < 0;
            var hasDepth = UtilityInputViewModel.TryParseWholePart(_unitsService, depthWhole, depthPart, out var depth);
            missingDepth = ShowDepth && !hasDepth;
            if (type == null || missingLabel || missingClearance || missingDiameter || missingDepth)
            {
                MissingInformation = true;
                return null;
            }
            MissingInformation = false;

            var utility = _utility ?? new Utility();
            utility.Label = label;
            utility.Type = type;
            utility.Clearance = (float)clearance;
            utility.Diameter = (float)_unitsService.ConvertPartToMetricDoubleValue(diameterPart);
            if (_utility == null)
            {
                utility.Points = _mapPoints.Select(p => new UtilityDataPoint(_unitsService.CreateStorageGps(p)) { Depth = depth }).ToList();
                _worksite.Utilities.Add(utility);
            }
            return utility;
        }
    }
}
