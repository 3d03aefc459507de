using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.Immutable;

namespace DORROVAN
{
    /// <summary>
    /// The purpose of DBTDesign is to create a BoreGeom from a set of DBTTargs.
    /// The BoreGeom will consist entirely of lines and circular arcs (produced by PosTanConn).
    /// </summary>
    public partial class DBTDesign
    {
        // Validation parameters
        public const double TolPosTarg = 0.001;

        private const double RatioRadiusMin = 0.001;
        private const double RatioRadiusMax = 1000.0;
        public const double TolRatioRadius = 1e-2;

        public DBTDesign(IReadOnlyList<DBTTarg> targs, DBTOpts opts = new DBTOpts())
            : this(targs, opts, DORROVANMath.TwoPi) { }

        internal DBTDesign(IReadOnlyList<DBTTarg> targs, DBTOpts opts, double angTravMaxBiarcRatio)
        {
            CkThrowValidTargs(targs, opts);
            Targs = targs.ToImmutableList();
            Opts = opts;

            AngTravMaxBiarcRatio = angTravMaxBiarcRatio;

            IdxStartProd = -1;
            for (int i = 0; i < targs.Count; i++)
            {
                if (targs[i].IsStartProd)
                {
                    IdxStartProd = i;
                    break;
                }
            }
        }

        // The original targets specified to this design.
        public ImmutableList<DBTTarg> Targs { get; }

        // Index of target at which product begins, or -1 if none.
        // Product ends with final target.
        public int IdxStartProd { get; }

        // Options
        public DBTOpts Opts { get; }

        private double AngTravMaxBiarcRatio { get; }

        // Create a BoreGeom from the DBTTargs and options in this design.
        // Validation of the targets and options is done at construction.
        public BoreGeom Geom()
        {
            // Convert targets to point/tangent pairs
            var posTansTarg = PosTansTarg(Targs, Opts);
            // Each pair of neighbouring tangents gives one segment, so at least two are needed.
            // The constructor already rejects fewer than two targets, so this is a second check on
            // the converted list.
            if (posTansTarg.Count < 2) throw new DORROVANException("DBTDesign.Geom: Invalid point/tangent count");

            // Create primitives
            var prims = new List<GeomPrim3>();
            // Index of segment into which product was drilled
            int idxProd = -1;
            // Cumulative lengths
            var cumuLens = new List<double>();
            // Holds the connection point of each segment, one per segment, in segment order.
            var bracketPtsTangs = new List<Vec3>();
            double cumuLen = 0.0;
            // cumuLens starts at 0 and gains one entry per segment. With n targets it ends with n
            // entries, so entry k is the path length up to target k.
            cumuLens.Add(cumuLen);

            // For each target point, create two primitives.
            // If we have n targ points, we create n-1 bracketed segments and 2(n-1) primitives.
            for (int idxPosTan1 = 1; idxPosTan1 < posTansTarg.Count; idxPosTan1++)
            {
                // Previous target
                var targ1 = Targs[idxPosTan1 - 1];
                // If previous targ is start of product, set index of product start prim to current prim count
                if (targ1.IsStartProd) idxProd = prims.Count;
                var posTan1 = posTansTarg[idxPosTan1 - 1];
                var posTan2 = posTansTarg[idxPosTan1];
                // The connection point splits the segment into two primitives, one from the start
                // target to it and one from it to the end target.
                var posTanConn = PosTanConn(posTan1, posTan2, Opts.RuleBiarc);
                bracketPtsTangs.Add(posTanConn.Pos);

                int idxSeg = idxPosTan1 - 1;
                // Each segment owns two primitives, so segment k uses primitive indices 2k and
                // 2k+1. For example, segment 2 gives primitives 4 and 5.
                int idxPrim1 = idxSeg*2;

                GeomPrim3 prim;

                // Get primitive from position A to position B
                prim = Prim(idxPrim1, idxSeg, posTan1, posTanConn);
                prims.Add(prim);
                cumuLen += prim.Len;

                // Get primitive from position B to position C
                prim = Prim(idxPrim1 + 1, idxSeg, posTanConn, posTan2);
                prims.Add(prim);
                cumuLen += prim.Len;

                // Added once per segment, after both primitives have been added, so the entry
                // marks the end of the segment and not the connection point.
                cumuLens.Add(cumuLen);
            }

            // Create BoreGeom
            return new BoreGeom(prims, idxProd, posTansTarg, cumuLens, bracketPtsTangs);
        }

        private struct PairDbl
        {
            public PairDbl(double val1, double val2) { Val1 = val1; Val2 = val2; }
            public double Val1;
            public double Val2;
        }

