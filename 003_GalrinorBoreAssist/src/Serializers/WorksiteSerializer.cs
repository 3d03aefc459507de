/*
 * Converts a worksite model to and from a JSON document of flat DTOs that store numbers as text,
 * and also builds a worksite from an XML data set. Serialize writes only the worksite's first bore
 * path, as a one-element BorePlans array beside the utility, obstacle, annotation, pinpoint and
 * tie-down lists. Deserialize reads back only the first bore plan and rebuilds one bore path from
 * it. Most helpers come in pairs: numbers go out through ToString and come back through
 * double.Parse or ParseNullable, so a missing nullable value travels as null or an empty string
 * and returns as null. Project fields are written once at worksite level, and on reading they are
 * copied onto both the worksite and the bore path.
 */
using MoreLinq;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using Galrinor.BoreAssist.Dtos;
using Galrinor.BoreAssist.Dtos.BorePlan;
using Galrinor.BoreAssist.Models;
using Utility = Galrinor.BoreAssist.Models.Utility;
using TargetPoint = Galrinor.BoreAssist.Models.TargetPoint;
using TopographyPoint = Galrinor.BoreAssist.Models.TopographyPoint;
using ObstacleDto = Galrinor.BoreAssist.Dtos.BorePlan.ObstacleDto;

namespace Galrinor.BoreAssist.Serializers
{
    /// <summary>
    /// Holds no instance fields, so the same instance can serve any number of calls; DateTimeFormat
    /// is its only static member.
    /// </summary>
    public class WorksiteSerializer
    {
        /// <summary>
        /// Timestamp text for finalize data: date, time with milliseconds (fff) and the UTC offset
        /// (zzz). The colons are escaped so they are written as literal colons rather than as the
        /// culture's time separator.
        /// </summary>
        public static readonly string DateTimeFormat = "yyyy-MM-ddTHH\\:mm\\:ss.fffzzz";

        /// <summary>
        /// Builds one BorePlanWorksiteDto and returns its JSON; any exception from a helper, such
        /// as ToLocationDto, means nothing is returned.
        /// </summary>
        public string Serialize(Worksite worksite)
        {
            // First throws InvalidOperationException when the worksite has no bore paths; paths
            // after the first are not written.
            BorePath borePath = worksite.BorePaths.First();

            // Project fields come from the worksite while Filename comes from the bore path, and
            // BorePathsFromDto puts them all back on the bore path.
            BorePlanWorksiteDto dto = new BorePlanWorksiteDto
            {
                Filename = borePath.Filename,
                ProjectId = worksite.ProjectId,
                ProjectTitle = worksite.ProjectTitle,
                ProjectCustomer = worksite.ProjectCustomer,
                ProjectLocation = worksite.ProjectLocation,
                BorePlans = ToBorePlanDtos(borePath).ToArray(),
                Utilities = worksite.Utilities.Select(ToUtilityDto).ToArray(),
                Obstacles = worksite.Obstacles.Select(ToObstacleDto).ToArray(),
                Annotations = worksite.Annotations.Select(ToAnnotationDto).ToArray(),
                Pinpoints = worksite.Pinpoints.Select(ToPinpointDto).ToArray(),
                TieDowns = worksite.TieDowns.Select(ToTieDownDto).ToArray()
            };

            // Uses default JsonConvert settings; Deserialize reads the same DTO type back with the
            // same defaults.
            return JsonConvert.SerializeObject(dto);
        }

        public BorePath DeserializeToBorePath(string serialized)
        {
            // Runs the full worksite deserialization and keeps only its single bore path, so bad
            // utility or obstacle data still makes this throw.
            return Deserialize(serialized).BorePaths.First();
        }

