/*
 * Converts a Projects DataSet into worksite model objects. Bores, utilities and obstacles all come
 * from rows of the "UtilityItemBase" table, and each reaches its details through named child
 * relations. PopulateSelectedBoreOnWorksite creates the Worksite, and the other two public methods
 * add to a worksite passed in, so a caller creates the worksite first. Nearly every value is
 * stored as a string and read with double.Parse or float.Parse, so a missing or malformed value
 * throws instead of being skipped. A target's vertical position depends on the bore's topography,
 * which is why the bore's end targets are built again once topography is loaded.
 */
using Esri.ArcGISRuntime.Geometry;
using MoreLinq;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Galrinor.BoreAssist.Models;

namespace Galrinor.BoreAssist.Serializers
{
    /// <summary>
    /// Holds only static methods and keeps no state between calls, so the public methods can be
    /// called in any order once a worksite exists.
    /// </summary>
    class ProjectsDataSetParser
    {
        /// <summary>
        /// Builds a worksite holding the single selected bore and its points, based on the provided Projects DataSet.
        /// </summary>
        /// <param name="worksiteDataSet">The DataSet to parse the selected bore from.</param>
        public static Worksite PopulateSelectedBoreOnWorksite(DataSet worksiteDataSet)
        {
            // Stays null when no row has target data points, and the worksite is then built around
            // a list holding one null entry.
            BorePath selectedBore = null;
            foreach (DataRow boreRow in worksiteDataSet.Tables["UtilityItemBase"].Rows)
            {
                var points = boreRow.GetChildRows("UtilityItemBase_BorePlanTargetDataPoints");
                if (points.Length != 0) // The selected bore has target data points -- otherwise, it might be a remembered but deselected connector
                {
                    selectedBore = new BorePath();
                    // A fresh GUID is used on every call, so parsing the same DataSet twice gives
                    // two different file names.
                    selectedBore.Filename = Guid.NewGuid().ToString() + ".boreplan";
                    // These first Start and End values are built before any topography is loaded,
                    // so they exist when PopulateTopographyOnBore calls
                    // AdjustTopographyToCoverAllBorePoints.
                    selectedBore.Start = BuildTargetFromTargetDataPoint(selectedBore, points.First());
                    // Only the first Point child of the data point is read, and indexing [0]
                    // throws if the data point has no Point child.
                    selectedBore.StartLocation = BuildLocationFromPoint(points.First().GetChildRows("BorePlanTargetDataPoints_Point")[0]);
                    selectedBore.End = BuildTargetFromTargetDataPoint(selectedBore, points.Last());
                    selectedBore.EndLocation = BuildLocationFromPoint(points.Last().GetChildRows("BorePlanTargetDataPoints_Point")[0]);
                    PopulateEquipmentOnBore(selectedBore, boreRow);
                    PopulateTopographyOnBore(selectedBore, boreRow);
                    // now add in the target points:
                    selectedBore.Start = BuildTargetFromTargetDataPoint(selectedBore, points.First());
                    // Rebuilding Start and End after topography is loaded makes their Y come from
                    // the loaded ground heights, not from the bore's state before loading.
                    selectedBore.End = BuildTargetFromTargetDataPoint(selectedBore, points.Last());
                    // The index filter drops the first and last rows, which are already Start and
                    // End. For example, 5 points give 3 TargetPoints (indexes 1 to 3), and 1 or 2
                    // points give none.
                    foreach (var dataRow in points.Where((dataRow, i) => (i != 0) && (i != points.Length - 1)))
                    {
                        selectedBore.TargetPoints.Add(BuildTargetFromTargetDataPoint(selectedBore, dataRow));
                    }
                    // Only the first row with target data points becomes the selected bore, and
                    // any later such rows are ignored.
                    break;
                }
            }
            return new Worksite(new List<BorePath> { selectedBore });
        }
        