        /// <summary>
        /// A candidate biarc: a connection point chosen by the tangent distances d1 and d2, with
        /// the radius and traversed angle of each arc on either side of it.
        /// </summary>
        private struct BiarcData
        {
            public BiarcData(PosTan3 posTanStart, PosTan3 posTanEnd)
                : this(posTanStart, posTanEnd, ValsEqualD(posTanStart, posTanEnd)) { }

            public BiarcData(PosTan3 posTanStart, PosTan3 posTanEnd, double d1)
                : this(posTanStart, posTanEnd, new PairDbl(d1, D2FromD1(posTanStart, posTanEnd, d1))) { }

            public BiarcData(PosTan3 posTanStart, PosTan3 posTanEnd, PairDbl valsD)
            {
                PosTanStart = posTanStart;
                PosTanEnd = posTanEnd;
                ValsD = valsD;

                PosTanConn = DBTDesign.PosTanConn(posTanStart, posTanEnd, ValsD);
                Radii = RadiiArc(posTanStart, posTanEnd, PosTanConn);
                AngsTrav = AngsTravArc(posTanStart, posTanEnd, PosTanConn);
            }

            public PosTan3 PosTanStart { get; }
            public PosTan3 PosTanEnd { get; }
            public PairDbl ValsD { get; }
            public PosTan3 PosTanConn { get; }
            public PairDbl Radii { get; }

            public double RatioRadius
            {
                // Gives infinity when the second radius is zero, and NaN when both radii are
                // infinite.
                get { return Radii.Val1 / Radii.Val2; }
            }

            public PairDbl AngsTrav { get; }
            public double AngTrav
            {
                get { return AngsTrav.Val1 + AngsTrav.Val2; }
            }

            public bool CkValid(double angTravMax)
            {
                // A connection point on top of either end would make a zero-length primitive, and
                // Prim throws on that, so such a candidate is rejected.
                if (PosTanConn.Pos.Approx(PosTanStart.Pos, 0.0001) || PosTanConn.Pos.Approx(PosTanEnd.Pos, 0.0001))
                    return false;
                return (AngsTrav.Val1 + AngsTrav.Val2) <= angTravMax;
            }
        }

        private static bool CkThrowValidTargs(IReadOnlyList<DBTTarg> targs, DBTOpts opts)
        {
            if (targs.Count < 2) throw new DORROVANException("DBTDesign.CkThrowValidTargs: Too few targets");

            // A NaN start position means the first target never matches a previous position.
            Vec3 posPrev = new Vec3(double.NaN, double.NaN, double.NaN);

            // Haven't yet encountered a target specified as product start
            bool foundStartProd = false;

            // Validate each target, validate pairs of attributes on either side
            for (int i = 0; i < targs.Count; i++)
            {
                DBTTarg targ = targs[i];
                DBTTarg? targPrev = (i > 0) ? targs[i - 1] : null;
                DBTTarg? targNext = (i < targs.Count - 1) ? targs[i + 1] : null;
                // TolPosTarg applies only to consecutive targets. Equal positions that are not
                // adjacent pass this check.
                if (targ.Pos.Approx(posPrev, TolPosTarg))
                    throw new DORROVANException("DBTDesign.CkThrowValidTargs: Adjacent targets have same position");
                posPrev = targ.Pos;
                if (targ.IsStartProd)
                {
                    if (foundStartProd)
                        throw new DORROVANException("DBTDesign.CkThrowValidTargs: Multiple product starts specified");
                    foundStartProd = true;
                }
                // Linked angles must come in pairs: a LinkNext on one target needs a LinkPrev on
                // the next target for the same angle, and a LinkPrev needs a LinkNext before it.
                if (targ.Pitch.Type == DBTAngType.LinkNext)
                    if (!targNext.HasValue || (targNext.Value.Pitch.Type != DBTAngType.LinkPrev))
                        throw new DORROVANException("DBTDesign.CkThrowValidTargs: 'Next' pitch not followed by Prev'");
                if (targ.Pitch.Type == DBTAngType.LinkPrev)
                    if (!targPrev.HasValue || (targPrev.Value.Pitch.Type != DBTAngType.LinkNext))
                        throw new DORROVANException("DBTDesign.CkThrowValidTargs: 'Prev' pitch not preceded by 'Next'");
                if (targ.Azi.Type == DBTAngType.LinkNext)
                    if (!targNext.HasValue || (targNext.Value.Azi.Type != DBTAngType.LinkPrev))
                        throw new DORROVANException("DBTDesign.CkThrowValidTargs: 'Next' azimuth not followed by 'Prev'");
                if (targ.Azi.Type == DBTAngType.LinkPrev)
                    if (!targPrev.HasValue || (targPrev.Value.Azi.Type != DBTAngType.LinkNext))
                        throw new DORROVANException("DBTDesign.CkThrowValidTargs: 'Prev' azimuth not preceded by 'Next'");

                // Tangents are resolved here the same way Geom will resolve them later, so a pair
                // that cannot be joined fails at construction and not in Geom. Circular entry and
                // exit tangents are not applied at this stage.
                if (targNext.HasValue)
                {
                    double pitch1 = AngTarg(targs, i, opts, AngType.Pitch);
                    double azi1 = AngTarg(targs, i, opts, AngType.Azi);
                    PosTan3 posTan1 = new PosTan3(targ.Pos, pitch1, azi1);
                    double pitch2 = AngTarg(targs, i + 1, opts, AngType.Pitch);
                    double azi2 = AngTarg(targs, i + 1, opts, AngType.Azi);
                    PosTan3 posTan2 = new PosTan3(targNext.Value.Pos, pitch2, azi2);

                    if (!CkValidTargsBiarc(posTan1, posTan2))
                        throw new DORROVANException("DBTDesign.CkThrowValidTargs: Targets are collinear and opposite");
                }
            }
            return true;
        }

