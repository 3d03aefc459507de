/*
 * Reads a JSON bore design file into a DesignFileDto and turns it into a Worksite that holds one
 * BorePath, the utilities crossing it and the obstacles near it; Save writes a Worksite back out
 * through BorePathSerializer. LoadToWorksite runs the conversion. It copies project fields,
 * converts finalize data and equipment, and splits the target data points into start, interior
 * targets and end. It then fills the topography and last builds utilities and obstacles. That
 * order matters because utility and obstacle depths are read from the bore's topography height.
 * All file reads and writes go through IFileSystem, so a test double can be injected.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Abstractions;
using System.Linq;
using MoreLinq;
using Newtonsoft.Json;
using Galrinor.BoreAssist.Dtos;
using Galrinor.BoreAssist.Exceptions;
using Galrinor.BoreAssist.Models;
using Galrinor.BoreAssist.Serializers;
using Galrinor.BoreAssist.Services;
using Equipment = Galrinor.BoreAssist.Dtos.Equipment;
using Utility = Galrinor.BoreAssist.Models.Utility;
using TargetPoint = Galrinor.BoreAssist.Models.TargetPoint;
using TopographyPoint = Galrinor.BoreAssist.Models.TopographyPoint;

namespace Galrinor.BoreAssist.Repository
{
    public class BorePathRepository : IBorePathRepository
    {
        private readonly IFileSystem _fileSystem;
        /// <summary>
        /// One serializer instance is reused by every Save call on this repository.
        /// </summary>
        private readonly BorePathSerializer _borePathSerializer = new BorePathSerializer();
        /// <summary>
        /// Converts between bore-relative points and geographic locations, both for the fallback
        /// end location and for obstacle placement.
        /// </summary>
        private readonly CoordinateService coordinateService = new CoordinateService();

        /// <summary>
        /// Passing null, or nothing, gives the real disk-backed file system.
        /// </summary>
        public BorePathRepository(IFileSystem fileSystem = null)
        {
            _fileSystem = fileSystem ?? new FileSystem();
        }

        /// <summary>
        /// Builds a whole Worksite from one file. It throws InvalidBoreFileException when fewer
        /// than two target points exist, and it lets JSON, parse and file errors propagate
        /// uncaught.
        /// </summary>
        public Worksite LoadToWorksite(string filePath)
        {
            var borePath = new BorePath();
            // The worksite is created around the empty borePath first, and every later assignment
            // mutates that same instance.
            var worksite = new Worksite(new List<BorePath> { borePath });

            borePath.Filename = Path.GetFileName(filePath);
            // Path.GetFileName only trims the string, so the abstract file system is first touched
            // here.
            var designFile = LoadBoreFileIntoDto(filePath);
            borePath.Id = designFile.id;
            borePath.ProjectId = designFile.ProjectId;
            borePath.ProjectTitle = designFile.ProjectTitle;
            borePath.ProjectCustomer = designFile.ProjectCustomer;
            borePath.ProjectLocation = designFile.ProjectLocation;

            var targetBorePlan = designFile.TargetBorePlan;
            borePath.Name = targetBorePlan.BoreLineName;
            borePath.BoreLineId = targetBorePlan.BoreLineId;
            borePath.FinalizeData = FinalizeDataFromDto(targetBorePlan.BoreAssistFinalizeData);
            borePath.Equipment = EquipmentFromDto(targetBorePlan.Equipment);

            // Every target point is parsed up front, so a malformed coordinate fails the load
            // before any location or topography work.
            var dataPoints = targetBorePlan.TargetDataPoints.Select(TargetPointFromDto).ToList();
            if (dataPoints.Count < 2)
            {
                throw new InvalidBoreFileException();
            }

            // For five data points, index 0 becomes Start, index 4 becomes End and indices 1 to 3
            // become TargetPoints further down.
            borePath.Start = dataPoints.First();
            borePath.End = dataPoints.Last();

            if (targetBorePlan.CenterLine != null)
            {
                // With a center line, both geographic ends come straight from the file.
                borePath.StartLocation = new Location
                {
                    Longitude = targetBorePlan.CenterLine.Start.Longitude,
                    Latitude = targetBorePlan.CenterLine.Start.Latitude
                };
                borePath.EndLocation = new Location
                {
                    Longitude = targetBorePlan.CenterLine.End.Longitude,
                    Latitude = targetBorePlan.CenterLine.End.Latitude
                };
            }
            else
            {
                if (borePath.End != null)
                {
                    // Without a center line, the start is a default location and the end is placed
                    // due east of it, offset by the end point's X.
                    borePath.StartLocation = BoreLocationDefaults.CalrivioFactory();
                    borePath.EndLocation =
                        coordinateService.GetLocationStraightEastFromLocation(borePath.StartLocation, borePath.End.X);
                }
            }

            var topoData = TopographyPoint3DFromDto(targetBorePlan).ToList();
            if (topoData.Count > 0)
            {
                // First throws InvalidOperationException when no topography point has an X exactly
                // equal to the start X, since the comparison is exact double equality.
                var topoStart = topoData.First(p => p.X == borePath.Start.X); // find the topography starting data point.
                borePath.TopographyPoints.Add(new TopographyPoint(borePath, topoStart.X, topoStart.Y));

                // Removing that instance keeps the start point from being added a second time in
                // the loop below.
                topoData.Remove(topoStart);

                // ResetOrigin runs while the start topography point is the only one, before the
                // remaining points are added.
                borePath.ResetOrigin();

                topoData.ForEach(p =>
                {
                    borePath.TopographyPoints.Add(new TopographyPoint(borePath, p.X, p.Y));
                });
            }

            // Slice takes Count - 2 items starting at index 1, which drops the first and last
            // points; with exactly two points it yields an empty list.
            borePath.TargetPoints = MoreEnumerable.Slice(dataPoints, 1, dataPoints.Count - 2).ToList();

            // Runs only after Start, End, the interior targets and the topography are all set.
            borePath.AdjustTopographyToCoverAllBorePoints();

            // A missing or unparsable start elevation silently becomes 0, and TryParse reads the
            // string with the current culture.
            if (!double.TryParse(targetBorePlan.StartElevation, out var startElevation))
            {
                startElevation = 0;
            }

            borePath.StartElevation = startElevation;

            // A null utility list becomes empty here, so UtilitiesFromDto receives a list.
            var utilities = targetBorePlan.Utilities != null
                ? targetBorePlan.Utilities.ToList()
                : new List<Dtos.Utility>();
            worksite.Utilities = UtilitiesFromDto(utilities, borePath);
            // Utilities built from pothole intersections are appended after those listed in the
            // file.
            worksite.Utilities.AddRange(UtilitiesFromPotholeDtos(targetBorePlan, borePath));

            var obstacles = targetBorePlan.Obstacles != null
                ? targetBorePlan.Obstacles.ToList()
                : new List<ObstacleDto>();
            worksite.Obstacles = ObstaclesFromDto(obstacles, borePath);

            // The worksite mirrors the project fields already copied onto the bore path.
            worksite.ProjectTitle = borePath.ProjectTitle;
            worksite.ProjectId = borePath.ProjectId;
            worksite.ProjectCustomer = borePath.ProjectCustomer;
            worksite.ProjectLocation = borePath.ProjectLocation;

            return worksite;
        }

        /// <summary>
        /// Serializes the whole worksite and overwrites any existing file at the path.
        /// </summary>
        public void Save(string filePath, Worksite worksite)
        {
            var json = _borePathSerializer.Serialize(worksite);

            _fileSystem.File.WriteAllText(filePath, json);
        }

        private DesignFileDto LoadBoreFileIntoDto(string boreFilePath)
        {
            var boreFileJson = _fileSystem.File.ReadAllText(boreFilePath);

            // Malformed JSON throws from Newtonsoft and is not caught here.
            return JsonConvert.DeserializeObject<DesignFileDto>(boreFileJson);
        }

        /// <summary>
        /// X, Y and Z are required and throw if null or not numeric. PN and AN are applied only
        /// when present, and empty accuracy strings become null.
        /// </summary>
        private TargetPoint TargetPointFromDto(Dtos.TargetPoint targetPoint)
        {
            var point = new TargetPoint
            {
                X = double.Parse(targetPoint.X),
                Y = double.Parse(targetPoint.Y),
                Z = double.Parse(targetPoint.Z),
                AzimuthType = AzimuthType.ByCode(targetPoint.AT),
                PitchType = PitchType.ByCode(targetPoint.PT),
                GpsAccuracy = ParseNullable(targetPoint.GpsAccuracy),
                ElevationAccuracy = ParseNullable(targetPoint.ElevationAccuracy)
            };
            // A non-null but empty PN or AN still reaches double.Parse and throws.
            if (targetPoint.PN != null)
            {
                point.Pitch = double.Parse(targetPoint.PN);
            }
            if (targetPoint.AN != null)
            {
                point.Azimuth = double.Parse(targetPoint.AN);
            }

            return point;
        }

        /// <summary>
        /// Only X and Y come from the file and Z is always 0; a null list yields an empty sequence.
        /// Parsing is deferred until the caller enumerates the result.
        /// </summary>
        private IEnumerable<Point3D> TopographyPoint3DFromDto(TargetBorePlan plan)
        {
            return plan.TopographyDataPoints?.Select(point => new Point3D
            {
                X = double.Parse(point.X),
                Y = double.Parse(point.Y),
                Z = 0
            }) ?? new List<Point3D>();
        }

        /// <summary>
        /// Diameter and Clearance use float.Parse and are required. The point list comes from
        /// UtilityPointsFromDto against the same bore path.
        /// </summary>
        private List<Utility> UtilitiesFromDto(List<Dtos.Utility> utilities, BorePath borePath)
        {
            return utilities?.Select(utility =>
                    new Utility()
                    {
                        Id = utility.UtilityId,
                        Label = utility.Label,
                        ClientCode = utility.ClientCode,
                        FullName = utility.FullName,
                        Type = UtilityType.ByName(utility.UtilityType),
                        Diameter = float.Parse(utility.Diameter),
                        Clearance = float.Parse(utility.Clearance),
                        Points = UtilityPointsFromDto(utility, borePath)
                    }).ToList()
                   ?? new List<Utility>();
        }

        /// <summary>
        /// Each obstacle is placed by converting its bore-relative point to a location through the
        /// reference bore. The file's type name picks the shape, Rectangle giving RectangleObstacle
        /// and any other name giving CircleObstacle.
        /// </summary>
        private List<IObstacle> ObstaclesFromDto(List<ObstacleDto> obstacles, BorePath referenceBore)
        {
            return obstacles?.Select(obstacle =>
                {
                    var point = new Point3D
                    {
                        X = double.Parse(obstacle.X),
                        Y = double.Parse(obstacle.Y),
                        Z = double.Parse(obstacle.Z)
                    };

                    double.TryParse(obstacle.Latitude, out var latitude);
                    double.TryParse(obstacle.Longitude, out var longitude);

                    var location = coordinateService.GetLocationFromPoint3D(referenceBore, point);

                    var deserialized = ObstacleType.Rectangle == ObstacleType.ByName(obstacle.ObstacleType)
                        ? RectangleObstacleFromDto(obstacle, location)
                        : CircleObstacleFromDto(obstacle, location);

                    // Depth is the topography height at the obstacle's X minus its Y; a height of
                    // 10 with Y of 7 gives a depth of 3.
                    deserialized.Depth = referenceBore.GetTopographyHeight(double.Parse(obstacle.X)) -
                                       double.Parse(obstacle.Y);

                    return deserialized;
                })
                   .ToList()
                   ?? new List<IObstacle>();
        }

        /// <summary>
        /// Maps the same fields as CircleObstacleFromDto, so a field added to one usually belongs
        /// in the other. Height, Length and Width are required.
        /// </summary>
        private IObstacle RectangleObstacleFromDto(ObstacleDto obstacle, Location location)
        {
            return new RectangleObstacle(location)
            {
                Id = obstacle.ObstacleId,
                Label = obstacle.Label,
                Height = double.Parse(obstacle.Height),
                Length = double.Parse(obstacle.Length),
                Width = double.Parse(obstacle.Width),
                Color = obstacle.ObstacleColor,
                ColorHex = obstacle.ObstacleColorHex,
                Comments = obstacle.Comments,
                ElevationAccuracy = ParseNullable(obstacle.ElevationAccuracy),
                GpsAccuracy = ParseNullable(obstacle.GpsAccuracy)
            };
        }

        private IObstacle CircleObstacleFromDto(ObstacleDto obstacle, Location location)
        {
            return new CircleObstacle(location)
            {
                Id = obstacle.ObstacleId,
                Label = obstacle.Label,
                Height = double.Parse(obstacle.Height),
                Length = double.Parse(obstacle.Length),
                Width = double.Parse(obstacle.Width),
                Color = obstacle.ObstacleColor,
                ColorHex = obstacle.ObstacleColorHex,
                Comments = obstacle.Comments,
                ElevationAccuracy = ParseNullable(obstacle.ElevationAccuracy),
                GpsAccuracy = ParseNullable(obstacle.GpsAccuracy)
            };
        }

        /// <summary>
        /// UtilityDataPoints is dereferenced without a null check, so each utility must carry a
        /// point list.
        /// </summary>
        private List<UtilityDataPoint> UtilityPointsFromDto(Dtos.Utility utility, BorePath borePath)
        {
            return utility.UtilityDataPoints.Select(point =>
                {
                    return new UtilityDataPoint(borePath, new Point3D
                    {
                        X = double.Parse(point.X),
                        Y = double.Parse(point.Y),
                        Z = double.Parse(point.Z)
                    })
                    {
                        // Depth uses the same rule as obstacles: topography height at X minus Y.
                        GpsAccuracy = ParseNullable(point.GpsAccuracy),
                        ElevationAccuracy = ParseNullable(point.ElevationAccuracy),
                        Depth = borePath.GetTopographyHeight(double.Parse(point.X)) - double.Parse(point.Y)
                    };
                })
                .ToList();
        }

        /// <summary>
        /// Missing finalize data stays null. DateTime.Parse throws on a null or unreadable date.
        /// </summary>
        private FinalizeData FinalizeDataFromDto(BoreAssistFinalizeData data)
        {
            if (data == null)
            {
                return null;
            }

            return new FinalizeData
            {
                Status = data.Status,
                Operator = data.Operator,
                Link = data.Link,
                DateTime = DateTime.Parse(data.DateTime),
                RodFoot = data.RodFoot,
                Notes = data.Notes
            };
        }

        /// <summary>
        /// Missing equipment stays null. RodLength and FirstRodLength are required, and every other
        /// numeric field may be empty and becomes null.
        /// </summary>
        private DrillEquipment EquipmentFromDto(Equipment equipment)
        {
            if (equipment == null)
            {
                return null;
            }

            return new DrillEquipment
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
                DrillBitDiameter = ParseNullable(equipment.DrillBitDiameter),
            };
        }

        /// <summary>
        /// Flattens all potholes into one list, where each intersection in a pothole contributes
        /// one utility.
        /// </summary>
        private List<Utility> UtilitiesFromPotholeDtos(TargetBorePlan borePlan, BorePath borePath)
        {
            var result = new List<Utility>();
            if (borePlan.Potholes != null && borePlan.Potholes.Any())
            {
                borePlan.Potholes.ForEach(pothole =>
                {
                    result.AddRange(UtilitiesFromPotholeIntersectionDto(pothole, borePath));
                });
            }

            return result;
        }

        /// <summary>
        /// Each intersection becomes a utility at the pothole's X and the intersection's Y. It has
        /// two points at Z of -50 and 50, a straight segment 100 units long along Z. A null
        /// Intersections list yields an empty list.
        /// </summary>
        private List<Utility> UtilitiesFromPotholeIntersectionDto(PotholeDto pothole, BorePath borePath)
        {
            return pothole.Intersections?.Select(intersection =>
                {
                    var point = new Point3D
                    {
                        X = double.Parse(pothole.X),
                        Y = double.Parse(intersection.Y),
                    };

                    return new Utility()
                    {
                        Label = pothole.Label,
                        Type = UtilityType.ByPotholeIntersectionId(intersection.UtilityTypeId),
                        Diameter = float.Parse(intersection.Diameter),
                        Clearance = float.Parse(intersection.Clearance),
                        Points = new List<UtilityDataPoint>
                        {
                            new UtilityDataPoint(borePath, new Point3D
                            {
                                X = point.X, Y = point.Y, Z = -50
                            }),

                            new UtilityDataPoint(borePath, new Point3D
                            {
                                X = point.X, Y = point.Y, Z = 50
                            })
                        }
                    };
                })
                .ToList() ?? new List<Utility>();
        }

        /// <summary>
        /// Null or empty gives null. Any other string, including whitespace, goes to double.Parse
        /// and throws if it is not a number.
        /// </summary>
        private double? ParseNullable(string num)
        {
            if (string.IsNullOrEmpty(num)) return default(double?);
            return double.Parse(num);
        }
    }
}
