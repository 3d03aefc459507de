/*
 * Supplies the shared numeric constants, axis vectors and tolerance-aware comparisons used by the
 * geometry code. All the ordered comparisons reduce to LessEqual and GreaterEqual, which shift the
 * second value by the tolerance. As a result, Less and Greater are strict with a margin: a value
 * counts as less only when it is below the other by more than the tolerance. The angle helpers
 * wrap radians into fixed ranges with the remainder operator, which keeps the sign of its left
 * operand. The degree variants convert to radians, work there and convert back.
 */
using System;


namespace DORROVAN {
	/// <summary>
	/// Collection of constants and mathematical routines used
	/// </summary>
	public static class DORROVANMath {
		/// <summary>
		/// Quarter of Pi
		/// </summary>
		public const double QuartPi = 0.785_398_16_3397_4483;

		/// <summary>
		/// Half of Pi
		/// </summary>
		public const double HalfPi = 1.570_796_32_6794_8966;

		/// <summary>
		/// Pi
		/// </summary>
		public const double Pi = 3.141_592_65_3589_7931;

		/// <summary>
		/// Two Pi
		/// </summary>
		public const double TwoPi = 6.283_185_30_7179_5862;

		/// <summary>
		/// Square root of 2
		/// </summary>
		public const double Sqrt2 = 1.414_213_56_2373_095;

		/// <summary>
		/// Half the square root of 2
		/// </summary>
		public const double HalfSqrt2 = 0.707_106_78_1186_5475;


		/// <summary>
		/// Square root of 3
		/// </summary>
		public const double Sqrt3 = 1.732_050_80_7568_8770;

		/// <summary>
		/// Unit vector on the X axis
		/// </summary>
		public static readonly Vec3 AxisX = new Vec3(1, 0, 0);

		/// <summary>
		/// Unit vector on the Y axis
		/// </summary>
		public static readonly Vec3 AxisY = new Vec3(0, 1, 0);

		/// <summary>
		/// Unit vector on the Z axis
		/// </summary>
		public static readonly Vec3 AxisZ = new Vec3(0, 0, 1);

		/// <summary>
		/// Radians per degree
		/// </summary>
		public static double RadInDeg = TwoPi / 360;

		/// <summary>
		/// Degrees per radian
		/// </summary>
		public static double DegInRad = 1 / RadInDeg;


		/// <summary>
		/// Determines whether two values are approximately equal
		/// </summary>
		public static bool Approx(double valA, double valB, double tol) {
			// Exact equality is tested first so that equal infinities, whose difference is NaN,
			// still compare as equal.
			if (valA == valB) return true;
			double diff = valB - valA;
			// Inclusive on both sides: with tol 0.001, 1.0 and 1.0005 are approximately equal. A
			// NaN on either side makes both tests false, so the result is false.
			return (diff >= -tol) && (diff <= tol);
		}

		/// <summary>
		/// Determines whether one value is less than or approximately equal to another
		/// </summary>
		public static bool LessEqual(double valA, double valB, double tol) {
			// Example: LessEqual(1.00005, 1, 0.0001) is true because 1.00005 <= 1.0001, so
			// Greater(1.00005, 1, 0.0001) is false.
			double valBTol = valB + tol;
			return valA <= valBTol;
		}

		/// <summary>
		/// Determines whether one value is greater than or approximately equal to another
		/// </summary>
		public static bool GreaterEqual(double valA, double valB, double tol) {
			// Example: GreaterEqual(0.99995, 1, 0.0001) is true because 0.99995 >= 0.9999, so
			// Less(0.99995, 1, 0.0001) is false.
			double valBTol = valB - tol;
			return valA >= valBTol;
		}

		/// <summary>
		/// Determines whether one value is less than another
		/// </summary>
		public static bool Less(double valA, double valB, double tol) => !GreaterEqual(valA, valB, tol);

		/// <summary>
		/// Determines whether one value is greater than another
		/// </summary>
		public static bool Greater(double valA, double valB, double tol) => !LessEqual(valA, valB, tol);

