/*
 * Geodesic math on locations. The inverse Vincenty formula gives the distance and bearing between
 * two locations, and the direct formula gives a destination from a start, bearing and distance.
 */
using System;
using UnitsNet;
using UnitsNet.Units;
using Galrinor.BoreAssist.Models;

namespace Galrinor.BoreAssist.Calc
{
  public interface ICoordinateMath
  {
    (Double distance, Double bearing) InverseVincentyFormula(Location startLocation, Location endLocation);

    (Double latitude, Double longitude) VincentyFormula(Location location, Double bearing, Double distance);
  }
}
