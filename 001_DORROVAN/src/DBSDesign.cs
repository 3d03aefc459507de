/*
 * Holds a bore design, made of a start direction and an ordered list of segments, and turns it
 * into a chain of geometric primitives. Geom walks the segments in order from the origin. It
 * carries the current position, tangent, end curvature and last compound-arc end angle from each
 * primitive into the next. Each segment becomes a line, a flat circular arc or a compound arc,
 * depending on which of its profile and plan shapes are straight. The result also records the pose
 * and cumulative length at every segment boundary and the primitive index where the product
 * segment starts.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;

namespace DORROVAN
{
    // ===================================
    /// <summary>
    /// Directional drilling design
    /// </summary>

    public class DBSDesign
    {
        /// <summary>
        /// Creates design
        /// </summary>
        /// <param name="start">Start of design</param>
        /// <param name="segs">Segments of design</param>

        public DBSDesign(DBSStart start, IReadOnlyList<DBSSeg> segs)
        {
            // copy parameters
            Start = start;
            // The copy is made before the empty check, so a null list fails inside ToImmutableList
            // with an ArgumentNullException, not the DORROVANException below.
            Segs = segs.ToImmutableList();

            // throw if empty
            if (segs.Count < 1)
            {
                throw new DORROVANException("DBSDesign.DBSDesign: No segments specified");
            }

            // find starting product segment index
            IdxStartProd = -1;
            // At most one segment may start the product; IdxStartProd stays -1 when none does.
            for (int i = 0; i < segs.Count; i++)
            {
                if (segs[i].IsStartProd)
                {
                    if (IdxStartProd != -1)
                    {
                        throw new DORROVANException("DBSDesign.DBSDesign: Multiple product starts specified");
                    }
                    IdxStartProd = i;
                }
            }
        }

        /// <summary>
        /// Gets start
        /// </summary>

        public DBSStart Start
        {
            get;
        }

        /// <summary>
        /// Gets segments
        /// </summary>

        public ImmutableList<DBSSeg> Segs
        {
            get;
        }

        /// <summary>
        /// Gets starting index of product segment
        /// </summary>

        public int IdxStartProd
        {
            get;
        }

        /// <summary>
        /// Gets geometry with arbitrary planes
        /// </summary>
        
        public BoreGeom Geom()
        {
            // create lists
            List<GeomPrim3> prims = new List<GeomPrim3>();
            // Stays -1 when no segment is marked, matching IdxStartProd.
            int idxProd = -1;
            List<PosTan3> posTans = new List<PosTan3>();
            List<double> cums = new List<double>();

            // initialize position, tangent, and cumulative length
            Vec3 pos = new Vec3();
            // Every design starts at the origin. posTans and cums get this starting entry, so each
            // ends with one more entry than there are segments.
            Vec3 tan = Vec3.FromPitchAzi(Start.Pitch, Start.Azi);
            double curv = 0;
            // NaN means there is no previous compound arc, so the first compound arc breaks
            // curvature ties without an angle target.
            double tTarg = Double.NaN;
            posTans.Add(new PosTan3(pos, tan));
            double cum = 0;
            cums.Add(cum);

            // add primitives for segments
            for (int i = 0; i < Segs.Count; i++)
            {
                // get segment
                DBSSeg seg = Segs[i];

                // set starting index of product segment
                if (seg.IsStartProd)
                {
                    // Each segment adds exactly one primitive, so this equals the segment index i.
                    idxProd = prims.Count;
                }

                // check if profile is straight
                if (seg.ProfileShape == DBSSegShape.Straight)
                {
                    // check if plan is straight
                    if (seg.PlanShape == DBSSegShape.Straight)
                    {
                        // append line segment
                        PosTan3 posTan = new PosTan3(pos, tan);
                        // A line leaves the tangent unchanged, so only the position and curvature
                        // move on.
                        LineSeg3 line = new LineSeg3(i, i, posTan, seg.LenTrav);
                        prims.Add(line);
                        cum += line.Len;

                        // update for next point
                        pos = line.PosTanEnd.Pos;
                        curv = line.CurvEnd();
                    }
                    else
                    {
                        // append planar arc
                        CircArc3 arc = ArcPlan(i, seg, pos, tan);
                        // A straight profile with a curved plan gives a flat arc from ArcPlan; the
                        // reverse gives one from ArcProfile below.
                        prims.Add(arc);
                        cum += arc.Len;

                        // update for next point
                        pos = arc.PosTanEnd.Pos;
                        tan = arc.PosTanEnd.Tan;
                        curv = arc.CurvEnd();
                    }
                }
                else
                {
                    // check if plan is straight
                    if (seg.PlanShape == DBSSegShape.Straight)
                    {
                        // append profile arc
                        CircArc3 arc = ArcProfile(i, seg, pos, tan);
                        prims.Add(arc);
                        cum += arc.Len;
                        
                        // update for next point
                        pos = arc.PosTanEnd.Pos;
                        tan = arc.PosTanEnd.Tan;
                        curv = arc.CurvEnd();
                    }
                    else
                    {
                        // get directions
                        DirCirc dirProfile = DirCircFromDBSSegShape(seg.ProfileShape);
                        // Both shapes are curved here, so DirCircFromDBSSegShape only sees CW or
                        // CCW.
                        DirCirc dirPlan = DirCircFromDBSSegShape(seg.PlanShape);

                        // append arc
                        CompArc3 arc = new CompArc3(
                                i,
                                i,
                                new PosTan3(pos, tan),
                                dirProfile,
                                dirPlan,
                                seg.Radius,
                                seg.AngTrav,
                                curv,
                                tTarg
                            );
                        // The previous primitive's end curvature steers which ellipse rotation the
                        // compound arc picks.
                        prims.Add(arc);
                        cum += arc.Len;

                        // update for next point
                        PosTan3 posTanEnd = arc.PosTanEnd;
                        pos = posTanEnd.Pos;
                        tan = posTanEnd.Tan;
                        curv = arc.CurvEnd();
                        // Only compound arcs update tTarg, so it carries across any lines or flat
                        // arcs in between.
                        tTarg = arc.TEnd;
                    }
                }

                // update lists
                posTans.Add(new PosTan3(pos, tan));
                cums.Add(cum);
            }

            // give geometry
            return new BoreGeom(prims, idxProd, posTans, cums);
        }

        /// <summary>
        /// Creates profile arc in plan view for DBS
        /// </summary>
        /// <param name="idxSeg">Index of segment arc is for</param>
        /// <param name="seg">Segment to create arc from</param>
        /// <param name="posPrim">Primitive start position</param>
        /// <param name="tanPrim">Primitive start tangent</param>
        /// <returns>Circular arc</returns>

        private static CircArc3 ArcPlan(int idxSeg, DBSSeg seg, Vec3 posPrim, Vec3 tanPrim)
        {
            // get bend direction
            Vec3 axisZ = DORROVANMath.AxisZ;
            // The bend axis is the tangent crossed with Z for CW and the reverse for CCW; the
            // radius axis is the bend axis crossed with the tangent. Example: tangent (1, 0, 0)
            // turning CW gives bend axis (0, -1, 0), radius axis (0, 0, 1), and a centre
            // seg.Radius along +Z. A tangent parallel to Z gives a zero cross product.
            Vec3 axisB;
            if (seg.PlanShape == DBSSegShape.ClockwiseArc)
            {
                axisB = tanPrim.Cross(axisZ).ToUnit();
            }
            else
            {
                axisB = axisZ.Cross(tanPrim).ToUnit();
            }

            // find center
            Vec3 axisR = axisB.Cross(tanPrim).ToUnit();
            Vec3 ctr = posPrim + axisR * seg.Radius;

            // give circular arc
            return new CircArc3(idxSeg, idxSeg, posPrim, ctr, axisB, seg.AngTrav);
        }

        /// <summary>
        /// Creates profile arc in profile view for DBS
        /// </summary>
        /// <param name="idxSeg">Index of segment arc is for</param>
        /// <param name="seg">Segment to create arc from</param>
        /// <param name="posPrim">Primitive start position</param>
        /// <param name="tanPrim">Primitive start tangent</param>
        /// <returns>Circular arc</returns>

        private static CircArc3 ArcProfile(int idxSeg, DBSSeg seg, Vec3 posPrim, Vec3 tanPrim)
        {
            // get bend direction
            Vec3 axisY = DORROVANMath.AxisY;
            // Same construction using Y. Example: tangent (1, 0, 0) turning CW gives bend axis (0,
            // 0, 1), radius axis (0, 1, 0), and a centre seg.Radius along +Y. A tangent parallel
            // to Y gives a zero cross product.
            Vec3 axisB;
            if (seg.ProfileShape == DBSSegShape.ClockwiseArc)
            {
                axisB = tanPrim.Cross(axisY).ToUnit();
            }
            else
            {
                axisB = axisY.Cross(tanPrim).ToUnit();
            }

            // find center
            Vec3 axisR = axisB.Cross(tanPrim).ToUnit();
            Vec3 ctr = posPrim + axisR * seg.Radius;

            // give circular arc
            return new CircArc3(idxSeg, idxSeg, posPrim, ctr, axisB, seg.AngTrav);
        }

        /// <summary>
        /// Converts DBS shape to directional circle
        /// </summary>
        /// <param name="shape">DBS segment shape</param>
        /// <returns>Directional circle</returns>
        ///
        /// <exception cref="DORROVANException">
        /// Invalid shape specified
        /// </exception>
        
        private static DirCirc DirCircFromDBSSegShape(DBSSegShape shape)
        {
            switch (shape)
            {
                case DBSSegShape.CounterclockwiseArc:
                    return DirCirc.CCW;

                case DBSSegShape.ClockwiseArc:
                    return DirCirc.CW;

                // Straight has no turning direction, so it is refused.
                default:
                    throw new DORROVANException("DirCircFromDBSSegShape: Invalid shape");
            }
        }
    }
}
