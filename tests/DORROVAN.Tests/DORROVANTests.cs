/*
 * Tests a bore path geometry library. Designs are built either from targets (DBTDesign) or from a
 * start and a list of segments (DBSDesign), and Geom turns either into primitives. BorePlan
 * queries that geometry along its length: position and tangent, entry pitch, rod joints and
 * collisions with hazards. Lines, circular arcs and compound arcs are also tested alone, along
 * with numeric range sets, an internal advisor reached by reflection, and the inputs that throw
 * DORROVANException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DORROVAN;
using Xunit;

namespace DORROVAN.Tests
{
    public class DORROVANTests
    {
        /// <summary>
        /// Multiplying degrees by Deg gives radians.
        /// </summary>
        const double Deg = Math.PI / 180;

        /// <summary>
        /// Passes when the vectors agree within the tolerance, 1e-3 unless given. The message
        /// prints both vectors.
        /// </summary>
        static void Near(Vec3 exp, Vec3 act, double tol = 1e-3) =>
            Assert.True(exp.Approx(act, tol), $"expected {exp.X},{exp.Y},{exp.Z} got {act.X},{act.Y},{act.Z}");

        // As 003's DORROVANHelper.ToDBTTarg builds targets: angles in radians, unset = Unspec.
        static DBTTarg Targ(double x, double y, double z, DBTAng pitch, DBTAng azi) => new DBTTarg(new Vec3(x, y, z), pitch, azi, false);

        // As 003's RodByRod.BorePlan: 40 m apart, entry 30° down, exit 30° up.
        static BorePlan PlanV() => new BorePlan(new DBTDesign(new List<DBTTarg> {
            Targ(0, 0, 0, -30 * Deg, 0.0), Targ(40, 0, 0, 30 * Deg, 0.0) }, default(DBTOpts)).Geom());

        [Fact]
        public void DesignThroughTargetsPassesEveryTarget()
        {
            // The middle target's pitch links to the next target and the last target's links back
            // to the previous one. The span between them is therefore straight along its chord.
            var targs = new List<DBTTarg> {
                Targ(0, 0, 0, -15 * Deg, DBTAngType.Unspec),
                Targ(30, -5, 2, DBTAngType.LinkNext, DBTAngType.Unspec),
                Targ(60, -3, 0, DBTAngType.LinkPrev, 0.0) };
            var geom = new DBTDesign(targs, default(DBTOpts)).Geom();
            var plan = new BorePlan(geom);
            Assert.Equal(4, geom.Prims.Count);
            // Chord from (30,−5,2) to (60,−3,0) has length √908 ≈ 30.13 and rises 2, so both
            // linked pitches are asin(2/30.13) ≈ 3.8°.
            double pitchLink = Math.Asin(2 / Math.Sqrt(30 * 30 + 2 * 2 + 2 * 2));
            double[] pitches = { -15 * Deg, pitchLink, pitchLink };
            for (int k = 0; k < targs.Count; k++) {
                // LensAlongSeg[k] is the distance along the plan at which target k is reached.
                var pt = plan.PosTanAt(geom.LensAlongSeg[k]);
                Near(targs[k].Pos, pt.Pos);
                Assert.Equal(pitches[k], pt.Tan.Pitch, 3);
            }
            Assert.Equal(0, plan.PosTanAt(plan.Len).Tan.Azi, 3);
            // Entry tangent from the circle through a level exit, on a bore heading -X: down at
            // twice the chord's slope, as heading +X.
            var back = new DBTDesign(new List<DBTTarg> { Targ(0, 0, 0, DBTAngType.Unspec, DBTAngType.Unspec), Targ(-40, -10, 0, 0.0, Math.PI) },
                DBTOpts.Make(DBTOutTanRule.Circ, DBTOutTanRule.Orig, DBTInTanRule.Orig, DBTBiarcRule.Orig)).Geom();
            // The chord drops 10 over 40, a slope of 0.25, so the entry pitch is −2·atan(0.25) ≈
            // −0.49 rad.
            Assert.Equal(-2 * Math.Atan(0.25), new BorePlan(back).PitchEntr, 6);
        }

        [Fact]
        public void BorePlanQueries()
        {
            // Two 30° arcs of radius 40 meeting level at the bottom.
            var plan = PlanV();
            // Each arc spans 20 across (40·sin 30°) and turns 30°, so the length is 2·40·π/6 =
            // 40π/3 ≈ 41.89.
            Assert.Equal(40 * Math.PI / 3, plan.Len, 3);
            Assert.Equal(-30 * Deg, plan.PitchEntr, 6);
            var mid = plan.PosTanAt(plan.Len / 2);
            // Halfway is the lowest point, 40·(1 − cos 30°) ≈ 5.36 down, with a level tangent.
            Near(new Vec3(20, -40 * (1 - Math.Cos(30 * Deg)), 0), mid.Pos);
            Near(new Vec3(1, 0, 0), mid.Tan);
            // After 40·15° ≈ 10.47 of arc, the pitch has turned from −30° to −15°.
            var q = plan.PosTanAt(40 * 15 * Deg);
            Near(new Vec3(40 * Math.Sin(30 * Deg) - 40 * Math.Sin(15 * Deg), 40 * Math.Cos(30 * Deg) - 40 * Math.Cos(15 * Deg), 0), q.Pos);
            Assert.Equal(-15 * Deg, q.Tan.Pitch, 6);
        }

        [Fact]
        public void PlanRodJointsOneRodApart()
        {
            var plan = PlanV();
            // A first rod of 2.1 then rods of 3: 2.1 + 13·3 = 41.1 falls short of 41.89, while 2.1
            // + 14·3 = 44.1 reaches past it, giving 15 rods.
            var rods = plan.PlanRod(2.1, 3.0);
            Assert.Equal(15, rods.CountRod);
            for (int i = 0; i < rods.Pts.Count - 1; i++) {
                // Joints fall at 0, 2.1, 5.1, 8.1 and so on along the plan.
                Assert.Equal(i == 0 ? 0 : 2.1 + 3 * (i - 1), rods.Along(i), 9);
                Near(plan.PosTanAt(rods.Along(i)).Pos, rods.Pts[i].PosTan.Pos);
                // Every joint before the last lies on one of the radius 40 arcs.
                Assert.Equal(40, rods.Pts[i].RadiusAt, 6);
            }
            // The last rod sticks out past the exit, straight along the exit tangent.
            var end = plan.PosTanAt(plan.Len);
            // The last joint, at 44.1, lies about 2.21 past the plan's end.
            Near(end.Pos + end.Tan * (44.1 - plan.Len), rods.Pts[15].PosTan.Pos);
            // The last rod still spans part of the arc, so its tightest radius is 40.
            Assert.Equal(40, rods.Pts[15].RadiusOver, 6);
        }

        [Fact]
        public void CollisionsReportCrossedHazardsOnly()
        {
            var plan = PlanV();
            // The first arc's centre is at (20, 40·cos 30°). Its height at x = 10 is 34.64 − √1500
            // ≈ −4.09.
            double yAt10 = 40 * Math.Cos(30 * Deg) - Math.Sqrt(40 * 40 - 10 * 10);
            // A 2×2×2 box centred on the lowest point, so its top face lies 1 from the path.
            var box = new Obst(1, 0, Rect3.FromCtrSize(new Vec3(20, -40 * (1 - Math.Cos(30 * Deg)), 0), new Vec3(2, 2, 2)));
            var pipe = new Util(2, 0.5, 0.1, new Vec3(10, yAt10, -5), new Vec3(10, yAt10, 5));
            // At x = 30 the path is again at about −4.09, nearly 6 above this pipe, so it must not
            // be reported.
            var pipeClear = new Util(3, 0.5, 0.1, new Vec3(30, -10, -5), new Vec3(30, -10, 5));
            var colls = plan.Collisions(new AvoidReqs(new List<Hazard> { box, pipe, pipeClear }, new BoreRadii(0.05)));
            // Only the two crossed hazards are reported, in id order.
            Assert.Equal(new[] { 1, 2 }, colls.Select(c => c.Hazard.Id));
            // 1.05 is the box's half-size of 1 plus the bore radius of 0.05.
            Assert.Equal(1.05, colls[0].Over, 2);
            Near(new Vec3(20, -40 * (1 - Math.Cos(30 * Deg)), 0), colls[0].DataClear.PosStart, 0.01);
            // 0.65 is 0.5 + 0.1 from the pipe plus the bore radius of 0.05.
            Assert.Equal(0.65, colls[1].Over, 2);
            Near(new Vec3(10, yAt10, 0), colls[1].DataClear.PosStart, 0.01);
        }

        [Fact]
        public void DesignFromStartAndSegments()
        {
            // A straight of 10, then an arc of radius 50 through 0.2 rad, then a quarter turn of
            // radius 30. The start pitch is −0.2.
            var segs = new List<DBSSeg> {
                DBSSeg.MakeStraight(10),
                // Clockwise in profile turns the downward start tangent to level (centre above).
                DBSSeg.MakeCurved(DBSSegShape.ClockwiseArc, DBSSegShape.Straight, 50, 0.2),
                DBSSeg.MakeCurved(DBSSegShape.Straight, DBSSegShape.ClockwiseArc, 30, Math.PI / 2) };
            var geom = new DBSDesign(new DBSStart(-0.2, 0), segs).Geom();
            var plan = new BorePlan(geom);
            // 10 + 50·0.2 + 30·π/2 = 20 + 15π.
            Assert.Equal(20 + 15 * Math.PI, plan.Len, 6);
            var p1 = new Vec3(10 * Math.Cos(0.2), -10 * Math.Sin(0.2), 0);
            var p2 = p1 + new Vec3(50 * Math.Sin(0.2), -50 * (1 - Math.Cos(0.2)), 0);
            Near(p1, geom.PosTansSeg[1].Pos);
            Near(p2, geom.PosTansSeg[2].Pos);
            Near(new Vec3(1, 0, 0), geom.PosTansSeg[2].Tan);
            // The quarter turn of radius 30 lies flat and ends heading +Z.
            Near(p2 + new Vec3(30, 0, 30), geom.PosTansSeg[3].Pos);
            Near(new Vec3(0, 0, 1), geom.PosTansSeg[3].Tan);
        }

        [Fact]
        public void RangeSetDifferenceAndEmptyRanges()
        {
            // FromUnord orders (0.1, −0.1) into [−0.1, 0.1]. Removing it and [−101, −50] from
            // [−100, 100] leaves [−50, −0.1] and [0.1, 100].
            var incl = NumRg.RgsIncl(new NumRg(-100, 100), new List<NumRg> { NumRg.FromUnord(0.1, -0.1), new NumRg(-101, -50) }).ToList();
            Assert.Equal(new[] { (-50.0, -0.1), (0.1, 100.0) }, incl.Select(r => (r.Min, r.Max)));
            // A range fully covered by one exclusion leaves nothing.
            Assert.Empty(NumRg.RgsIncl(new NumRg(0, 1), new List<NumRg> { new NumRg(-1, 2) }));
            // Min +∞ and Max −∞ make an empty range, which any range contains.
            var empty = new NumRg(double.PositiveInfinity, double.NegativeInfinity);
            Assert.True(new NumRg(0, 1).Contains(empty));
            Assert.False(new NumRg(0, 1).Contains(new NumRg(0.5, 1.5)));
        }

        [Fact]
        public void NearestPointAndPastTheEnd()
        {
            var line = new LineSeg3(0, 0, new Vec3(0, 0, 0), new Vec3(10, 0, 0));
            // The nearest point is the foot of the perpendicular.
            Near(new Vec3(4, 0, 0), line.PosTanNear(new Vec3(4, 3, 1)).Pos);
            // Points beyond the end clamp to the end.
            Near(new Vec3(10, 0, 0), line.PosTanNear(new Vec3(15, 1, 0)).Pos);
            // PosTanPast extends the line straight beyond its start.
            Near(new Vec3(-2, 0, 0), line.PosTanPast(-2).Pos);
            // Quarter arc from (0,0,0) heading +X, bending up about centre (0,10,0).
            var arc = new CircArc3(0, 0, new Vec3(0, 0, 0), new Vec3(0, 10, 0), new Vec3(0, 0, 1), Math.PI / 2);
            Near(new Vec3(10, 10, 0), arc.PosTanEnd.Pos);
            var near = arc.PosTanNear(new Vec3(20, -10, 3));
            // From the centre (0,10), the point (20,−10) lies 45° down-right. The nearest arc
            // point is therefore centre + 10·(1,−1)/√2 ≈ (7.07, 2.93).
            Near(new Vec3(10 * Math.Sin(Math.PI / 4), 10 - 10 * Math.Cos(Math.PI / 4), 0), near.Pos);
            Near(new Vec3(1, 1, 0).ToUnit(), near.Tan);
            // Behind the start, the nearest point clamps to the start.
            Near(new Vec3(0, 0, 0), arc.PosTanNear(new Vec3(-5, -1, 0)).Pos);
            // Past the end the path runs straight along the exit tangent +Y, so 3 more reaches
            // (10, 13, 0).
            Near(new Vec3(10, 13, 0), arc.PosTanPast(arc.Len + 3).Pos);
            // Beyond the end there is only straight line, so the radius is infinite.
            Assert.Equal(double.PositiveInfinity, arc.BendRadiusAtPast(arc.Len + 3));
            // The span from −4 to 2 includes the first 2 of the arc, so radius 10 is the tightest.
            Assert.Equal(10, arc.BendRadiusOverPast(-4, 2));
            // PosTanAt refuses lengths outside the arc; only the Past methods extend it.
            Assert.Throws<DORROVANException>(() => arc.PosTanAt(arc.Len + 1));
            // The Y range spans the radius, as sampling the arc gives.
            Assert.Equal((0.0, 10.0), (Math.Round(arc.RgY().Min, 9), Math.Round(arc.RgY().Max, 9)));
            // The same arc built with a negative angle about the opposite normal: the tangent
            // still points along the travel, as PosTanAt gives.
            var flip = new CircArc3(0, 0, new Vec3(0, 0, 0), new Vec3(0, 10, 0), new Vec3(0, 0, -1), -Math.PI / 2);
            Near(near.Tan, flip.PosTanNear(new Vec3(20, -10, 3)).Tan);
            // Behind the start but, going round the circle, nearer the end (15.6 m against 20.1 m).
            Near(new Vec3(10, 10, 0), arc.PosTanNear(new Vec3(-2, 20, 0)).Pos);
            // An arc about -Y lies level, at its centre's Y.
            var level = new CircArc3(0, 0, new Vec3(0, 0, 0), new Vec3(0, 0, 10), new Vec3(0, -1, 0), Math.PI / 2);
            Assert.Equal((0.0, 0.0), (level.RgY().Min, level.RgY().Max));
        }

        [Fact]
        public void CompoundArcBendAndNearestPoint()
        {
            // Projection radius 30: the ellipse bends from 30/√2 to 60.
            var arc = new CompArc3(0, 0, new PosTan3(new Vec3(0, 0, 0), new Vec3(1, 0, 0)), DirCirc.CCW, DirCirc.CW, 30, 5, 0, double.NaN);
            // The bend radius is that of the circle through three close points.
            var (a, b, c) = (arc.PosTanAt(19.99).Pos, arc.PosTanAt(20).Pos, arc.PosTanAt(20.01).Pos);
            // The circumradius of a triangle is abc/(4·area), and the cross product's magnitude is
            // twice the area.
            Assert.Equal((a - b).Mag() * (b - c).Mag() * (c - a).Mag() / (2 * (a - b).Cross(b - c).Mag()), arc.BendRadiusAt(20), 0.01);
            // From 3/8 to 6/8 along the arc passes its tightest bend.
            Assert.Equal(30 / Math.Sqrt(2), arc.BendRadiusOver(arc.Len * 3 / 8, arc.Len * 6 / 8), 6);
            // The offset to the nearest point is square to the tangent there.
            var p = new Vec3(10, -20, 5);
            var near = arc.PosTanNear(p);
            // A zero dot product within 0.001 means the offset is perpendicular to the tangent.
            Assert.Equal(0, (p - near.Pos).Dot(near.Tan), 0.001);
        }

        [Fact]
        public void KeywordAnglesAndCoplanarTangents()
        {
            // Two Unspec angles are equal and hash alike, so the set keeps one.
            Assert.Single(new HashSet<DBTAng> { DBTAngType.Unspec, DBTAngType.Unspec });
            // A tangent along the chord lies in every plane through it.
            Assert.True(new PosTan3(new Vec3(0, 0, 0), new Vec3(1, 0, 0)).IsCoplanar(new PosTan3(new Vec3(5, 0, 0), new Vec3(0, 0, 1)), 1e-6));
        }

        [Fact]
        public void AdvisorMovesEntryHeightWhenAllowed()
        {
            // The advisor is internal: its data, an advisor of no generations and its target
            // mutation are reached by reflection. Entry and exit positions may change.
            var lib = typeof(DBTDesign).Assembly;
            var targs = new List<DBTTarg> { Targ(0, 0, 0, -15 * Deg, 0.0), Targ(60, -3, 0, 10 * Deg, 0.0) };
            var opts = new DBTAdvOpts(0, 1, false, true, false, true, false, false, false);
            var data = Activator.CreateInstance(lib.GetType("DORROVAN.DBTAdvData"), opts, new BoreReqs(new BendReqs(new BendSpec(20, 40))), targs, default(DBTOpts));
            // The constructor is non-public, so CreateInstance is given the binding flags and the
            // data as its single argument.
            var adv = Activator.CreateInstance(lib.GetType("DORROVAN.DBTAdv"), BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { data }, null);
            var mut = adv.GetType().GetMethod("TargMut", BindingFlags.NonPublic | BindingFlags.Instance);
            // Fifty calls are collected with null results dropped. The test needs only one entry
            // height other than 0.
            var ys = Enumerable.Range(0, 50).Select(_ => (DBTTarg?)mut.Invoke(adv, new object[] { targs[0], null, targs[1], -15 * Deg, 0.0, true, false }))
                .Where(t => t.HasValue).Select(t => t.Value.Pos.Y);
            Assert.Contains(ys, y => y != 0);
        }

        [Fact]
        public void RodOverSeveralPrimitivesKeepsTightestBend()
        {
            // Rod 2 (9.5 to 12.5) runs through the arc (10 to 11) and two short straights.
            var geom = new DBSDesign(new DBSStart(-0.1, 0), new List<DBSSeg> {
                DBSSeg.MakeStraight(10), DBSSeg.MakeCurved(DBSSegShape.ClockwiseArc, DBSSegShape.Straight, 50, 0.02),
                DBSSeg.MakeStraight(0.5), DBSSeg.MakeStraight(10) }).Geom();
            // Joint 2 is where rod 2 begins; over that rod the tightest bend is the arc's radius
            // of 50.
            Assert.Equal(50, new BorePlan(geom).PlanRod(9.5, 3).Pts[2].RadiusOver, 6);
        }

        [Fact]
        public void RefusedInputs()
        {
            var a = Targ(0, 0, 0, DBTAngType.Unspec, DBTAngType.Unspec);
            // A single target is refused.
            Assert.Throws<DORROVANException>(() => new DBTDesign(new List<DBTTarg> { a }));
            // Two targets only 0.0005 apart are refused.
            Assert.Throws<DORROVANException>(() => new DBTDesign(new List<DBTTarg> { a, Targ(0, 0, 0.0005, 0.0, 0.0) }));
            // A first target whose pitch links to the next is refused here.
            Assert.Throws<DORROVANException>(() => new DBTDesign(new List<DBTTarg> { Targ(0, 0, 0, DBTAngType.LinkNext, 0.0), Targ(10, 0, 0, 0.0, 0.0) }));
            // A first target with azimuth π, pointing away from the next target along −X, is
            // refused.
            Assert.Throws<DORROVANException>(() => new DBTDesign(new List<DBTTarg> { Targ(0, 0, 0, 0.0, Math.PI), Targ(10, 0, 0, 0.0, 0.0) }));
            // A zero rod length and a negative length along the plan are both refused.
            Assert.Throws<DORROVANException>(() => PlanV().PlanRod(0));
            Assert.Throws<DORROVANException>(() => PlanV().PosTanAt(-1));
            // An upward start pitch of 0.1 is refused, and so is a straight segment of zero
            // length.
            Assert.Throws<DORROVANException>(() => new DBSStart(0.1, 0));
            Assert.Throws<DORROVANException>(() => new DBSDesign(new DBSStart(0, 0), new List<DBSSeg> { DBSSeg.MakeStraight(0) }).Geom());
        }
    }
}