        public Worksite Deserialize(string serialized)
        {
            // The bore path is built first and handed to the Worksite constructor; the other lists
            // are assigned afterwards through the initializer.
            BorePlanWorksiteDto dto = JsonConvert.DeserializeObject<BorePlanWorksiteDto>(serialized);

            return new Worksite(BorePathsFromDto(dto))
            {
                ProjectCustomer = dto.ProjectCustomer,
                ProjectLocation = dto.ProjectLocation,
                ProjectTitle = dto.ProjectTitle,
                ProjectId = dto.ProjectId,
                Utilities = dto.Utilities.Select(ToUtility).ToList(),
                Annotations = dto.Annotations.Select(ToAnnotation).ToList(),
                Pinpoints = dto.Pinpoints.Select(ToPinpoint).ToList(),
                Obstacles = dto.Obstacles.Select(ToObstacle).ToList(),
                TieDowns = dto.TieDowns.Select(ToTieDown).ToList()
            };
        }

        public Worksite DeserializeXml(string xmlText)
        {
            // StringReader lets DataSet.ReadXml read the text; the reader is disposed once the
            // worksite has been built.
            using (TextReader reader = new StringReader(xmlText))
            {
                DataSet dataSet = new DataSet();
                dataSet.ReadXml(reader);

                // Order matters: this call creates the worksite from the selected bore, and the
                // next two calls add utilities and obstacles to that same instance.
                Worksite worksite = ProjectsDataSetParser.PopulateSelectedBoreOnWorksite(dataSet);
                ProjectsDataSetParser.PopulateUtilitiesOnWorksite(worksite, dataSet);
                ProjectsDataSetParser.PopulateObstaclesOnWorksite(worksite, dataSet);

                return worksite;
            }
        }

        /// <summary>
        /// Returns a one-item list because the format holds a single bore plan; BorePlans.First()
        /// throws if the array is empty.
        /// </summary>
        private List<BorePath> BorePathsFromDto(BorePlanWorksiteDto worksiteDto)
        {
            BorePath borePath = new BorePath
            {
                Filename = worksiteDto.Filename,
                ProjectId = worksiteDto.ProjectId,
                ProjectTitle = worksiteDto.ProjectTitle,
                ProjectCustomer = worksiteDto.ProjectCustomer,
                ProjectLocation = worksiteDto.ProjectLocation
            };

            BorePlanDto dto = worksiteDto.BorePlans.First();

            borePath.BoreLineId = dto.BoreLineId;

            borePath.Id = dto.Id;
            borePath.Name = dto.BoreLineName;

            // Finalize data is optional. DateTime.Parse reads the text written by DateTimeString,
            // and because that text carries an offset the parsed value is converted to local time.
            if (dto.BoreAssistFinalizeData != null)
                borePath.FinalizeData = new FinalizeData
                {
                    Status = dto.BoreAssistFinalizeData.Status,
                    Operator = dto.BoreAssistFinalizeData.Operator,
                    Link = dto.BoreAssistFinalizeData.Link,
                    RodFoot = dto.BoreAssistFinalizeData.RodFoot,
                    Notes = dto.BoreAssistFinalizeData.Notes,
                    DateTime = DateTime.Parse(dto.BoreAssistFinalizeData.DateTime)
                };

            if (dto.Equipment != null)
            {
                EquipmentDto equipment = dto.Equipment;

                // RodLength and FirstRodLength must be present, since double.Parse throws on null
                // or empty text; the limits and diameters go through ParseNullable, so empty text
                // becomes null.
                borePath.Equipment = new DrillEquipment
                {
                    RodLength = double.Parse(equipment.RodLength),
                    FirstRodLength = double.Parse(equipment.FirstRodLength),
                    MachineId = equipment.MachineId,
                    RodId = equipment.RodId,
                    DrillBitToolingId = equipment.DrillBitToolingId,
                    PipeTypeId = equipment.PipeTypeId,
                    ReamerToolingId = equipment.ReamerToolingId,
                    PipeBendLimit = ParseNullable(equipment.PipeBendLimit),
                    RodBendLimit = ParseNullable(equipment.RodBendLimit),
                    RodDiameter = ParseNullable(equipment.RodDiameter),
                    PipeDiameter = ParseNullable(equipment.PipeDiameter),
                    PipeThickness = ParseNullable(equipment.PipeThickness),
                    ReamerDiameter = ParseNullable(equipment.ReamerDiameter),
                    DrillBitDiameter = ParseNullable(equipment.DrillBitDiameter)
                };
            }

            // ToTargetPointFromDto dereferences Point and Point.Location, so Start and End must
            // both be present in the file.
            borePath.Start = ToTargetPointFromDto(dto.Start);
            borePath.End = ToTargetPointFromDto(dto.End);
            borePath.TargetPoints = dto.TargetPoints.Select(ToTargetPointFromDto).ToList();
            // ToLocation gives null when either coordinate text is null or empty.
            borePath.StartLocation = ToLocation(dto.StartLocation);
            borePath.EndLocation = ToLocation(dto.EndLocation);

            // The topography point whose X text equals the start target's X text is added first;
            // the test compares strings, not numbers.
            PointDto start = dto.Topography.FirstOrDefault(point => point.X == dto.Start.Point.X);

            if (start != null)
                borePath.TopographyPoints.Add(new TopographyPoint(borePath, double.Parse(start.X), double.Parse(start.Y)));

            // Every point whose X text is not exactly "0" then follows in file order, reading only
            // X and Y. Example: start X "0" and topography X values "0", "12.5", "30" give points
            // at 0, 12.5 and 30, with the start one first.
            dto.Topography.Where(point => point.X != "0")
                .ForEach(p => borePath.TopographyPoints.Add(new TopographyPoint(borePath, double.Parse(p.X), double.Parse(p.Y))));

            // Called only after the topography list has been filled from the file.
            borePath.AdjustTopographyToCoverAllBorePoints();
            // Empty or missing elevation text becomes 0. ToLocationDto writes an unset elevation
            // as "", because Nullable ToString returns an empty string when there is no value.
            borePath.StartElevation = string.IsNullOrEmpty(dto.StartLocation?.Elevation) ? 0 : double.Parse(dto.StartLocation.Elevation);
            borePath.Comments = dto.Comments;

            return new List<BorePath> {borePath};
        }