        /// <summary>
        /// Populates the utilities on the specified worksite, based on the provided Projects DataSet.
        /// </summary>
        /// <param name="worksite">The worksite on which to populate the utilities.</param>
        /// <param name="worksiteDataSet">The DataSet to parse and populate the worksite's utilities from.</param>
        public static void PopulateUtilitiesOnWorksite(Worksite worksite, DataSet worksiteDataSet)
        {
            foreach (DataRow utilityRow in worksiteDataSet.Tables["UtilityItemBase"].Rows)
            {
                var utilityPoints = utilityRow.GetChildRows("UtilityItemBase_UtilityDataPoints");
                // Rows without UtilityDataPoints, such as bore or obstacle rows in the same table,
                // are skipped.
                if (utilityPoints.Length != 0)
                {
                    var utility = BuildUtilityFromUtilityDataAndPoints(utilityRow, utilityPoints);
                    worksite.Utilities.Add(utility);
                }
            }
        }

        /// <summary>
        /// Populates the obstacles on the specified worksite, based on the provided Projects DataSet.
        /// </summary>
        /// <param name="worksite">The worksite on which to populate the obstacles.</param>
        /// <param name="worksiteDataSet">The DataSet to parse and populate the worksite's obstacles from.</param>
        public static void PopulateObstaclesOnWorksite(Worksite worksite, DataSet worksiteDataSet)
        {
            foreach (DataRow obstacleRow in worksiteDataSet.Tables["UtilityItemBase"].Rows)
            {
                // A missing column or a DBNull value gives "", which matches neither branch below,
                // so the row adds no obstacle.
                string obstacleType = obstacleRow.Table.Columns.Contains("BorePlanObstacleType") && obstacleRow["BorePlanObstacleType"] != DBNull.Value ? (string)obstacleRow["BorePlanObstacleType"] : "";
                if (obstacleType == "Circle")
                {
                    // The location is the center of the polygon's bounding extent, not its
                    // centroid. For example, a triangle at (0,0), (4,0) and (0,2) gives (2,1).
                    CircleObstacle newObstacle = new CircleObstacle(new Location(ParseFeaturePoints((string)obstacleRow["FeatureWkt"]).Extent.GetCenter()));
                    newObstacle.Depth = double.Parse((string)obstacleRow["DepthMeters"]);
                    newObstacle.Height = double.Parse((string)obstacleRow["HeightMeters"]);
                    // A circle's Width is read from DiameterMeters, while the rectangle branch
                    // reads WidthMeters and LengthMeters.
                    newObstacle.Width = double.Parse((string)obstacleRow["DiameterMeters"]);
                    newObstacle.Label = (string)obstacleRow["Text"];
                    worksite.Obstacles.Add(newObstacle);
                }
                else if (obstacleType == "Rectangle")
                {
                    RectangleObstacle newObstacle = new RectangleObstacle(new Location(ParseFeaturePoints((string)obstacleRow["FeatureWkt"]).Extent.GetCenter()));
                    newObstacle.Depth = double.Parse((string)obstacleRow["DepthMeters"]);
                    newObstacle.Height = double.Parse((string)obstacleRow["HeightMeters"]);
                    newObstacle.Width = double.Parse((string)obstacleRow["WidthMeters"]);
                    newObstacle.Length = double.Parse((string)obstacleRow["LengthMeters"]);
                    newObstacle.Label = (string)obstacleRow["Text"];
                    worksite.Obstacles.Add(newObstacle);
                }
            }
        }

        // This is pretty hacky, but works for a well-formed WKT obstacle polygon
        private static Polygon ParseFeaturePoints(string featureWkt)
        {
            List<MapPoint> mapPoints = new List<MapPoint>();
            // The text must begin exactly with "POLYGON((" with no space. Any other text gives a
            // polygon with no points.
            if (featureWkt.StartsWith("POLYGON(("))
            {
                // Substring removes the 9-character "POLYGON((" prefix and the 2 closing
                // parentheses, and the rest is split into points at each comma. A space after a
                // comma leaves an empty first token, and double.Parse then throws.
                foreach (string point in featureWkt.Substring(9, featureWkt.Length - 11).Split(','))
                {
                    string[] split = point.Split(' ');
                    // The first coordinate is taken as x and the second as y, and any third value
                    // is ignored.
                    mapPoints.Add(new MapPoint(double.Parse(split[0]), double.Parse(split[1])));
                }
            }
            return new Polygon(mapPoints);
        }

