/*
 * Builds a compound bore arc whose bend follows an ellipse in a fixed base plane, turned about Z
 * so that the ellipse's tangent matches the incoming tangent. The constructor takes the candidate
 * turns from CompArcMath.AngsToPlane and keeps only those on the half that suits the profile and
 * plan directions. From those it picks the one whose bend curvature best matches the previous
 * segment's. Positions along the arc map lengths to ellipse angles through CompArcMath's length
 * series. Y ranges and nearest points come from a 17-sample scan and then bisection, both driven
 * by a CompArc3Opt strategy.
 */
using System;
using System.Collections.Generic;

namespace DORROVAN
{
    // ===================================
    /// <summary>
    /// Compass-drawn circular arc for 3D
    /// </summary>

    public class CompArc3 : GeomPrim3
    {
        /// <summary>
        /// Checks arc requirements
        /// </summary>
        /// <param name="tanStart">Start tangent</param>
        /// <param name="dirProfile">Profile bend direction</param>
        /// <param name="dirPlan">Plan bend direction</param>
        /// <returns>Arc is valid</returns>

        public static bool CkValid(Vec3 tanStart, DirCirc dirProfile, DirCirc dirPlan)
        {
            // check start direction
            if (!CompArcMath.CkTanToPlane(tanStart))
            {
                // CkTanToPlane rejects vertical tangents and tangents steeper than the base plane
                // allows, since no rotation about Z could place them on it.
                return false;
            }

            // check bend directions
            return CkDirs(tanStart, dirProfile, dirPlan);
        }

        /// <summary>
        /// Checks arc direction requirements
        /// </summary>

        private static bool CkDirs
                (Vec3 tanStart,
                DirCirc dirProfile,
                DirCirc dirPlan)
        {
            // find angles to plane
            List<double> angs = CompArcMath.AngsToPlane(tanStart);

            // find upward and downward
            bool reqUp = false;
            bool reqDown = false;
            // AngsToPlane gives up to two rotations. Each one is flagged by its absolute value as
            // needing at most a quarter turn or more than that, so this relies on AngModNear
            // wrapping the angles near zero.
            foreach (double ang in angs)
            {
                double angA = Math.Abs(ang);
                if (angA <= DORROVANMath.HalfPi)
                {
                    reqUp = true;
                }
                if (angA > DORROVANMath.HalfPi)
                {
                    reqDown = true;
                }
            }

            // find requirements
            if (dirProfile == dirPlan)
            {
                // Matching profile and plan directions need a rotation past a quarter turn, the
                // half that RotsRev keeps in the constructor. Opposite directions need one within
                // a quarter turn, the half that RotsBase keeps.
                return reqDown;
            }
            return reqUp;
        }

        /// <summary>
        /// Sets primitive by start, direction, and curvature
        /// </summary>
        /// <param name="idxPrim">Index of this primitive</param>
        /// <param name="idxSeg">Index of segment that primitive is from</param>
        /// <param name="posTanStart">Start position and tangent</param>
        /// <param name="dirProfile">Profile bend direction</param>
        /// <param name="dirPlan">Plan bend direction</param>
        /// <param name="radiusProj">Projection radius</param>
        /// <param name="angProj">Projection angle</param>
        /// <param name="curvTarg">Target curvature</param>
        /// <param name="tTarg">Target angle</param>

