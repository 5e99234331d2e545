// Stand-in for the SharpKml library, which no registry here serves. It holds only the members
// that KMLManager calls, written from those calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace SharpKml.Dom
{
    /// <summary>
    /// An element of a KML document, holding its child elements in document order.
    /// </summary>
    public class Element
    {
        internal readonly List<Element> Children = new List<Element>();
    }

    /// <summary>
    /// A Polygon element.
    /// </summary>
    public class Polygon : Element
    {
        public OuterBoundary OuterBoundary
        {
            get { return Children.OfType<OuterBoundary>().FirstOrDefault(); }
        }
    }

    /// <summary>
    /// An outerBoundaryIs element.
    /// </summary>
    public class OuterBoundary : Element
    {
        public LinearRing LinearRing
        {
            get { return Children.OfType<LinearRing>().FirstOrDefault(); }
        }
    }

    /// <summary>
    /// A LinearRing element.
    /// </summary>
    public class LinearRing : Element
    {
        public CoordinateCollection Coordinates
        {
            get { return Children.OfType<CoordinateCollection>().FirstOrDefault(); }
        }
    }

    /// <summary>
    /// A coordinates element: white-space separated lon,lat[,alt] tuples.
    /// </summary>
    public class CoordinateCollection : Element, IEnumerable<Coordinate>
    {
        private readonly List<Coordinate> coordinates = new List<Coordinate>();

        internal CoordinateCollection(String text)
        {
            foreach (String tuple in text.Split((char[])null, StringSplitOptions.RemoveEmptyEntries))
            {
                String[] values = tuple.Split(',');
                Coordinate coordinate = new Coordinate();
                coordinate.Longitude = Double.Parse(values[0], CultureInfo.InvariantCulture);
                coordinate.Latitude = Double.Parse(values[1], CultureInfo.InvariantCulture);
                if (values.Length > 2)
                {
                    coordinate.Altitude = Double.Parse(values[2], CultureInfo.InvariantCulture);
                }

                coordinates.Add(coordinate);
            }
        }

        public IEnumerator<Coordinate> GetEnumerator()
        {
            return coordinates.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    /// <summary>
    /// One position of a coordinates element; Altitude is null where the tuple has none.
    /// </summary>
    public class Coordinate
    {
        public Double Latitude { get; set; }
        public Double Longitude { get; set; }
        public Double? Altitude { get; set; }
    }
}