        public static bool CkValidTargsBiarc(PosTan3 posTanStart, PosTan3 posTanEnd)
        {
            // If the points and both tangents lie on one line, the segment can only be a straight
            // line, and that needs both tangents to point from the start to the end. Any other
            // collinear tangents give no biarc.
            if (posTanStart.IsCollinear(posTanEnd, 0.0001))
            {
                Vec3 seg = (posTanEnd.Pos - posTanStart.Pos).ToUnit();
                return posTanStart.Tan.Approx(seg, 0.0001) &&
                    posTanEnd.Tan.Approx(seg, 0.0001);
            }
            return true;
        }

        private static PosTan3 PosTanConnEqualD(PosTan3 posTan1, PosTan3 posTan2)
        {
            return PosTanConn(posTan1, posTan2, ValsEqualD(posTan1, posTan2));
        }

        // Connection point of the biarc with tangent distances d1, d2: the middle of the leg
        // from q1 = p1 + d1·t1 to q2 = p2 − d2·t2, split d1 : d2.
        private static PosTan3 PosTanConn(PosTan3 posTan1, PosTan3 posTan2, PairDbl valsD)
        {
            Vec3 q1 = posTan1.Pos + posTan1.Tan * valsD.Val1;
            Vec3 q2 = posTan2.Pos - posTan2.Tan * valsD.Val2;
            Vec3 tan = (q2 - q1) / (valsD.Val1 + valsD.Val2);
            return new PosTan3(q1 + tan * valsD.Val1, tan);
        }

        private PosTan3 PosTanConn(PosTan3 posTan1, PosTan3 posTan2, DBTBiarcRule ruleBiarc)
        {
            // EqualRadius searches for a connection point whose two arcs have a radius ratio near
            // 1. Every other rule uses equal tangent distances.
            if (ruleBiarc == DBTBiarcRule.EqualRadius)
                return BiarcRatio(posTan1, posTan2, 1.0).PosTanConn;
            return PosTanConnEqualD(posTan1, posTan2);
        }

