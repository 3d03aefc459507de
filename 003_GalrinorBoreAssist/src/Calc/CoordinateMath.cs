/*
 * Solves the geodesic problems on the WGS-84 ellipsoid by Vincenty's iterative method.
 * InverseVincentyFormula turns two locations into a distance in metres and an initial bearing in
 * degrees, and VincentyFormula turns a start, bearing and distance back into a latitude and
 * longitude. Both convert degree inputs to radians and move latitudes onto the auxiliary sphere
 * with GetReducedLatitude. They share the series helpers GetUSquared, GetBigA, GetBigB, GetBigC
 * and GetDeltaSigma. The only shared state is the three static ellipsoid constants, so calls need
 * no order and nothing is kept between them.
 */
using System;
using Galrinor.BoreAssist.Models;

namespace Galrinor.BoreAssist.Calc
{
    public class CoordinateMath : ICoordinateMath
    {
        /// <summary>
        /// Equatorial radius in metres and flattening of the WGS-84 ellipsoid; every distance into
        /// and out of this class is in the same unit as this radius.
        /// </summary>
        private static readonly double semiMajorAxis = 6378137;
        private static readonly double flattening = 1 / 298.257223563;
        /// <summary>
        /// Polar radius b = (1 − f)·a, about 6356752.3 m; distances are scaled by b rather than by
        /// a.
        /// </summary>
        private static readonly double semiMinorAxis = (1 - flattening) * semiMajorAxis;

        /// <summary>
        /// Calculates the distance and initial bearing from the location to the target location
        /// using Vincenty's inverse formula
        /// </summary>
        /// <returns>Distance and initial bearing, or (0, 0) if both locations are the same</returns>
        public (Double distance, Double bearing) InverseVincentyFormula(
            Location startLocation, 
            Location endLocation)
        {
            var initialLat = startLocation.Latitude.ToRadians();
            var initialLon = startLocation.Longitude.ToRadians();
            var finalLat = endLocation.Latitude.ToRadians();
            var finalLon = endLocation.Longitude.ToRadians();

            // Identical points would make sin σ zero, and the alpha step below divides by it, so
            // they are answered up front with zero distance and a zero bearing.
            if (initialLat == finalLat && initialLon == finalLon)
            {
                return (0, 0);
            }

            var reducedLatitudeOne = GetReducedLatitude(initialLat);
            var reducedLatitudeTwo = GetReducedLatitude(finalLat);
            var initialLongitudeToFinalLongitude = finalLon - initialLon;
            // Lambda, the longitude difference on the auxiliary sphere, starts as the plain
            // longitude difference and is refined on each pass.
            var lambda = initialLongitudeToFinalLongitude;
            // Starting at infinity makes the loop body run at least once.
            double previousLambda = double.PositiveInfinity;
            double sigma = default, alpha = default, cos2sigma = default;

            // Iterate calculations until lambda converges
            while (Math.Abs(lambda - previousLambda) > 1E-14)
            {
                // Each pass recomputes from the last lambda the angular distance sigma, the
                // equator-crossing azimuth alpha and cos2sigma (cosine of twice the midpoint's
                // angular distance from the equator), then derives a new lambda; the loop stops
                // when two successive lambdas agree within 1E-14 rad.
                previousLambda = lambda;
                var sinSigma = Math.Sqrt(
                    Math.Pow(
                        Math.Cos(reducedLatitudeTwo) * Math.Sin(previousLambda), 2) 
                        + Math.Pow(
                            Math.Cos(reducedLatitudeOne) * Math.Sin(reducedLatitudeTwo) 
                            - Math.Sin(reducedLatitudeOne) 
                                * Math.Cos(reducedLatitudeTwo)
                                * Math.Cos(previousLambda), 2)
                                );
                var cosSigma = Math.Sin(reducedLatitudeOne) * Math.Sin(reducedLatitudeTwo) 
                    + Math.Cos(reducedLatitudeOne) 
                        * Math.Cos(reducedLatitudeTwo) 
                        * Math.Cos(previousLambda);
                sigma = Math.Atan2(sinSigma, cosSigma);
                alpha = Math.Asin(
                    Math.Cos(reducedLatitudeOne) 
                    * Math.Cos(reducedLatitudeTwo) 
                    * Math.Sin(previousLambda) / Math.Sin(sigma));
                cos2sigma = Math.Cos(sigma) 
                    - 2 
                    * Math.Sin(reducedLatitudeOne) 
                    * Math.Sin(reducedLatitudeTwo) 
                    / Math.Pow(Math.Cos(alpha), 2);
                var bigC = GetBigC(alpha);
                lambda = initialLongitudeToFinalLongitude 
                    + (1 - bigC) 
                    * flattening 
                    * Math.Sin(alpha) 
                        * (sigma + bigC * Math.Sin(sigma)
                            * (cos2sigma + bigC * Math.Cos(sigma)
                            * (-1 + 2 * Math.Pow(cos2sigma, 2))));
            }

            var uSquared = GetUSquared(alpha);
            var bigA = GetBigA(uSquared);
            var bigB = GetBigB(uSquared);
            var deltaSigma = GetDeltaSigma(sigma, cos2sigma, bigB);
            // With lambda settled, the converged alpha, sigma and cos2sigma feed the series terms,
            // and the distance is b·A·(σ − Δσ).
            var distance = semiMinorAxis * bigA * (sigma - deltaSigma);
            // Forward azimuth at the start point, from the final lambda, in radians from −π to π
            // before normalizing.
            var bearing = Math.Atan2(Math.Cos(reducedLatitudeTwo) * Math.Sin(lambda),
                Math.Cos(reducedLatitudeOne) * Math.Sin(reducedLatitudeTwo) - Math.Sin(reducedLatitudeOne) * Math.Cos(reducedLatitudeTwo) * Math.Cos(lambda));
            // The distance stays in metres; the bearing comes back in degrees from 0 to 360, so
            // −π/2 becomes 270.
            return (distance, NormalizeBearing(bearing));
        }