        public CompArc3
                (int idxPrim,
                int idxSeg,
                PosTan3 posTanStart,
                DirCirc dirProfile,
                DirCirc dirPlan,
                double radiusProj,
                double angProj,
                double curvTarg,
                double tTarg)
            : base(idxPrim, idxSeg)
        {
            // copy parameters
            PosTanStart = posTanStart;
            DirProfile = dirProfile;
            DirPlan = dirPlan;
            RadiusProj = radiusProj;
            AngProj = angProj;

            // These three stay NaN until the branch below assigns them. The centre, normal, end
            // angle and end pose all read them, so the branch must run first.
            RotZToBase = Double.NaN;
            DirRelT = Double.NaN;
            TStart = Double.NaN;
            Vec3 tanStart = PosTanStart.Tan;
            // Each check uses the primitive tolerance. A zero tangent, a non-positive radius, or a
            // sweep outside the open range from zero to two pi is rejected.
            if (DORROVANMath.LessEqual(tanStart.Mag(), 0, Tol))
            {
                throw new DORROVANException("CompArc3: Invalid start direction");
            }
            if (DORROVANMath.LessEqual(radiusProj, 0, Tol))
            {
                throw new DORROVANException("CompArc3: Invalid radius");
            }
            if (DORROVANMath.LessEqual(angProj, 0, Tol) || DORROVANMath.GreaterEqual(angProj, DORROVANMath.TwoPi, Tol))
            {
                throw new DORROVANException("CompArc3: Invalid angle");
            }

            // find rotation angle about z to base plane
            IReadOnlyList<double> angsBase = CompArcMath.AngsToPlane(tanStart);
            // An empty list means the tangent is vertical or steeper than the base plane allows,
            // so no Z rotation can bring it onto the ellipse.
            if (angsBase.Count < 1)
            {
                throw new DORROVANException("CompArc3: Cannot rotate start to ellipse");
            }

            // z-axis
            Vec3 axisZ = DORROVANMath.AxisZ;

            // When profile and plan directions match, rotations come from the reverse half
            // (RotsRev, wrapped angles from a quarter to three quarters of a turn). Otherwise they
            // come from the base half (RotsBase). Both branches then find the start angle in the
            // same way.
            if (dirProfile == dirPlan)
            {
                // check reverse rotations
                IReadOnlyList<double> rotsZ = RotsRev(angsBase);
                // The chosen rotation is the one whose bend curvature at the resulting start angle
                // is nearest the incoming curvature; tTarg breaks ties.
                RotZToBase = RotZNearCurv(rotsZ, RadiusProj, tanStart, curvTarg, tTarg);

                // find T and direction necessary for start tangent
                Vec3 tanStartZBase = tanStart.RotateAxial(axisZ, RotZToBase);
                // TFromTan gives the angle at which the ellipse's forward tangent equals the
                // rotated start tangent. For clockwise travel the tangent is negated first and
                // DirRelT is -1, so the arc runs toward decreasing T while still heading along
                // tanStart.
                if (dirProfile == DirCirc.CCW)
                {
                    TStart = CompArcMath.TFromTan(tanStartZBase);
                    DirRelT = 1;
                }
                else
                {
                    TStart = CompArcMath.TFromTan(-tanStartZBase);
                    DirRelT = -1;
                }
            }
            else
            {
                // check base rotations
                IReadOnlyList<double> rotsZ = RotsBase(angsBase);
                RotZToBase = RotZNearCurv(rotsZ, RadiusProj, tanStart, curvTarg, tTarg);

                // find T and direction necessary for start tangent
                Vec3 tanStartZBase = tanStart.RotateAxial(axisZ, RotZToBase);
                if (dirProfile == DirCirc.CCW)
                {
                    TStart = CompArcMath.TFromTan(tanStartZBase);
                    DirRelT = 1;
                }
                else
                {
                    TStart = CompArcMath.TFromTan(-tanStartZBase);
                    DirRelT = -1;
                }
            }

            // find position from T and radius
            Vec3 posStartBase = CompArcMath.PosFromT(RadiusProj, TStart);

            // rotate position to correct position
            Vec3 posStartRot = posStartBase.RotateAxial(axisZ, -RotZToBase);

            // set center position
            Ctr = (PosTanStart.Pos - posStartRot);

            // set normal
            Norm = (CompArcMath.NormBase * DirRelT).RotateAxial(axisZ, -RotZToBase);

            // find T end
            TEnd = TStart + AngProj * DirRelT;

            // find length
            double lenStart = CompArcMath.LenFromT(RadiusProj, TStart);
            // Lengths are measured from T zero on the ellipse, so the arc length is their
            // difference, and DirRelT keeps it positive when T decreases. Example: TStart 1.0,
            // AngProj 0.5 and DirRelT -1 give TEnd 0.5 and Len = (LenFromT(r, 0.5) - LenFromT(r,
            // 1.0)) * -1, which is positive.
            double lenEnd = CompArcMath.LenFromT(RadiusProj, TEnd);
            // The end pose that follows comes from PosTanAt. PosTanAt reads TStart, DirRelT and
            // RotZToBase, all assigned above, and does not use Ctr.
            Len = (lenEnd - lenStart) * DirRelT;

            // find end
            PosTanEnd = PosTanAt(Len);
        }

