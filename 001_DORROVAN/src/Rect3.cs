/*
 * Holds an axis-aligned box as its low corner plus a non-negative size, and builds it from a
 * corner, a centre or any two opposite corners. It also measures how far a round primitive of a
 * given radius sits from the box surface. Every factory passes through the private constructor,
 * which rejects negative sizes. Clear picks one of two cases with Contains: a centre inside is
 * measured to the nearest face and reported as negative clearance, and a centre outside is
 * measured to the nearest box point found by clamping. Both cases subtract the radius and return a
 * ClearData.
 */
using System;
using System.Linq;

namespace DORROVAN
	{
	public struct Rect3
		{
		public static Rect3 FromStartSize (Vec3 start, Vec3 size)
			{
			return new Rect3 (start, size);
			}

		// FromCtrSize()

		public static Rect3 FromCtrSize (Vec3 ctr, Vec3 size)
			{
			// Example: centre (5,5,5) and size (2,4,6) give a start of (4,3,2).
			return new Rect3 (ctr - size / 2, size);
			}

		// FromCrns()

		public static Rect3 FromCrns (Vec3 pos0, Vec3 pos1)
			{
      // Corners may come in any order: on each axis the smaller coordinate becomes the start and
      // the gap becomes the size. Example: (3,0,1) and (1,2,4) give start (1,0,1) and size
      // (2,2,3).
      double x = Math.Min (pos0.X, pos1.X);
			double y = Math.Min (pos0.Y, pos1.Y);
			double z = Math.Min (pos0.Z, pos1.Z);
			Vec3 posStart = new Vec3 (x, y, z);
			x = Math.Abs (pos1.X - pos0.X);
			y = Math.Abs (pos1.Y - pos0.Y);
			z = Math.Abs (pos1.Z - pos0.Z);
			Vec3 size = new Vec3 (x, y, z);
			return new Rect3 (posStart, size);
			}

		private Rect3 (Vec3 posStart, Vec3 size)
			{
			// Zero sizes are allowed, so flat boxes and point boxes are valid.
			if (size.X < 0 || size.Y < 0 || size.Z < 0)
				throw new DORROVANException ("Rect3.Rect3: Invalid size");
			PosStart = posStart;
			Size = size;
			}

		// PosStart

		public Vec3 PosStart { get; }

		// PosEnd

		public Vec3 PosEnd { get { return PosStart + Size; } }

		// Size

		public Vec3 Size { get; }

		#region Object methods

		public override bool Equals (Object obj)
			{
			if (obj == null)
				return false;
			if (obj.GetType () != GetType ())
				return false;
			Rect3 other = (Rect3)obj;
			return other == this;
			}

		public override int GetHashCode ()
			{
			int hash = 17;
			hash = hash * 23 + PosStart.GetHashCode ();
			hash = hash * 23 + Size.GetHashCode ();
			return hash;
			}

		#endregion

		#region Operators

		public static bool operator == (Rect3 rectL, Rect3 rectR)
			{
			return rectL.PosStart == rectR.PosStart && rectL.Size == rectR.Size;
			}

		public static bool operator != (Rect3 rectL, Rect3 rectR)
			{
			return !(rectL == rectR);
			}

		#endregion

		// Approx()

		public bool Approx (Rect3 other, double tol)
			{
			if (!PosStart.Approx (other.PosStart, tol))
				return false;
			return Size.Approx (other.Size, tol);
			}

		// Ctr()

		public Vec3 Ctr ()
			{
			double x1 = PosStart.X + Size.X / 2;
			double y1 = PosStart.Y + Size.Y / 2;
			double z1 = PosStart.Z + Size.Z / 2;
			return new Vec3 (x1, y1, z1);
			}

		// Vol()

		public double Vol ()
			{
			// The volume is zero whenever any side has zero size.
			return Size.X * Size.Y * Size.Z;
			}

		// Contains()

		public bool Contains (Vec3 pos, double tol)
			{
			double x1 = PosStart.X + Size.X;
			double y1 = PosStart.Y + Size.Y;
			double z1 = PosStart.Z + Size.Z;
			// Each axis is tested with DORROVANMath.Inside against the box extent from start to
			// end on that axis, using the same tolerance for all three.
			if (!DORROVANMath.Inside (pos.X, PosStart.X, x1, tol))
        return false;
			if (!DORROVANMath.Inside (pos.Y, PosStart.Y, y1, tol))
        return false;
			return DORROVANMath.Inside (pos.Z, PosStart.Z, z1, tol);
			}

		// Clear

		public ClearData Clear (GeomPrim3 prim, double radiusPrim, Vec3 posPrim)
			{
			double x0 = PosStart.X;
			double x1 = PosStart.X + Size.X;
			double y0 = PosStart.Y;
			double y1 = PosStart.Y + Size.Y;
			double z0 = PosStart.Z;
			double z1 = PosStart.Z + Size.Z;
			// This small fixed tolerance decides which branch handles a centre lying on a face or
			// right beside it.
			if (Contains (posPrim, 0.0001))	// primitive intersects rectangle
				{
				// r0 to r5 are the distances from the centre to the six faces, listed in Rect3Side
				// order.
				double r0 = posPrim.X - x0;
				double r1 = x1 - posPrim.X;
				double r2 = posPrim.Y - y0;
				double r3 = y1 - posPrim.Y;
				double r4 = posPrim.Z - z0;
				double r5 = z1 - posPrim.Z;
				Rect3Side minSide = Rect3Side.Left;
				double minDist = r0;
				// Only a strictly smaller distance replaces the choice, so on ties the earlier
				// face in Rect3Side order wins.
				if (r1 < minDist)
					{
					minSide = Rect3Side.Right;
					minDist = r1;
					}
				if (r2 < minDist)
					{
					minSide = Rect3Side.Btm;
					minDist = r2;
					}
				if (r3 < minDist)
					{
					minSide = Rect3Side.Top;
					minDist = r3;
					}
				if (r4 < minDist)
					{
					minSide = Rect3Side.Far;
					minDist = r4;
					}
				if (r5 < minDist)
					minSide = Rect3Side.Near;
				Vec3 posTest;
				// posTest is the centre projected onto the nearest face.
				switch (minSide)
					{
					case Rect3Side.Left:
						posTest = new Vec3 (x0, posPrim.Y, posPrim.Z);
						break;
					case Rect3Side.Right:
						posTest = new Vec3 (x1, posPrim.Y, posPrim.Z);
						break;
					case Rect3Side.Btm:
						posTest = new Vec3 (posPrim.X, y0, posPrim.Z);
						break;
					case Rect3Side.Top:
						posTest = new Vec3 (posPrim.X, y1, posPrim.Z);
						break;
					case Rect3Side.Far:
						posTest = new Vec3 (posPrim.X, posPrim.Y, z0);
						break;
					default: // rectSideNear
						posTest = new Vec3 (posPrim.X, posPrim.Y, z1);
						break;
					}
				// Penetration is reported as a negative value made of the face distance plus the
				// radius. Example: box 0 to 10 on every axis, centre (2,5,5), radius 1: the Left
				// face is nearest, posTest is (0,5,5) and the value is -3.
				double dTest = -(posTest - posPrim).Mag () - radiusPrim;
				return new ClearData (prim, posPrim, posTest, true, dTest);
				}
			else // primitive does not intersect rectangle
				{
				// Coords of test rect
				double xTest;
				// Clamping each coordinate to the box extent yields the box point nearest the
				// centre.
				if (posPrim.X <= x0)
					xTest = x0;
				else if (posPrim.X <= x1)
					xTest = posPrim.X;
				else
					xTest = x1;

				double yTest;
				if (posPrim.Y <= y0)
					yTest = y0;
				else if (posPrim.Y <= y1)
					yTest = posPrim.Y;
				else
					yTest = y1;

				double zTest;
				if (posPrim.Z <= z0)
					zTest = z0;
				else if (posPrim.Z <= z1)
					zTest = posPrim.Z;
				else
					zTest = z1;

				// Distance to rect
				Vec3 posTest = new Vec3 (xTest, yTest, zTest);
				// This clearance goes negative when the primitive overlaps the box even though its
				// centre is outside. Example: the same box, centre (13,5,5), radius 1 give posTest
				// (10,5,5) and clearance 2.
				double dTest = (posTest - posPrim).Mag () - radiusPrim;

				return new ClearData (prim, posPrim, posTest, false, dTest);
				}
			}
		}
	}