        // Angle of a target, accounting for option, link to next or previous, etc.
        // Note that specified pitch and azimuth providing absolute target orientation.
        private static double AngTarg(IReadOnlyList<DBTTarg> targs, int idxTarg, DBTOpts opts, AngType typeAng)
        {
            if (idxTarg < 0 || idxTarg >= targs.Count)
                throw new DORROVANException("DBTDesign.AngTarg: Invalid target index");
            DBTTarg targCurr = targs[idxTarg];
            DBTTarg? targPrev = (idxTarg > 0) ? targs[idxTarg - 1] : null;
            int idxLast = targs.Count - 1;
            DBTTarg? targNext = (idxTarg < idxLast) ? targs[idxTarg + 1] : null;

            // The current specification indicates angle and type
            // Angle is specified, so return that
            switch (targCurr.Ang(typeAng).Type)
            {
                case DBTAngType.Spec:           return targCurr.Ang(typeAng).Ang;

                // Orientation of pos to next (for pitch or azimuth, whichever being determined presently)
                case DBTAngType.LinkNext:
                    if (!targNext.HasValue) throw new DORROVANException("DBTDesign.AngTarg: No 'next' target for LinkNext");
                    // The link is taken from the direction of the chord to the neighbouring
                    // target, so both targets of a linked pair get the same angle.
                    return (targNext.Value.Pos - targCurr.Pos).Ang(typeAng);

                // Orientation of prev to pos
                case DBTAngType.LinkPrev:
                    if (!targPrev.HasValue) throw new DORROVANException("DBTDesign.AngTarg: No 'previous' target for LinkPrev");
                    return (targCurr.Pos - targPrev.Value.Pos).Ang(typeAng);

                // Unspec at an end uses the chord to its only neighbour. At an internal point it
                // uses the circle through its neighbours or the chord from previous to next,
                // depending on RuleTanIn.
                case DBTAngType.Unspec:
                    // First point
                    if (idxTarg == 0)
                    {
                        // If no following target, we can't do anything
                        if (!targNext.HasValue)
                            throw new DORROVANException("DBTDesign.AngTarg: No 'next' target for Unspec");

                        // There's a following target, so use connection line
                        return (targNext.Value.Pos - targCurr.Pos).Ang(typeAng);
                    }

                    // Last point
                    if (idxTarg == idxLast)
                    {
                        if (!targPrev.HasValue)
                            throw new DORROVANException("DBTDesign.AngTarg: No 'previous' target for Unspec");

                        // There is no following target, but there is a preceding one
                        return (targCurr.Pos - targPrev.Value.Pos).Ang(typeAng);
                    }

                    // This is an internal point
                    if (!targPrev.HasValue || !targNext.HasValue)
                        throw new DORROVANException("DBTDesign.AngTarg: No 'previous' or 'next' target for Unspec");

                    // Assume a circle through the three points
                    if (opts.RuleTanIn == DBTInTanRule.Circ)
                        return CircMath.CircInTan(targPrev.Value.Pos, targCurr.Pos, targNext.Value.Pos).Ang(typeAng);

                    // Use line connecting previous and next - angle is for line from previous to next
                    return (targNext.Value.Pos - targPrev.Value.Pos).Ang(typeAng);
            }
            // Reached only for an angle type that none of the cases above handle.
            throw new DORROVANException("DBTDesign.AngTarg: Invalid angle type");
        }

        // Return tangent for targ based on outgoing tangent if option calls for it.
        // Return null if none.
        private static Vec3? TanCOT(DBTTarg targOut, PosTan3 posTanOut, PosTan3 posTanIn)
        {
            DBTAngType typePitch = targOut.Pitch.Type;
            DBTAngType typeAzi = targOut.Azi.Type;
            // Returns null when neither angle is Unspec, meaning both are specified or linked,
            // because then there is nothing to replace.
            if (typePitch != DBTAngType.Unspec && typeAzi != DBTAngType.Unspec ||
                ((typePitch == DBTAngType.Spec) && (typeAzi == DBTAngType.Spec)))
                return null;
            // A NaN tangent means no circle could be found, and the tangent already worked out is
            // kept.
            Vec3 tanCircInReqd = CircMath.CircOutTan(posTanOut.Pos, posTanIn);
            if (tanCircInReqd.IsNaN)
                return null;
            // Only the unspecified component is taken from the circle. The other component keeps
            // the value resolved for this target.
            if (typePitch == DBTAngType.Unspec)
                if (typeAzi == DBTAngType.Unspec)
                    return tanCircInReqd;
                else
                    return Vec3.FromPitchAzi(tanCircInReqd.Pitch, posTanOut.Tan.Azi);
            else
                return Vec3.FromPitchAzi(posTanOut.Tan.Pitch, tanCircInReqd.Azi);
        }

        // True if target specifies neither angle
        private static bool CkUnspec(DBTTarg targ)
        {
            return targ.Pitch.Type == DBTAngType.Unspec && targ.Azi.Type == DBTAngType.Unspec;
        }

        // True if target specifies both angles
        private static bool CkSpec(DBTTarg targ)
        {
            return targ.Pitch.Type == DBTAngType.Spec && targ.Azi.Type == DBTAngType.Spec;
        }