        private static void PopulateEquipmentOnBore(BorePath bore, DataRow boreRow)
        {
            // Only the first Equipment child is used, and the bore row must have one or the
            // indexing throws.
            DataRow boreEquipmentRow = boreRow.GetChildRows("UtilityItemBase_Equipment")[0];
            DrillEquipment equipment = new DrillEquipment();
            equipment.MachineId = (string)boreEquipmentRow["machineId"];
            equipment.FirstRodLength = double.Parse((string)boreEquipmentRow["firstRodLengthMeters"]);
            equipment.RodLength = double.Parse((string)boreEquipmentRow["rodLengthMeters"]);
            equipment.RodId = (string)boreEquipmentRow["rodId"];
            equipment.RodDiameter = double.Parse((string)boreEquipmentRow["rodDiameterMeters"]);
            equipment.RodBendLimit = double.Parse((string)boreEquipmentRow["rodBendLimitMeters"]);
            equipment.PipeTypeId = (string)boreEquipmentRow["pipeTypeId"];
            equipment.PipeDiameter = double.Parse((string)boreEquipmentRow["pipeDiameterMeters"]);
            equipment.PipeThickness = double.Parse((string)boreEquipmentRow["pipeThicknessMeters"]);
            equipment.PipeBendLimit = double.Parse((string)boreEquipmentRow["pipeBendLimitMeters"]);
            equipment.DrillBitToolingId = (string)boreEquipmentRow["drillBitToolingId"];
            // Only the drill bit and reamer diameters are optional columns, and they keep
            // DrillEquipment's default when absent. Every other column read here must exist and
            // hold a parseable string.
            if (boreEquipmentRow.Table.Columns.Contains("drillBitDiameterMeters"))
                equipment.DrillBitDiameter = double.Parse((string)boreEquipmentRow["drillBitDiameterMeters"]);
            equipment.ReamerToolingId = (string)boreEquipmentRow["reamerToolingId"];
            if (boreEquipmentRow.Table.Columns.Contains("reamerDiameterMeters"))
                equipment.ReamerDiameter = double.Parse((string)boreEquipmentRow["reamerDiameterMeters"]);
            bore.Equipment = equipment;
        }

        private static void PopulateTopographyOnBore(BorePath bore, DataRow boreRow)
        {
            DataRow boreTopographyRow = boreRow.GetChildRows("UtilityItemBase_TopographyOption")[0];
            DataRow[] topographyRows;
            // The "as string" cast turns DBNull into null. Null or any other selection falls to
            // default, which leaves the bore's topography and adjustment untouched.
            switch (boreTopographyRow["CurrentSelection"] as string)
            {
                case "Google":
                    topographyRows = boreTopographyRow.GetChildRows("TopographyOption_Google")[0].GetChildRows("Google_TopographyDataPoints");
                    PopulateTopographyOnBoreFromTopographyRows(bore, topographyRows);
                    // The adjustment runs only after all points are added, so it works on the
                    // complete loaded profile.
                    bore.AdjustTopographyToCoverAllBorePoints();
                    break;
                case "UserDefined":
                    topographyRows = boreTopographyRow.GetChildRows("TopographyOption_UserDefined")[0].GetChildRows("UserDefined_TopographyDataPoints");
                    PopulateTopographyOnBoreFromTopographyRows(bore, topographyRows);
                    bore.AdjustTopographyToCoverAllBorePoints();
                    break;
                default:
                    break;
            }
        }