        /// <summary>
        /// Diameter and Clearance are read back by float.Parse in ToUtility, and Type comes back
        /// through UtilityType.ByName.
        /// </summary>
        private UtilityDto ToUtilityDto(Utility utility)
        {
            return new UtilityDto
            {
                Id = utility.Id,
                Label = utility.Label,
                Diameter = utility.Diameter.ToString(),
                Clearance = utility.Clearance.ToString(),
                ClientCode = utility.ClientCode,
                Type = utility.Type.ToString(),
                FullName = utility.FullName,
                Points = utility.Points.Select(ToUtilityPointDto).ToArray()
            };
        }

        /// <summary>
        /// Location is dereferenced without a null check, so every annotation must have one.
        /// </summary>
        private AnnotationDto ToAnnotationDto(Annotation annotation)
        {
            return new AnnotationDto
            {
                Text = annotation.Text,
                Location = new LocationDto
                {
                    Latitude = annotation.Location.Latitude.ToString(),
                    Longitude = annotation.Location.Longitude.ToString()
                }
            };
        }

        /// <summary>
        /// Both coordinate texts must parse; double.Parse throws on null or bad text.
        /// </summary>
        private Annotation ToAnnotation(AnnotationDto dto)
        {
            return new Annotation
            {
                Text = dto.Text,
                Location = new Location
                {
                    Latitude = double.Parse(dto.Location.Latitude),
                    Longitude = double.Parse(dto.Location.Longitude)
                }
            };
        }