        // Convert target targets to PosTan3s
        private static List<PosTan3> PosTansTarg(IReadOnlyList<DBTTarg> targs, DBTOpts opts)
        {
            var posTans = new List<PosTan3>();

            // Create PosTan3's from positions and orientations for all targets
            for (int j = 0; j < targs.Count; j++)
            {
                DBTTarg targ = targs[j];
                double pitch = AngTarg(targs, j, opts, AngType.Pitch);
                double azi = AngTarg(targs, j, opts, AngType.Azi);
                var tan = Vec3.FromPitchAzi(pitch, azi);
                PosTan3 posTan = new PosTan3(targ.Pos, tan);
                posTans.Add(posTan);
            }

            // Compute any circular in or out tangents
            // If there's only one target, then both conditionals are false
            if (posTans.Count > 1)
            {
                bool hasCircIn = (opts.RuleTanEntr == DBTOutTanRule.Circ);
                bool hasCircOut = (opts.RuleTanExit == DBTOutTanRule.Circ);
                // There are only two targets
                if (posTans.Count == 2)
                {
                    // With two targets the circle is only used when one end is fully unspecified
                    // and the other end is fully specified, because the specified tangent is what
                    // defines the circle.
                    if (hasCircIn && CkUnspec(targs[0]) && CkSpec(targs[1]))
                    {
                        Vec3? vec0 = TanCOT(targs[0], posTans[0], posTans[1]);
                        if (vec0.HasValue)
                            posTans[0] = new PosTan3(posTans[0].Pos, vec0.Value);
                    }
                    else if (hasCircOut && CkSpec(targs[0]) && CkUnspec(targs[1]))
                    {
                        Vec3? vec1 = TanCOT(targs[1], posTans[1], posTans[0]);
                        if (vec1.HasValue)
                            posTans[1] = new PosTan3(posTans[1].Pos, vec1.Value);
                    }
                }
                // There are more than two targets
                else
                {
                    if (hasCircIn)
                    {
                        Vec3? vec0 = TanCOT(targs[0], posTans[0], posTans[1]);
                        if (vec0.HasValue)
                            posTans[0] = new PosTan3(posTans[0].Pos, vec0.Value);
                    }
                    if (hasCircOut)
                    {
                        int lastIdx = posTans.Count - 1;
                        Vec3? vecLast = TanCOT(targs[lastIdx], posTans[lastIdx], posTans[lastIdx - 1]);
                        if (vecLast.HasValue)
                            posTans[lastIdx] = new PosTan3(posTans[lastIdx].Pos, vecLast.Value);
                    }
                }
            }

            return posTans;
        }

        // Smaller positive root, or the larger root if neither is positive
        private static double RootQuadratic(double a, double b, double c)
        {
            // Handle linear case
            if (Math.Abs(a) < 1e-6)
                return -c / b;

            double discrim = b * b - 4.0 * a * c;
            if (discrim < 0) throw new DORROVANException("DBTDesign.RootQuadratic: No real solution");
            double val0 = (-b + Math.Sqrt(discrim)) / (2.0 * a);
            if (discrim == 0) return val0;
            double val1 = (-b - Math.Sqrt(discrim)) / (2.0 * a);
            // For example, roots 3 and 5 give 3; roots -2 and 4 give 4; roots -2 and -5 give -2.
            if (val0 > 0 && val1 > 0) return Math.Min(val0, val1);
            if (val0 > 0) return val0;
            if (val1 > 0) return val1;
            return Math.Max(val0, val1);
        }

        // Solve for equal tangent distances (d1 = d2) of the connection point.
        private static PairDbl ValsEqualD(PosTan3 posTan1, PosTan3 posTan2)
        {
            Vec3 del = posTan1.Pos - posTan2.Pos;
            // This comes from requiring |p1 + d·t1 − (p2 − d·t2)| = 2d, which gives a·d² + b·d + c
            // = 0. When the tangents are equal, a is 0 and the equation is linear.
            double a = posTan1.Tan.Dot(posTan2.Tan) - 1.0;
            double b = del.Dot(posTan1.Tan) + del.Dot(posTan2.Tan);
            double c = del.Dot(del) * 0.5;
            double val = RootQuadratic(a, b, c);
            return new PairDbl(val, val);
        }

        // Allows caller to specify d1 and solves for d2.
        private static double D2FromD1(PosTan3 posTan1, PosTan3 posTan2, double d1)
        {
            Vec3 p1 = posTan1.Pos;
            Vec3 t1 = posTan1.Tan;
            Vec3 p2 = posTan2.Pos;
            Vec3 t2 = posTan2.Tan;
            Vec3 seg = p2 - p1;
            // This comes from requiring the two tangent legs to have matching lengths, |conn − p1
            // − d1·t1| = |conn − p2 + d2·t2|, and solving for d2. The denominator can be zero,
            // which gives infinity or NaN.
            double num = 0.5 * seg.Dot(seg) - d1 * seg.Dot(t1);
            double den = seg.Dot(t2) - d1 * (t1.Dot(t2) - 1.0);
            return num / den;
        }

        private static double D1FromD2(PosTan3 posTan1, PosTan3 posTan2, double d2)
        {
            Vec3 p1 = posTan1.Pos;
            Vec3 t1 = posTan1.Tan;
            Vec3 p2 = posTan2.Pos;
            Vec3 t2 = posTan2.Tan;
            Vec3 seg = p2 - p1;
            double num = 0.5 * seg.Dot(seg) - d2 * seg.Dot(t2);
            double den = seg.Dot(t1) - d2 * (t1.Dot(t2) - 1.0);
            return num / den;
        }