        /// <summary>
        /// Calculates the destination of a bore at a certain distance and bearing from the starting location
        /// using Vincenty's direct formula.
        /// </summary>
        public (Double latitude, Double longitude) VincentyFormula(Location location, Double bearing, Double distance)
        {
            // Latitude, longitude and bearing arrive in degrees; the distance is in metres, like
            // semiMajorAxis.
            var initialLat = location.Latitude.ToRadians();
            var initialLon = location.Longitude.ToRadians();
            var bearingRad = bearing.ToRadians();
            var reducedLat = GetReducedLatitude(initialLat);
            // Angular distance on the auxiliary sphere from the equator to the start point,
            // measured along the bearing.
            var intermediateBearing = Math.Atan2(Math.Tan(reducedLat), Math.Cos(bearingRad));
            // Alpha is the azimuth where the geodesic crosses the equator; it fixes u², A and B
            // for the whole solve, so they are computed outside the loop.
            var alpha = Math.Asin(Math.Cos(reducedLat) * Math.Sin(bearingRad));
            var uSquared = GetUSquared(alpha);
            var bigA = GetBigA(uSquared);
            var bigB = GetBigB(uSquared);
            // First guess of the angular distance, the spherical answer s/(b·A), before the ΔΣ
            // correction is added.
            var delta = distance / (semiMinorAxis * bigA);
            var prevDelta = Double.PositiveInfinity;
            Double cos2sigma = 0;

            while (Math.Abs(delta - prevDelta) > 1E-14)
            {
                // Each pass uses the last angular distance to get the midpoint term and ΔΣ, then
                // adds ΔΣ to the first guess; the loop stops when the angle changes by no more
                // than 1E-14 rad. cos2sigma keeps its last value for the longitude step below.
                prevDelta = delta;
                cos2sigma = Math.Cos(2 * intermediateBearing + prevDelta);
                var bigDelta = GetDeltaSigma(prevDelta, cos2sigma, bigB);
                delta = distance / (semiMinorAxis * bigA) + bigDelta;
            }

            // Atan2 of the two terms gives the destination's geodetic latitude directly.
            var lat = Math.Atan2(Math.Sin(reducedLat) * Math.Cos(delta) + Math.Cos(reducedLat) * Math.Sin(delta) * Math.Cos(bearingRad),
                (1 - flattening) * Math.Sqrt(Math.Pow(Math.Sin(alpha), 2) + Math.Pow(Math.Sin(reducedLat) * Math.Sin(delta) - Math.Cos(reducedLat) * Math.Cos(delta) * Math.Cos(bearingRad), 2)));
            // Longitude difference on the auxiliary sphere, before the ellipsoid correction.
            var delta_longitude = Math.Atan2(Math.Sin(delta) * Math.Sin(bearingRad),
                Math.Cos(reducedLat) * Math.Cos(delta) - Math.Sin(reducedLat) * Math.Sin(delta) * Math.Cos(bearingRad));
            var bigC = GetBigC(alpha);
            // Converts the sphere's longitude difference to the ellipsoid's by subtracting the
            // C-weighted flattening term, the same term the inverse loop adds.
            var lambda = delta_longitude - (1 - bigC) * flattening * Math.Sin(alpha) * (delta + bigC * Math.Sin(delta) * (cos2sigma + bigC * Math.Cos(delta) * (-1 + 2 * Math.Pow(cos2sigma, 2))));
            var lon = initialLon + lambda;
            // Latitude is converted straight to degrees; longitude is first wrapped into −π..π, so
            // a start at 179° heading east can come back as about −179°.
            return (lat.ToDegrees(), NormalizeLongitude(lon).ToDegrees());
        }

