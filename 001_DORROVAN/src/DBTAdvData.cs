/*
 * Scores a candidate bore against a reference design built from target points. DBTAdvData is built
 * once per design. The constructor keeps the requirements, builds the reference geometry from the
 * targets and measures their bounding box, whose spans scale the distance penalties. Fit compares
 * one candidate geometry and its plan against that reference and the bore requirements. It turns
 * each kind of deviation into a zero-or-negative penalty and hands all of them to a DBTAdvFit. A
 * rod plan of the candidate is sampled only when cover limits need checking.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;

namespace DORROVAN
{
    internal class DBTAdvData
    {
        public DBTAdvData(DBTAdvOpts optsAdv, BoreReqs reqsBore, IReadOnlyList<DBTTarg> targs, DBTOpts optsDBT)
        {
            OptsAdv = optsAdv;
            ReqsBore = reqsBore;
            Targs = ImmutableList.ToImmutableList(targs);
            OptsDBT = optsDBT;
            // Geom is the reference shape that Fit compares every candidate against; it comes from
            // the targets given here, not from the candidates.
            var des = new DBTDesign(targs, optsDBT);
            Geom = des.Geom();

            // Axis-wise minimum and maximum of the target positions; their difference becomes
            // SpanTargs and, through BoundsFromTargs, the scale used by DistPropBounds.
            double minX = double.PositiveInfinity;
            double maxX = double.NegativeInfinity;
            double minY = double.PositiveInfinity;
            double maxY = double.NegativeInfinity;
            double minZ = double.PositiveInfinity;
            double maxZ = double.NegativeInfinity;
            for (int i = 0; i < targs.Count; i++)
            {
                var targ = targs[i];

                double x = targ.Pos.X;
                if (x < minX) { minX = x; }
                if (x > maxX) { maxX = x; }

                double y = targ.Pos.Y;
                if (y < minY) { minY = y; }
                if (y > maxY) { maxY = y; }

                double z = targ.Pos.Z;
                if (z < minZ) { minZ = z; }
                if (z > maxZ) { maxZ = z; }
            }

            PosTargsMin = new Vec3(minX, minY, minZ);
            PosTargsMax = new Vec3(maxX, maxY, maxZ);
            SpanTargs = PosTargsMax - PosTargsMin;
            Bounds = BoundsFromTargs(SpanTargs);
        }

        /// <summary>
        /// Keeps the X span and replaces a Y or Z span that Approx puts at zero within 0.1, so
        /// DistPropBounds does not divide by a near-zero bound; e.g. targets spanning 500 in X that
        /// are level and in line give bounds (500, 50, 5).
        /// </summary>
        private static Vec3 BoundsFromTargs(Vec3 bounds)
        {
            double boundsX = bounds.X;
            double boundsY = DORROVANMath.Approx(bounds.Y, 0.0, 0.1) ? boundsX / 10.0 : bounds.Y;
            double boundsZ = DORROVANMath.Approx(bounds.Z, 0.0, 0.1) ? boundsX / 100.0 : bounds.Z;
            return new Vec3(boundsX, boundsY, boundsZ);
        }

        public DBTAdvOpts OptsAdv { get; }
        public BoreReqs ReqsBore { get; }
        public ImmutableList<DBTTarg> Targs { get; }
        public DBTOpts OptsDBT { get; }

        public BoreGeom Geom { get; }
        public Vec3 PosTargsMin { get; }
        public Vec3 PosTargsMax { get; }
        public Vec3 SpanTargs { get; }
        public Vec3 Bounds { get; }

        /// <summary>
        /// Scales each offset by the matching bound, sums the squares and raises the sum to 0.75,
        /// which is the scaled distance to the power 1.5; an X offset of one bound gives 1, and two
        /// bounds give about 2.83.
        /// </summary>
        private double DistPropBounds(double xDist, double yDist, double zDist)
            => Math.Pow(DORROVANMath.Sq(xDist / Bounds.X) + DORROVANMath.Sq(yDist / Bounds.Y) + DORROVANMath.Sq(zDist / Bounds.Z), 0.75);

        /// <summary>
        /// For unit tangents this is 0 when they point the same way, 0.5 at right angles and 1 when
        /// opposite.
        /// </summary>
        private double DiffTan(Vec3 tanL, Vec3 tanR)
            => (1.0 - tanL.Dot(tanR)) / 2.0;

        private RodPlan PlanSamp(BoreGeom geom)
        {
            var plan = new BorePlan(geom);
            // Splitting the length into 99 rods keeps the sample count the same whatever the bore
            // length.
            double lenRod = plan.Len / 99.0;
            return plan.PlanRod(lenRod);
        }

        public DBTAdvFit Fit(IReadOnlyList<DBTTarg> targsCand, BoreGeom geomBore, BorePlan planBore)
        {
            // Built lazily by PlanSamp, only when a cover requirement needs it.
            RodPlan planRod = null;

            var prims = geomBore.Prims;
            // Later steps read prims[0] and the first and last segments, so an empty geometry is
            // rejected here.
            if (prims.Count < 1) { throw new DORROVANException("DBTAdvData.FitFromTargs: Invalid primitive count"); }

            double diffFracBend = 0.0;
            double diffLogBend = 0.0;
            for (int idx = 0; idx < prims.Count; idx++)
            {
                // Each primitive is judged by its bend radius at its start, passed through
                // BendSpec.BendEff, against the spec for the plan part that holds that primitive.
                double radBoreMin = BendSpec.BendEff(prims[idx].BendRadiusAt(0.0));

                var part = planBore.PartFromIdxPrim(idx);
                var spec = ReqsBore.Bend.Spec(part);
                double radReqMin = BendSpec.BendEff(spec.Min);
                if (radBoreMin < radReqMin)
                {
                    double diff = radReqMin - radBoreMin;
                    // Each shortfall is added as a fraction of the minimum: a radius of 80 against
                    // a minimum of 100 adds 0.2.
                    diffFracBend += diff / radReqMin;
                }

                double radPref = BendSpec.BendEff(spec.Pref);
                // Counts the deviation from the preferred radius in decades either way: ten times
                // or one tenth of the preferred radius both add 1.
                double diffLogBendTerm = Math.Abs(Math.Log10(radBoreMin / radPref));
                diffLogBend += diffLogBendTerm;
            }

            var posTanStart = prims[0].PosTanStart;
            var vecStart = posTanStart.Tan;
            var pitchStart = vecStart.Pitch;
            double diffPitch;
            if (ReqsBore.EntryExit is null)
            {
                diffPitch = 0.0;
            }
            else
            {
                // Distance of the start pitch from the allowed entry pitch range; when there is no
                // entry or exit requirement, pitch is not scored.
                diffPitch = ReqsBore.EntryExit.RgPitchEntr.Dist(pitchStart);
            }

            double diffAvoid = 0.0;
            if (ReqsBore.Avoid != null)
            {
                foreach (var collision in planBore.Collisions(ReqsBore.Avoid))
                {
                    // Each collision adds its overlap as a fraction of the hazard's minimum
                    // clearance.
                    diffAvoid += collision.Over / collision.Hazard.ClearMin;
                }
            }

            double diffNeg = 0.0, diffPos = 0.0;
            if (ReqsBore.Cover != null)
            {
                if (planRod is null)
                {
                    planRod = PlanSamp(geomBore);
                }
                // Y range of the sampled rods over the X range that the cover rule applies to; an
                // excursion below or above the accepted Y range is scaled by the magnitude of that
                // limit.
                var rgCover = planRod.RgY(ReqsBore.Cover.RgXApply);
                if (rgCover.Min < ReqsBore.Cover.RgYAccept.Min)
                {
                    diffNeg = (ReqsBore.Cover.RgYAccept.Min - rgCover.Min) / Math.Abs(ReqsBore.Cover.RgYAccept.Min);
                }
                if (rgCover.Max > ReqsBore.Cover.RgYAccept.Max)
                {
                    diffPos = (rgCover.Max - ReqsBore.Cover.RgYAccept.Max) / Math.Abs(ReqsBore.Cover.RgYAccept.Max);
                }
            }

            double diffPropEnds = 0.0, diffPropInner = 0.0, diffShapeTans = 0.0;
            var targPosTans = Geom.PosTansSeg;
            var boreSegs = geomBore.PosTansSeg;
            double countTargs = targPosTans.Count;

            var targStart = Geom.PosTansSeg[0];
            var boreStart = boreSegs[0];
            // Both ends are compared in all three axes and by tangent.
            var diffVStart = boreStart.Pos - targStart.Pos;
            double diffPropStart = DistPropBounds(diffVStart.X, diffVStart.Y, diffVStart.Z);
            diffPropEnds += diffPropStart;
            double diffTansStart = DiffTan(boreStart.Tan, targStart.Tan);
            diffShapeTans += diffTansStart;

            var targEnd = Geom.PosTansSeg[Geom.PosTansSeg.Count - 1];
            var boreEnd = boreSegs[boreSegs.Count - 1];
            var diffVEnd = boreEnd.Pos - targEnd.Pos;
            double diffPropEnd = DistPropBounds(diffVEnd.X, diffVEnd.Y, diffVEnd.Z);
            diffPropEnds += diffPropEnd;
            double diffTansEnd = DiffTan(boreEnd.Tan, targEnd.Tan);
            diffShapeTans += diffTansEnd;



            // Covers inner reference points only, from index 1 to count minus 2; each is matched
            // to the nearest point on the candidate.
            for (int i = 1; i < countTargs - 1.0; i++)
            {
                var ctarg = targPosTans[i];
                var cbore = geomBore.PosTanNear(ctarg.Pos);
                // We only seek movement in the vertical plane; don't arbitrarily differentiate left-right
                var diff = cbore.Pos - ctarg.Pos;
                double diffProp = DistPropBounds(0.0, diff.Y, diff.Z);
                diffPropInner += diffProp;
                double diffTans = DiffTan(cbore.Tan, ctarg.Tan);
                diffShapeTans += diffTans;
            }



            // The hard violations (pitch, minimum bend, hazards and cover) all use a step of -1000
            // plus a proportional part, so even a tiny violation costs at least 1000; e.g. a pitch
            // miss of 5 degrees gives -2000.
            double penPitchEnter = 0.0;
            if (diffPitch == 0.0)
            {
                penPitchEnter = 0.0;
            }
            else
            {
                double ratePenPitch = DORROVANMath.RadFromDeg(5.0);
                penPitchEnter = -1000.0 - (diffPitch / ratePenPitch) * 1000.0;
            }
            if (diffFracBend == 0.0)
            {
                diffFracBend = 0.0;
            }
            else
            {
                // From here diffFracBend holds a penalty, not a fraction: a total shortfall of 0.2
                // gives -1200.
                diffFracBend = -1000.0 - diffFracBend * 1000.0;
            }

            double penLogBend = 0.0;
            if (diffLogBend == 0.0)
            {
                penLogBend = 0.0;
            }
            else
            {
                double rateLogBend = -100.0;
                // Soft penalty of -100 per decade, summed over all primitives.
                penLogBend = rateLogBend * diffLogBend;
            }

            double penAvoid = 0.0;
            if (diffAvoid == 0.0)
            {
                penAvoid = 0.0;
            }
            else
            {
                penAvoid = -1000.0 - diffAvoid * 1000.0;
            }

            double penLevRad = 0.0;
            if (diffNeg == 0.0 && diffPos == 0.0)
            {
                penLevRad = 0.0;
            }
            else
            {
                // 1000 as "standard" adjuster; *10.0 to reflect greater priority than even avoidance
                penLevRad = -1000.0 - (diffNeg + diffPos) * 10.0 * 1000.0;
            }


            double rateEnd = 2.0;
            // Each end weighs 2, and the inner points share a total weight of 5, so the inner term
            // does not grow with the target count; with no inner targets the rate is 0.
            double rateAdj = countTargs > 2.0 ? 5.0 / (countTargs - 2.0) : 0.0;
            double penSep = -100.0 * (diffPropEnds * rateEnd + diffPropInner * rateAdj);

            double penShape = 0.0;
            if (diffShapeTans == 0.0)
            {
                penShape = 0.0;
            }
            else
            {
                double rateTan = 500.0;  // 100% diff -> 500
                // Averages the tangent difference over all reference points, ends included: with
                // every tangent reversed the sum equals countTargs, giving -500.
                penShape = -rateTan * diffShapeTans / countTargs;
            }

            double penPrefTargs = 0.0;
            if (targsCand.Count <= 2)
            {
                penPrefTargs = 0.0;
            }
            else
            {
                // Favours fewer candidate targets: each one beyond two costs 20, so seven targets
                // cost -100.
                penPrefTargs = -100.0 * (targsCand.Count - 2.0) / 5.0;
            }

            // The bend-shortfall penalty goes first; DBTAdvFit receives all the penalties together
            // with the advanced options.
            return new DBTAdvFit(
                OptsAdv,
                diffFracBend,
                penLogBend,
                penPitchEnter,
                penAvoid,
                penLevRad,
                penSep,
                penShape,
                penPrefTargs);
        }
    }
}