        private static GeomPrim3 Prim(int idxPrim, int idxSeg, PosTan3 posTanStart, PosTan3 posTanEnd)
        {
            Vec3 axial;
            Vec3 normTanUnit;

            Vec3 pos1 = posTanStart.Pos;
            Vec3 pos2 = posTanEnd.Pos;
            // A zero-length primitive has no defined direction or radius.
            if (pos1.Approx(pos2, 0.0001))
                throw new DORROVANException("DBTDesign.Prim: End position matches start");

            // The two points are collinear
            if (posTanStart.IsCollinear(posTanEnd, 0.0001))
            {
                Vec3 posDifAsUnit = (pos2 - pos1).ToUnit();
                if (!(posTanStart.Tan.Approx(posDifAsUnit, 0.0001) && posTanEnd.Tan.Approx(posDifAsUnit, 0.0001)))
                    throw new DORROVANException("DBTDesign.Prim: Invalid parallel tangents");
                return new LineSeg3(idxPrim, idxSeg, posTanStart.Pos, posTanEnd.Pos);
            }

            Vec3 tan1 = posTanStart.Tan;
            Vec3 tan2 = posTanEnd.Tan;
            if (tan1.Approx(tan2, 0.0001))
                throw new DORROVANException("DBTDesign.Prim: Tangents not on circle");

            // Tangents are opposite but points not collinear
            if (tan1.Approx(-tan2, 0.0001))
            {
                Vec3 pos = (posTanStart.Pos + posTanEnd.Pos) / 2.0;
                Vec3 offset = pos - posTanStart.Pos;
                Vec3 axis = tan1.Cross(offset);
                return new CircArc3(idxPrim, idxSeg, posTanStart.Pos, pos, axis, Math.PI);
            }

            Vec3 axial1 = tan1.Cross(tan2);
            normTanUnit = axial1.ToUnit();

            // Flip the normal if the start tangent points away from the end position.
            Vec3 seg2 = pos2 - pos1;
            // This orients the arc normal so that the arc turns from tan1 toward the end position.
            if (tan1.Dot(seg2) < 0) normTanUnit *= -1;

            axial = normTanUnit.Cross(tan1);
            Vec3 axialUnit = axial.ToUnit();

            // Compute radius of new primitive CircArc3 
            double sin = Math.Sin(tan1.AngTo(tan2) / 2);
            if (sin == 0)
                throw new DORROVANException("DBTDesign.Prim: Invalid traversed angle");
                
            // Chord = 2R·sin(θ/2), so R = chord / (2·sin(θ/2)). For example, a chord of 10 over a
            // 90° turn gives R = 10 / (2·0.7071) ≈ 7.07.
            double rad = seg2.Mag() / 2 / sin;

            // Compute center and traversed angle ("ang")
            Vec3 center = posTanStart.Pos + axialUnit*rad;
            double ang = AngTrav(posTanStart, posTanEnd);
            // Return new primitive
            return new CircArc3(idxPrim, idxSeg, posTanStart.Pos, center, normTanUnit, ang);
        }

        // Angle traversed in a circular arc between two positions and two tangents
        // If start tangent points away from the end position, the traversed angle is
        // a full turn less the angle between the tangents
        private static double AngTrav(PosTan3 posTanStart, PosTan3 posTanEnd)
        {
            Vec3 posStart = posTanStart.Pos;
            Vec3 posEnd = posTanEnd.Pos;
            Vec3 seg = posEnd - posStart;
            Vec3 tanStart = posTanStart.Tan;

            double tanDotSeg = tanStart.Dot(seg);
            double ang = tanStart.AngTo(posTanEnd.Tan);
            // For example, tangents 60° apart with the start tangent pointing away from the end
            // give 300°.
            return (tanDotSeg >= 0) ? ang : DORROVANMath.TwoPi - ang;
        }

        private static PairDbl AngsTravArc(PosTan3 posTan1, PosTan3 posTan2, PosTan3 posTanConn)
        {
            return new PairDbl(AngTrav(posTan1, posTanConn), AngTrav(posTanConn, posTan2));
        }

        private static PairDbl RadiiArc(PosTan3 posTan1, PosTan3 posTan2, PosTan3 posTanConn)
        {
            return new PairDbl(RadiusArc(posTan1, posTanConn), RadiusArc(posTan2, posTanConn));
        }

