using System;
using System.Collections.Generic;
using System.Linq;
using KMLReduce.Types;
using System.Diagnostics;

namespace KMLReduce.Managers
{
    /// <summary>
    /// This manager class deals with all Polygon reduction algorithms. 
    /// 
    /// Thanks to WIKIPEDIA for providing a easy to use description of the Douglas-Peucker 
    /// algorithm for polygonal reduction:
    /// 
    ///     http://en.wikipedia.org/wiki/Ramer-Douglas-Peucker_algorithm
    /// 
    /// </summary>
    public static class PolygonManager
    {
        /// <summary>
        /// Implementation of the Douglas Peucker Reduction. 
        /// 
        /// </summary>
        /// <param name="Points">The Points to reduce</param>
        /// <param name="Tolerance">The tolerance to be used in determining whether or not a point is all that relevant</param>
        /// <returns>A reduced list of MapPoint</returns>
        public static List<MapPoint> DouglasPeuckerReduction(List<MapPoint> Points, Double Tolerance)
        {
            // destroying output if it's something we're not handling.
            if (Points == null || Points.Count < 3)
                return Points;

            // Indices 0 and Count-1 are always kept, so a ring keeps its closing point.
            Int32 firstPoint = 0;
            Int32 lastPoint = Points.Count - 1;
            List<Int32> pointIndexsToKeep = new List<Int32>();

            //Add the first and last index to the keepers
            pointIndexsToKeep.Add(firstPoint);
            pointIndexsToKeep.Add(lastPoint);

            // find the last point - because we could be wrapping our polygon over again.
            while (lastPoint > firstPoint && Points[firstPoint].Equals(Points[lastPoint])) // in the event an operation wraps the kml image again to compensate for edge cases
            {
                // A closed ring repeats its first point at the end, and a segment from a point to
                // itself has no direction. The end index is therefore moved back to the last point
                // that differs from the start, and is kept below. It stops at the first point.
                --lastPoint;
            }

            if (!pointIndexsToKeep.Contains(lastPoint))
                pointIndexsToKeep.Add(lastPoint);

            //The first and the last point cannot be the same
            try
            {
                // pointIndexsToKeep collects indices in recursion order and is sorted afterwards
                // to restore ring order.
                DouglasPeuckerReduction(Points, firstPoint, lastPoint, Tolerance, ref pointIndexsToKeep);
            }
            catch (StackOverflowException) // Catch any stack overflow problems from the recursive algorithm :c/ - return untampered points.
            {
                // Raised by the depth guard below, not by the runtime, so it can be caught here.
                return Points; // it's easier for the user to deal with points that don't match tolerance but work, than a shutdown / crash of the application.
            }
            List<MapPoint> returnPoints = new List<MapPoint>();
            // Indices can appear twice only if the same split is chosen twice. That cannot happen,
            // since each split index lies strictly inside its range.
            pointIndexsToKeep.Sort();

            foreach (int index in pointIndexsToKeep)
            {
                returnPoints.Add(Points[index]);
            }

            return returnPoints;
        }

        /// <summary>
        /// The recursive heart of the Douglas-Peucker reduction algorithm
        /// </summary>
        /// <param name="Points">The Points to reduce</param>
        /// <param name="FirstPoint">The starting point index</param>
        /// <param name="LastPoint">The ending point index</param>
        /// <param name="Tolerance">The distance tolerance</param>
        /// <param name="PointIndexsToKeep">The list of saved point indeces.</param>
        private static void DouglasPeuckerReduction(List<MapPoint> Points, Int32 FirstPoint, Int32 LastPoint, Double Tolerance, ref List<Int32> PointIndexsToKeep)
        {
            // Splits the range at the point farthest from the line between its ends while that
            // distance exceeds the tolerance.
            Double MaxDistanceFromPerfectPolygon = 0.0;
            Int32 currentIndex = 0;

            // A real stack overflow cannot be caught in .NET, so depth is limited by counting
            // frames and throwing early.
            StackTrace st = new StackTrace();
            
            if (st.FrameCount > 2500) // you could change this number it it's too much or too little, make sure it's inside the max stack size though.
            {
                throw new StackOverflowException("Error generating reduced polygon for tolerance " + Tolerance + ". Storing original points instead.");
            }

            // The loop starts at FirstPoint, whose distance to its own segment is 0, so it can
            // never win.
            for (Int32 index = FirstPoint; index < LastPoint; index++)
            {
                Double Distance = GetDistance(Points[index], Points[FirstPoint], Points[LastPoint]);
                if (Distance > MaxDistanceFromPerfectPolygon)
                {
                    MaxDistanceFromPerfectPolygon = Distance;
                    currentIndex = index;
                }
            }

            //If max distance is greater than epsilon, recursively simplify
            if (MaxDistanceFromPerfectPolygon > Tolerance
                && currentIndex != 0) // don't want to lose original points in the event a point lays between
            {
                // The split index is kept and both halves are then simplified separately.
                PointIndexsToKeep.Add(currentIndex);
                DouglasPeuckerReduction(Points, FirstPoint, currentIndex, Tolerance, ref PointIndexsToKeep);
                DouglasPeuckerReduction(Points, currentIndex, LastPoint, Tolerance, ref PointIndexsToKeep);
            }
        }

        // utility method ot improve code quality.
        private static double toRadians(double val)
        {
            // For example 180 degrees gives pi.
            return (Math.PI * val) / 180.0; // conversion to radians
        }

