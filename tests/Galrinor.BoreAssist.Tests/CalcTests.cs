/*
 * Checks the bore-planning math on one fixed site from PlannedSite. It covers the rod-by-rod plan
 * and bore length, re-planning with a moved end, rod table text and highlights, and overbends. It
 * also covers hazard collisions, geodesic coordinate helpers, distance along the bore line, unit
 * conversion, input validators and the bundled equipment catalogue. PlannedSite.Build returns a
 * new worksite on every call, so a test can change its bore without affecting others. Expected
 * numbers are tied to that site's geometry and to the Metric and Imperial rig settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galrinor.BoreAssist.Calc;
using Galrinor.BoreAssist.dorrovan;
using Galrinor.BoreAssist.Models;
using Galrinor.BoreAssist.Repository;
using Galrinor.BoreAssist.Services;
using Galrinor.BoreAssist.Validators;
using Xunit;
using static Galrinor.BoreAssist.Models.RigConfigurationEnums;

namespace Galrinor.BoreAssist.Tests
{
    /// <summary>
    /// 30 m due east from 40N 105W, flat ground at 100 m, ends 1 m deep (pitch -0.2/0.2 rad), a
    /// target 3 m deep at 15 m, rods 2.1 then 3 m. Hazards: gas 2.5 m deep across 9 m, a 1 m cube at 24 m.
    /// </summary>
    internal static class PlannedSite
    {
        /// <summary>
        /// Shared coordinate service. It places the bore end 30 due east of the start.
        /// </summary>
        public static readonly CoordinateService Coords = new CoordinateService();

        public static Worksite Build(bool hazards = true)
        {
            var start = new Location { Latitude = 40, Longitude = -105 };
            // Start and end Y of 99 against ground at 100 give the 1 m depth.
            var bore = new BorePath
            {
                Name = "B1", Start = new TargetPoint { Y = 99, Pitch = -0.2 }, End = new TargetPoint { X = 30, Y = 99, Pitch = 0.2 },
                StartLocation = start, EndLocation = Coords.GetLocationStraightEastFromLocation(start, 30),
                Equipment = new DrillEquipment { FirstRodLength = 2.1, RodLength = 3, RodBendLimit = 60, PipeBendLimit = 10 }
            };
            bore.TopographyPoints.Add(new TopographyPoint(bore, 0, 100));
            bore.AdjustTopographyToCoverAllBorePoints();
            bore.AddTarget(new TargetPoint { X = 15, Y = -3 }, PitchType.Unspecified);
            var site = new Worksite(new List<BorePath> { bore });
            if (hazards)
            {
                // The gas line runs from Z -5 to 5 at X = 9, so it crosses the bore path.
                site.Utilities.Add(new Utility { Label = "gas", Type = UtilityType.Gas, Diameter = 0.1f, Clearance = 0.3f, Points = new List<UtilityDataPoint>
                    { new UtilityDataPoint(bore, new Point3D { X = 9, Y = -2.5, Z = -5 }), new UtilityDataPoint(bore, new Point3D { X = 9, Y = -2.5, Z = 5 }) } });
                site.Obstacles.Add(new RectangleObstacle(bore, new Point3D { X = 24, Y = -2 }) { Label = "vault", Width = 1, Height = 1, Length = 1 });
            }
            return site;
        }

        /// <summary>
        /// Bore without hazards, for tests that only need the path.
        /// </summary>
        public static BorePath Bore() => Build(false).SelectedBore;
    }

    public class CalcTests
    {
        /// <summary>
        /// Metric shows degrees and Imperial shows percent grade. The rod table and units tests
        /// compare both.
        /// </summary>
        private static readonly RigConfiguration Metric = new RigConfiguration { DistanceUnitType = DistanceUnitType.Metric, AngleUnitType = AngleUnitType.Degrees };
        private static readonly RigConfiguration Imperial = new RigConfiguration { DistanceUnitType = DistanceUnitType.Imperial, AngleUnitType = AngleUnitType.Percent };

        [Fact]
        public void RodPlanAndBoreLength()
        {
            var bore = PlannedSite.Bore();
            var rods = bore.GetRodByRodPlan().ToList();

            // The plan has 12 rod points. The first is at X 0, Y -1 with pitch -0.2, the second at
            // X 2.06, and the last at X 31.743.
            Assert.Equal((12, 0.0, -1.0, -0.2, 2.06, 31.743), (rods.Count, rods[0].X, rods[0].Y, Math.Round(rods[0].Pitch, 9), Math.Round(rods[1].X, 3), Math.Round(rods[11].X, 3)));
            // Rod point 5 lies in the 3 m target depth band.
            Assert.InRange(rods[5].Y, -3.0, -2.9);
            // 12 points make 11 rods, so the total is 2.1 + 10 × 3 = 32.1.
            Assert.Equal(32.1, RodByRod.TotalRodLength(rods, bore), 6);
        }

        [Fact]
        public void NewBoreLengthDropsCutTargetsAndTheirLinks()
        {
            // The end pulled in to 12 m drops the target at 15 m (5 rods), also when the start,
            // then the end, is linked to it.
            var bore = PlannedSite.Bore();
            // An end at X 12 needs 5 rods, giving 2.1 + 4 × 3 = 14.1.
            Assert.Equal(14.1, BoreLengthCalculator.CalculateNewBoreLength(bore.Start, new TargetPoint { X = 12, Y = -1, Pitch = 0.2 }, bore, 2.1, 3), 6);
            bore.LinkTargetToPrevious(bore.TargetPoints[0]);
            Assert.Equal(14.1, BoreLengthCalculator.CalculateNewBoreLength(bore.Start, new TargetPoint { X = 12, Y = -1, Pitch = 0.2 }, bore, 2.1, 3), 6);
            bore = PlannedSite.Bore();
            bore.LinkTargetToNext(bore.TargetPoints[0]);
            // The end is copied so setting X to 12 leaves the bore's own end untouched for the
            // assert below.
            var end = BoreCopyService.CopyTarget(bore.End);
            end.X = 12;
            Assert.Equal(14.1, BoreLengthCalculator.CalculateNewBoreLength(bore.Start, end, bore, 2.1, 3), 6);
            // The caller's bore keeps its links.
            Assert.Equal((PitchType.LinkNext, PitchType.LinkPrevious), (bore.TargetPoints[0].PitchType, bore.End.PitchType));
        }

        [Fact]
        public void RodTableValues()
        {
            // Rows include point 0, so there are 12 rows, and rows[1] describes the first rod.
            var rows = RodTableValuesService.RodTableValues(PlannedSite.Build(), Metric);
            var r = rows[1];

            // The joined text pins formatting. Depth 1.41 is ground 100 minus elevation 98.59, and
            // row 0 has no bend, so it shows ∞.
            Assert.Equal("12 1 2.06 m L0.00 m 2.10 m 98.59 m 1.41 m -10.9° 0.0° 216.45 m ∞", string.Join(" ", rows.Count, r.RodNumber, r.Distance,
                r.LeftRight, r.Length, r.Elevation, r.Depth, r.Pitch, r.Azimuth, r.BendRadius, rows[0].BendRadius));
            // Row i shows the collision of the rod ending at point i; a collision outranks an overbend.
            Assert.Equal("NNNOCOOOOCNN", string.Concat(rows.Select(x => x.Highlight.ToString()[0])));
            // The same first rod in imperial shows feet and inches, with pitch as percent grade.
            r = RodTableValuesService.RodTableValues(PlannedSite.Build(false), Imperial)[1];
            Assert.Equal(("6'9\"", "6'11\"", "-19.3%"), (r.Distance, r.Length, r.Pitch));
        }

        [Fact]
        public void Overbends()
        {
            var bore = PlannedSite.Bore();

            // Every consecutive rod pair from 2-3 through 7-8 exceeds RodBendLimit.
            Assert.Equal(new[] { (2, 3), (3, 4), (4, 5), (5, 6), (6, 7), (7, 8) }, bore.GetOverbends().Select(o => (o.StartRodIndex, o.EndRodIndex)));
            // A null limit never flags; no equipment flags nothing.
            bore.Equipment.RodBendLimit = null;
            Assert.Empty(bore.GetOverbends());
            bore.Equipment = null;
            Assert.Empty(bore.GetOverbends());
        }

        [Fact]
        public void HazardCollisions()
        {
            // Expects one collision for the gas line and one for the vault.
            var hits = DORROVANHelper.HazardCollisions(PlannedSite.Build());

            // The gas line at 9 m lies on rod 3 (7.97-10.94 m), the obstacle at 24 m on rod 8 (22.90-25.85 m).
            Assert.Equal(new[] { (3, 7.97, 10.94), (8, 22.9, 25.85) }, hits.OrderBy(c => c.RodIndex)
                .Select(c => (c.RodIndex, Math.Round(c.RodPointStart.X, 2), Math.Round(c.RodPointEnd.X, 2))));
            // A site without hazards has no collisions.
            Assert.Empty(DORROVANHelper.HazardCollisions(PlannedSite.Build(false)));

            // Without equipment, a hazard where the bore turns back to a target 0.5 m behind the start
            // (its collision begins behind every rod along X) is on rod 0.
            var site = PlannedSite.Build(false);
            var bore = site.SelectedBore;
            bore.Equipment = null;
            bore.TargetPoints.Clear();
            bore.AddTarget(new TargetPoint { X = -0.5, Y = bore.GetTopographyHeight(-0.5) - 1.5 }, PitchType.Unspecified);
            site.Obstacles.Add(new RectangleObstacle(bore, new Point3D { X = -0.8, Y = -1.5 }) { Label = "pit", Width = 1, Height = 1, Length = 0.5 });
            Assert.Equal(0, DORROVANHelper.HazardCollisions(site).Single().RodIndex);
            // A rod that starts on an outline edge and leaves it shares no segment with it.
            Point3D P(double x, double z) => new Point3D { X = x, Z = z };
            Assert.Equal((false, true), (new LineIntersection(P(0, 0), P(10, 0), P(5, 0), P(5, 5)).AreSharingASegment(),
                new LineIntersection(P(0, 0), P(10, 0), P(5, 0), P(15, 0)).AreSharingASegment()));
        }

        [Fact]
        public void CoordinatesDistanceBearingAndPointAtBearing()
        {
            var cs = new CoordinateService();
            var start = new Location { Latitude = 40, Longitude = -105 };
            // 100000 along bearing 45.
            var ne = cs.GetLocationAlongBearing(start, 100000, 45);

            // The inverse formula gives back the direct one's distance and bearing.
            Assert.Equal((100000.0, 45.0), (Math.Round(cs.GetDistanceBetweenPoints(start, ne), 6), Math.Round(cs.GetBearingBetweenPoints(start, ne), 9)));
            // 1000 north is about 0.009 degree of latitude at 40N, and longitude stays -105.
            Assert.Equal((40.00900619, -105.0), (Math.Round(cs.GetLocationStraightNorthFromLocation(start, 1000).Latitude, 8), cs.GetLocationStraightNorthFromLocation(start, 1000).Longitude));
            // Bore-relative point -> location -> point.
            var bore = PlannedSite.Bore();
            // A bore-relative point taken to a location and back keeps X and Z to 1e-6.
            var back = cs.GetPoint3DFromLocation(bore, cs.GetLocationFromPoint3D(bore, new Point3D { X = 10, Z = 3 }));
            Assert.Equal((10.0, 3.0), (Math.Round(back.X, 6), Math.Round(back.Z, 6)));
        }

        [Fact]
        public void BoreLineDistance()
        {
            var bore = PlannedSite.Bore();
            var rods = bore.GetRodByRodPlan().ToList();
            var distance = new BoreLineDistance(bore);

            // Rod point 3 is 8.1 along the line (2.1 + 2 × 3). The off-path point at X 12 measures
            // 12.158.
            Assert.Equal((0.0, 8.1, 12.158), (Math.Round(distance.GetBoreLineDistanceAtPoint(rods[0]), 3), Math.Round(distance.GetBoreLineDistanceAtPoint(rods[3]), 3),
                Math.Round(distance.GetBoreLineDistanceAtPoint(new Point3D { X = 12, Y = -2.9 }), 3)));
            // The topography variant, at ground level above X 12, gives 12.155.
            Assert.Equal(12.155, distance.GetBoreLineDistanceAtTopographyPoint(new Point3D { X = 12, Y = 0 }), 3);
            // Distance to point and back to distance agree to 2 decimals.
            Assert.Equal(9.6, distance.GetBoreLineDistanceAtPoint(distance.GetPoint3DFromBoreLineDistance(9.6)), 2);
            // A distance past the bore's end gives the last rod point.
            Assert.Equal(rods.Last(), distance.GetPoint3DFromBoreLineDistance(100));
        }

        [Fact]
        public void UnitConversionAndDisplayValues()
        {
            var metric = new UnitsService(Metric);
            var imperial = new UnitsService(Imperial);

            Assert.Equal("m cm ° ft in %", string.Join(" ", metric.GetWholeUnitsLabel(), metric.GetPartUnitsLabel(), metric.GetAngleUnitsLabel(),
                imperial.GetWholeUnitsLabel(), imperial.GetPartUnitsLabel(), imperial.GetAngleUnitsLabel()));
            // -1.234 m is -123.4 cm, shown as -1 m and -23 cm. 1.234 m is 48.58 in, shown as 4 ft
            // 1 in.
            var m = metric.ConvertToDisplayValue(-1.234);
            var i = imperial.ConvertToDisplayValue(1.234);
            Assert.Equal((-1, -23, 4, 1), (m.Whole, m.Part, i.Whole, i.Part));
            // Back to metres to the display precision; the sign may sit on either part.
            Assert.Equal((-1.23, 1.2446, -1.5), (Math.Round(metric.ConvertToMetricDoubleValue(m.Whole, m.Part), 9),
                Math.Round(imperial.ConvertToMetricDoubleValue(i.Whole, i.Part), 9), Math.Round(metric.ConvertToMetricDoubleValue(0, -150), 9)));
            // Everything goes into the part unit with one decimal: 123.4 cm and 48.6 in.
            Assert.Equal((123.4, 48.6), (metric.ConvertEntirelyToDisplayPartWithDecimals(1.234, 1), imperial.ConvertEntirelyToDisplayPartWithDecimals(1.234, 1)));
            // 0.1 rad shows as 5.7° or 10.0% (tan 0.1 ≈ 0.1003). 10% converts back to atan 0.1 ≈
            // 0.0996687 rad.
            Assert.Equal(("5.7", "10.0", 0.1, 0.0996687), (metric.ConvertToDisplayAngle(0.1), imperial.ConvertToDisplayAngle(0.1),
                Math.Round(metric.ConvertToRadians(5.7296), 4), Math.Round(imperial.ConvertToRadians(10), 7)));
            // 1 ft 15 in balances to 2 ft 3 in; 4 in back gives 1 ft 11 in.
            var v = new DisplayUnitValue(1, 15, false);
            Assert.Equal((2, 3), (v.Whole, v.Part));
            // 2 ft 3 in minus 4 in borrows a foot: 1 ft 11 in.
            v.Move(-4);
            Assert.Equal((1, 11), (v.Whole, v.Part));
            // A whole foot back from 1 ft 0 in borrows nothing: 0 ft 0 in, not -1 ft 12 in.
            v.Move(-11);
            v.Move(-12);
            Assert.Equal((0, 0), (v.Whole, v.Part));
            // 0.29 × 100 in double arithmetic is just under 29, so this pins the whole-centimetre
            // result at 29.
            Assert.Equal(29, metric.ConvertEntirelyToDisplayPart(0.29));
        }

        [Fact]
        public void InputValidators()
        {
            // Integer validator: empty passes, a sign or a decimal fails, and null fails unless
            // AllowNull is set.
            bool Int(string s) => new NumericInputValidator(s).WithInteger().IsValid();
            bool SignedDecimal(string s) => new NumericInputValidator(s).WithDecimal().AllowNegative().IsValid();
            var range = new NumericStringInputValidator { Minimum = 0, Maximum = 10, IntOnly = true };

            Assert.Equal("TTFFFFF", Flags(new[] { "", "3", "-3", "2.5", "abc", "-", null }.Select(Int)));
            // A lone '-', '.' or '-.' passes as a partial entry. Letters fail.
            Assert.Equal("TTTTTF", Flags(new[] { "-", ".", "-.", "-2.5", "3", "abc" }.Select(SignedDecimal)));
            Assert.True(new NumericInputValidator(null).WithInteger().AllowNull().IsValid());
            // The range is 0 to 10 inclusive, integers only. Empty fails until Nullable is set.
            Assert.Equal("TTFFFF", Flags(new[] { "0", "10", "11", "-1", "2.5", "" }.Select(range.IsValid)));
            range.Nullable = true;
            Assert.True(range.IsValid(""));
            // An upper-case L or R prefix, or no prefix at all, passes. Lower case, a suffix or
            // two letters fail.
            Assert.Equal("TTTFFF", Flags(new[] { "L2.5", "R3", "4", "l2", "2R", "RL3" }.Select(new LeftRightStringValidator().IsValid)));
        }

        /// <summary>
        /// Turns the results into a T/F string, so one assert shows which inputs passed.
        /// </summary>
        private static string Flags(IEnumerable<bool> results) => string.Concat(results.Select(ok => ok ? "T" : "F"));

        [Fact]
        public void EquipmentCatalogue()
        {
            // A null constructor argument still yields a catalogue with two machines.
            var catalogue = new DrillingEquipmentService(null);
            var machine = catalogue.FindMachines().First();

            // Two machines; the first one's default rod (2, 3.048 m) comes first.
            Assert.Equal(2, catalogue.FindMachines().Count);
            Assert.Equal(new[] { (2, 3.048), (1, 1.8288) }, catalogue.FindRods(machine).Select(r => (r.Id.Value, r.Length)));
            // Bit and reamer diameters are inches in the file, metres here; "Other" (999) is appended.
            Assert.Equal(new double?[] { 0.1016, 0.1143, null }, catalogue.FindDrillBits(machine).Select(b => b.Diameter.HasValue ? Math.Round(b.Diameter.Value, 9) : (double?)null));
            Assert.Equal(new[] { 1, 2, 999 }, catalogue.FindReamers(machine).Select(r => r.Id));
            Assert.Equal(new[] { "HDPE", "PVC", "Steel" }, catalogue.GetPipeTypes().Select(p => p.Name));
        }
    }
}