        private static double RadiusArc(PosTan3 posTanTarg, PosTan3 posTanConn)
        {
            // If in and out tangents are parallel, radius is infinite
            if (posTanConn.Tan.Approx(posTanTarg.Tan, 0.0001))
                return double.PositiveInfinity;

            // Else if in and out tangents are opposite, points are opposite sides of a circle
            Vec3 seg = posTanConn.Pos - posTanTarg.Pos;
            if (posTanConn.Tan.Approx(-posTanTarg.Tan, 0.0001))
                return seg.Mag() / 2;

            // Otherwise find axis, then radius
            Vec3 axial = posTanTarg.Tan.Cross(posTanConn.Tan).Cross(posTanTarg.Tan);
            Vec3 axialUnit = axial.ToUnit();
            double num = DORROVANMath.Sq(seg.Mag());
            double den = 2.0*axialUnit.Dot(seg);
            return Math.Abs(num/den);
        }

        // Find a biarc whose ratio of radii is close to the given ratio.
        private BiarcData BiarcRatio(PosTan3 posTan1, PosTan3 posTan2, double ratio)
        {
            var valsEqDEqRoot = new BiarcData(posTan1, posTan2);
            // Equal distances are tried first. If they already give the wanted ratio within
            // tolerance, no search is needed.
            if (DORROVANMath.Approx(valsEqDEqRoot.RatioRadius, ratio, TolRatioRadius))
                return valsEqDEqRoot;

            // Use equal-d biarc if points collinear or on a circle
            Vec3 pos1 = posTan1.Pos;
            Vec3 pos2 = posTan2.Pos;
            Vec3 seg = pos2 - pos1;

            if (posTan1.IsCollinear(posTan2, 0.0001) || posTan1.OnCircle(posTan2, 0.0001))
                return valsEqDEqRoot;

            Vec3 tan1 = posTan1.Tan;
            Vec3 tan2 = posTan2.Tan;

            // The d1 candidates are limited to ±100 times the chord length, so the bisection
            // always works on a finite range.
            double lenSegt = seg.Mag() * 100;
            double lenSegtNeg = -lenSegt;
            NumRg rgCands = NumRg.FromUnord(lenSegtNeg, lenSegt);
            var rgsExcl = new List<NumRg>();

            double distNearZero = 0.1;
            // A d1 near zero places the connection point on the start target, which gives a
            // degenerate first arc.
            rgsExcl.Add(NumRg.FromUnord(-distNearZero, distNearZero));

            // These exclusions keep d1 away from values where d2 comes out near zero, with the
            // bounds taken from D2FromD1 at d2 = ±distNearZero.
            double den = 2 * seg.Dot(tan1);
            if (!DORROVANMath.Approx(den, 0, 0.0001))
            {
                double dRadiiEqExcl = DORROVANMath.Sq(seg.Mag()) / den;
                double num = seg.Dot(seg) / 2;
                double den0 = seg.Dot(tan1);
                double den1 = seg.Dot(tan2);
                double den2 = tan1.Dot(tan2) - 1;
                double lower1 = (num + distNearZero*den1) / (den0 + distNearZero*den2);
                double lower2 = (num - distNearZero*den1) / (den0 - distNearZero*den2);

                if (lower1 > lower2) DORROVANMath.Swap(ref lower1, ref lower2);

                if (dRadiiEqExcl < lower1 || dRadiiEqExcl > lower2)
                {
                    if (dRadiiEqExcl < lower1) rgsExcl.Add(NumRg.FromUnord(lenSegtNeg - 1, lower1));
                    if (dRadiiEqExcl > lower2) rgsExcl.Add(NumRg.FromUnord(lower2, lenSegt + 1));
                }
                else rgsExcl.Add(NumRg.FromUnord(lower1, lower2));
            }

            // Exclude d values near the intersection of the tangent lines
            Vec3? pos = posTan1.Intersect(posTan2, 0.0001);
            if (pos.HasValue)
            {
                double d1 = (pos.Value - pos1).Mag();
                Vec3 posX = pos1 + tan1*d1;
                double d1Signed = posX.Approx(pos.Value, 0.0001) ? d1 : -d1;
                rgsExcl.Add(NumRg.FromUnord(d1Signed - distNearZero, d1Signed + distNearZero));
                double d2 = (pos.Value - pos2).Mag();
                Vec3 posY = pos2 + tan2 * d2;
                double d2Signed = posY.Approx(pos.Value, 0.0001) ? d2 : -d2;
                double d1FromD2 = D1FromD2(posTan1, posTan2, d2Signed);
                if (rgCands.Dist(d1FromD2) < distNearZero)
                {
                    double lower1 = D1FromD2(posTan1, posTan2, d2Signed - distNearZero);
                    double lower2 = D1FromD2(posTan1, posTan2, d2Signed + distNearZero);
                    if (lower1 > lower2) DORROVANMath.Swap(ref lower1, ref lower2);
                    rgsExcl.Add(NumRg.FromUnord(lower1, lower2));
                }
            }
            var rgsIncl = NumRg.RgsIncl(rgCands, rgsExcl);

            // Best candidate
            BiarcData? bestCand = null;

            // Difference between desired and current ratios for best candidate
            double bestDiff = double.PositiveInfinity;

            bool foundUnder = false;
            double bestUnder = double.PositiveInfinity;
            foreach (NumRg rgIncl in rgsIncl)
            {
                if (rgIncl.IsEmpty || rgIncl.Len==0.0) continue;
                var cand = BiarcRatio(posTan1, posTan2, ratio, rgIncl);
                // Candidates are rejected when a connection point sits on an end or the total turn
                // is more than AngTravMaxBiarcRatio. The default for that limit is one full turn.
                if (!cand.CkValid(AngTravMaxBiarcRatio)) continue;
                double candDiff = Math.Abs(cand.RatioRadius - ratio);
                bool candUnder = candDiff <= TolRatioRadius;
                // The first valid candidate is always kept. Until a candidate falls within
                // tolerance, the one closest to the ratio wins. After that, only in-tolerance
                // candidates with less total turn replace it.
                if (!bestCand.HasValue ||
                    (!foundUnder && candDiff < bestDiff) ||
                    (foundUnder && candUnder && cand.AngTrav < bestUnder))
                {
                    bestCand = cand;
                    bestDiff = candDiff;
                    foundUnder |= candUnder;
                    if (candUnder) bestUnder = cand.AngTrav;
                }
            }
            // If no range gives a valid candidate, the equal-distance biarc is used.
            return bestCand ?? valsEqDEqRoot;
        }