        /// <summary>
        /// Gets ellipse center
        /// </summary>

        internal Vec3 Ctr
        {
            // Start position minus the rotated ellipse point at TStart, so that the placed ellipse
            // passes through the start. IsXY reads it.
            get;
        }

        /// <summary>
        /// Gets ellipse normal
        /// </summary>

        internal Vec3 Norm
        {
            // Base-plane normal, flipped by DirRelT and turned by the same Z rotation as the
            // ellipse.
            get;
        }

        /// <summary>
        /// Gets projection radius
        /// </summary>

        public double RadiusProj
        {
            get;
        }

        /// <summary>
        /// Gets profile bend direction
        /// </summary>

        public DirCirc DirProfile
        {
            get;
        }

        /// <summary>
        /// Gets plan bend direction
        /// </summary>

        public DirCirc DirPlan
        {
            get;
        }

        /// <summary>
        /// Gets angle sweep sign
        /// </summary>

        private double DirRelT
        {
            // +1 for a counter-clockwise profile and -1 for a clockwise one; the sign of the
            // change in T per unit of travel.
            get;
        }

        /// <summary>
        /// Gets projection angle
        /// </summary>

        public double AngProj
        {
            get;
        }

        /// <summary>
        /// Gets base plane angle of start
        /// </summary>
        
        private double TStart
        {
            // Ellipse angle where the arc begins, in [0, 2π) as TFromTan returns it.
            get;
        }

        /// <summary>
        /// Gets base plane angle of end
        /// </summary>

        public double TEnd
        {
            // Not wrapped, so it can fall outside [0, 2π). DBSDesign passes it on as the next
            // compound arc's tTarg.
            get;
        }

        /// <summary>
        /// Gets rotation about z
        /// </summary>

        private double RotZToBase
        {
            // Turn about Z that brings the start tangent onto the base plane. Points and tangents
            // go back to world space through its negative.
            get;
        }

        /// <summary>
        /// Checks for equality with another arc
        /// </summary>
        /// <param name="other">Other arc</param>
        /// <param name="tol">Tolerance</param>
        /// <returns>Arcs are equivalent</returns>

        public bool Equal(CompArc3 other, double tol)
        {
            // Compares only the shape inputs. The curvTarg and tTarg that steered the choice of
            // rotation are not part of the comparison.
            return PosTanStart.Approx(other.PosTanStart, tol) &&
                ((DirProfile == other.DirProfile) && (DirPlan == other.DirPlan) &&
                DORROVANMath.Approx(RadiusProj, other.RadiusProj, tol) && DORROVANMath.Approx(AngProj, other.AngProj, tol));
        }

        /// <summary>
        /// Gets end base plane angle corresponding to length along arc
        /// </summary>
        /// <param name="along">Length along arc</param>
        /// <returns>End base plane angle</returns>

        private double TEndFromLen(double along)
        {
            // Travel is added to the ellipse length at TStart in the direction given by DirRelT
            // and turned back into an angle. Example: DirRelT -1 and along 2 give lenEnd =
            // lenStart - 2.
            double lenStart = CompArcMath.LenFromT(RadiusProj, TStart);
            double lenEnd = lenStart + along * DirRelT;
            return CompArcMath.TFromLen(RadiusProj, lenEnd);
        }

        /// <summary>
        /// Converts rotation angles to base plane angles
        /// </summary>
        /// <param name="rots">Rotation angles</param>
        /// <returns>Base plane angles</returns>