		/// <summary>
		/// Determines whether a value is approximately within a delimited range
		/// </summary>
		public static bool Inside(double val, double min, double max, double tol) => GreaterEqual(val, min, tol) && LessEqual(val, max, tol);

		/// <summary>
		/// Determines whether a value is mostly outside a delimited range
		/// </summary>
		public static bool Outside(double val, double min, double max, double tol) => Less(val, min, tol) || Greater(val, max, tol);

		/// <summary>
		/// Determines which of two values is closer to a target value
		/// </summary>
		public static double Closer(double valTarg, double valA, double valB) {
			double distA = Math.Abs(valA - valTarg);
			double distB = Math.Abs(valB - valTarg);
			// On a tie, valA is returned.
			return (distA <= distB) ? valA : valB;
		}

		/// <summary>
		/// Converts degrees to radians
		/// </summary>
		public static double RadFromDeg(double deg) => deg * RadInDeg;

		/// <summary>
		/// Converts radians to degrees
		/// </summary>
		public static double DegFromRad(double rad) => rad * DegInRad;

		/// <summary>
		/// Converts percent to radians
		/// </summary>
		public static double RadFromPer(double per) => Math.Atan(per / 100);

		/// <summary>
		/// Converts radians to percent
		/// </summary>
		public static double PerFromRad(double rad) => Math.Tan(rad) * 100;

		/// <summary>
		/// Returns the signum of the value, keeping an input of NaN
		/// </summary>
		public static double SignNaN(double val) {
			// NaN passes through unchanged so that callers multiplying by the sign propagate it.
			// Both zeros fall through to return 0.
			if (double.IsNaN(val)) return val;
			if (val < 0) return -1;
			if (val > 0) return +1;
			return 0;
		}

		/// <summary>
		/// Gets the modular equivalent of an angle
		/// </summary>
		/// <remarks>The returned value is within [-pi, +pi]</remarks>
		public static double AngMod(double ang) {
			// The remainder keeps the sign of ang, so it lies in (-2pi, 2pi), and one shift of 2pi
			// brings it into [-pi, pi]. Example: 4 rad becomes 4 - 2pi ≈ -2.283, and -4 rad
			// becomes -4 + 2pi ≈ 2.283.
			double angNew = ang % TwoPi;
			if (angNew < -Pi) {
				angNew += TwoPi;
			} else if (angNew > Pi) {
				angNew -= TwoPi;
			}

			return angNew;
		}

		/// <summary>
		/// Gets the positive modular equivalent of an angle
		/// </summary>
		/// <remarks>The returned value is within [0, 2*pi]</remarks>
		public static double AngModPos(double ang) {
			// Example: -1 rad gives -1 % 2pi = -1, then adding 2pi gives about 5.283.
			double angNew = ang % TwoPi;
			if (angNew < 0) angNew += TwoPi;
			return angNew;
		}

		/// <summary>
		/// Gets the positive modular equivalent of an angle in degrees
		/// </summary>
		public static double AngModPosDeg(double ang) => DegFromRad(AngModPos(RadFromDeg(ang)));

		/// <summary>
		/// Gets the equivalent of an angle which is near zero
		/// </summary>
		/// <remarks>The returned value is within [-pi, +pi]</remarks>
		public static double AngModNear(double ang) {
			// Unlike AngMod, this maps -pi to +pi. An input of pi stays pi, and anything just
			// above pi becomes negative.
			double angNew = AngModPos(ang);
			if (angNew > Pi) angNew -= TwoPi;
			return angNew;
		}

		/// <summary>
		/// Gets the equivalent of an angle in degrees which is near zero
		/// </summary>
		public static double AngModNearDeg(double ang) => DegFromRad(AngModNear(RadFromDeg(ang)));

