/*
 * The constructor fills string fields from the bore's saved equipment, or from the rig
 * configuration for a new bore, and fills the geometry only for a valid bore. Choosing a machine
 * in the base class fills the rod list, and then MachineChanged fills the drill bit and reamer
 * lists; each selection setter copies its preset values into the matching text fields. Edits to
 * the coordinates or the centre line distance go through RecalculateCoordinates or
 * CalculateCenterLineDistance, which keep the two in step and refresh the computed bore length.
 * SaveBoreFile completes the coordinates first, then validates, and only then converts the text
 * back to metres and radians in ApplyToBore and writes the worksite file. The validation field
 * holds the last check, which drives every validity flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BorePlannerLite.Services;
using BorePlannerLite.ViewModels.Validation;
using Galrinor.BoreAssist.AerialView.Interfaces;
using Galrinor.BoreAssist.Models;
using Galrinor.BoreAssist.Services;

namespace BorePlannerLite.ViewModels
{
    /// <summary>
    /// The bore setup form for a new bore or the selected bore of a worksite. Values are shown and
    /// typed in the units of the rig settings: lengths in whole units (ft or m), depths and the pipe
    /// bend radius in whole plus part units, diameters in part units (in or cm), angles in degrees
    /// or percent. The bore keeps metres and radians.
    /// </summary>
    public class BoreSetupViewModel : MachineAndRodViewModel
    {
        /// <summary>
        /// Id of the "Other" drill bit and reamer, whose diameter is typed in.
        /// </summary>
        private const int OtherToolingId = 999;

        private readonly Worksite _worksite;
        /// <summary>
        /// The worksite's selected bore at construction time. ApplyToBore writes into this same
        /// object, and the worksite holding it is what gets saved.
        /// </summary>
        private readonly BorePath _bore;
        private readonly IBoreFileService _boreFileService;
        private readonly IBoreSetupViewModelValidator _validator;
        private readonly ILocationService _locationService;
        private readonly UnitsService _units;
        private readonly CoordinateService _coordinateService = new CoordinateService();

        /// <summary>
        /// Saved equipment ids take priority, and the rig configuration supplies only the machine,
        /// rod and first rod length of a bore that has no equipment yet. Geometry fields stay empty
        /// unless the bore is valid.
        /// </summary>
        public BoreSetupViewModel(Worksite worksite, IBoreFileService boreFileService, DrillingEquipmentService drillingEquipmentService,
            IRigSettingsService rigSettingsService, IBoreSetupViewModelValidator validator, ILocationService locationService)
            : base(drillingEquipmentService)
        {
            _worksite = worksite;
            _bore = worksite.SelectedBore;
            _boreFileService = boreFileService;
            _validator = validator;
            _locationService = locationService;
            var config = rigSettingsService.GetRigConfiguration();
            // Every displayed value follows the current rig settings' units, whatever they were
            // when the bore was saved, because the bore itself keeps metres.
            _units = new UnitsService(config);

            PipeList = drillingEquipmentService.GetPipeTypes().ToList();
            var equipment = _bore.Equipment;
            // The machine must be set first: its setter fills RodList and, through MachineChanged,
            // DrillBits and ReamerList, picking the first of each. The lines below then replace
            // those picks with the saved ids. An unknown or missing id falls back to the first
            // machine.
            SelectedMachine = FindById(MachineList, machine => machine.Id, equipment != null ? ParseId(equipment.MachineId) : config.MachineId);
            // A null or unknown rod id selects the first rod, so SelectedRod stays null only when
            // the machine has no rods.
            SelectedRod = FindById(RodList, rod => rod.Id, equipment != null ? ParseId(equipment.RodId) : config.RodId);
            // The pipe has no configuration default: without saved equipment, or with an unknown
            // id, the first pipe type is chosen.
            SelectedPipe = FindById(PipeList, pipe => pipe.Id, ParseId(equipment?.PipeTypeId));
            FirstRodLength = ShowWhole(equipment?.FirstRodLength ?? config.FirstRodLength);
            if (equipment != null)
            {
                // These override the first bit and reamer that MachineChanged picked.
                SelectedDrillBit = FindById(DrillBits, bit => bit.Id, ParseId(equipment.DrillBitToolingId));
                SelectedReamer = FindById(ReamerList, reamer => reamer.Id, ParseId(equipment.ReamerToolingId));
                // A selected rod's setter has already filled these three fields from the rod, so
                // the saved values are shown only when no rod could be selected.
                if (SelectedRod == null)
                {
                    RodDiameter = ShowPart(equipment.RodDiameter);
                    RodLength = ShowWhole(equipment.RodLength);
                    RodBend = ShowWhole(equipment.RodBendLimit);
                }
                // With "Other", or with no bit at all, the saved typed diameter is restored. A
                // preset bit's setter has already filled in its own diameter.
                if (!DrillBitIsPresetOption)
                {
                    DrillBitDiameter = ShowPart(equipment.DrillBitDiameter);
                }
                if (!ReamerIsPresetOption)
                {
                    ReamerDiameter = ShowPart(equipment.ReamerDiameter);
                }
                // Pipe diameter and thickness always come from the saved values, because choosing
                // a pipe type fills in nothing.
                PipeDiameter = ShowPart(equipment.PipeDiameter);
                PipeThickness = ShowPart(equipment.PipeThickness);
                // Only a stored bend limit fills the two fields, and they are written to the
                // backing fields, which raises no change notification.
                if (equipment.PipeBendLimit is double pipeBend)
                {
                    (pipeBendRadiusWhole, pipeBendRadiusPart) = UtilityInputViewModel.ToDisplay(_units, pipeBend);
                }
            }

            BoreName = _bore.Name;
            Comments = _bore.Comments;
            // A missing location leaves both coordinates null, and ToLocation later reads that as
            // an unset end.
            StartLatitude = _bore.StartLocation?.Latitude;
            StartLongitude = _bore.StartLocation?.Longitude;
            EndLatitude = _bore.EndLocation?.Latitude;
            EndLongitude = _bore.EndLocation?.Longitude;
            if (_bore.IsValid())
            {
                CenterLineDistance = ShowWhole(_bore.CenterLineDistance);
                StartElevation = ShowWhole(_bore.StartElevation);
                EntryAngle = ShowAngle(_bore.EntryAngle);
                ExitAngle = ShowAngle(_bore.ExitAngle);
                (startDepthWhole, startDepthPart) = UtilityInputViewModel.ToDisplay(_units, _bore.GetTopographyHeight(_bore.Start.X) - _bore.Start.Y);
                (endDepthWhole, endDepthPart) = UtilityInputViewModel.ToDisplay(_units, _bore.GetTopographyHeight(_bore.End.X) - _bore.End.Y);
                // The depths above are the ground height at the point's X minus the point's Y, so
                // ground at 12 m with Start.Y at 10 m shows a 2 m depth. The bore length is
                // computed last because it reads the distance, depths, angles and rod fields
                // filled above.
                UpdateBoreLength();
            }
        }

        #region Bore properties

        private string boreName;
        public string BoreName { get => boreName; set => SetProperty(ref boreName, value); }

        private double? startLatitude;
        public double? StartLatitude { get => startLatitude; set => SetProperty(ref startLatitude, value); }
        private double? startLongitude;
        public double? StartLongitude { get => startLongitude; set => SetProperty(ref startLongitude, value); }
        private double? endLatitude;
        public double? EndLatitude { get => endLatitude; set => SetProperty(ref endLatitude, value); }
        private double? endLongitude;
        public double? EndLongitude { get => endLongitude; set => SetProperty(ref endLongitude, value); }

        /// <summary>
        /// Typed in whole display units; RecalculateCoordinates and UpdateBoreLength convert it to
        /// metres.
        /// </summary>
        private string centerLineDistance;
        public string CenterLineDistance { get => centerLineDistance; set => SetProperty(ref centerLineDistance, value); }
        private string boreLength;
        /// <summary>
        /// Total length of the rods the bore takes; computed, not typed.
        /// </summary>
        public string BoreLength { get => boreLength; set => SetProperty(ref boreLength, value); }
        private string startElevation;
        public string StartElevation { get => startElevation; set => SetProperty(ref startElevation, value); }

        private string entryAngle;
        /// <summary>
        /// Empty leaves the angle to the planner ("Auto Calc").
        /// </summary>
        public string EntryAngle { get => entryAngle; set => SetProperty(ref entryAngle, value); }
        /// <summary>
        /// Same as EntryAngle: empty text becomes a null pitch through AngleInRadians.
        /// </summary>
        private string exitAngle;
        public string ExitAngle { get => exitAngle; set => SetProperty(ref exitAngle, value); }

        /// <summary>
        /// Each depth is split into a whole-unit field and a part-unit field, combined by
        /// UtilityInputViewModel.TryParseWholePart.
        /// </summary>
        private string startDepthWhole;
        public string StartDepthWhole { get => startDepthWhole; set => SetProperty(ref startDepthWhole, value); }
        private string startDepthPart;
        public string StartDepthPart { get => startDepthPart; set => SetProperty(ref startDepthPart, value); }
        private string endDepthWhole;
        public string EndDepthWhole { get => endDepthWhole; set => SetProperty(ref endDepthWhole, value); }
        private string endDepthPart;
        public string EndDepthPart { get => endDepthPart; set => SetProperty(ref endDepthPart, value); }

        private string comments;
        public string Comments { get => comments; set => SetProperty(ref comments, value); }

        public string WholeUnitsLabel => _units.GetWholeUnitsLabel();
        public string PartUnitsLabel => _units.GetPartUnitsLabel();
        public string AngleUnitsLabel => _units.GetAngleUnitsLabel();

        #endregion Bore properties

        #region Equipment properties

        /// <summary>
        /// Another machine also lists its drill bits and reamers and picks the first of each.
        /// </summary>
        protected override void MachineChanged(Machine machine)
        {
            // This runs after the base setter has filled the rods. The selection setters ignore
            // null, so with an empty list the previously selected bit or reamer stays selected.
            DrillBits = _drillingEquipmentService.FindDrillBits(machine).ToList();
            SelectedDrillBit = DrillBits.FirstOrDefault();
            ReamerList = _drillingEquipmentService.FindReamers(machine).ToList();
            SelectedReamer = ReamerList.FirstOrDefault();
        }

        private Rod selectedRod;
        /// <summary>
        /// A rod from the list fixes the rod diameter, length and bend radius.
        /// </summary>
        public override Rod SelectedRod
        {
            get => selectedRod;
            set
            {
                // Null is ignored, so once a rod has been chosen SelectedRod never returns to null
                // and CannotEditRod stays true.
                if (value == null)
                {
                    return;
                }
                // There is no equality check: selecting the same rod again raises the
                // notifications and refills all three fields.
                selectedRod = value;
                OnPropertyChanged();
                // CannotEditRod is derived from SelectedRod, so its binding has to be told as
                // well.
                OnPropertyChanged(nameof(CannotEditRod));
                RodDiameter = ShowPart(value.Diameter);
                RodLength = ShowWhole(value.Length);
                RodBend = ShowWhole(value.BendRadius);
            }
        }

        /// <summary>
        /// When true, CreateEquipment and RodLengthInMeters take the rod's own metric values
        /// instead of the rounded display text.
        /// </summary>
        public bool CannotEditRod => SelectedRod != null;

        private string rodDiameter;
        public string RodDiameter { get => rodDiameter; set => SetProperty(ref rodDiameter, value); }
        private string rodLength;
        public string RodLength { get => rodLength; set => SetProperty(ref rodLength, value); }
        private string rodBend;
        public string RodBend { get => rodBend; set => SetProperty(ref rodBend, value); }
        private string firstRodLength;
        public string FirstRodLength { get => firstRodLength; set => SetProperty(ref firstRodLength, value); }

        private List<DrillBit> drillBits = new List<DrillBit>();
        public List<DrillBit> DrillBits { get => drillBits; private set => SetProperty(ref drillBits, value); }

        private DrillBit selectedDrillBit;
        /// <summary>
        /// A listed bit fills in its diameter; with "Other" the diameter is typed.
        /// </summary>
        public DrillBit SelectedDrillBit
        {
            get => selectedDrillBit;
            set
            {
                if (value == null)
                {
                    return;
                }
                selectedDrillBit = value;
                OnPropertyChanged();
                // The preset flag depends on the selection, so it is raised before it is read on
                // the next line.
                OnPropertyChanged(nameof(DrillBitIsPresetOption));
                // Switching to "Other" does not clear the field, so the last preset diameter stays
                // as the starting value to edit.
                if (DrillBitIsPresetOption)
                {
                    DrillBitDiameter = ShowPart(value.Diameter);
                }
            }
        }

        /// <summary>
        /// A null bit counts as not preset, so CreateEquipment then falls back to the typed
        /// diameter.
        /// </summary>
        public bool DrillBitIsPresetOption => SelectedDrillBit != null && SelectedDrillBit.Id != OtherToolingId;

        private string drillBitDiameter;
        public string DrillBitDiameter { get => drillBitDiameter; set => SetProperty(ref drillBitDiameter, value); }

        private List<Reamer> reamerList = new List<Reamer>();
        public List<Reamer> ReamerList { get => reamerList; private set => SetProperty(ref reamerList, value); }

        private Reamer selectedReamer;
        /// <summary>
        /// A listed reamer fills in its diameter; with "Other" the diameter is typed.
        /// </summary>
        public Reamer SelectedReamer
        {
            get => selectedReamer;
            set
            {
                if (value == null)
                {
                    return;
                }
                selectedReamer = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(ReamerIsPresetOption));
                // As with the drill bit, switching to "Other" keeps the last preset diameter in
                // the field.
                if (ReamerIsPresetOption)
                {
                    ReamerDiameter = ShowPart(value.Diameter);
                }
            }
        }

        /// <summary>
        /// Null or the "Other" id means CreateEquipment reads ReamerDiameter as typed.
        /// </summary>
        public bool ReamerIsPresetOption => SelectedReamer != null && SelectedReamer.Id != OtherToolingId;

        private string reamerDiameter;
        public string ReamerDiameter { get => reamerDiameter; set => SetProperty(ref reamerDiameter, value); }

        /// <summary>
        /// Unlike the rods and tooling, the pipe list does not depend on the machine and is fixed
        /// at construction.
        /// </summary>
        public List<PipeType> PipeList { get; }

        private PipeType selectedPipe;
        /// <summary>
        /// Choosing a pipe type only records its id; the pipe diameter, thickness and bend radius
        /// stay as typed.
        /// </summary>
        public PipeType SelectedPipe
        {
            get => selectedPipe;
            set
            {
                if (value == null)
                {
                    return;
                }
                selectedPipe = value;
                OnPropertyChanged();
            }
        }

        private string pipeDiameter;
        public string PipeDiameter { get => pipeDiameter; set => SetProperty(ref pipeDiameter, value); }
        private string pipeThickness;
        public string PipeThickness { get => pipeThickness; set => SetProperty(ref pipeThickness, value); }
        private string pipeBendRadiusWhole;
        public string PipeBendRadiusWhole { get => pipeBendRadiusWhole; set => SetProperty(ref pipeBendRadiusWhole, value); }
        private string pipeBendRadiusPart;
        public string PipeBendRadiusPart { get => pipeBendRadiusPart; set => SetProperty(ref pipeBendRadiusPart, value); }

        #endregion Equipment properties

        #region Validation properties

        private bool isInformationMissingOrInvalidLabelVisible;
        /// <summary>
        /// Shown when the last ValidateEntries call failed, and hidden again by a later passing
        /// check.
        /// </summary>
        public bool IsInformationMissingOrInvalidLabelVisible { get => isInformationMissingOrInvalidLabelVisible; private set => SetProperty(ref isInformationMissingOrInvalidLabelVisible, value); }

        /// <summary>
        /// Every field counts as valid until the first check.
        /// </summary>
        private BoreSetupValidationResults validation;
        /// <summary>
        /// Each flag reads from the last ValidateEntries result. ValidateEntries raises them by
        /// name from ValidityFlagNames, so a new flag must be added there too or its binding never
        /// refreshes.
        /// </summary>
        public bool BoreNameIsValid => validation?.BoreNameIsValid ?? true;
        public bool StartLatitudeValid => validation?.StartLatitudeValid ?? true;
        public bool StartLongitudeValid => validation?.StartLongitudeValid ?? true;
        public bool EndLatitudeValid => validation?.EndLatitudeValid ?? true;
        public bool EndLongitudeValid => validation?.EndLongitudeValid ?? true;
        public bool CenterLineDistanceIsValid => validation?.CenterLineDistanceIsValid ?? true;
        public bool StartElevationValid => validation?.StartElevationValid ?? true;
        public bool EntryAngleIsValid => validation?.EntryAngleIsValid ?? true;
        public bool ExitAngleIsValid => validation?.ExitAngleIsValid ?? true;
        public bool StartDepthValid => validation?.StartDepthValid ?? true;
        public bool EndDepthValid => validation?.EndDepthValid ?? true;
        public bool RodDiameterValid => validation?.RodDiameterValid ?? true;
        public bool RodLengthValid => validation?.RodLengthValid ?? true;
        public bool RodBendValid => validation?.RodBendValid ?? true;
        public bool FirstRodLengthValid => validation?.FirstRodLengthValid ?? true;
        public bool DrillBitDiameterValid => validation?.DrillBitDiameterValid ?? true;
        public bool ReamerDiameterValid => validation?.ReamerDiameterValid ?? true;
        public bool PipeDiameterValid => validation?.PipeDiameterValid ?? true;
        public bool PipeThicknessValid => validation?.PipeThicknessValid ?? true;
        public bool PipeBendRadiusValid => validation?.PipeBendRadiusValid ?? true;

        #endregion Validation properties

        /// <summary>
        /// Fills an unset start from the device position. With no position the start stays empty
        /// for the user to type.
        /// </summary>
        public async Task InitializeStartWithGPS()
        {
            // Either coordinate already present counts as a start the user has chosen.
            if (StartLatitude != null || StartLongitude != null)
            {
                return;
            }
            var location = await _locationService.GetLocation();
            // The start is checked again after the await: a value the user typed while the
            // location was being fetched is kept over the device position.
            if (location != null && StartLatitude == null && StartLongitude == null)
            {
                StartLatitude = location.Latitude;
                StartLongitude = location.Longitude;
            }
        }

        /// <summary>
        /// Places the end the given distance from the start: along the current bearing when both
        /// ends are set, due east when only the start is. With only the end set, the start goes due
        /// west of it. Then the bore length is recomputed.
        /// </summary>
        public void RecalculateCoordinates(string centerLineDistance)
        {
            // With an invalid distance the coordinates are left alone, but the bore length is
            // still refreshed below, which blanks it.
            if (_validator.IsValidCenterLineDistance(centerLineDistance))
            {
                // The distance is typed in whole display units and converted to metres for the
                // coordinate service.
                var distance = _units.ConvertToMetricDoubleValue(double.Parse(centerLineDistance));
                var start = StartLocation();
                var end = EndLocation();
                // Both distances are compared as rounded display text, so an end already at the
                // typed distance is not moved. For example, if the ends are 100.004 units apart
                // and 100 is typed, both show as "100" and the end stays where it is.
                if (start != null && (end == null || ShowWhole(_coordinateService.GetDistanceBetweenPoints(start, end)) != ShowWhole(distance)))
                {
                    // A bearing of 90 degrees is due east, used when there is no end yet.
                    var bearing = end != null ? _coordinateService.GetBearingBetweenPoints(start, end) : 90;
                    // If the service returns a NaN bearing, the end is placed due east.
                    var newEnd = _coordinateService.GetLocationAlongBearing(start, distance, double.IsNaN(bearing) ? 90 : bearing);
                    EndLatitude = newEnd.Latitude;
                    EndLongitude = newEnd.Longitude;
                }
                else if (start == null && end != null)
                {
                    // A bearing of 270 degrees places the new start due west of the end.
                    var newStart = _coordinateService.GetLocationAlongBearing(end, distance, 270);
                    StartLatitude = newStart.Latitude;
                    StartLongitude = newStart.Longitude;
                }
            }
            // This always runs, so BoreLength follows every distance edit, valid or not.
            UpdateBoreLength();
        }

        /// <summary>
        /// With both ends set, the centre line distance becomes the distance between them.
        /// </summary>
        public void CalculateCenterLineDistance()
        {
            var start = StartLocation();
            var end = EndLocation();
            if (start != null && end != null)
            {
                // Any typed distance is replaced by the measured one, shown rounded to two
                // decimals.
                CenterLineDistance = ShowWhole(_coordinateService.GetDistanceBetweenPoints(start, end));
                UpdateBoreLength();
            }
        }

        public bool HasOnlyStart()
        {
            return StartLocation() != null && EndLocation() == null;
        }

        public bool HasOnlyEnd()
        {
            return StartLocation() == null && EndLocation() != null;
        }

        /// <summary>
        /// Shows the start coordinates again, e.g. after a partly typed number left them unchanged.
        /// </summary>
        public void TriggerStartCoordinateProperties()
        {
            OnPropertyChanged(nameof(StartLatitude));
            OnPropertyChanged(nameof(StartLongitude));
        }

        public void TriggerEndCoordinateProperties()
        {
            OnPropertyChanged(nameof(EndLatitude));
            OnPropertyChanged(nameof(EndLongitude));
        }

        /// <summary>
        /// Checks every field, shows the result in the validity flags and the message at the top,
        /// and tells whether the bore may be saved.
        /// </summary>
        public bool ValidateEntries()
        {
            // The validator reads this view model's fields itself.
            validation = _validator.ValidateRequiredFields(this);
            // The flags are computed properties, so each one has to be raised by name for its
            // binding to reread the new result.
            foreach (var flag in ValidityFlagNames)
            {
                OnPropertyChanged(flag);
            }
            IsInformationMissingOrInvalidLabelVisible = !validation.IsValid;
            return validation.IsValid;
        }

        /// <summary>
        /// Completes a missing end from the centre line distance (or the distance from both ends),
        /// validates, writes the fields into the bore and saves the bore file. Gives the worksite,
        /// or null when a field is missing or invalid.
        /// </summary>
        public async Task<Worksite> SaveBoreFile()
        {
            // Coordinates are completed before validation so that a start or end filled in from
            // the distance is validated too. With both ends set the distance is measured from
            // them. With neither set, nothing changes and the typed distance stays.
            if (HasOnlyStart() || HasOnlyEnd())
            {
                RecalculateCoordinates(CenterLineDistance);
            }
            else
            {
                CalculateCenterLineDistance();
            }

            // On failure the bore object is not touched at all.
            if (!ValidateEntries())
            {
                return null;
            }

            // The bore is changed in memory before the file is written. If the write throws, the
            // exception reaches the caller while the bore already holds the new values.
            ApplyToBore();
            await _boreFileService.WriteWorksiteToFile(_worksite);
            return _worksite;
        }

        /// <summary>
        /// A new bore gets its start at 0 and flat ground. An edited bore keeps its targets short of
        /// the new end and its ground profile, trimmed or extended to the new end.
        /// </summary>
        private void ApplyToBore()
        {
            // A bore that is not valid gets fresh Start and End targets before anything reads them
            // below.
            if (!_bore.IsValid())
            {
                _bore.Start = new TargetPoint();
                _bore.End = new TargetPoint();
            }

            _bore.Name = BoreName.Trim();
            _bore.Comments = Comments;
            // Existing location objects are moved rather than replaced; an unset end stays null.
            _bore.StartLocation = MoveOrCreate(_bore.StartLocation, StartLocation());
            _bore.EndLocation = MoveOrCreate(_bore.EndLocation, EndLocation());
            _bore.Equipment = CreateEquipment();
            // The stored distance is measured between the stored locations, not parsed from
            // CenterLineDistance.
            _bore.CenterLineDistance = _coordinateService.GetDistanceBetweenPoints(_bore.StartLocation, _bore.EndLocation);
            // An empty angle stores null, which leaves the angle to the planner.
            _bore.EntryAngle = AngleInRadians(EntryAngle);
            _bore.ExitAngle = AngleInRadians(ExitAngle);
            // Positions are compared in truncated centimetres. An end at 29.999 m gives 2999, so a
            // target at 29.996 m (2999) is removed and one at 29.985 m (2998) is kept. ToList
            // takes a snapshot so removing targets does not disturb the enumeration.
            _bore.TargetPoints.Where(target => (int)(target.X * 100) >= (int)(_bore.End.X * 100)).ToList()
                .ForEach(_bore.RemoveTargetPoint);

            // The ground profile is adjusted before the ground heights for Start.Y and End.Y are
            // read, so both heights come from the adjusted profile.
            _bore.AdjustTopographyToCoverAllBorePoints();
            // An empty or unreadable elevation is stored as 0.
            _bore.StartElevation = WholeInMeters(StartElevation) ?? 0;
            // The return values are ignored; each depth is whatever TryParseWholePart leaves in
            // its out value.
            UtilityInputViewModel.TryParseWholePart(_units, StartDepthWhole, StartDepthPart, out var startDepth);
            UtilityInputViewModel.TryParseWholePart(_units, EndDepthWhole, EndDepthPart, out var endDepth);
            // Y is the ground height minus the depth: ground at 12 m and a 2 m depth give Y = 10.
            _bore.Start.Y = _bore.GetTopographyHeight(_bore.Start.X) - startDepth;
            _bore.End.Y = _bore.GetTopographyHeight(_bore.End.X) - endDepth;
        }

        /// <summary>
        /// Requires RodLength (when no rod is selected) and FirstRodLength to parse as numbers,
        /// because .Value on a null result throws. Ids are stored as strings, and the constructor
        /// reads them back with ParseId. Preset rods and tooling supply their exact metric values
        /// instead of the rounded display text.
        /// </summary>
        private DrillEquipment CreateEquipment()
        {
            return new DrillEquipment
            {
                MachineId = SelectedMachine?.Id.ToString(),
                RodId = SelectedRod?.Id?.ToString(),
                RodLength = RodLengthInMeters().Value,
                RodDiameter = SelectedRod?.Diameter ?? PartInMeters(RodDiameter),
                RodBendLimit = SelectedRod?.BendRadius ?? WholeInMeters(RodBend),
                FirstRodLength = WholeInMeters(FirstRodLength).Value,
                DrillBitToolingId = SelectedDrillBit?.Id.ToString(),
                DrillBitDiameter = DrillBitIsPresetOption ? SelectedDrillBit.Diameter : PartInMeters(DrillBitDiameter),
                ReamerToolingId = SelectedReamer?.Id.ToString(),
                ReamerDiameter = ReamerIsPresetOption ? SelectedReamer.Diameter : PartInMeters(ReamerDiameter),
                PipeTypeId = SelectedPipe?.Id.ToString(),
                PipeDiameter = PartInMeters(PipeDiameter),
                PipeThickness = PartInMeters(PipeThickness),
                PipeBendLimit = UtilityInputViewModel.TryParseWholePart(_units, PipeBendRadiusWhole, PipeBendRadiusPart, out var pipeBend) ? pipeBend : (double?)null
            };
        }

        /// <summary>
        /// The rod length the entered ends, depths and angles take (BoreLengthCalculator); empty
        /// while the distance or a rod length is missing.
        /// </summary>
        private void UpdateBoreLength()
        {
            // Comparisons such as "> 0" are false for null, so a missing or unreadable rod length,
            // like a zero or negative one, blanks the result.
            var rodLengthInMeters = RodLengthInMeters();
            var firstRodLengthInMeters = WholeInMeters(FirstRodLength);
            if (!_validator.IsValidCenterLineDistance(CenterLineDistance) || !(rodLengthInMeters > 0) || !(firstRodLengthInMeters > 0))
            {
                BoreLength = "";
                return;
            }

            // The targets are copied so previewing never changes the bore. A null copy, for
            // example from a bore without targets, becomes a new target.
            var start = BoreCopyService.CopyTarget(_bore.Start) ?? new TargetPoint();
            var end = BoreCopyService.CopyTarget(_bore.End) ?? new TargetPoint();
            // Only the end's X comes from the distance field; the start keeps its copied X.
            end.X = WholeInMeters(CenterLineDistance).Value;
            UtilityInputViewModel.TryParseWholePart(_units, StartDepthWhole, StartDepthPart, out var startDepth);
            UtilityInputViewModel.TryParseWholePart(_units, EndDepthWhole, EndDepthPart, out var endDepth);
            // As in ApplyToBore, Y is the ground height at X minus the typed depth. The return
            // values of the parses are not checked here either.
            start.Y = _bore.GetTopographyHeight(start.X) - startDepth;
            end.Y = _bore.GetTopographyHeight(end.X) - endDepth;
            start.Pitch = AngleInRadians(EntryAngle);
            end.Pitch = AngleInRadians(ExitAngle);
            // A valid bore is passed as the path itself. A new bore gets a temporary path made of
            // just the two previewed points.
            var path = _bore.IsValid() ? _bore : new BorePath { Start = start, End = end };
            BoreLength = ShowWhole(BoreLengthCalculator.CalculateNewBoreLength(start, end, path, firstRodLengthInMeters.Value, rodLengthInMeters.Value));
        }

        private double? RodLengthInMeters()
        {
            // A selected rod's length wins over the text field, which then only mirrors it.
            return SelectedRod?.Length ?? WholeInMeters(RodLength);
        }

        private Location StartLocation()
        {
            return ToLocation(StartLatitude, StartLongitude);
        }

        private Location EndLocation()
        {
            return ToLocation(EndLatitude, EndLongitude);
        }

        private static Location ToLocation(double? latitude, double? longitude)
        {
            // Both coordinates are needed; one alone counts as an unset location.
            return latitude is double lat && longitude is double lon ? new Location { Latitude = lat, Longitude = lon } : null;
        }

        /// <summary>
        /// Moves a bore's existing location in place, so whatever holds it sees the move.
        /// </summary>
        private static Location MoveOrCreate(Location current, Location wanted)
        {
            // With no existing location the wanted one is used directly, which is null when that
            // end is unset.
            if (current == null)
            {
                return wanted;
            }
            current.MoveTo(wanted);
            return current;
        }

        private double? AngleInRadians(string angle)
        {
            // Empty or unreadable text gives null rather than 0, and null means no fixed angle.
            return double.TryParse(angle, out var value) ? _units.ConvertToRadians(value) : (double?)null;
        }

        private double? WholeInMeters(string whole)
        {
            return double.TryParse(whole, out var value) ? _units.ConvertToMetricDoubleValue(value) : (double?)null;
        }

        private double? PartInMeters(string part)
        {
            return double.TryParse(part, out var value) ? _units.ConvertPartToMetricDoubleValue(value) : (double?)null;
        }

        /// <summary>
        /// Null gives empty text; values are shown in whole units rounded to two decimals.
        /// </summary>
        private string ShowWhole(double? meters)
        {
            return meters is double value ? Math.Round(_units.ConvertToDisplayDecimal(value), 2).ToString() : "";
        }

        private string ShowPart(double? meters)
        {
            // The value is rounded to two decimals by the conversion and again by Math.Round
            // before formatting.
            return meters is double value ? Math.Round(_units.ConvertEntirelyToDisplayPartWithDecimals(value, 2), 2).ToString() : "";
        }

        private string ShowAngle(double? radians)
        {
            return radians is double value ? _units.ConvertToDisplayAngle(value) : "";
        }

        private static int? ParseId(string id)
        {
            // Empty or non-numeric ids give null, which FindById treats as "take the first".
            return int.TryParse(id, out var value) ? value : (int?)null;
        }

        /// <summary>
        /// The item with the id, else the first item.
        /// </summary>
        private static T FindById<T>(List<T> items, Func<T, int?> idOf, int? id) where T : class
        {
            // A null id never matches, so the first item is returned. An empty list returns null,
            // which the selection setters ignore.
            return items.FirstOrDefault(item => id != null && idOf(item) == id) ?? items.FirstOrDefault();
        }

        /// <summary>
        /// This must name every validity property, because ValidateEntries raises only these after
        /// each check.
        /// </summary>
        private static readonly string[] ValidityFlagNames =
        {
            nameof(BoreNameIsValid), nameof(StartLatitudeValid), nameof(StartLongitudeValid), nameof(EndLatitudeValid),
            nameof(EndLongitudeValid), nameof(CenterLineDistanceIsValid), nameof(StartElevationValid), nameof(EntryAngleIsValid),
            nameof(ExitAngleIsValid), nameof(StartDepthValid), nameof(EndDepthValid), nameof(RodDiameterValid),
            nameof(RodLengthValid), nameof(RodBendValid), nameof(FirstRodLengthValid), nameof(DrillBitDiameterValid),
            nameof(ReamerDiameterValid), nameof(PipeDiameterValid), nameof(PipeThicknessValid), nameof(PipeBendRadiusValid)
        };
    }
}
