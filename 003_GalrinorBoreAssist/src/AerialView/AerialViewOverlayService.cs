/*
 * Builds and maintains the Esri graphics overlays for an aerial map of a bore plan. It draws the
 * start and end markers and the white centerline between them, the rod path with its highlights,
 * utilities, targets, obstacles with hidden scale handles, annotations, pinpoints, tie-downs and
 * an in-progress temporary path. Most graphics carry "Name" and "Id" attributes so they can be
 * matched back to their model objects, and several add methods return their graphics so callers
 * can remove them later. The centerline graphic and the last temporary point are state kept
 * between calls. Any change to the start or end point redraws or removes the centerline.
 */
namespace Galrinor.BoreAssist.AerialView
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;
    using System.Threading.Tasks;
    using System.Drawing;
    using Esri.ArcGISRuntime.UI;
    using Esri.ArcGISRuntime.Geometry;
    using Esri.ArcGISRuntime.Symbology;
    using Galrinor.BoreAssist.Models;
    using Galrinor.BoreAssist.Services;

    public class AerialViewOverlayService : IAerialViewOverlayService
    {
        /// <summary>
        /// Screen offset, in symbol units, that pushes each scale handle outward from its anchor
        /// point. It is the radius used by CalculateOffsetFromBearing.
        /// </summary>
        private const int SCALE_OFFSET = 35;
        /// <summary>
        /// Diameter of each scale-handle circle marker.
        /// </summary>
        private const int SCALE_SIZE = 35;

        private readonly BoreLocationPoint _boreStartPoint;
        private readonly BoreLocationPoint _boreEndPoint;
        /// <summary>
        /// The single centerline graphic. It is null until both bore points exist, reused while
        /// they do, and reset to null by RemoveCenterline so that the next draw creates it again.
        /// </summary>
        private Graphic _centerline;

        private string _startSymbol = @"Galrinor.BoreAssist.Assets.Calrivio-Triangle--red.png";
        private string _endSymbol = @"Galrinor.BoreAssist.Assets.end-point-oct--red.png";

        private SimpleLineSymbol _centerLineSymbol = new SimpleLineSymbol(SimpleLineSymbolStyle.Solid, System.Drawing.Color.White, 5);

        /// <summary>
        /// Maps a pin colour name to its embedded image resource. AddPinpoint falls back to the
        /// "Yellow" entry for any name not in this table.
        /// </summary>
        private readonly Dictionary<string, string> _pinResources;
        private List<MapPoint> _tempGraphicPoints;
        /// <summary>
        /// Last vertex added to the temporary path, so the next vertex can be joined to it by a
        /// segment. It is null when no temporary path is in progress.
        /// </summary>
        private MapPoint _prevTempPoint;
        private readonly UnitsService _unitsService;

        public GraphicsOverlay StartEndOverlay { get; }
        public GraphicsOverlay CenterlineOverlay { get; set; }
        public GraphicsOverlay BorePathOverlay { get; }
        public GraphicsOverlay UtilityOverlay { get; }
        public GraphicsOverlay TargetOverlay { get; }
        public GraphicsOverlay ObstacleOverlay { get; }
        public GraphicsOverlay AnnotationOverlay { get; }
        public GraphicsOverlay PinpointOverlay { get; set; }
        public GraphicsOverlay TieDownOverlay { get; set; }
        public GraphicsOverlay ScaleHandleOverlay { get; set; }
        public GraphicsOverlay TemporaryGraphicOverlay { get; set; }

        /// <summary>
        /// Creates every overlay up front, so the overlay properties are non-null from construction
        /// onward. The start and end marker images are loaded from embedded resources by blocking
        /// on the asynchronous symbol factory.
        /// </summary>
        public AerialViewOverlayService(RigConfiguration rigConfig)
        {
            _unitsService = new UnitsService(rigConfig);
            StartEndOverlay = new GraphicsOverlay();
            CenterlineOverlay = new GraphicsOverlay();
            BorePathOverlay = new GraphicsOverlay();
            UtilityOverlay = new GraphicsOverlay();
            TargetOverlay = new GraphicsOverlay();
            ObstacleOverlay = new GraphicsOverlay();
            AnnotationOverlay = new GraphicsOverlay();
            PinpointOverlay = new GraphicsOverlay();
            ScaleHandleOverlay = new GraphicsOverlay();
            TieDownOverlay = new GraphicsOverlay();
            TemporaryGraphicOverlay = new GraphicsOverlay();

            // GetAwaiter().GetResult() waits for the symbol to finish loading inside the
            // synchronous constructor. Both markers are sized to 25 by 25.
            PictureMarkerSymbol endPoint = PictureMarkerSymbol.CreateAsync(Assembly.GetExecutingAssembly().GetManifestResourceStream(_endSymbol)).GetAwaiter().GetResult();
            endPoint.Height = 25;
            endPoint.Width = 25;

            PictureMarkerSymbol startPoint = PictureMarkerSymbol.CreateAsync(Assembly.GetExecutingAssembly().GetManifestResourceStream(_startSymbol)).GetAwaiter().GetResult();
            startPoint.Height = 25;
            startPoint.Width = 25;

            // The start and end points share StartEndOverlay and differ only by their symbol and
            // name.
            _boreStartPoint = new BoreLocationPoint(StartEndOverlay, startPoint, AerialViewConstants.StartPointName);
            _boreEndPoint = new BoreLocationPoint(StartEndOverlay, endPoint, AerialViewConstants.EndPointName);
            _pinResources = new Dictionary<string, string>
            {
                { "Black", @"Galrinor.BoreAssist.Assets.pin-black.png" },
                { "DarkBlue", @"Galrinor.BoreAssist.Assets.pin-drk-blue.png" },
                { "Green", @"Galrinor.BoreAssist.Assets.pin-green.png" },
                { "LightBlue", @"Galrinor.BoreAssist.Assets.pin-lt-blue.png" },
                { "Orange", @"Galrinor.BoreAssist.Assets.pin-orange.png" },
                { "Purple", @"Galrinor.BoreAssist.Assets.pin-purple.png" },
                { "Red", @"Galrinor.BoreAssist.Assets.pin-red.png" },
                { "White", @"Galrinor.BoreAssist.Assets.pin-white.png" },
                { "Yellow", @"Galrinor.BoreAssist.Assets.pin-yellow.png" }
            };
        }

        /// <summary>
        /// Moves the start point, then redraws or removes the centerline according to whether both
        /// points now exist.
        /// </summary>
        public void UpdateStartLocation(double? latitude, double? longitude)
        {
            _boreStartPoint.UpdatePointLocation(latitude, longitude);
            UpdateCenterline();
        }

        public void UpdateEndLocation(double? latitude, double? longitude)
        {
            _boreEndPoint.UpdatePointLocation(latitude, longitude);
            UpdateCenterline();
        }

        /// <summary>
        /// Redraws the whole bore path from scratch. Each consecutive pair of points becomes one
        /// rod segment, alternating blue and red, at z-index 1. Overbend and collision highlights
        /// follow at z-index 3, so they draw over the rods.
        /// </summary>
        public void DrawRodPath(List<MapPoint> rodPathMapPoints, IEnumerable<OverbendPoints> overbendPoints, List<HazardCollision> collisionPoints)
        {
            // Clearing first lets repeated calls replace the previous path instead of stacking new
            // graphics on top of it.
            BorePathOverlay.Graphics.Clear();

            for (int rodIndex = 0; rodIndex < rodPathMapPoints.Count; rodIndex++)
            {
                // The last point has no successor, so N points give N−1 rod segments. An empty
                // list or a single point draws no rods.
                if (rodIndex != rodPathMapPoints.Count - 1)
                {
                    Segment segment = new LineSegment(rodPathMapPoints[rodIndex], rodPathMapPoints[rodIndex + 1]);
                    List<Segment> pathToRod = new List<Segment> { segment };

                    // An even rod index is drawn blue and an odd one red. For example, rods 0, 1
                    // and 2 come out blue, red, blue, so adjacent rods stand apart.
                    BorePathOverlay.Graphics.Add(new Graphic(new Polyline(pathToRod, SpatialReferences.Wgs84), new SimpleLineSymbol(SimpleLineSymbolStyle.Solid, rodIndex % 2 == 0 ? System.Drawing.Color.Blue : System.Drawing.Color.Red, 5))
                    {
                        ZIndex = 1
                    });
                }
            }

            foreach (OverbendPoints overbendPoint in overbendPoints)
            {
                // The count is inclusive of both ends. For example, StartRodIndex 2 and
                // EndRodIndex 4 take points 2, 3 and 4, which covers the two rods between them.
                // Both indices must lie inside the point list, or GetRange throws.
                BorePathOverlay.Graphics.Add(
                    GetRodPathHighlight(
                        rodPathMapPoints, 
                        overbendPoint.StartRodIndex, 
                        overbendPoint.EndRodIndex - overbendPoint.StartRodIndex + 1, 
                        System.Drawing.Color.FromArgb(252, 238, 98), 
                        3));
            }

            foreach (HazardCollision collisionPoint in collisionPoints)
            {
                // A collision normally highlights the two points at RodIndex and RodIndex+1, which
                // is one rod. At the last point there is no successor, so only that single point
                // is taken, which keeps GetRange within the list.
                int numRodToHighlight = collisionPoint.RodIndex == rodPathMapPoints.Count - 1 ? 1 : 2;

                BorePathOverlay.Graphics.Add(
                    GetRodPathHighlight(
                        rodPathMapPoints,
                        collisionPoint.RodIndex,
                        numRodToHighlight,
                        System.Drawing.Color.FromArgb(222,165,104),
                        3));
            }
        }

        /// <summary>
        /// Draws a stored utility as a coloured line plus one circle per vertex, and returns all of
        /// these graphics so the caller can later pass them to RemoveUtilityGraphics.
        /// </summary>
        public List<Graphic> AddUtility(Utility utility)
        {
            Color color = UtilityColorMapper.ToColor(utility.Type);
            Polyline polyLine = new Polyline(utility.Points.Select(udp => udp.Location.AsWGS84MapPoint()).ToList());
            Graphic utilityLine = new Graphic(polyLine, new SimpleLineSymbol(SimpleLineSymbolStyle.Solid, color, 3))
            {
                ZIndex = 1
            };

            utilityLine.Attributes[@"Name"] = AerialViewConstants.UtilityLine;
            utilityLine.Attributes[@"Id"] = utility.Id;

            List<Graphic> graphics = new List<Graphic>() { utilityLine};
            // The vertex markers sit at z-index 10, above the line at 1, so a hit test at a vertex
            // finds the vertex first. VertexId identifies which utility point was hit.
            IEnumerable<Graphic> polylineVertices = utility.Points.Select(p => 
            new Graphic(p.Location.AsWGS84MapPoint(), new SimpleMarkerSymbol(SimpleMarkerSymbolStyle.Circle, color, 10))
            { 
                ZIndex = 10,
                Attributes =
                {
                    [@"Name"] = AerialViewConstants.UtilityVertex,
                    [@"Id"] = utility.Id,
                    [@"VertexId"] = p.Id
                }
            });

            graphics.AddRange(polylineVertices);

            UtilityOverlay.Graphics.AddRange(graphics);

            return graphics;
        }

        /// <summary>
        /// Variant for a utility that exists only as map points. Its graphics get no attributes and
        /// no z-index, so they cannot be matched back to a model by Id.
        /// </summary>
        public List<Graphic> AddUtility(List<MapPoint> utilityMapPoints, UtilityType type)
        {
            Color color = UtilityColorMapper.ToColor(type);
            Polyline polyLine = new Polyline(utilityMapPoints);
            Graphic utilityLine = new Graphic(polyLine, new SimpleLineSymbol(SimpleLineSymbolStyle.Solid, color, 3));

            List<Graphic> graphics = new List<Graphic>() { utilityLine };
            graphics.AddRange(utilityMapPoints.Select(p => new Graphic(p, new SimpleMarkerSymbol(SimpleMarkerSymbolStyle.Circle, color, 10))));

            UtilityOverlay.Graphics.AddRange(graphics);

            return graphics;
        }

        /// <summary>
        /// Removes only the given graphics and leaves other utilities on the overlay.
        /// </summary>
        public void RemoveUtilityGraphics(List<Graphic> graphics)
        {
            graphics.ForEach(g => UtilityOverlay.Graphics.Remove(g));
        }

        public Graphic AddTargetPoint(Location targetLocation, TargetPoint newTarget)
        {
            // MapPoint takes x before y, so longitude is passed first and latitude second.
            Graphic target = new Graphic( 
                new MapPoint(targetLocation.Longitude, targetLocation.Latitude, SpatialReferences.Wgs84), 
                new SimpleMarkerSymbol(SimpleMarkerSymbolStyle.Circle, System.Drawing.Color.Red, 15));

            target.Attributes.Add(@"Name", AerialViewConstants.TargetPoint);
            target.Attributes.Add(@"Id", newTarget.Id.ToString());
            
            TargetOverlay.Graphics.Add(target);
            return target;
        }

        /// <summary>
        /// Draws an obstacle as a filled polygon. An obstacle without vertices becomes a circle
        /// with one scale handle. An obstacle with vertices uses them as the polygon and gets four
        /// edge handles. The polygon graphic is returned.
        /// </summary>
        public Graphic AddObstacle(IObstacle obstacle)
        {
            List<MapPoint> mapPoints;

            // With no vertices, the circle is made of 360 points, one per degree of bearing, at a
            // radius of half the obstacle's Length from its Location.
            if (obstacle.Vertices.Count == 0)
            {
                CoordinateService cs = new CoordinateService();
                mapPoints = new List<MapPoint>();
                for (int bearing = 0; bearing < 360; bearing++)
                {
                    mapPoints.Add(cs.GetLocationAlongBearing(obstacle.Location, obstacle.Length / 2, bearing).AsWGS84MapPoint());
                }

                // add scaling handle
                Location pinLocation = cs.GetLocationAlongBearing(obstacle.Location, obstacle.Length / 2, 45);
                // The circle's only handle sits on the rim at bearing 45 and is pushed 35 units
                // right and 35 up. Like every scale handle it starts hidden and stores its
                // bearing, Id and Name.
                ScaleHandleOverlay.Graphics.Add(new Graphic(pinLocation.AsWGS84MapPoint(),
                    new SimpleMarkerSymbol(SimpleMarkerSymbolStyle.Circle, AerialViewStyles.CalrivioYellow, SCALE_SIZE)
                    {
                        OffsetX = SCALE_OFFSET,
                        OffsetY = SCALE_SIZE,
                    })
                {
                    ZIndex = 1,
                    Attributes =
                    {
                        {@"Id", obstacle.Id },
                        {@"Name", AerialViewConstants.ScaleHandle },
                        {@"Bearing", 45d }
                    },
                    IsVisible = false
                });
            }
            else
            {
                // The vertex branch relies on AddScaleHandles, which reads the first four
                // vertices.
                mapPoints = obstacle.Vertices.Select(v => v.AsWGS84MapPoint()).ToList();
                AddScaleHandles(obstacle);
            }

            PolygonBuilder polyBuilder = new PolygonBuilder(mapPoints, SpatialReferences.Wgs84);

            SimpleLineSymbol obstacleOutlineSymbol = new SimpleLineSymbol(SimpleLineSymbolStyle.Solid, AerialViewStyles.ObstacleOutline, 3);
            SimpleFillSymbol obstacleFillSymbol = new SimpleFillSymbol(SimpleFillSymbolStyle.Solid, AerialViewStyles.ObstacleFill, obstacleOutlineSymbol);
            Graphic obstacleGraphic = new Graphic(polyBuilder.ToGeometry(), obstacleFillSymbol);
            obstacleGraphic.Attributes.Add("Name", AerialViewConstants.Obstacle);
            obstacleGraphic.Attributes.Add("Id", obstacle.Id);
            ObstacleOverlay.Graphics.Add(obstacleGraphic);

            return obstacleGraphic;
        }

        /// <summary>
        /// Adds four hidden handles at the midpoints of a four-sided obstacle. Vertices 0 to 3 are
        /// read as top-left, top-right, bottom-right and bottom-left, so fewer than four vertices
        /// throws. Each handle is nudged outward along the bearing from the centre to its midpoint.
        /// </summary>
        private void AddScaleHandles(IObstacle obstacle)
        {
            Location topLeft = obstacle.Vertices[0];
            Location topRight = obstacle.Vertices[1];
            Location bottomRight = obstacle.Vertices[2];
            Location bottomLeft = obstacle.Vertices[3];
            Location center = obstacle.Location;

            // Midpoints are plain averages of latitude and longitude. This is adequate for the
            // short edges of an obstacle.
            Location topMidpoint = new Location
            {
                Latitude = (topLeft.Latitude + topRight.Latitude) / 2,
                Longitude = (topLeft.Longitude + topRight.Longitude) / 2,
            };
            Location rightMidpoint = new Location
            {
                Latitude = (topRight.Latitude + bottomRight.Latitude) / 2,
                Longitude = (topRight.Longitude + bottomRight.Longitude) / 2,
            };
            Location bottomMidpoint = new Location
            {
                Latitude = (bottomRight.Latitude + bottomLeft.Latitude) / 2,
                Longitude = (bottomRight.Longitude + bottomLeft.Longitude) / 2,
            };
            Location leftMidpoint = new Location
            {
                Latitude = (bottomLeft.Latitude + topLeft.Latitude) / 2,
                Longitude = (bottomLeft.Longitude + topLeft.Longitude) / 2,
            };

            CoordinateService cs = new CoordinateService();
            // These bearings give each handle its outward direction and are also stored on the
            // handle as its "Bearing" attribute.
            double topBearing = cs.GetBearingBetweenPoints(center, topMidpoint);
            double rightBearing = cs.GetBearingBetweenPoints(center, rightMidpoint);
            double bottomBearing = cs.GetBearingBetweenPoints(center, bottomMidpoint);
            double leftBearing = cs.GetBearingBetweenPoints(center, leftMidpoint);

            (double topOffsetX, double topOffsetY) = CalculateOffsetFromBearing(topBearing);
            (double rightOffsetX, double rightOffsetY) = CalculateOffsetFromBearing(rightBearing);
            (double bottomOffsetX, double bottomOffsetY) = CalculateOffsetFromBearing(bottomBearing);
            (double leftOffsetX, double leftOffsetY) = CalculateOffsetFromBearing(leftBearing);

            Color color = AerialViewStyles.CalrivioYellow;

            ScaleHandleOverlay.Graphics.Add(new Graphic(topMidpoint.AsWGS84MapPoint(), 
                new SimpleMarkerSymbol(SimpleMarkerSymbolStyle.Circle, color, SCALE_SIZE)
                { 
                    OffsetX = topOffsetX, 
                    OffsetY = topOffsetY 
                })
            {
                ZIndex = 1,
                Attributes =
                {
                    {@"Id", obstacle.Id },
                    {@"Name", AerialViewConstants.ScaleHandle },
                    {@"Bearing", topBearing }
                },
                IsVisible = false
            });


            ScaleHandleOverlay.Graphics.Add(new Graphic(rightMidpoint.AsWGS84MapPoint(),
                new SimpleMarkerSymbol(SimpleMarkerSymbolStyle.Circle, color, SCALE_SIZE)
                { 
                    OffsetX = rightOffsetX, 
                    OffsetY = rightOffsetY 
                })
            {
                ZIndex = 1,
                Attributes =
                {
                    {@"Id", obstacle.Id },
                    {@"Name", AerialViewConstants.ScaleHandle },
                    {@"Bearing", rightBearing }
                },
                IsVisible = false
            });


            ScaleHandleOverlay.Graphics.Add(new Graphic(bottomMidpoint.AsWGS84MapPoint(),
                new SimpleMarkerSymbol(SimpleMarkerSymbolStyle.Circle, color, SCALE_SIZE)
                { 
                    OffsetX = bottomOffsetX, 
                    OffsetY = bottomOffsetY 
                })
            {
                ZIndex = 1,
                Attributes =
                {
                    {@"Id", obstacle.Id },
                    {@"Name", AerialViewConstants.ScaleHandle },
                    {@"Bearing", bottomBearing }
                },
                IsVisible = false
            });


            ScaleHandleOverlay.Graphics.Add(new Graphic(leftMidpoint.AsWGS84MapPoint(),
                new SimpleMarkerSymbol(SimpleMarkerSymbolStyle.Circle, color, SCALE_SIZE)
                {
                    OffsetX = leftOffsetX,
                    OffsetY = leftOffsetY
                })
            {
                ZIndex = 1,
                Attributes =
                {
                    {@"Id", obstacle.Id },
                    {@"Name", AerialViewConstants.ScaleHandle },
                    {@"Bearing", leftBearing }
                },
                IsVisible = false
            });
        }

        /// <summary>
        /// Turns a bearing in degrees into a marker offset of length SCALE_OFFSET. Bearings run
        /// clockwise from north, so sine gives the x offset and cosine gives the y offset. For
        /// example, 0 gives (0, 35), 90 gives about (35, 0), 180 gives about (0, −35), and 45 gives
        /// about (24.7, 24.7).
        /// </summary>
        private (double, double) CalculateOffsetFromBearing(double bearing)
        {
            double angle = Math.PI * bearing / 180;
            double offsetX = SCALE_OFFSET * Math.Sin(angle);
            double offsetY = SCALE_OFFSET * Math.Cos(angle);

            return (offsetX, offsetY);
        }

        public void RemoveTargetGraphic(Graphic targetGraphic)
        {
            TargetOverlay.Graphics.Remove(targetGraphic);
        }

        /// <summary>
        /// Only marker symbols are recoloured, and any other symbol is left unchanged. The colour
        /// is set on the graphic's own symbol object, so it lasts until something changes that
        /// symbol again.
        /// </summary>
        public void HighlightGraphic(Graphic graphic)
        {
            if (graphic.Symbol is SimpleMarkerSymbol selectedPoint)
            {
                selectedPoint.Color = AerialViewStyles.HighlightColor;
            }
        }

        /// <summary>
        /// Computes the extent to frame on the map. It returns null when neither bore point exists.
        /// Otherwise the extent covers both points and all targets, or just the bore points when no
        /// targets exist. The result goes through GeometryManipulationService.AdjustGeometryTo3D.
        /// </summary>
        public Geometry GetMapBoundingGeometry()
        {
            MapPoint startPoint = _boreStartPoint.PointGraphic?.Geometry as MapPoint;
            MapPoint endPoint = _boreEndPoint.PointGraphic?.Geometry as MapPoint;

            if (!_boreStartPoint.HasPoint() && !_boreEndPoint.HasPoint())
            {
                return null;
            }

            Envelope extent;
            // When targets exist, both bore points are required, and the method returns null if
            // either is missing.
            if (TargetOverlay.Graphics.Count > 0)
            {
                // if targets are already drawn, we want to include them in the extent
                if (startPoint == null || endPoint == null)
                {
                    return null;
                }

                // Target geometries are MapPoints, because AddTargetPoint always creates them that
                // way. X is longitude and Y is latitude.
                double longTargetMax = TargetOverlay.Graphics
                        .Select(graphic => graphic.Geometry as MapPoint)
                        .Max(mapPoint => mapPoint.X);

                double latTargetMax = TargetOverlay.Graphics
                     .Select(graphic => graphic.Geometry as MapPoint)
                     .Max(mapPoint => mapPoint.Y);

                double longTargetMin = TargetOverlay.Graphics
                     .Select(graphic => graphic.Geometry as MapPoint)
                     .Min(mapPoint => mapPoint.X);

                double latTargetMin = TargetOverlay.Graphics
                     .Select(graphic => graphic.Geometry as MapPoint)
                     .Min(mapPoint => mapPoint.Y);

                // Each bound is the extreme over the start point, the end point and the targets'
                // own extreme. For example, start X −97.0, end X −96.9 and targets spanning −97.05
                // to −96.95 give X bounds of −97.05 and −96.9.
                double longMax = new List<double> { startPoint.X, longTargetMax, endPoint.X }.Max();
                double latMax = new List<double> { startPoint.Y, latTargetMax, endPoint.Y }.Max();
                double longMin = new List<double> { startPoint.X, longTargetMin, endPoint.X }.Min();
                double latMin = new List<double> { startPoint.Y, latTargetMin, endPoint.Y }.Min();

                extent = new Envelope(longMax, latMax, longMin, latMin, SpatialReferences.Wgs84);
            }
            else
            {
                // If only one bore point exists, it is used for both corners, which gives a
                // zero-size extent at that point.
                extent = new Envelope(startPoint?.X ?? endPoint.X, startPoint?.Y ?? endPoint.Y, endPoint?.X ?? startPoint.X, endPoint?.Y ?? startPoint.Y, SpatialReferences.Wgs84);
            }

            return GeometryManipulationService.AdjustGeometryTo3D(extent);
        }

        /// <summary>
        /// Call this after either bore point changes. The centerline is drawn only when both points
        /// exist. Otherwise it is removed, so no stale line remains.
        /// </summary>
        public void UpdateCenterline()
        {
            if (_boreStartPoint.HasPoint() && _boreEndPoint.HasPoint())
            {
                DrawCenterline();
            }
            else
            {
                RemoveCenterline();
            }
        }

        public void AddAnnotation(Annotation annotation)
        {
            // Notes with blank text or no location are skipped. Carriage returns become newlines,
            // a Windows CRLF pair a single one.
            if (!string.IsNullOrWhiteSpace(annotation.Text) && annotation.Location != null)
            {
                string noteText = annotation.Text.Replace("\r\n", "\n").Replace('\r', '\n');
                TextSymbol noteSymbol = CreateTextSymbol(noteText);
                Graphic noteGraphic = new Graphic(annotation.Location.AsWGS84MapPoint(), noteSymbol);
                noteGraphic.Attributes.Add(@"Name", @"Annotation");
                noteGraphic.Attributes.Add(@"Id", annotation.Id.ToString());

                AnnotationOverlay.Graphics.Add(noteGraphic);
            }
        }

        /// <summary>
        /// A pinpoint needs both a location and a title, or it is skipped. An empty title is still
        /// accepted. The marker image is loaded asynchronously and drawn together with the title
        /// text as one composite symbol.
        /// </summary>
        public async Task AddPinpoint(Pinpoint pinpoint)
        {
            if (pinpoint.Location != null && pinpoint.Title != null)
            {
                // Falls back to the yellow pin for any colour name that has no entry in the table.
                string markerURL = !_pinResources.ContainsKey(pinpoint.Color.Name)
                    ? _pinResources["Yellow"] : 
                    _pinResources[pinpoint.Color.Name];

                PictureMarkerSymbol pinMarker = await PictureMarkerSymbol.CreateAsync(
                    Assembly.GetExecutingAssembly().GetManifestResourceStream(markerURL)
                );

                // The pin is 15 wide and 25 tall, which differs from the 25 by 25 start and end
                // markers.
                pinMarker.Height = 25;
                pinMarker.Width = 15;

                TextSymbol pinText = CreateTextSymbol(pinpoint.Title);

                CompositeSymbol pinSymbol = new CompositeSymbol();
                pinSymbol.Symbols.Add(pinMarker);
                pinSymbol.Symbols.Add(pinText);

                Graphic pinGraphic = new Graphic(pinpoint.Location.AsWGS84MapPoint(), pinSymbol);

                pinGraphic.Attributes.Add(@"Name", @"Pinpoint");
                pinGraphic.Attributes.Add(@"Id", pinpoint.Id.ToString());

                PinpointOverlay.Graphics.Add(pinGraphic);
            }
        }

        /// <summary>
        /// Draws a tie-down as one line graphic whose composite symbol also carries its title and
        /// measured distance, plus two transparent end markers.
        /// </summary>
        public void AddTieDown(TieDown tieDown)
        {
            List<MapPoint> mapPoints = new List<MapPoint>
            {
                tieDown.StartLocation.AsWGS84MapPoint(),
                tieDown.EndLocation.AsWGS84MapPoint()
            };

            SimpleLineSymbol tieDownLine = new SimpleLineSymbol(SimpleLineSymbolStyle.Solid, AerialViewStyles.TieDown, 3);

            // The distance is converted to display units and then rounded to one decimal place,
            // with halves rounded away from zero. For example, 12.25 becomes 12.3, and F1
            // formatting shows it as "12.3".
            double distance = Math.Round(_unitsService.ConvertToDisplayDecimal(tieDown.Distance), 1, MidpointRounding.AwayFromZero);
            TextSymbol measuredDistance = CreateTextSymbol(distance.ToString(@"F1"));
            // The distance uses top alignment and the title uses bottom alignment, so the two
            // labels fall on opposite sides of the shared anchor instead of overlapping.
            measuredDistance.VerticalAlignment = VerticalAlignment.Top;

            TextSymbol title = CreateTextSymbol(tieDown.Title);
            title.VerticalAlignment = VerticalAlignment.Bottom;

            CompositeSymbol composite = new CompositeSymbol();
            composite.Symbols.Add(tieDownLine);
            composite.Symbols.Add(title);
            composite.Symbols.Add(measuredDistance);

            Polyline polyline = new Polyline(mapPoints);

            Graphic tieDownGraphic = new Graphic(polyline, composite)
            {
                ZIndex = 1
            };

            tieDownGraphic.Attributes.Add(@"Id", tieDown.Id);
            tieDownGraphic.Attributes.Add(@"Name", AerialViewConstants.TieDown);

            TieDownOverlay.Graphics.Add(tieDownGraphic);

            // this for handling start and stop drags
            Graphic tieDownStart = new Graphic(tieDown.StartLocation.AsWGS84MapPoint(), new SimpleMarkerSymbol(SimpleMarkerSymbolStyle.Circle, System.Drawing.Color.Transparent, 25)) { ZIndex = 10 };
            // Transparent 25-unit circles at z-index 10 are invisible but still hittable above the
            // line at z-index 1. Their Name tells which end was hit, and VertexId tells which
            // location it was.
            tieDownStart.Attributes[@"Name"] = @"TieDownStart";
            tieDownStart.Attributes[@"Id"] = tieDown.Id;
            tieDownStart.Attributes[@"VertexId"] = tieDown.StartLocation.Id;

            Graphic tieDownEnd = new Graphic(tieDown.EndLocation.AsWGS84MapPoint(), new SimpleMarkerSymbol(SimpleMarkerSymbolStyle.Circle, System.Drawing.Color.Transparent, 25)) { ZIndex = 10 };
            tieDownEnd.Attributes[@"Name"] = @"TieDownEnd";
            tieDownEnd.Attributes[@"Id"] = tieDown.Id;
            tieDownEnd.Attributes[@"VertexId"] = tieDown.EndLocation.Id;

            TieDownOverlay.Graphics.Add(tieDownStart);
            TieDownOverlay.Graphics.Add(tieDownEnd);
        }

        /// <summary>
        /// Extends the path being drawn. Each call adds a vertex marker and, from the second call
        /// on, a segment from the previous vertex. For example, three calls give three markers and
        /// two segments.
        /// </summary>
        public void AddToTemporaryGraphic(Location nextLocation, System.Drawing.Color color)
        {
            MapPoint next = nextLocation.AsWGS84MapPoint();
            Graphic vertex = new Graphic(next, new SimpleMarkerSymbol(SimpleMarkerSymbolStyle.Circle, color, 10));
            TemporaryGraphicOverlay.Graphics.Add(vertex);

            if (_prevTempPoint != null)
            {
                Graphic path = new Graphic(new Polyline(new List<MapPoint> { _prevTempPoint, next }),
                    new SimpleLineSymbol(SimpleLineSymbolStyle.Solid, color, 3));
                TemporaryGraphicOverlay.Graphics.Add(path);
            }

            // Remembering this point is what joins the next vertex to it. ClearTemporaryGraphic
            // resets it so a new path does not connect to the old one.
            _prevTempPoint = next;
        }

        /// <summary>
        /// Clears every graphic on the temporary overlay and also resets the previous-point state,
        /// so the next path starts fresh.
        /// </summary>
        public void ClearTemporaryGraphic()
        {
            TemporaryGraphicOverlay.Graphics.Clear();
            _prevTempPoint = null;
        }

        /// <summary>
        /// Shared label style: bold white 18-point text with a black halo, centred and top-aligned.
        /// Callers may change the alignment afterwards, as AddTieDown does. A null text becomes an
        /// empty string.
        /// </summary>
        private TextSymbol CreateTextSymbol(string text)
        {
            text = text ?? string.Empty;

            TextSymbol textSymbol = new TextSymbol(text, System.Drawing.Color.White, 18, Esri.ArcGISRuntime.Symbology.HorizontalAlignment.Center, Esri.ArcGISRuntime.Symbology.VerticalAlignment.Top)
            {
                FontWeight = FontWeight.Bold,
                HaloColor = System.Drawing.Color.Black,
                HaloWidth = 1
            };

            return textSymbol;
        }

        /// <summary>
        /// Expects both bore points to have geometry, which UpdateCenterline checks through
        /// HasPoint before calling.
        /// </summary>
        private void DrawCenterline()
        {
            List<MapPoint> coordinates = new List<MapPoint>()
            {
                (_boreStartPoint.PointGraphic.Geometry as MapPoint),
                (_boreEndPoint.PointGraphic.Geometry as MapPoint),
            };

            // An existing centerline only gets its geometry replaced, so repeated updates never
            // add duplicate lines to the overlay.
            if (_centerline != null)
            {
                _centerline.Geometry = new Polyline(coordinates);
            }
            else
            {
                _centerline = new Graphic(new Polyline(coordinates), _centerLineSymbol);
                CenterlineOverlay.Graphics.Add(_centerline);
            }
        }

        /// <summary>
        /// Clears the entire centerline overlay and drops the cached graphic, so the next
        /// DrawCenterline creates and adds a new one.
        /// </summary>
        private void RemoveCenterline()
        {
            CenterlineOverlay.Graphics.Clear();
            _centerline = null;
        }

        /// <summary>
        /// Builds a highlight polyline through numRodToHighlight consecutive points starting at
        /// highlightStartIndex. The range must fit inside the list, or GetRange throws.
        /// </summary>
        private Graphic GetRodPathHighlight(List<MapPoint> rodPathMapPoints, int highlightStartIndex, int numRodToHighlight, System.Drawing.Color highlightColor, int zindex)
        {
            Polyline highlightedPath = new Polyline(rodPathMapPoints.GetRange(highlightStartIndex, numRodToHighlight));
            SimpleLineSymbol highlightSymbol = new SimpleLineSymbol(SimpleLineSymbolStyle.Solid, highlightColor, 5);
            Graphic graphic = new Graphic(highlightedPath, highlightSymbol)
            {
                ZIndex = zindex
            };

            return graphic;
        }
    }
}
