/*
 * View model for one topography point's entry form: it turns a distance and elevation into
 * whole/part display strings through the units service, and Save() parses them back into metric
 * values and writes them to the bore path. The constructor used decides the save path. Built from
 * a distance and a height above the origin, it leaves no existing point, so Save() adds a new one.
 * Built from an existing TopographyPoint, it keeps that point, so Save() updates it in place. A
 * failed save sets error flags that the bound label colours and error message read.
 */
using BorePlannerLite.Services;
using Newtonsoft.Json;
using System;
using System.Drawing;
using Galrinor.BoreAssist.Calc;
using Galrinor.BoreAssist.Exceptions;
using Galrinor.BoreAssist.Models;
using Galrinor.BoreAssist.Services;

namespace BorePlannerLite.ViewModels
{
    public class TopographyInputViewModel : BaseViewModel
    {
        private readonly BorePath _borePath;
        private readonly UnitsService _unitsService;
        /// <summary>
        /// Null when the view model was built by the distance constructor; Save() uses this to
        /// choose between adding and updating.
        /// </summary>
        private readonly TopographyPoint _topographyPoint;

        public TopographyInputViewModel(BorePath borePath, UnitsService unitsService, double distance, double distanceAboveOrigin)
        {
            _borePath = borePath;
            _unitsService = unitsService;
            var distanceUnitValue = unitsService.ConvertToDisplayValue(distance);
            DistanceWhole = distanceUnitValue.Whole.ToString();
            DistancePart = distanceUnitValue.Part.ToString();
            // The height is given relative to the bore start, so the stored start elevation is
            // added to get an absolute elevation before converting.
            var elevationUnitValue = unitsService.ConvertToDisplayValue(_borePath.StartElevation + distanceAboveOrigin);
            ElevationWhole = elevationUnitValue.Whole.ToString();
            // The part's sign is flipped when the whole value is negative, so its sign is tied to
            // the whole field's sign.
            if (elevationUnitValue.Whole < 0)
            {
                ElevationPart = (-1 * elevationUnitValue.Part).ToString();
            }
            else
            {
                ElevationPart = elevationUnitValue.Part.ToString();
            }
        }

        public TopographyInputViewModel(BorePath borePath, UnitsService unitsService, TopographyPoint topography)
        {
            _borePath = borePath;
            _unitsService = unitsService;
            _topographyPoint = topography;
            var distanceUnitValue = unitsService.ConvertToDisplayValue(topography.RelativeBorePoint.X);
            DistanceWhole = distanceUnitValue.Whole.ToString();
            DistancePart = distanceUnitValue.Part.ToString();
            
            var elevationUnitValue = unitsService.ConvertToDisplayValue(topography.Elevation);
            ElevationWhole = elevationUnitValue.Whole.ToString();
            // This checks the raw elevation rather than the whole value, because an elevation just
            // below zero converts to a whole of 0, which cannot carry a minus sign.
            if (topography.Elevation < 0)
            {
                // With a "0" whole field, the part must carry the minus sign itself, so it is
                // forced negative through Abs whatever sign it came back with. For example, a
                // whole of 0 and a part of 3 or -3 both show as "-3".
                if (ElevationWhole == "0")
                {
                    ElevationPart = (-1 * Math.Abs(elevationUnitValue.Part)).ToString();
                }
                else
                {
                    ElevationPart = (-1 * elevationUnitValue.Part).ToString();
                }
            }
            else
            {
                ElevationPart = elevationUnitValue.Part.ToString();
            }
        }
        #region Bore Propeties
        private string distanceWhole;
        public string DistanceWhole { get => distanceWhole; set => SetProperty(ref distanceWhole, value); }
        private string distancePart;
        public string DistancePart { get => distancePart; set => SetProperty(ref distancePart, value); }
        
        private string elevationWhole;
        public string ElevationWhole { get => elevationWhole; set => SetProperty(ref elevationWhole, value); }
        private string elevationPart;
        public string ElevationPart { get => elevationPart; set => SetProperty(ref elevationPart, value); }
        public string WholeUnitsLabel { get => _unitsService.GetWholeUnitsLabel(); }
        public string PartUnitsLabel { get => _unitsService.GetPartUnitsLabel(); }

        #endregion Bore Properties


        #region Error Propeties
        private bool missingInformation = false;
        /// <summary>
        /// The two colour properties are computed from private flags that raise no change events of
        /// their own, so this setter raises their notifications too.
        /// </summary>
        public bool MissingInformation { get => missingInformation; set { SetProperty(ref missingInformation, value); OnPropertyChanged(nameof(DistanceLabelColor)); OnPropertyChanged(nameof(ElevationLabelColor)); } }
        private bool missingDistance = false;
        private bool missingElevation = false;
        
        public Color DistanceLabelColor { get => missingDistance ? Color.Red : Color.Black; }
        public Color ElevationLabelColor { get => missingElevation ? Color.Red : Color.Black; }
        public string ErrorMessage { get => "Information is either missing or invalid. Please update the required fields below." ; }
        #endregion Error Propeties


        /// <summary>
        /// Returns true once the bore path has been changed, or false after setting the error
        /// flags. A field that fails to parse leaves its TryParse output at 0.
        /// </summary>
        public bool Save()
        {
            var hasDistanceWhole = int.TryParse(distanceWhole, out var distanceWholeParsed);
            var hasDistancePart = int.TryParse(distancePart, out var distancePartParsed);
            var hasElevationWhole = int.TryParse(elevationWhole, out var elevationWholeParsed);
            var hasElevationPart = int.TryParse(elevationPart, out var elevationPartParsed);
            // One parsed field per value is enough; a blank field contributes zero (the view lets
            // only whole numbers in), so "5" and blank gives 5 whole, 0 part.
            if ((hasDistanceWhole || hasDistancePart) && (hasElevationWhole || hasElevationPart))
            {

                var isUpdatingExistingPoint = _topographyPoint != null;
                var distance = _unitsService.ConvertToMetricDoubleValue(distanceWholeParsed, distancePartParsed);
                var elevation = _unitsService.ConvertToMetricDoubleValue(elevationWholeParsed, elevationPartParsed);
                if (isUpdatingExistingPoint)
                {
                    _borePath.UpdateTopographyPoint(_topographyPoint, distance, elevation);
                }
                else
                {
                    _borePath.AddTopography(distance, elevation);
                }
                // This runs after both adding and updating, so the bore path can re-fit its
                // topography to its bore points.
                _borePath.AdjustTopographyToCoverAllBorePoints();
                return true;
            }
            else
            {
                // Both flags are set before MissingInformation because its setter triggers the
                // colour refresh, which has to read the new values.
                missingDistance = !hasDistanceWhole && !hasDistancePart;
                missingElevation = !hasElevationWhole && !hasElevationPart;
                MissingInformation = true;
                return false;
            }
            
        }
    }
}
