/*
 * Describes segments and starting points for an axial projection. Factory methods validate their
 * inputs before the private constructor stores them. A straight segment keeps a traverse length,
 * an infinite radius and a NaN angle. A curved segment keeps a radius and a traverse angle with a
 * NaN length. Each segment also carries separate profile and plan shapes. DBSStart holds a
 * validated starting pitch and azimuth, and IsStartProd flags the segment that contains a
 * production's start.
 */
namespace DORROVAN
{
    // Segment type for axial projection

    public enum DBSSegShape
    {

        // Straight

        Straight,

        // Counterclockwise arc (like an "v")

        CounterclockwiseArc,

        // Clockwise arc (like a "^")

        ClockwiseArc,

        // S-curve (like a "~"); not used for plan shape

        SCurve,     

        // Steep side of vertical arc; not used for plan shape

        SteepSideOfVertArc  
    }

    // Data that define a segment, for axial projection

    public class DBSSeg
    {

        // Factory for straight

        public static DBSSeg MakeStraight
        (
            double lenTrav,
            bool isStartProd = false
        )
        {
            // Only finiteness is checked here; MakeCurved also applies a lower bound to its radius
            // and angle.
            if (!DORROVANMath.IsFinite(lenTrav))
            {
                throw new DORROVANException(
                    "DBSSeg.MakeStraight: Invalid traverse length");
            }

            // PositiveInfinity marks zero curvature and NaN marks the unused angle, so code
            // reading a straight segment must use LenTrav, not AngTrav.
            return new DBSSeg(
                DBSSegShape.Straight,
                DBSSegShape.Straight,
                double.PositiveInfinity,
                lenTrav, double.NaN,
                isStartProd);
        }

        // Factory for curved

        public static DBSSeg MakeCurved
        (
            DBSSegShape profileShape,
            DBSSegShape planShape,
            double radius,
            double angTrav,
            bool isStartProd = false
        )
        {
            // At least one view must be curved; a profile of Straight with a plan of ClockwiseArc
            // passes this check.
            if ((profileShape == DBSSegShape.Straight)
                && (planShape == DBSSegShape.Straight))
            {
                throw new DORROVANException(
                    "DBSSeg.MakeCurved: Segment is straight");
            }

            // A radius at or below zero, judged by LessEqual with tolerance 0.0001, is refused,
            // and so is a NaN or infinite radius.
            if (DORROVANMath.LessEqual(radius, 0.0, 0.0001)
                || !DORROVANMath.IsFinite(radius))
            {
                throw new DORROVANException("DBSSeg.MakeCurved: Invalid radius");
            }

            // The traverse angle is held to the same rule as the radius: it must be finite and
            // above zero under the same tolerance.
            if (DORROVANMath.LessEqual(angTrav, 0.0, 0.0001)
                || !DORROVANMath.IsFinite(angTrav))
            {
                throw new DORROVANException(
                    "DBSSeg.MakeCurved: Invalid traverse angle");
            }

            // LenTrav is set to NaN here, so curved segments are measured only by Radius and
            // AngTrav.
            return new DBSSeg(
                profileShape, planShape,
                radius, double.NaN, angTrav,
                isStartProd);
        }

        // Constructor

        private DBSSeg
        (
            DBSSegShape profileShape,
            DBSSegShape planShape,
            double radius,
            double lenTrav,
            double angTrav,
            bool isStartProd
        )
        {
            ProfileShape = profileShape;
            PlanShape = planShape;
            Radius = radius;
            LenTrav = lenTrav;
            AngTrav = angTrav;
            IsStartProd = isStartProd;
        }

        public DBSSegShape ProfileShape { get; }
        public DBSSegShape PlanShape { get; }
        public double Radius { get; }
        public double LenTrav { get; }
        public double AngTrav { get; }

        // True if the segment is the one that contains the starting
        // point of a production

        public bool IsStartProd { get; }

        public bool IsCurve
        {
            get
            {
                // This mirrors the check in MakeCurved, so factory-made curved segments report
                // true and straight ones report false.
                return (ProfileShape != DBSSegShape.Straight)
                    || (PlanShape != DBSSegShape.Straight);
            }
        }
    }

    // Data that define the starting point of a production

    public struct DBSStart
    {

        public DBSStart
        (
            double pitch,
            double azi
        )
        {
            // Zero pitch is accepted, but any positive pitch throws.
            if (!DORROVANMath.IsFinite(pitch) || (pitch > 0.0))
            {
                throw new DORROVANException(
                    "DBSStart.DBSStart: Invalid starting pitch");
            }

            // The azimuth must lie in the closed range from -HalfPi to HalfPi, so both endpoints
            // are accepted.
            if (!DORROVANMath.IsFinite(azi)
                || (azi < -DORROVANMath.HalfPi) || (azi > DORROVANMath.HalfPi))
            {
                throw new DORROVANException(
                    "DBSStart.DBSStart: Invalid starting azimuth");
            }

            Pitch = pitch;
            Azi = azi;
        }

        public double Pitch { get; }

        public double Azi { get; }
    }
}
