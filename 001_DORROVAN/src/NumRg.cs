/*
 * Closed numeric range [Min, Max]. Min > Max (or a NaN bound) is the empty range, which is kept
 * as given, not rejected.
 */
using System;
using System.Collections.Generic;

namespace DORROVAN {
	public struct NumRg {
		public NumRg(double val) : this(val, val) { }

		public NumRg(double min, double max) {
			Min = min;
			Max = max;
		}

		public static NumRg FromUnord(double a, double b) => new NumRg(Math.Min(a, b), Math.Max(a, b));

		public double Min { get; }

		public double Max { get; }

		public double Len => Max - Min;

		public bool IsEmpty => !(Min <= Max);

		public bool IsFinite => DORROVANMath.IsFinite(Min) && DORROVANMath.IsFinite(Max);

		public bool Contains(double v) => Min <= v && v <= Max;

		// An empty range lies inside any range.
		public bool Contains(NumRg other) => other.IsEmpty || (other.Min >= Min && other.Max <= Max);

		public double Dist(double v) => (v < Min) ? Min - v : (v > Max) ? v - Max : 0;

		public double Near(double v) => (v < Min) ? Min : (v > Max) ? Max : v;

		/// <summary>
		/// Parts of rgCand covered by none of rgsExcl, in ascending order; the bounds of an
		/// exclusion stay in the neighbouring parts, so zero-length parts may occur.
		/// </summary>
		public static IEnumerable<NumRg> RgsIncl(NumRg rgCand, IEnumerable<NumRg> rgsExcl) {
			var rgs = new List<NumRg>();
			if (!rgCand.IsEmpty) rgs.Add(rgCand);
			foreach (var excl in rgsExcl) {
				if (excl.IsEmpty) continue;
				var rgsNext = new List<NumRg>();
				foreach (var rg in rgs) {
					if (excl.Min > rg.Min) rgsNext.Add(new NumRg(rg.Min, Math.Min(rg.Max, excl.Min)));
					if (excl.Max < rg.Max) rgsNext.Add(new NumRg(Math.Max(rg.Min, excl.Max), rg.Max));
				}
				rgs = rgsNext;
			}
			return rgs;
		}
	}
}