        private static void PopulateTopographyOnBoreFromTopographyRows(BorePath bore, DataRow[] topographyRows)
        {
            // The relation must yield at least one row, or topographyRows[0] throws. The first row
            // is added as an absolute point before ResetOrigin.
            var firstTopographyRow = topographyRows[0];
            var firstTopographyPoint = new TopographyPoint(bore,
                double.Parse((string)firstTopographyRow["centerLineDistanceMeters"]),
                double.Parse((string)firstTopographyRow["ElevationMeters"]));
            bore.TopographyPoints.Add(firstTopographyPoint);
            bore.ResetOrigin(); // This is a little confusing: it basically says that the initial depth/elevation of the bore are set by
                                // the originDepthMeters and originElevationMeters as specified in the topography points below; and then
                                // additional topography points are coordinates relative to this origin point.
            foreach (var datarow in topographyRows.TakeLast(topographyRows.Length - 1))
            {
                // TakeLast(Length - 1) yields every row but the first, and a single row yields
                // none. The remaining rows go through AddTopography, not straight into
                // TopographyPoints like the first.
                bore.AddTopography(
                    double.Parse((string)datarow["centerLineDistanceMeters"]),
                    double.Parse((string)datarow["ElevationMeters"]));
            }
        }

        /// <summary>
        /// Column "y" maps to Latitude and "x" to Longitude.
        /// </summary>
        private static Location BuildLocationFromPoint(DataRow pointRow) => 
            new Location
            {
                Latitude = double.Parse((string)pointRow["y"]),
                Longitude = double.Parse((string)pointRow["x"])
            };

        private static TargetPoint BuildTargetFromTargetDataPoint(BorePath bore, DataRow point)
        {
            double x = double.Parse((string)point["centerLineDistanceMeters"]);
            // Y is the ground height at this centerline distance minus the depth. For example, a
            // height of 10 and DepthMeters "2.5" give 8.5.
            double y = bore.GetTopographyHeight(x) - double.Parse((string)point["DepthMeters"]);
            // Only an exact, case-sensitive "L" makes the offset negative, and any other value
            // makes it positive. For example, "L" with "1.2" gives -1.2, and "R" gives 1.2.
            double z = ("L".Equals((string)point["orthoLR"]) ? -1 : 1) * double.Parse((string)point["orthoDistanceMeters"]);
            // Unlike the other fields, an empty or unparseable pitch does not throw. It becomes
            // null and is marked Unspecified, and azimuth is handled the same way below.
            double? pitch = double.TryParse((string)point["Pitch"], out double pitchValue) ? (double?)pitchValue : null;
            var pitchtype = pitch != null ? PitchType.Specified : PitchType.Unspecified;
            double? azimuth = double.TryParse((string)point["Azimuth"], out double azimuthValue) ? (double?)azimuthValue : null;
            var azimuthType = azimuth != null ? AzimuthType.Specified : AzimuthType.Unspecified;
            return new TargetPoint
            {
                X = x,
                Y = y,
                Z = z,
                Azimuth = azimuth,
                AzimuthType = azimuthType,
                Pitch = pitch,
                PitchType = pitchtype
            };
        }

        private static Utility BuildUtilityFromUtilityDataAndPoints(DataRow utilityRow, DataRow[] utilityPoints)
        {
            // Clearance and Diameter are parsed as float, whereas depths and locations elsewhere
            // use double.
            Utility utility = new Utility
            {
                Label = (string)utilityRow["Text"],
                Points = new List<UtilityDataPoint>(),
                Clearance = float.Parse((string)utilityRow["ClearanceMeters"]),
                Diameter = float.Parse((string)utilityRow["DiameterMeters"]),
                Type = UtilityType.ByName((string)utilityRow["StyleId"])
            };
            foreach (var point in utilityPoints)
            {
                // Each point takes its location from its first Point child and its own
                // DepthMeters, so depth can vary along the utility.
                UtilityDataPoint newUtilityPoint = new UtilityDataPoint(
                    BuildLocationFromPoint(point.GetChildRows("UtilityDataPoints_Point")[0]))
                {
                    Depth = double.Parse((string)point["DepthMeters"]),
                };
                utility.Points.Add(newUtilityPoint);
            }
            return utility;
        }


    }
}
