/*
 * Plain value holding a circle's center, normal and radius, with no validation: the normal is not
 * normalized and the radius is not checked. Equality is exact and member by member, using Vec3's
 * own == operator for the two vectors. The hash mixes the three member hashes in a fixed order, so
 * equal values hash alike.
 */
namespace DORROVAN {
	/// <summary>
	/// 3D circle data
	/// </summary>
	internal struct Circ3 {
		/// <summary>
		/// Constructor
		/// </summary>
		public Circ3(Vec3 posCtr, Vec3 norm, double radius) {
			PosCtr = posCtr;
			Norm = norm;
			Radius = radius;
		}

		/// <summary>
		/// Gets the center position of the circle
		/// </summary>
		public Vec3 PosCtr { get; }

		/// <summary>
		/// Gets the normal to the circle
		/// </summary>
		public Vec3 Norm { get; }

		/// <summary>
		/// Gets the radius of the circle
		/// </summary>
		public double Radius { get; }


		/// <summary>
		/// Determines whether the given object is equal to this instance
		/// </summary>
		public override bool Equals(object obj) {
			if (obj == null) return false;
			if (obj.GetType() != GetType()) return false;
			// The type check above guarantees the unboxing cast succeeds. A NaN radius makes a
			// value unequal even to itself, because == on doubles is false for NaN.
			return (Circ3) obj == this;
		}

		/// <summary>
		/// Returns a hash code for this instance
		/// </summary>
		public override int GetHashCode() => ((((unchecked(17 * 23) + PosCtr.GetHashCode()) * 23) + Norm.GetHashCode()) * 23) + Radius.GetHashCode();

		/// <summary>
		/// Determines whether two instances are equal
		/// </summary>
		public static bool operator ==(Circ3 dataL, Circ3 dataR) => (dataL.PosCtr == dataR.PosCtr) && (dataL.Norm == dataR.Norm) && (dataL.Radius == dataR.Radius);

		/// <summary>
		/// Determines whether two instances are inequal
		/// </summary>
		public static bool operator !=(Circ3 dataL, Circ3 dataR) => !(dataL == dataR);
	}
}