        private static List<double> RotsBase(IReadOnlyList<double> rots)
        {
            // Keeps wrapped rotations within a quarter turn of zero on either side (0 to π/2 or
            // 3π/2 to 2π). A loose 1E-3 margin lets rotations on the boundary pass. Example: 2.0
            // lies between π/2 and 3π/2 and is dropped.
            List<double> tsBase = new List<double>();
            for (int i = 0; i < rots.Count; i++)
            {
                double t = DORROVANMath.AngModPos(rots[i]);
                if (
                        DORROVANMath.LessEqual(t, DORROVANMath.HalfPi, 1E-3) ||
                        DORROVANMath.GreaterEqual(t, (DORROVANMath.Pi + DORROVANMath.HalfPi), 1E-3)
                    )
                {
                    tsBase.Add(t);
                }
            }
            return tsBase;
        }

        /// <summary>
        /// Converts rotation angles to reverse base angles
        /// </summary>
        /// <param name="angsRot">Rotation angles</param>
        /// <returns>Reverse base angles</returns>

        private static List<double> RotsRev(IReadOnlyList<double> angsRot)
        {
            // Keeps the other half, wrapped rotations from π/2 to 3π/2. With the 1E-3 margin, a
            // rotation exactly at π/2 passes both this filter and RotsBase.
            List<double> tsBase = new List<double>();
            for (int i = 0; i < angsRot.Count; i++)
            {
                double t = DORROVANMath.AngModPos(angsRot[i]);
                if (
                        DORROVANMath.GreaterEqual(t, DORROVANMath.HalfPi, 1E-3) &&
                        DORROVANMath.LessEqual(t, (DORROVANMath.Pi + DORROVANMath.HalfPi), 1E-3)
                   )
                {
                    tsBase.Add(t);
                }
            }
            return tsBase;
        }

        /// <summary>
        /// Gets absolute difference of two angles
        /// </summary>
        /// <param name="tTarg">Base plane target angle</param>
        /// <param name="t">Base plane angle</param>
        /// <returns>T difference</returns>

        private static double DiffT(double tTarg, double t)
        {
            // Both angles are folded into [0, π) before they are differenced. C# % keeps the sign
            // of the dividend, so negative results need π added. Example: tTarg 3.5 and t 0.3 fold
            // to 0.3584 and 0.3, giving 0.0584. A NaN tTarg gives NaN, which RotZNearCurv checks
            // for.
            tTarg %= DORROVANMath.Pi;
            if (tTarg < 0)
            {
                tTarg += DORROVANMath.Pi;
            }
            t %= DORROVANMath.Pi;
            if (t < 0)
            {
                t += DORROVANMath.Pi;
            }
            return Math.Abs(t - tTarg);
        }

        /// <summary>
        /// Selects rotation angle about z corresponding to target curvature
        /// </summary>
        /// <param name="rotsZ">Rotation angles</param>
        /// <param name="radiusProj">Projection radius</param>
        /// <param name="tanStart">Input start tangent</param>
        /// <param name="curvTarg">Target curvature</param>
        /// <param name="tTarg">Target angle. NaN for no target</param>
        /// <returns>Rotation angle</returns>

