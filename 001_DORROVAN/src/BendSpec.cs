/*
 * Describes an allowed bend radius as a minimum and a preferred value, validated once at
 * construction. Equality compares both radii exactly, with no tolerance. The hash combines the
 * same two values, so equal specs hash alike. BendEff caps a radius at the fixed straight-run
 * value so a straight section still has a finite radius; for example, BendEff(250000) gives 100000
 * and BendEff(80) gives 80.
 */
using System;


namespace DORROVAN {
	/// <summary>
	/// Specification of bend radius requirement
	/// </summary>
	public struct BendSpec {
		/// <summary>
		/// Effective bend radius of straight run
		/// </summary>
		/// <remarks>An infinite value cannot be used because its
		/// radius of curvature range would encompass the entire
		/// numerical line</remarks>
		public const double BendEffStraight = 100_000;

		/// <summary>
		/// Determines the effective bend radius of a bend with given actual radius
		/// </summary>
		public static double BendEff(double bend) => Math.Min(bend, BendEffStraight);

		/// <summary>
		/// Initializing constructor
		/// </summary>
		public BendSpec(double min, double pref) {
			// Example: (100, 150) is accepted, (0, 50) fails here, and (150, 100) fails the next
			// check because the preferred radius is below the minimum.
			if ((min <= 0) || (pref <= 0)) throw new DORROVANException("BendSpec.BendSpec: Invalid radius");
			if (pref < min) throw new DORROVANException("BendSpec.BendSpec: Preferred less than minimum");

			Min = min;
			Pref = pref;
		}

		/// <summary>
		/// Gets the minimum bend radius
		/// </summary>
		public double Min { get; }

		/// <summary>
		/// Gets the preferred bend radius
		/// </summary>
		public double Pref { get; }


		/// <summary>
		/// Determines whether the given object is equal to this instance
		/// </summary>
		public override bool Equals(object obj) {
			if (obj == null) return false;
			if (obj.GetType() != GetType()) return false;
			// The type check above guarantees the unboxing cast succeeds. The comparison then uses
			// the exact == operator below.
			return (BendSpec) obj == this;
		}

		/// <summary>
		/// Returns a hash code for this instance
		/// </summary>
		public override int GetHashCode() => ((unchecked(17 * 23) + Min.GetHashCode()) * 23) + Pref.GetHashCode();

		/// <summary>
		/// Determines whether two instances are equal
		/// </summary>
		public static bool operator ==(BendSpec specL, BendSpec specR) => (specL.Min == specR.Min) && (specL.Pref == specR.Pref);

		/// <summary>
		/// Determines whether two instances are inequal
		/// </summary>
		public static bool operator !=(BendSpec specL, BendSpec specR) => !(specL == specR);
	}
}
