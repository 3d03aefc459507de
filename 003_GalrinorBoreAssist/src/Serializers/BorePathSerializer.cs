/*
 * Turns a worksite's selected bore path, together with the worksite's obstacles and utilities,
 * into one JSON design document. Serialize first calls MissingFields, which both collects the
 * names of required values that are absent and writes defaults into the bore path in place. If any
 * names come back it throws before any DTO is built. Otherwise the builder methods map model
 * values onto DTO fields, mostly as strings via ToString, and pass the selected bore along so
 * obstacle and utility positions are computed relative to it.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Newtonsoft.Json;
using DORROVAN;
using Galrinor.BoreAssist.Models;
using Galrinor.BoreAssist.Dtos;

namespace Galrinor.BoreAssist.Serializers
{
    public class BorePathSerializer
    {
        /// <summary>
        /// Backslash-escaped colons make the separators literal, so the culture's time separator
        /// cannot replace them; the pattern yields milliseconds and a signed offset from UTC.
        /// </summary>
        public static readonly string DateTimeFormat = "yyyy-MM-ddTHH\\:mm\\:ss.fffzzz";


        /// <summary>
        /// Written unchanged into the DORROVANVersion field of every serialized document.
        /// </summary>
        private static readonly string DORROVAN_VERSION = "1.2";


        /// <summary>
        /// Throws ArgumentException whose message lists every missing item, e.g. "BoreLineName,
        /// Obstacle Id required". Even a successful call changes the selected bore, because
        /// validation fills in missing ids and project text. SelectedBore, Obstacles and Utilities
        /// are dereferenced without null checks.
        /// </summary>
        public string Serialize(Worksite worksite)
        {
            // Must run before the mapping below. It supplies the generated ids and titles, and it
            // guarantees that start and end locations exist, that every utility has a non-null
            // Type and at least two points, and that topography is non-empty.
            var missingFields = MissingFields(worksite);

            if (!string.IsNullOrEmpty(missingFields))
            {
                throw new ArgumentException($"{missingFields} required");
            }

            var borePath = worksite.SelectedBore;

            return JsonConvert.SerializeObject(new DesignFileDto
            {
                ProjectId = borePath.ProjectId,
                id = borePath.Id,
                ProjectTitle = borePath.ProjectTitle,
                ProjectCustomer = borePath.ProjectCustomer,
                ProjectLocation = borePath.ProjectLocation,
                DORROVANVersion = DORROVAN_VERSION,
                TargetBorePlan = new TargetBorePlan
                {
                    BoreLineId = borePath.BoreLineId,
                    BoreLineName = borePath.Name,
                    TopographyDataPoints = TopographyDto(borePath),
                    TargetDataPoints = TargetPointDtos(borePath),
                    StartElevation = borePath.StartElevation.ToString(),
                    Equipment = EquipmentDto(borePath),
                    BoreAssistFinalizeData = BoreAssistFinalizeDataDto(borePath),
                    CenterLine = CenterLineDto(borePath),
                    Obstacles = ObstacleDtos(worksite),
                    Utilities = UtilityDtos(worksite.Utilities, borePath)
                }
            });
        }

        /// <summary>
        /// Returns the required names joined with ", ", or an empty string when nothing is missing.
        /// Each check adds its name at most once, however many items fail it.
        /// </summary>
        string MissingFields(Worksite worksite)
        {
            var borePath = worksite.SelectedBore;
            var missingFields = new List<string>();

            if (string.IsNullOrEmpty(borePath.Name)) missingFields.Add("BoreLineName");

            // Generated ids are stored on the bore path, so a later Serialize of the same bore
            // reuses them instead of creating new ones.
            if (string.IsNullOrEmpty(borePath.Id)) borePath.Id = Guid.NewGuid().ToString();
            if (string.IsNullOrEmpty(borePath.ProjectId)) borePath.ProjectId = Guid.NewGuid().ToString();
            // A bore named "North Crossing" with no title gets "North Crossing - OnRig".
            if (string.IsNullOrEmpty(borePath.ProjectTitle)) borePath.ProjectTitle = borePath.Name + " - OnRig";
            if (string.IsNullOrEmpty(borePath.BoreLineId)) borePath.BoreLineId = Guid.NewGuid().ToString();
            // Only null is replaced; an existing empty string is kept as it is.
            if (borePath.ProjectCustomer == null) borePath.ProjectCustomer = "";
            if (borePath.ProjectLocation == null) borePath.ProjectLocation = "";

            if (worksite.Obstacles.Any(obstacle => obstacle.Id == null)) missingFields.Add("Obstacle Id");
            if (worksite.Obstacles.Any(obstacle => obstacle.Label == null)) missingFields.Add("Obstacle Label");
            if (worksite.Obstacles.Any(obstacle => obstacle.Location == null)) missingFields.Add("Obstacle Location");

            if (worksite.Utilities.Any(utility => utility.Id == null)) missingFields.Add("UtilityId");
            if (worksite.Utilities.Any(utility => utility.Type == null)) missingFields.Add("UtilityType");
            if (worksite.Utilities.Any(utility => utility.Label == null)) missingFields.Add("UtilityLabel");
            // A utility with a null list, or with zero or one point, is reported under a single
            // name.
            if (worksite.Utilities.Any(utility => utility.Points == null || utility.Points.Count() < 2)) missingFields.Add("2 UtilityDataPoints");

            // Either location missing reports one combined name, "BoreLocation".
            if (null == borePath.StartLocation ||  null == borePath.EndLocation) missingFields.Add("BoreLocation");
            if (!borePath.TopographyPoints.Any()) missingFields.Add("TopographyOverStart");

            return string.Join(", ", missingFields);
        }

        /// <summary>
        /// Each topography point's RelativeBorePoint X and Y become strings. The list is then
        /// padded to at least two points. With no points, the first check adds (0,0), the count
        /// becomes 1, and the second check adds (End.X, 0). With one point (x,y), the result is
        /// [(x,y), (End.X,0)].
        /// </summary>
        Dtos.TopographyPoint[] TopographyDto(BorePath borePath)
        {
            var points = borePath.TopographyPoints.Select(point =>
                new Dtos.TopographyPoint
                {
                    X = point.RelativeBorePoint.X.ToString(),
                    Y = point.RelativeBorePoint.Y.ToString(),
                }
            ).ToList();

            if (points.Count() == 0) points.Add(new Dtos.TopographyPoint { X = "0", Y = "0" });
            if (points.Count() == 1) points.Add(new Dtos.TopographyPoint { X = borePath.End.X.ToString(), Y = "0" });
            return points.ToArray();
        }

        /// <summary>
        /// Start comes first, then the intermediate TargetPoints in order, then End. Three
        /// intermediate points therefore produce five DTOs. A null Azimuth, Pitch or accuracy
        /// becomes null rather than a string.
        /// </summary>
        Dtos.TargetPoint[] TargetPointDtos(BorePath borePath)
        {
            var targetPoints = new List<Models.TargetPoint>() { borePath.Start };
            targetPoints.AddRange(borePath.TargetPoints);
            targetPoints.Add(borePath.End);

            return targetPoints.Select(point =>
                new Dtos.TargetPoint
                {
                    X = point.X.ToString(),
                    Y = point.Y.ToString(),
                    Z = point.Z.ToString(),
                    AT = point.AzimuthType.ToString(),
                    AN = point.Azimuth?.ToString(),
                    PT = point.PitchType.ToString(),
                    PN = point.Pitch?.ToString(),
                    GpsAccuracy = point.GpsAccuracy?.ToString(),
                    ElevationAccuracy = point.ElevationAccuracy?.ToString()
                }).ToArray();
        }

        /// <summary>
        /// A bore with no equipment serializes a null Equipment. Nullable limits and diameters
        /// likewise stay null instead of becoming strings.
        /// </summary>
        Dtos.Equipment EquipmentDto(BorePath borePath)
        {
            if (borePath.Equipment == null) return null;

            return new Dtos.Equipment
            {
                RodLength = borePath.Equipment.RodLength.ToString(),
                FirstRodLength = borePath.Equipment.FirstRodLength.ToString(),
                MachineId = borePath.Equipment.MachineId,
                RodId = borePath.Equipment.RodId,
                DrillBitToolingId = borePath.Equipment.DrillBitToolingId,
                PipeTypeId = borePath.Equipment.PipeTypeId,
                ReamerToolingId = borePath.Equipment.ReamerToolingId,
                PipeBendLimit = borePath.Equipment.PipeBendLimit?.ToString(),
                RodBendLimit = borePath.Equipment.RodBendLimit?.ToString(),
                RodDiameter = borePath.Equipment.RodDiameter?.ToString(),
                PipeDiameter = borePath.Equipment.PipeDiameter?.ToString(),
                PipeThickness = borePath.Equipment.PipeThickness?.ToString(),
                ReamerDiameter = borePath.Equipment.ReamerDiameter?.ToString(),
                DrillBitDiameter = borePath.Equipment.DrillBitDiameter?.ToString()
            };
        }

        /// <summary>
        /// The status, operator, link, rod foot and notes are copied as they are. The timestamp
        /// goes through DateTimeString, so a missing value stays null.
        /// </summary>
        BoreAssistFinalizeData BoreAssistFinalizeDataDto(BorePath borePath)
        {
            if (borePath.FinalizeData == null) return null;
            var finalizeData = borePath.FinalizeData;

            return new BoreAssistFinalizeData
            {
                Status = finalizeData.Status,
                Operator = finalizeData.Operator,
                Link = finalizeData.Link,
                RodFoot = finalizeData.RodFoot,
                Notes = finalizeData.Notes,
                DateTime = DateTimeString(finalizeData.DateTime)
            };
        }

        /// <summary>
        /// With no obstacles the result is null, not an empty array. CenterPointOn is evaluated
        /// three times per obstacle, once for each coordinate. A null Location or Type gives empty
        /// coordinates or a null type name instead of an exception.
        /// </summary>
        ObstacleDto[] ObstacleDtos(Worksite worksite)
        {
            ObstacleDto[] obstacleDtos = null;
            if (worksite.Obstacles.Any())
            {
                obstacleDtos = worksite.Obstacles.Select(obstacle =>
                    new ObstacleDto
                    {
                        ObstacleId = obstacle.Id,
                        Label = obstacle.Label,
                        Latitude = obstacle.Location != null ? obstacle.Location.Latitude.ToString() : "",
                        Longitude = obstacle.Location != null ? obstacle.Location.Longitude.ToString() : "",
                        ObstacleType = obstacle.Type?.Name,
                        Height = obstacle.Height.ToString(),
                        Length = obstacle.Length.ToString(),
                        Width = obstacle.Width.ToString(),
                        ObstacleColor = obstacle.Color,
                        ObstacleColorHex = obstacle.ColorHex,
                        Comments = obstacle.Comments,
                        GpsAccuracy = obstacle.GpsAccuracy?.ToString(),
                        ElevationAccuracy = obstacle.ElevationAccuracy?.ToString(),
                        X = obstacle.CenterPointOn(worksite.SelectedBore).X.ToString(),
                        Y = obstacle.CenterPointOn(worksite.SelectedBore).Y.ToString(),
                        Z = obstacle.CenterPointOn(worksite.SelectedBore).Z.ToString()
                    }).ToArray();
            }

            return obstacleDtos;
        }

        /// <summary>
        /// With no utilities the result is null. Each utility's points are converted in their
        /// original order by UtilityPointDto against the same bore.
        /// </summary>
        Dtos.Utility[] UtilityDtos(List<Models.Utility> utilities, BorePath bore)
        {
            Dtos.Utility[] utilityDtos = null;
            if (utilities.Any())
            {
                utilityDtos = utilities.Select(utility =>
                    new Dtos.Utility
                    {
                        UtilityId = utility.Id,
                        UtilityType = utility.Type.ToString(),
                        Label = utility.Label,
                        Diameter = utility.Diameter.ToString(),
                        Clearance = utility.Clearance.ToString(),
                        ClientCode = utility.ClientCode,
                        FullName = utility.FullName,
                        UtilityDataPoints = utility.Points.Select(point => UtilityPointDto(point, bore)).ToArray()
                    }).ToArray();
            }

            return utilityDtos;
        }

        /// <summary>
        /// The X, Y and Z values come from PointOn against the bore. A point without a Location
        /// gets a new default Location, so latitude and longitude are written from its default
        /// values instead of failing.
        /// </summary>
        UtilityPoint UtilityPointDto(UtilityDataPoint point, BorePath bore)
        {
            var pointOnBore = point.PointOn(bore);
            var location = point.Location ?? new Location();

            return new UtilityPoint
            {
                X = pointOnBore.X.ToString(),
                Y = pointOnBore.Y.ToString(),
                Z = pointOnBore.Z.ToString(),
                Latitude = location.Latitude.ToString(),
                Longitude = location.Longitude.ToString(),
                GpsAccuracy = point.GpsAccuracy?.ToString(),
                ElevationAccuracy = point.ElevationAccuracy?.ToString()
            };
        }

        /// <summary>
        /// A null value returns null; otherwise the value is formatted with DateTimeFormat.
        /// </summary>
        string DateTimeString(DateTime? dateTime)
        {
            if (!dateTime.HasValue) return null;

            return dateTime.Value.ToString(DateTimeFormat);
        }

        /// <summary>
        /// Returns null if either end location is missing. Serialize rejects that case first, so
        /// from there a CenterLine is always built. Latitudes and longitudes are copied as their
        /// original values, not converted to strings like most other fields.
        /// </summary>
        CenterLine CenterLineDto(BorePath borePath)
        {
            if (borePath.StartLocation == null || borePath.EndLocation == null)
            {
                return null;
            }
            return new CenterLine
            {
                Start = new Coordinate
                {
                    Latitude = borePath.StartLocation.Latitude,
                    Longitude = borePath.StartLocation.Longitude
                },
                End = new Coordinate
                {
                    Latitude = borePath.EndLocation.Latitude,
                    Longitude = borePath.EndLocation.Longitude
                }
            };
        }
    }
}
