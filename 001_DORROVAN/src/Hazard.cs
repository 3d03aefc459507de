/*
 * Things a bore must keep clear of: a box obstacle (Obst) and a utility pipe between two points
 * (Util). Clear searches along a primitive for the smallest clearance and reports it when it falls
 * below ClearMin; the clearance changes at most as fast as the distance along the path, which is
 * what FindMinimum needs.
 */
using System;
using DORROVAN.MinimumDistance;

namespace DORROVAN {
	public abstract class Hazard {
		protected Hazard(int id, double clearMin) {
			Id = id;
			ClearMin = clearMin;
		}

		public int Id { get; }

		public double ClearMin { get; }

		// Clearance from the bore at pos (on prim) to this hazard.
		protected abstract ClearData ClearAt(GeomPrim3 prim, double radiusBore, Vec3 pos);

		public ClearData? Clear(GeomPrim3 prim, double radiusBore, double tol) {
			var samp = FindMinimum.Find(prim.Len, tol, a => ClearAt(prim, radiusBore, prim.PosTanAt(a).Pos).Clear - ClearMin);
			if (samp.distance >= 0) return null;
			return ClearAt(prim, radiusBore, prim.PosTanAt(samp.location).Pos);
		}
	}

	public class Obst : Hazard {
		public Obst(int id, double clearMin, Rect3 rect) : base(id, clearMin) {
			Rect = rect;
		}

		public Rect3 Rect { get; }

		protected override ClearData ClearAt(GeomPrim3 prim, double radiusBore, Vec3 pos) => Rect.Clear(prim, radiusBore, pos);
	}

	public class Util : Hazard {
		public Util(int id, double clearMin, double radius, Vec3 posStart, Vec3 posEnd) : base(id, clearMin) {
			Radius = radius;
			PosStart = posStart;
			PosEnd = posEnd;
		}

		public double Radius { get; }

		public Vec3 PosStart { get; }

		public Vec3 PosEnd { get; }

		protected override ClearData ClearAt(GeomPrim3 prim, double radiusBore, Vec3 pos) {
			// Nearest point on the pipe's axis, then out to its surface.
			var axis = PosEnd - PosStart;
			double lenSq = axis.Dot(axis);
			double t = (lenSq == 0) ? 0 : Math.Max(0, Math.Min(1, (pos - PosStart).Dot(axis) / lenSq));
			var posAxis = PosStart + axis * t;
			double dist = (pos - posAxis).Mag();
			var posSurf = (dist > 0) ? posAxis + (pos - posAxis) * (Radius / dist) : posAxis;
			return new ClearData(prim, pos, posSurf, dist < Radius, dist - Radius - radiusBore);
		}
	}
}