        private static double RotZNearCurv
                (IReadOnlyList<double> rotsZ,
                double radiusProj,
                Vec3 tanStart,
                double curvTarg,
                double tTarg)
        {
            // An empty list means the chosen half held no rotation, and the constructor reports
            // that through this exception.
            if (rotsZ.Count < 1)
            {
                throw new DORROVANException("CompArc3.RotNearCurv: No rotations specified");
            }

            // z-axis
            Vec3 axisZ = DORROVANMath.AxisZ;

            // initialize best values
            double ang = Double.NaN;
            // NaN marks that there is no best yet, so the first candidate is always taken.
            double curvDiff = Double.NaN;
            double tDiff = Double.NaN;

            // check rotations
            for (int i = 0; i < rotsZ.Count; i++)
            {
                // get rotation angle and rotated tangent
                double angRot = rotsZ[i];
                Vec3 tan = tanStart.RotateAxial(axisZ, angRot);

                // find base plane angle and bend radius
                double tCand = CompArcMath.TFromTan(tan);
                // Bend radius at the candidate start angle. Its inverse is compared with the
                // incoming curvature, so a straight predecessor (curvature 0) favours the
                // candidate with the largest bend radius.
                double rBend = CompArcMath.BendFromT(radiusProj, tCand);

                // throw if invalid bend
                if (rBend <= 0)
                {
                    throw new DORROVANException("CompArc3.RotNearCurv: Invalid bend radius");
                }

                // find curvature difference
                double curvDiff1 = Math.Abs(1 / rBend - curvTarg);
                // Distance to the previous compound arc's end angle; it is used only to break
                // curvature ties.
                double tDiff1 = DiffT(tTarg, tCand);

                // compare
                if (Double.IsNaN(curvDiff) || DORROVANMath.Less(curvDiff1, curvDiff, 1E-3))
                {
                    // use first or better
                    ang = angRot;
                    curvDiff = curvDiff1;
                    tDiff = tDiff1;
                }
                else if
                    (
                        DORROVANMath.Approx(curvDiff1, curvDiff, 1E-3) &&
                        (!Double.IsNaN(tTarg)) && (tDiff1 < tDiff)
                    )
                {
                    // use better T
                    ang = angRot;
                    // Curvatures within 1E-3 count as a tie. A tie goes to the candidate whose
                    // start angle is nearer tTarg modulo π, and it is ignored when no target is
                    // given.
                    curvDiff = curvDiff1;
                    tDiff = tDiff1;
                }
            }

            // return angle
            return ang;
        }

        /// <summary>
        /// Optimizes arc length by bisection
        /// </summary>
        /// <param name="opt">Optimizer</param>
        /// <param name="alongStart">Starting along</param>
        /// <param name="alongEnd">Ending along</param>
        /// <returns>Optimized length</returns>

        private double LenOptBisect
                (CompArc3Opt opt,
                double alongStart,
                double alongEnd)
        {
            // find mid-point
            double alongMid = (alongStart + alongEnd) / 2;

            // check if reached end
            double alongDelta = Math.Abs(alongMid - alongStart) / 2 * 2;
            // The expression reduces to half the current interval width. Bisection stops once that
            // is within Tol and returns the midpoint. Example: an interval of 0.5 with Tol 1E-3
            // takes eight halvings. Either end may be the larger, since only the midpoint and an
            // absolute value are used.
            if (alongDelta <= opt.Tol)
            {
                return alongMid;
            }

            // recurse by side
            if (opt.AlongBest(alongStart, alongEnd) < 0)
            {
                // The half next to the better end is kept. This finds the extreme when the value
                // moves steadily toward it across the interval, and the 16-part scan beforehand
                // narrows the interval to a small part of the range.
                return LenOptBisect(opt, alongStart, alongMid);
            }
            return LenOptBisect(opt, alongMid, alongEnd);
        }

        /// <summary>
        /// Finds alongs of best start with multiple checking
        /// </summary>
        /// <param name="opt">Optimizer</param>
        /// <param name="alongs">Lengths along arc</param>
        /// <param name="alongBest">Length along arc of best</param>
        /// <param name="alongAdj">Length along arc of best adjacent</param>

        private void LensOptBisectMult
                (CompArc3Opt opt,
                List<double> alongs,
                out double alongBest,
                out double alongAdj)
        {
            // find values of alongs
            List<double> vals = new List<double>();
            foreach (double along in alongs)
            {
                vals.Add(opt.Val(along));
            }

            // find best
            int idxBest = 0;
            // Seeding with ValWorst lets the first sample win. The strict comparison keeps the
            // earliest of several equal samples.
            double valBest = opt.ValWorst;
            for (int i = 0; i < alongs.Count; i++)
            {
                double val = vals[i];

                // check if starting point better
                if (opt.ValBest(val, valBest) < 0)
                {
                    idxBest = i;
                    valBest = val;
                }
            }

            // find best adjacent value as starting point
            int idxAdj;
            // At either end of the list the only neighbour is used. Inside, the better of the two
            // neighbours marks the side of the best sample to bisect toward. At least two samples
            // are needed, and LenOptBisectMult always supplies 17.
            if (idxBest < 1)
            {
                idxAdj = 1;
            }
            else if (idxBest == (vals.Count - 1))
            {
                idxAdj = idxBest - 1;
            }
            else
            {
                idxAdj = (opt.ValBest(vals[idxBest - 1], vals[idxBest + 1]) < 0) ?
                    idxBest - 1 : idxBest + 1;
            }

            // return interval for best along value
            alongBest = alongs[idxBest];
            alongAdj = alongs[idxAdj];
        }

