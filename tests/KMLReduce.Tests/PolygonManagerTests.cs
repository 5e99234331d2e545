/*
 * Checks DouglasPeuckerReduction on hand-built MapPoint lists, given as latitude, longitude and
 * altitude, and checks both distance helpers. At tolerance 10, points about 1 m off a straight
 * line are expected to go and one 111 m off to stay. Kept points must be the original instances,
 * in their original order.
 */
using System;
using System.Collections.Generic;
using KMLReduce.Managers;
using KMLReduce.Types;
using Xunit;

namespace KMLReduce.Tests
{
    public class PolygonManagerTests
    {
        [Fact]
        public void ClosedRingReducesToItsCornersAndClosingPoint()
        {
            // An octagon with 10 points on each edge, starting at latitude 37, longitude -121.95.
            List<MapPoint> corners = new List<MapPoint>();
            for (int k = 0; k < 8; k++)
            {
                double angle = k * Math.PI / 4;
                corners.Add(new MapPoint(37 + 0.01 * Math.Sin(angle), -121.96 + 0.01 * Math.Cos(angle), 0));
            }

            List<MapPoint> ring = new List<MapPoint>();
            for (int k = 0; k < 8; k++)
            {
                MapPoint from = corners[k];
                MapPoint to = corners[(k + 1) % 8];
                for (int j = 0; j < 10; j++)
                {
                    ring.Add(new MapPoint(from.Latitude + (to.Latitude - from.Latitude) * j / 10,
                        from.Longitude + (to.Longitude - from.Longitude) * j / 10, 0));
                }
            }
            // Point 80 is a separate object equal to point 0 and closes the ring; the expected
            // result is corners ring[0], ring[10] to ring[70] plus this point, nine in all.
            ring.Add(new MapPoint(37, -121.95, 0));

            List<MapPoint> reduced = PolygonManager.DouglasPeuckerReduction(ring, 10);

            Assert.Equal(9, reduced.Count);
            for (int k = 0; k < 8; k++)
            {
                Assert.Same(ring[k * 10], reduced[k]);
            }
            Assert.Same(ring[80], reduced[8]);
        }

        [Fact]
        public void RingClosedByItsFirstPointKeepsItsLastCorner()
        {
            MapPoint start = new MapPoint(37, -122, 0);
            // Here the closing point is the same object as the first; point 1 lies on the edge
            // from point 0 to point 2 and is the only one expected to go.
            List<MapPoint> ring = new List<MapPoint> { start, new MapPoint(37, -121.995, 0), new MapPoint(37, -121.99, 0), new MapPoint(37.01, -121.99, 0), new MapPoint(37.01, -122, 0), start };

            Assert.Equal(new[] { ring[0], ring[2], ring[3], ring[4], ring[5] }, PolygonManager.DouglasPeuckerReduction(ring, 10));
        }

        [Fact]
        public void PointsWithinToleranceAreDroppedAndAFartherOneKept()
        {
            List<MapPoint> run = new List<MapPoint>();
            for (int i = 0; i <= 10; i++)
            {
                // Two straight runs that meet 111 m off the equator at point 4; odd points lie
                // about 1 m off them.
                run.Add(new MapPoint(Math.Min(i / 4.0, (10 - i) / 6.0) * 0.001 + (i % 2) * 0.00001, i * 0.001, 0));
            }

            // At i = 4 both runs give 0.001° of latitude, about 111 m; i = 3 sits at 0.00075° plus
            // the odd offset of 0.00001°, about 1 m off the first run.
            List<MapPoint> reduced = PolygonManager.DouglasPeuckerReduction(run, 10);

            Assert.Equal(new[] { run[0], run[4], run[10] }, reduced);
        }

        [Fact]
        public void FewerThanThreePointsComeBackUnchanged()
        {
            List<MapPoint> points = new List<MapPoint> { new MapPoint(0, 0, 0), new MapPoint(1, 1, 0) };

            // A list of fewer than three points comes back as the same instance, not a copy.
            Assert.Same(points, PolygonManager.DouglasPeuckerReduction(points, 10));
        }

        [Fact]
        public void DistancesAreInKilometresAndMetres()
        {
            // One degree along the equator gives 111.29 and a 0.001° offset gives 111.2, so the
            // first helper returns kilometres and the second metres.
            Assert.Equal(111.29, PolygonManager.DistanceBetweenLocations(0, 0, 1, 0), 2);
            Assert.Equal(111.2, PolygonManager.PerpendicularDistance(new MapPoint(0, 0, 0), new MapPoint(0, 1, 0), new MapPoint(0.001, 0.5, 0)), 1);
        }
    }
}