        /// <summary>
        /// The colour travels by its Name and is rebuilt with Color.FromName in ToPinpoint.
        /// </summary>
        private PinpointDto ToPinpointDto(Pinpoint pinpoint)
        {
            return new PinpointDto
            {
                Title = pinpoint.Title,
                Location = new LocationDto
                {
                    Latitude = pinpoint.Location.Latitude.ToString(),
                    Longitude = pinpoint.Location.Longitude.ToString()
                },
                Color = pinpoint.Color.Name,
                Comment = pinpoint.Comment
            };
        }

        private Pinpoint ToPinpoint(PinpointDto dto)
        {
            return new Pinpoint
            {
                Title = dto.Title,
                Location = new Location
                {
                    Latitude = double.Parse(dto.Location.Latitude),
                    Longitude = double.Parse(dto.Location.Longitude)
                },
                Color = System.Drawing.Color.FromName(dto.Color),
                Comment = dto.Comment
            };
        }

        /// <summary>
        /// Both ends are written as full coordinate pairs; ToTieDown wraps each end back in a
        /// TieDownPoint.
        /// </summary>
        private TieDownDto ToTieDownDto(TieDown tieDown)
        {
            return new TieDownDto
            {
                Title = tieDown.Title,
                StartLocation = new LocationDto
                {
                    Latitude = tieDown.StartLocation.Latitude.ToString(),
                    Longitude = tieDown.StartLocation.Longitude.ToString()
                },
                StartNotes = tieDown.StartNotes,
                EndLocation = new LocationDto
                {
                    Latitude = tieDown.EndLocation.Latitude.ToString(),
                    Longitude = tieDown.EndLocation.Longitude.ToString(),
                },
                EndNotes = tieDown.EndNotes
            };
        }

        private TieDown ToTieDown(TieDownDto dto)
        {
            return new TieDown
            {
                Title = dto.Title,
                StartLocation = new TieDownPoint(new Location
                {
                    Latitude = double.Parse(dto.StartLocation.Latitude),
                    Longitude = double.Parse(dto.StartLocation.Longitude)
                }),
                StartNotes = dto.StartNotes,
                EndLocation = new TieDownPoint(new Location
                {
                    Latitude = double.Parse(dto.EndLocation.Latitude),
                    Longitude = double.Parse(dto.EndLocation.Longitude),
                }),
                EndNotes = dto.EndNotes
            };
        }

        /// <summary>
        /// A point without a location writes null latitude and longitude, which
        /// ToUtilityPointFromDto turns back into a null location; accuracies and depth are written
        /// through ToString.
        /// </summary>
        private UtilityPointDto ToUtilityPointDto(UtilityDataPoint point)
        {
            return new UtilityPointDto()
            {
                Location = new LocationDto
                {
                    Latitude = point.Location?.Latitude.ToString(),
                    Longitude = point.Location?.Longitude.ToString(),
                    ElevationAccuracy = point.ElevationAccuracy.ToString(),
                    GpsAccuracy = point.GpsAccuracy.ToString()
                },
                Depth = point.Depth.ToString()
            };
        }

        /// <summary>
        /// Points are rebuilt in order through ToUtilityPointFromDto.
        /// </summary>
        private Utility ToUtility(UtilityDto dto)
        {
            return new Utility
            {
                Id = dto.Id,
                Label = dto.Label,
                Diameter = float.Parse(dto.Diameter),
                Clearance = float.Parse(dto.Clearance),
                ClientCode = dto.ClientCode,
                Type = UtilityType.ByName(dto.Type),
                FullName = dto.FullName,
                Points = dto.Points.Select(ToUtilityPointFromDto).ToList()
            };
        }

        private UtilityDataPoint ToUtilityPointFromDto(UtilityPointDto point)
        {            
            // A null location object or a null coordinate text gives a point with no location; the
            // accuracies are still read when the location object exists, and Depth must always
            // parse.
            Location location = point.Location == null  || point.Location.Latitude == null || point.Location.Longitude == null
                ? null
                : new Location { Latitude = double.Parse(point.Location.Latitude), Longitude = double.Parse(point.Location.Longitude) };

            return new UtilityDataPoint(location)
            {
                ElevationAccuracy = ParseNullable(point.Location?.ElevationAccuracy),
                GpsAccuracy = ParseNullable(point.Location?.GpsAccuracy),
                Depth = double.Parse(point.Depth)
            };
        }