        /// <summary>
        /// Optimizes arc length over a full domain using multiple bisection
        /// </summary>
        /// <param name="opt">Optimizer</param>
        /// <param name="alongStart">Starting along</param>
        /// <param name="alongEnd">Ending along</param>
        /// <returns>Optimized length</returns>

        private double LenOptBisectMult
                (CompArc3Opt opt,
                double alongStart,
                double alongEnd)
        {
            // find sub-intervals to check
            int countIntv = 16;
            // Seventeen evenly spaced samples, both ends included. alongEnd is added directly
            // instead of as incr * 16, so rounding does not move the last sample. Example: 0 to 8
            // gives steps of 0.5.
            double incr = (alongEnd - alongStart) / countIntv;
            List<double> alongs = new List<double>();
            alongs.Add(alongStart);
            for (int i = 1; i < countIntv; i++)
            {
                alongs.Add(alongStart + incr * i);
            }
            alongs.Add(alongEnd);

            // find length to start recursion
            double alongBest, alongAdj;
            // Bisection then runs only between the best sample and its better neighbour, one
            // sixteenth of the range.
            LensOptBisectMult(opt, alongs, out alongBest, out alongAdj);

            // recurse to find best length
            return LenOptBisect(opt, alongBest, alongAdj);
        }

        /// <summary>
        /// Gets arc length
        /// </summary>

        public override double Len
        {
            get;
        }

        /// <summary>
        /// Gets position and direction of arc start
        /// </summary>

        public override PosTan3 PosTanStart
        {
            get;
        }

        /// <summary>
        /// Gets position and direction of arc end
        /// </summary>

        public override PosTan3 PosTanEnd
        {
            get;
        }

        /// <summary>
        /// Gets position and direction of arc at a particular point
        /// </summary>
        /// <param name="along">Point along</param>
        /// <returns>Position and direction</returns>

        public override PosTan3 PosTanAt(double along)
        {
            // z-axis
            Vec3 axisZ = DORROVANMath.AxisZ;

            // find angle end
            double angEnd = TEndFromLen(along);

            // find position and tangent points
            Vec3 pos1 = CompArcMath.PosFromT(RadiusProj, TStart);
            // The start and the requested point are both taken on the ellipse at the origin and
            // turned back by -RotZToBase. Their difference is added to the stored start position.
            pos1 = pos1.RotateAxial(axisZ, -RotZToBase);
            Vec3 pos2 = CompArcMath.PosFromT(RadiusProj, angEnd);
            pos2 = pos2.RotateAxial(axisZ, -RotZToBase);

            // find relative position and tangent
            Vec3 posRel = pos2 - pos1;
            // The ellipse tangent points toward increasing T, so DirRelT flips it for clockwise
            // arcs to keep it along the direction of travel.
            Vec3 tanRel = CompArcMath.TanFromT(angEnd) * DirRelT;
            tanRel = tanRel.RotateAxial(axisZ, -RotZToBase);
            PosTan3 posTanRel = new PosTan3(posRel, tanRel);

            // return new position and tangent
            Vec3 pos = PosTanStart.Pos + posTanRel.Pos;
            return new PosTan3(pos, posTanRel.Tan);
        }

        /// <summary>
        /// Gets range of Y over entire primitive
        /// </summary>
        /// <returns>Range of Y</returns>
        
        public override NumRg RgY()
        {
            return RgY(0, Len);
        }

        /// <summary>
        /// Gets range of Y over a portion of primitive
        /// </summary>
        /// <param name="alongStart">Starting along</param>
        /// <param name="alongEnd">Ending along</param>
        /// <returns>Range of Y</returns>