		/// <summary>
		/// Determines whether two angles are approximately equal
		/// </summary>
		public static bool ApproxAng(double angA, double angB, double tol) {
			// The absolute remainder lies in [0, 2pi), so a difference near 0 or near a full turn
			// both mean the angles coincide. Example: 0.001 and 2pi - 0.001 differ by about 2pi -
			// 0.002, which passes the second test with tol 0.01.
			double angDiffAbs = Math.Abs((angB - angA) % TwoPi);
			return Approx(angDiffAbs, 0, tol) || Approx(angDiffAbs, TwoPi, tol);
		}

		/// <summary>
		/// Determines whether two angles in degrees are approximately equal
		/// </summary>
		public static bool ApproxAngDeg(double angA, double angB, double tol) => ApproxAng(RadFromDeg(angA), RadFromDeg(angB), tol);

		/// <summary>
		/// Determines whether two angles are a multiple of perpendicular apart
		/// </summary>
		public static bool CkPerpAng(double angA, double angB, double tol) {
			// The remainder by pi folds quarter-turn and three-quarter-turn differences onto
			// ±pi/2. Example: a difference of 3pi/2 gives 3pi/2 % pi = pi/2, which matches.
			double angDiff = (angB - angA) % Pi;
			return Approx(angDiff, -HalfPi, tol) || Approx(angDiff, HalfPi, tol);
		}

		/// <summary>
		/// Determines whether two angles in degrees are a multiple of perpendicular apart
		/// </summary>
		public static bool CkPerpAngDeg(double angA, double angB, double tol) => CkPerpAng(RadFromDeg(angA), RadFromDeg(angB), tol);

		/// <summary>
		/// Calculates the sine of the given angle in degrees
		/// </summary>
		public static double SinDeg(double angDeg) => Math.Sin(RadFromDeg(angDeg));

		/// <summary>
		/// Calculates the cosine of the given angle in degrees
		/// </summary>
		public static double CosDeg(double angDeg) => Math.Cos(RadFromDeg(angDeg));

		/// <summary>
		/// Calculates the tangent of the given angle in degrees
		/// </summary>
		public static double TanDeg(double angDeg) => Math.Tan(RadFromDeg(angDeg));

		/// <summary>
		/// Calculates arc sine, with possible error tolerance on limits
		/// </summary>
		public static double ASinTol(double val, double tol) {
			// Inputs just beyond ±1 from rounding are clamped so that Math.Asin returns ±pi/2
			// instead of NaN. Values further out than tol are passed on unchanged and still give
			// NaN.
			if ((val < -1) && (val >= -1 - tol)) val = -1;
			if ((val > 1) && (val <= 1 + tol)) val = 1;

			return Math.Asin(val);
		}

		/// <summary>
		/// Determines whether the given value is finite (not NaN nor Infinity)
		/// </summary>
		public static bool IsFinite(double val) => !(double.IsInfinity(val) || double.IsNaN(val));

		/// <summary>
		/// Swaps the given two variables
		/// </summary>
		public static void Swap<ValType>(ref ValType valL, ref ValType valR) {
			ValType valTemp = valL;
			valL = valR;
			valR = valTemp;
		}

		/// <summary>
		/// Determines the minimum of three values
		/// </summary>
		public static double Min(double val0, double val1, double val2) {
			// Example: Min(2, 1, 3) fails the first test because 2 > 1, then returns 1 since 1 <=
			// 3. On ties, the earlier argument wins.
			if (val0 <= val1) {
				return (val0 <= val2) ? val0 : val2;
			}

			return (val1 <= val2) ? val1 : val2;
		}

		/// <summary>
		/// Determines the maximum of three values
		/// </summary>
		public static double Max(double val0, double val1, double val2) {
			// Example: Max(2, 5, 3) fails the first test because 2 < 5, then returns 5 since 5 >=
			// 3.
			if (val0 >= val1) {
				return (val0 >= val2) ? val0 : val2;
			}

			return (val1 >= val2) ? val1 : val2;
		}

		/// <summary>
		/// Calculates the square of the given value
		/// </summary>
		public static double Sq(double val) => val * val;
	}
}