        private List<BorePlanDto> ToBorePlanDtos(BorePath borePath)
        {
            // Always a single bore plan. StartLocation carries StartElevation and EndLocation has
            // none, and both throw through ToLocationDto when a coordinate is missing. Topography
            // is written as each point's RelativeBorePoint with X, Y and Z, while BorePathsFromDto
            // reads only X and Y back.
            BorePlanDto[] result = new[]
            {
                new BorePlanDto
                {
                    BoreLineId = borePath.BoreLineId,
                    Id = borePath.Id,
                    BoreLineName = borePath.Name,
                    BoreAssistFinalizeData = ToBoreAssistFinalizeDataDto(borePath),
                    Equipment = ToEquipmentDto(borePath.Equipment),                   
                    StartLocation = ToLocationDto(borePath.StartLocation?.Latitude, borePath.StartLocation?.Longitude, borePath.StartElevation),
                    EndLocation = ToLocationDto(borePath.EndLocation?.Latitude, borePath.EndLocation?.Longitude, null),
                    Topography = ToTopographyDtos(borePath.TopographyPoints.Select(t=>t.RelativeBorePoint).ToList()),
                    Start = ToTargetPointDto(borePath.Start),
                    End = ToTargetPointDto(borePath.End),
                    TargetPoints = ToTargetPointDtos(borePath.TargetPoints),
                    Comments = borePath.Comments
                }
            };

            return new List<BorePlanDto>(result);
        }

        /// <summary>
        /// Vertices are mapped lazily and only turned into an array when the DTO is built. A null
        /// obstacle Location is written as null rather than reaching the throw in ToLocationDto.
        /// </summary>
        private ObstacleDto ToObstacleDto(IObstacle obstacle)
        {
            IEnumerable<LocationDto> vertices = obstacle.Vertices.Select(v => ToLocationDto(v.Latitude, v.Longitude, null));

            return new ObstacleDto
            {
                Id = obstacle.Id,
                Label = obstacle.Label,
                Type = obstacle.Type?.Name,
                Color = obstacle.Color,
                ColorHex = obstacle.ColorHex,
                Comments = obstacle.Comments,
                Height = obstacle.Height.ToString(),
                Width = obstacle.Width.ToString(),
                Length = obstacle.Length.ToString(),
                Location = obstacle.Location == null ? null : ToLocationDto(obstacle.Location.Latitude, obstacle.Location.Longitude, null, obstacle.GpsAccuracy, obstacle.ElevationAccuracy),
                Depth = obstacle.Depth.ToString(),
                Vertices = vertices.ToArray()
            };
        }