        public override NumRg RgY(double alongStart, double alongEnd)
        {
            // find extremes by optimizing
            CompArc3OptYMin optYMin = new CompArc3OptYMin(this, Tol);
            // Separate searches find where Y is lowest and highest over the requested span. Each
            // costs 17 position evaluations plus those of its bisection.
            double alongMin = LenOptBisectMult(optYMin, alongStart, alongEnd);
            Vec3 posMin = PosTanAt(alongMin).Pos;
            CompArc3OptYMax optYMax = new CompArc3OptYMax(this, Tol);
            double alongMax = LenOptBisectMult(optYMax, alongStart, alongEnd);
            Vec3 posMax = PosTanAt(alongMax).Pos;

            // create range of Y
            NumRg rgY = new NumRg(posMin.Y, posMax.Y);
            // Throws if NumRg reports the pair as empty.
            if (rgY.IsEmpty)
            {
                throw new DORROVANException("CompArc3.RgY: Empty Y-range");
            }

            // give range
            return rgY;
        }

        /// <summary>
        /// Gets minimum bend radius at point
        /// </summary>
        /// <param name="along">Point along</param>
        /// <returns>Bend radius</returns>

        public override double BendRadiusAt(double along)
        {
            // get end T
            double tEnd = TEndFromLen(along);

            // give bend radius at T
            return CompArcMath.BendFromT(RadiusProj, tEnd);
        }

        /// <summary>
        /// Gets minimum bend radius at segment
        /// </summary>
        /// <param name="alongStart">Starting along</param>
        /// <param name="alongEnd">Ending along</param>

        public override double BendRadiusOver(double alongStart, double alongEnd)
        {
            // throw if along out of range
            CkThrowAlong(alongStart, alongEnd);

            // check for minimum bend radii
            double lenHalf = CompArcMath.Len(RadiusProj) / 2;
            double lenMin = ((CompArcMath.LenFromT(RadiusProj, DORROVANMath.HalfPi) - CompArcMath.LenFromT(RadiusProj, TStart)) * DirRelT % lenHalf + lenHalf) % lenHalf;
            // lenMin and lenMax are the lengths along the arc from its start to the first two
            // places where T is a quarter or three-quarter turn, half an ellipse apart; the arc,
            // shorter than a whole ellipse, holds no third. If either lies in the requested span
            // within Tol, the radius at π/2 is returned; otherwise the smaller of the two end
            // radii is returned.
            double lenMax = lenMin + lenHalf;
            if (
                    DORROVANMath.Inside(lenMin, alongStart, alongEnd, Tol) ||
                    DORROVANMath.Inside(lenMax, alongStart, alongEnd, Tol)
                )
            {
                // bend radius is minimum
                return CompArcMath.BendFromT(RadiusProj, DORROVANMath.HalfPi);
            }

            // give maximum (minimum bend radius) at start or end
            return Math.Min(BendRadiusAt(alongStart), BendRadiusAt(alongEnd));
        }

        /// <summary>
        /// Gets position and direction at point on arc
        /// </summary>
        /// <param name="pos">Closest point to</param>
        /// <returns>Position and direction</returns>
        
        public override PosTan3 PosTanNear(Vec3 pos)
        {
            // optimize for closest point
            CompArc3OptPosTanNear opt = new CompArc3OptPosTanNear(this, Tol, pos);
            // Searches the whole arc from 0 to Len. If two spots are nearly equally near, the
            // result is whichever the scan ranks first.
            double along = LenOptBisectMult(opt, 0, Len);

            // give position and tangent at point
            return PosTanAt(along);
        }

        /// <summary>
        /// Checks if arc is flat in XY
        /// </summary>
        /// <returns>Geometry is flat in XY</returns>
        
        public override bool IsXY
        {
            get
            {
                // check if center is in XY
                if (!DORROVANMath.Approx(Ctr.Z, 0, Tol))
                {
                    return false;
                }

                // check normal
                if (!Norm.Approx(DORROVANMath.AxisZ, Tol))
                {
                    // A normal along negative Z also counts, since it describes the same plane.
                    return Norm.Approx(-DORROVANMath.AxisZ, Tol);
                }
                return true;
            }
        }
    }
}