        private static BiarcData BiarcRatio(PosTan3 posTan1, PosTan3 posTan2, double ratio, NumRg rgD1)
        {
            // The ratio is clamped to [0.001, 1000] so the search target stays reachable and the
            // stopping checks below can compare it exactly.
            if (ratio < RatioRadiusMin) ratio = RatioRadiusMin;
            else if (ratio > RatioRadiusMax) ratio = RatioRadiusMax;
            if (rgD1.IsEmpty || !rgD1.IsFinite) throw new DORROVANException("DBTDesign.BiarcRatio: Invalid 'd1' range");
            double minRgD1 = rgD1.Min;
            double maxRgD1 = rgD1.Max;
            BiarcData valsLowest = new BiarcData(posTan1, posTan2, minRgD1);
            BiarcData valsHighest = new BiarcData(posTan1, posTan2, maxRgD1);
            // The ratio is assumed to change monotonically across the range. This flag records
            // which end is higher, so it is known which half to keep.
            bool minRgGreat = valsLowest.RatioRadius > valsHighest.RatioRadius;

            int numIter = 40;
            int iter = 0;
            BiarcData valsMid;
            while (true)
            {
                double d1Mid = (minRgD1 + maxRgD1)/2;
                // No room between interval endpoints?  Return endpoint.
                if (DORROVANMath.Approx(d1Mid, rgD1.Min, 0.0001)) return valsLowest;
                if (DORROVANMath.Approx(d1Mid, rgD1.Max, 0.0001)) return valsHighest;

                valsMid = new BiarcData(posTan1, posTan2, d1Mid);
                ++iter;

                // No success after several iterations?  Return current value.
                if (iter >= numIter) return valsMid;
                    
                // In case someone asks for target radius related to smallest/largest possible biarc and we reach it,
                // return immediately.
                if ((ratio == RatioRadiusMin && valsMid.RatioRadius <= RatioRadiusMin) || 
                   (ratio == RatioRadiusMax && valsMid.RatioRadius >= RatioRadiusMax) ||
                   (ratio == 1 && double.IsNaN(valsMid.RatioRadius)))
                    return valsMid;

                    // Rather than doing floating point equality comparison, see if our target ratio is
                    // within tolerance of the current iteration value and accept that as close enough.
                var diff = valsMid.RatioRadius - ratio;
                // Actual value is less than desired ratio outside tolerance
                bool lessUnder = diff < -TolRatioRadius;
                // Actual value is greater than desired ratio outside tolerance
                bool gtrOver = diff > TolRatioRadius;
                // The half that still holds the target ratio is kept. The loop breaks once the
                // midpoint ratio is within TolRatioRadius.
                if ((minRgGreat && gtrOver) || (!minRgGreat && lessUnder))
                    minRgD1 = d1Mid;
                else if ((!minRgGreat && gtrOver) || (minRgGreat && lessUnder))
                    maxRgD1 = d1Mid;
                else
                    break;
            }
            return valsMid;
        }
    }
}