        /// <summary>
        /// Missing or empty coordinate text gives a null location; GpsAccuracy and
        /// ElevationAccuracy are still read from the location DTO when it exists.
        /// </summary>
        private IObstacle ToObstacle(ObstacleDto dto)
        {
            Location location = dto.Location == null || string.IsNullOrEmpty(dto.Location.Latitude) || string.IsNullOrEmpty(dto.Location.Longitude)
                ? null
                : new Location { Latitude = double.Parse(dto.Location.Latitude), Longitude = double.Parse(dto.Location.Longitude) };

            // Only a Circle type gives a CircleObstacle, which takes no vertices; any other result
            // of ObstacleType.ByName is read as a rectangle.
            if (ObstacleType.Circle == ObstacleType.ByName(dto.Type))
            {
                return new CircleObstacle(location)
                {
                    Id = dto.Id,
                    Label = dto.Label,
                    Color = dto.Color,
                    ColorHex = dto.ColorHex,
                    Comments = dto.Comments,
                    Height = double.Parse(dto.Height),
                    Width = double.Parse(dto.Width),
                    Length = double.Parse(dto.Length),
                    GpsAccuracy = ParseNullable(dto.Location?.GpsAccuracy),
                    ElevationAccuracy = ParseNullable(dto.Location?.ElevationAccuracy),
                    Depth = double.Parse(dto.Depth)
                };
            }

            // Each vertex needs both coordinate texts, since double.Parse throws on null.
            IEnumerable<Location> vertices = dto.Vertices.Select(v => new Location { Latitude = double.Parse(v.Latitude), Longitude = double.Parse(v.Longitude) });

            return new RectangleObstacle(location)
            {
                Id = dto.Id,
                Label = dto.Label,
                Color = dto.Color,
                ColorHex = dto.ColorHex,
                Comments = dto.Comments,
                Height = double.Parse(dto.Height),
                Width = double.Parse(dto.Width),
                Length = double.Parse(dto.Length),
                GpsAccuracy = ParseNullable(dto.Location?.GpsAccuracy),
                ElevationAccuracy = ParseNullable(dto.Location?.ElevationAccuracy),
                Depth = double.Parse(dto.Depth),
                Vertices = vertices.ToList()
            };
        }

        private TargetPointDto[] ToTargetPointDtos(List<TargetPoint> targets) => targets.Select(ToTargetPointDto).ToArray();

        /// <summary>
        /// Only the accuracies go into the point's LocationDto. Azimuth and Pitch use ?. so an
        /// unset value is written as null, and ParseNullable reads it back as null.
        /// </summary>
        private TargetPointDto ToTargetPointDto(TargetPoint target)
        {
            return new TargetPointDto
            {
                Point = new PointDto
                {
                    Location = new LocationDto
                    {
                        ElevationAccuracy = target.ElevationAccuracy?.ToString(),
                        GpsAccuracy = target.GpsAccuracy?.ToString()
                    },
                    X = target.X.ToString(),
                    Y = target.Y.ToString(),
                    Z = target.Z.ToString()
                },
                Azimuth = target.Azimuth?.ToString(),
                AzimuthType = target.AzimuthType.ToString(),
                Pitch = target.Pitch?.ToString(),
                PitchType = target.PitchType.ToString()
            };
        }

        /// <summary>
        /// Point.Location must be present, because both accuracies are read from it without a null
        /// check; X, Y and Z must all parse.
        /// </summary>
        private TargetPoint ToTargetPointFromDto(TargetPointDto dto)
        {
            return new TargetPoint
            {
                X = double.Parse(dto.Point.X),
                Y = double.Parse(dto.Point.Y),
                Z = double.Parse(dto.Point.Z),
                Azimuth = ParseNullable(dto.Azimuth),
                AzimuthType = AzimuthType.ByCode(dto.AzimuthType),
                Pitch = ParseNullable(dto.Pitch),
                PitchType = PitchType.ByCode(dto.PitchType),
                ElevationAccuracy = ParseNullable(dto.Point.Location.ElevationAccuracy),
                GpsAccuracy = ParseNullable(dto.Point.Location.GpsAccuracy)
            };
        }

        private PointDto[] ToTopographyDtos(List<Point3D> topographyPoints) => topographyPoints.Select(ToPointDto).ToArray();

        /// <summary>
        /// Overload without accuracies; the null accuracies are written as empty strings.
        /// </summary>
        private LocationDto ToLocationDto(double? latitude, double? longitude, double? elevation)
        {
            return ToLocationDto(latitude, longitude, elevation, null, null);
        }

