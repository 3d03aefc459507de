/*
 * Loads the stored rig configuration once and edits that same object in place as the units, rod
 * and first rod length change, writing it back only when HandleSave runs. Lengths are kept in
 * metres in the configuration and shown as rounded text through a UnitsService built from the
 * current units. Each unit toggle replaces that service and raises change events for every value
 * whose text or image depends on it. The first rod length is typed by the user, so each edit
 * converts it back to metres.
 */
using System;
using System.Linq;
using BorePlannerLite.Services;
using Galrinor.BoreAssist.Models;
using Galrinor.BoreAssist.Services;
using Xamarin.Forms;

namespace BorePlannerLite.ViewModels
{
    /// <summary>
    /// The settings page: angle and distance units, the machine and rod, and the first rod length.
    /// Nothing is stored until HandleSave; lengths show in the units chosen on the page.
    /// </summary>
    public class RigSetupViewModel : MachineAndRodViewModel
    {
        private const string SELECTED_IMAGE = "radio_selected";
        private const string UNSELECTED_IMAGE = "radio_unselected";

        private readonly IRigSettingsService _rigSettingsService;
        /// <summary>
        /// Shared by every handler: the toggles and the FirstRodLength setter change it directly,
        /// and HandleSave only fills in the ids and stores it.
        /// </summary>
        private RigConfiguration _config;
        /// <summary>
        /// Replaced after each unit change so conversions follow the units now in _config.
        /// </summary>
        private UnitsService _units;
        private Rod selectedRod;
        private string rodDiameter;
        private string rodLength;
        private string rodBend;
        private string firstRodLength;

        public RigSetupViewModel(IRigSettingsService rigSettingsService) : base(new DrillingEquipmentService())
        {
            _rigSettingsService = rigSettingsService;
            _config = rigSettingsService.GetRigConfiguration();
            _units = new UnitsService(_config);
            var machineId = _config.MachineId;
            // Falls back to the first machine when the stored id matches none, and to null when
            // the list is empty. The rod below works the same way, except that the setter ignores
            // a null rod.
            SelectedMachine = MachineList.FirstOrDefault(machine => machine.Id == machineId) ?? MachineList.FirstOrDefault();
            var rodId = _config.RodId;
            SelectedRod = RodList.FirstOrDefault(rod => rod.Id == rodId) ?? RodList.FirstOrDefault();
            // Written to the field, not the property, so the stored metres are not replaced by a
            // value converted back from the rounded text.
            firstRodLength = _config.FirstRodLength is double length ? ShowNumber(_units.ConvertToDisplayDecimal(length)) : "";
        }

        public bool IsDegrees => _config.AngleUnitType == RigConfigurationEnums.AngleUnitType.Degrees;

        public bool IsImperial => _config.DistanceUnitType == RigConfigurationEnums.DistanceUnitType.Imperial;

        public ImageSource AnglePercentImage => RadioImage(!IsDegrees);

        public ImageSource AngleDegreeImage => RadioImage(IsDegrees);

        public ImageSource DistanceImperialImage => RadioImage(IsImperial);

        public ImageSource DistanceMetricImage => RadioImage(!IsImperial);

        public string PartUnitsLabel => _units.GetPartUnitsLabel();

        public string WholeUnitsLabel => _units.GetWholeUnitsLabel();

        public override Rod SelectedRod
        {
            get => selectedRod;
            set
            {
                // A null selection is dropped, leaving the previous rod and its shown sizes in
                // place.
                if (value == null)
                {
                    return;
                }
                selectedRod = value;
                OnPropertyChanged();
                ShowRod();
            }
        }

        public string RodDiameter { get => rodDiameter; set => SetProperty(ref rodDiameter, value); }

        public string RodLength { get => rodLength; set => SetProperty(ref rodLength, value); }

        public string RodBend { get => rodBend; set => SetProperty(ref rodBend, value); }

        public string FirstRodLength
        {
            get => firstRodLength;
            set
            {
                // Only a real change reconverts. Text that is not a number stores null, which
                // HandleSave then saves as no first rod length.
                if (SetProperty(ref firstRodLength, value))
                {
                    _config.FirstRodLength = FirstRodLengthInMeters();
                }
            }
        }

        public void HandleAngleToggle()
        {
            _config.AngleUnitType = IsDegrees ? RigConfigurationEnums.AngleUnitType.Percent : RigConfigurationEnums.AngleUnitType.Degrees;
            _units = new UnitsService(_config);
            OnPropertyChanged(nameof(IsDegrees));
            OnPropertyChanged(nameof(AnglePercentImage));
            OnPropertyChanged(nameof(AngleDegreeImage));
        }

        /// <summary>
        /// Switches imperial and metric; the lengths on the page are shown again in the new units,
        /// the first rod length from the metres it was typed as.
        /// </summary>
        public void HandleDistanceToggle()
        {
            _config.DistanceUnitType = IsImperial ? RigConfigurationEnums.DistanceUnitType.Metric : RigConfigurationEnums.DistanceUnitType.Imperial;
            _units = new UnitsService(_config);
            if (_config.FirstRodLength is double meters)
            {
                // Redisplayed from the stored metres instead of converting the old text, so
                // repeated toggles add no rounding error. When nothing numeric was entered, the
                // typed text stays as it is.
                firstRodLength = ShowNumber(_units.ConvertToDisplayDecimal(meters));
                OnPropertyChanged(nameof(FirstRodLength));
            }
            ShowRod();
            OnPropertyChanged(nameof(IsImperial));
            OnPropertyChanged(nameof(DistanceImperialImage));
            OnPropertyChanged(nameof(DistanceMetricImage));
            OnPropertyChanged(nameof(PartUnitsLabel));
            OnPropertyChanged(nameof(WholeUnitsLabel));
        }

        /// <summary>
        /// Stores the units, machine, rod and first rod length (none when the entry is not a
        /// number).
        /// </summary>
        public void HandleSave()
        {
            // Ids are read from the selection only now, because the units and first rod length are
            // already in _config.
            _config.MachineId = SelectedMachine?.Id;
            _config.RodId = SelectedRod?.Id;
            _rigSettingsService.SaveRigConfiguration(_config);
        }

        private double? FirstRodLengthInMeters()
        {
            // Parsed with the current culture and in the units now shown, so the result is in
            // metres whichever units were active when it was typed.
            return double.TryParse(FirstRodLength, out var length) ? _units.ConvertToMetricDoubleValue(length) : (double?)null;
        }

        private void ShowRod()
        {
            if (SelectedRod == null)
            {
                return;
            }
            // Runs after a rod change and after a distance toggle, so all three sizes follow both.
            RodDiameter = ShowNumber(_units.ConvertEntirelyToDisplayPartWithDecimals(SelectedRod.Diameter, 2));
            RodLength = ShowNumber(_units.ConvertToDisplayDecimal(SelectedRod.Length));
            RodBend = ShowNumber(_units.ConvertToDisplayDecimal(SelectedRod.BendRadius));
        }

        private static string ShowNumber(double value)
        {
            // Rounds to two places before formatting, so 3.14159 shows as "3.14". The current
            // culture decides the decimal separator.
            return Math.Round(value, 2).ToString();
        }

        private static ImageSource RadioImage(bool isSelected)
        {
            return ImageSource.FromFile(isSelected ? SELECTED_IMAGE : UNSELECTED_IMAGE);
        }
    }
}