        /// <summary>
        /// Reduced latitude U = atan((1 − f)·tan φ), the latitude on the auxiliary sphere that both
        /// formulas work on.
        /// </summary>
        private static Double GetReducedLatitude(Double lat)
        {
            return Math.Atan((1 - flattening) * Math.Tan(lat));
        }

        /// <summary>
        /// Normalizes bearing into the range 0 to 2 PI and converts it to degrees
        /// </summary>
        private static Double NormalizeBearing(Double bearing)
        {
            // Adds or subtracts whole turns until the angle is in 0..2π; an input of exactly 2π is
            // kept and returns 360.
            while (bearing < 0)
            {
                bearing += 2 * Math.PI;
            }

            while (bearing > 2*Math.PI)
            {
                bearing -= 2 * Math.PI;
            }

            return bearing.ToDegrees();
        }

        /// <summary>
        /// Wraps radians into −π..π by whole turns and, unlike NormalizeBearing, returns radians
        /// for the caller to convert.
        /// </summary>
        private static Double NormalizeLongitude(Double lon)
        {
            while (lon < -Math.PI)
            {
                lon += 2 * Math.PI;
            }

            while (lon > Math.PI)
            {
                lon -= 2 * Math.PI;
            }

            return lon;

        }

        /// <summary>
        /// u² = cos²α·(a² − b²)/b²; it is zero when alpha is ±90°.
        /// </summary>
        private static Double GetUSquared(Double alpha)
        {
            return Math.Pow(Math.Cos(alpha), 2) * ((Math.Pow(semiMajorAxis, 2) - Math.Pow(semiMinorAxis, 2)) / Math.Pow(semiMinorAxis, 2));
        }

        /// <summary>
        /// Vincenty's series in u² for the scale factor on b; with u² = 0 it gives A = 1.
        /// </summary>
        private static Double GetBigA(Double uSquared)
        {
            return 1 + uSquared / 16384 * (4096 + uSquared * (-768 + uSquared * (320 - 175 * uSquared)));
        }

        /// <summary>
        /// Series in u² for the ΔΣ correction; with u² = 0 it gives B = 0.
        /// </summary>
        private static Double GetBigB(Double uSquared)
        {
            return uSquared / 1024 * (256 + uSquared * (-128 + uSquared * (74 - 47 * uSquared)));
        }

        /// <summary>
        /// C weights the flattening correction between sphere and ellipsoid longitude; it is zero
        /// when cos α is zero.
        /// </summary>
        private static Double GetBigC(Double alpha)
        {
            return flattening / 16 * Math.Pow(Math.Cos(alpha), 2) * (4 + flattening * (4 - 3 * Math.Pow(Math.Cos(alpha), 2)));
        }

        /// <summary>
        /// ΔΣ is the gap between the sphere's and the ellipsoid's angular distance, computed from
        /// sigma, the midpoint term and B; it is zero when B is zero.
        /// </summary>
        private static Double GetDeltaSigma(Double sigma, Double cosSigmaMid, Double bigB)
        {
            return bigB * Math.Sin(sigma) * (cosSigmaMid + bigB / 4 * ((Math.Cos(sigma) * (-1 + 2 * Math.Pow(cosSigmaMid, 2)) - bigB / 6 * cosSigmaMid * (-3 + 4 * Math.Pow(Math.Sin(sigma), 2)) * (-3 + 4 * Math.Pow(cosSigmaMid, 2)))));
        }
    }
}
