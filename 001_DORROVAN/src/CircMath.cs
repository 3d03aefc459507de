/*
 * Derives circle geometry from points: CircFromPts builds the circle through three points,
 * CircInTan uses it for the tangent at the middle point, and CircOutTan turns a start tangent into
 * the end tangent of an arc to a target point.
 */
using System;

namespace DORROVAN
{
  public static class CircMath
  {
    internal static Circ3 CircFromPts(Vec3 posA, Vec3 posB, Vec3 posC)
    {
      Vec3 ab = posA - posB;
      Vec3 ba = -ab;
      Vec3 bc = posB - posC;
      Vec3 cb = -bc;
      Vec3 ca = posC - posA;
      Vec3 ac = -ca;
      double abMag = ab.Mag();
      double bcMag = bc.Mag();
      double caMag = ca.Mag();
      // Circumradius R = |ab|·|bc|·|ca| / (2|ab×bc|), where the cross magnitude is twice the
      // triangle's area.
      double denom = 2.0 * ab.Cross(bc).Mag();
      double radius = abMag * bcMag * caMag / denom;
      Vec3 norm = ba.Cross(cb).ToUnit();
      if (norm.IsZero(0.0001))
      {
        throw new DORROVANException("CircMath.CircFromPts: Segments are collinear");
      }
      // Barycentric weights of the center: squared opposite side times the dot of the vertex's two
      // edges, over 2|ab×bc|², summing to one.
      double denom2 = 2.0 * Math.Pow(ab.Cross(bc).Mag(), 2.0);
      double n1 = bcMag * bcMag * ab.Dot(ac) / denom2;
      double n2 = caMag * caMag * ba.Dot(bc) / denom2;
      double n3 = abMag * abMag * ca.Dot(cb) / denom2;
      return new Circ3((n1 * posA) + (n2 * posB) + (n3 * posC), norm, radius);
    }

    internal static Vec3 CircOutTan(Vec3 posOut, PosTan3 posTanIn)
    {
      Vec3 posIn = posTanIn.Pos;
      if (posOut.Approx(posIn, 0.0001))
      {
        throw new DORROVANException("CircMath.CircOutTan: Outside and inside positions match");
      }
      Vec3 ab = posOut - posIn;
      Vec3 tan = posTanIn.Tan;
      Vec3 norm = ab.Cross(tan);
      if (norm.IsZero(0.0001))
      {
        // Direction vector does not change
        return posTanIn.Tan;
      }
      // The tangent turns by twice the chord-to-tangent angle; obtuse angles fold to their
      // supplement.
      double ang = ab.AngTo(tan);
      if (ang > DORROVANMath.HalfPi)
      {
        ang = Math.PI - ang;
      }
      double xFac;
      if (ab.Dot(tan) < 0)
      {
        xFac = 1.0;
      }
      else
      {
        xFac = -1.0;
      }
      double deltaAng = xFac * 2.0 * ang;
      return tan.RotateAxial(norm, deltaAng).ToUnit();
    }

    internal static Vec3 CircInTan(Vec3 posPrev, Vec3 posIn, Vec3 posNext)
    {
      if (posPrev.Approx(posIn, 0.0001) || posIn.Approx(posNext, 0.0001) || posNext.Approx(posPrev, 0.0001))
      {
        throw new DORROVANException("CircMath.CircInTan: Two or more positions match");
      }
      if (Vec3.CkCollinear(posPrev, posIn, posNext, 0.0001))
      {
        Vec3 tanIn1 = posNext - posPrev;
        return tanIn1.ToUnit();
      }
      Circ3 cirIn = CircFromPts(posPrev, posIn, posNext);
      Vec3 vec = posIn - cirIn.PosCtr;
      Vec3 tanIn = cirIn.Norm;
      // Crossing the normal with the radius gives an in-plane direction perpendicular to the
      // radius.
      tanIn = tanIn.Cross(vec);
      return tanIn.ToUnit();
    }
  }
}