        private LocationDto ToLocationDto(double? latitude, double? longitude, double? elevation, double? gpsAccuracy, double? elevationAccuracy)
        {
            // Both coordinates are required. A bore path or vertex with no location makes the
            // whole Serialize call throw, so nothing is written; an obstacle's is written as null.
            if (latitude == null || longitude == null)
                throw new ArgumentException("Missing Bore Location Data");

            // Example: latitude 51.5, longitude -0.12 and no elevation give "51.5", "-0.12" and ""
            // under a culture that uses '.' as its decimal separator.
            return new LocationDto
            {
                Latitude = latitude.ToString(),
                Longitude = longitude.ToString(),
                Elevation = elevation.ToString(),
                GpsAccuracy = gpsAccuracy.ToString(),
                ElevationAccuracy = elevationAccuracy.ToString()
            };
        }

        /// <summary>
        /// Returns null when the bore path has no finalize data, and BorePathsFromDto then leaves
        /// FinalizeData unset.
        /// </summary>
        private BoreAssistFinalizeData ToBoreAssistFinalizeDataDto(BorePath borePath)
        {
            if (borePath.FinalizeData == null)
                return null;

            FinalizeData finalizeData = borePath.FinalizeData;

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
        /// Null equipment is written as null, and the reader only builds DrillEquipment when the
        /// DTO is present.
        /// </summary>
        private EquipmentDto ToEquipmentDto(DrillEquipment equipment)
        {
            if (equipment == null)
                return null;
            
            return new EquipmentDto
            {
                RodLength = equipment.RodLength.ToString(),
                FirstRodLength = equipment.FirstRodLength.ToString(),
                MachineId = equipment.MachineId,
                RodId = equipment.RodId,
                DrillBitToolingId = equipment.DrillBitToolingId,
                PipeTypeId = equipment.PipeTypeId,
                ReamerToolingId = equipment.ReamerToolingId,
                PipeBendLimit = equipment.PipeBendLimit?.ToString(),
                RodBendLimit = equipment.RodBendLimit?.ToString(),
                RodDiameter = equipment.RodDiameter?.ToString(),
                PipeDiameter = equipment.PipeDiameter?.ToString(),
                PipeThickness = equipment.PipeThickness?.ToString(),
                ReamerDiameter = equipment.ReamerDiameter?.ToString(),
                DrillBitDiameter = equipment.DrillBitDiameter?.ToString()
            };
        }

        /// <summary>
        /// Dereferences dto, so the location DTO itself must exist; only its coordinate texts may
        /// be missing.
        /// </summary>
        private Location ToLocation(LocationDto dto)
        {
            if (string.IsNullOrEmpty(dto.Latitude) || string.IsNullOrEmpty(dto.Longitude))
                return null;

            return new Location
            {
                Latitude = double.Parse(dto.Latitude),
                Longitude = double.Parse(dto.Longitude)
            };
        }
        /// <summary>
        /// Null stays null; any other value is formatted with DateTimeFormat, which
        /// BorePathsFromDto parses back.
        /// </summary>
        private string DateTimeString(DateTime? dateTime)
        {
            if (dateTime == null)
                return null;

            return dateTime.Value.ToString(DateTimeFormat);
        }

        /// <summary>
        /// Null and empty text both give null; any other text, including whitespace, goes to
        /// double.Parse. That call uses the current culture, just as ToString does on writing, so
        /// reading needs the same decimal separator. Example: "" gives null and "2.5" gives 2.5.
        /// </summary>
        private double? ParseNullable(string num)
        {
            return num == null || num == string.Empty ? (double?)null : double.Parse(num);
        }

        /// <summary>
        /// Reverse of ToPointDto; all three coordinate texts must parse.
        /// </summary>
        private Point3D ToPoint3D(PointDto dto)
        {
            return new Point3D
            {
                X = double.Parse(dto.X),
                Y = double.Parse(dto.Y),
                Z = double.Parse(dto.Z)
            };
        }

        /// <summary>
        /// Writes each coordinate with ToString; ToTopographyDtos uses it for the topography list.
        /// </summary>
        private PointDto ToPointDto(Point3D point)
        {
            return new PointDto
            {
                X = point.X.ToString(),
                Y = point.Y.ToString(),
                Z = point.Z.ToString()
            };
        }
    }
}