        /// <summary>
        /// Gets the Cross Track Distance, This works pretty much like the hav*e*ral method where e is the haversin, but works for spatial distances
        /// 
        /// Source for this formula: an answer on http://stackoverflow.com/questions/1299567/how-to-calculate-distance-from-a-point-to-a-line-segment-on-a-sphere
        /// contains the link to this illuminating formula, as well as some methods to accomodate when the two points for the line mirror one another, using an xoz, xoz, rz rotation on the unit sphere.
        /// </summary>
        /// <param name="p">The point to be tested</param>
        /// <param name="a">The starting point of the line</param>
        /// <param name="b">The ending point of the line</param>
        /// <returns>The distance in meters</returns>
        private static double GetDistance(MapPoint p, MapPoint a, MapPoint b)
        {

            // the nlat, nlon, dlat, dlon, and plat methods are named after the terminology of their function as they're essentially
            // spherical latitudes / longitudes and a member of each geographic point set converted to fit in the spherical formula
            // for which I will provide a link above / in this paragraph - https://en.wikipedia.org/wiki/Great-circle_distance
            double nLat = toRadians(a.Latitude); // starter latitude
            double nLon = toRadians(a.Longitude); // starter longitude
            double dLat = toRadians(b.Latitude); // ending latitude
            double dLon = toRadians(b.Longitude); // ending longitude
            double pLat = toRadians(p.Latitude); // latitude of deviation point (within polygon) to be tested for greatest distance.
            double pLon = toRadians(p.Longitude); // longitude of that point.

            // calculate the trigonomiters before end - reduces system calls
            double sin_nLat = Math.Sin(nLat);
            double cos_nLat = Math.Cos(nLat);
            double sin_nLon = Math.Sin(nLon);
            double cos_nLon = Math.Cos(nLon);
            double sin_dLat = Math.Sin(dLat);
            double cos_dLat = Math.Cos(dLat);
            double sin_dLon = Math.Sin(dLon);
            double cos_dLon = Math.Cos(dLon);
            double sin_pLat = Math.Sin(pLat);
            double cos_pLat = Math.Cos(pLat);
            double sin_pLon = Math.Sin(pLon);
            double cos_pLon = Math.Cos(pLon);

            // find the cos of the spherical angle - this will be used to determine the form of the formula
            double cos_AngleToBeAccounted = sin_nLat * sin_dLat + cos_nLat * cos_dLat * (cos_nLon * cos_dLon + sin_nLon * sin_dLon);

            // find the remainder of 1 - the result squared for later usage.
            double denominator = 1 - cos_AngleToBeAccounted * cos_AngleToBeAccounted;
            // if the denominator is close to zero, the end and starting points are the same and we'll just return the spherical distance between the
            // compared point and the point that's identical - since they're the same.

            if (denominator < 1E-14)
            { // rounding leaves a few times 1E-16 for equal end points; 1E-14 catches those and only segments under about a metre.
                // we trust that the closest point is one of the test location.
                Double cos_PointDistance = sin_nLat * sin_pLat + cos_nLat * cos_pLat * (cos_nLon * cos_pLon + sin_nLon * sin_pLon);
                // 6371030 m is used as Earth's radius here and below, so the tolerance is in
                // metres.
                return Math.Acos(cos_PointDistance) * 6371030; // 6371030 = Radius of Earth in Meters
            }

            // use the nlat, nlon, dlat, dlon, and plat to calculate the numerator of the sine over cosine problem.
            // the result of the quotient forms a ratio to be multiplied by the radius of the sphere (in our formula)
            // basically, the error radius is the quotient of these two methods * the average sphere radius at the location specified.
            double numerator = sin_nLat * (cos_dLat * cos_pLat * cos_dLon * sin_pLon - cos_dLat * cos_pLat * sin_dLon * cos_pLon)
            + cos_nLat * cos_nLon * (cos_dLat * sin_pLat * sin_dLon - sin_dLat * cos_pLat * sin_pLon)
            + cos_nLat * sin_nLon * (sin_dLat * cos_pLat * cos_pLon - cos_dLat * sin_pLat * cos_dLon);

            Double absNumerator = Math.Abs(numerator) / Math.Sqrt(denominator); // line segment point distance
            // The distance is measured to the great circle, so a point beyond either end can score
            // less than its real distance to the segment.
            return 6371030 * Math.Asin(absNumerator);
        }

        /// <summary>
        /// Gets the distance in meters from Point to the line through Point1 and Point2.
        /// </summary>
        public static double PerpendicularDistance(MapPoint Point1, MapPoint Point2, MapPoint Point)
        {
            return GetDistance(Point, Point1, Point2);
        }

        /// <summary>
        /// Gets the distance between two locations (in Kilometers) using the Haversine formula. Code found on stackoverflow 
        /// http://stackoverflow.com/questions/120283/working-with-latitude-longitude-values-in-java
        /// </summary>
        public static Double DistanceBetweenLocations(Double Lat1, Double Long1, Double Lat2, Double Long2)
        {
            // 0.017453292519943295 is pi/180, for degrees to radians.
            Double convLat1 = Lat1 * 0.017453292519943295;
            Double convLong1 = Long1 * 0.017453292519943295;
            Double convLat2 = Lat2 * 0.017453292519943295;
            Double convLong2 = Long2 * 0.017453292519943295;
            Double dLon = convLong2 - convLong1;
            Double dLat = convLat2 - convLat1;
            Double a = Math.Pow(Math.Sin(dLat / 2.0), 2.0) + Math.Cos(convLat1) * Math.Cos(convLat2) * Math.Pow(Math.Sin(dLon / 2.0), 2.0);
            Double d = 2.0 * Math.Asin(Math.Sqrt(a));
            // Result in kilometres with a radius of 6376.5, which differs from the 6371030 m used
            // in GetDistance.
            return 6376.5 * d;
        }
    }
}
