// Stand-in for the SharpKml library, which no registry here serves. It holds only the members
// that KMLManager calls, written from those calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Linq;
using SharpKml.Dom;

namespace SharpKml.Engine
{
    /// <summary>
    /// A KML document read with System.Xml.
    /// </summary>
    public class KmlFile
    {
        private static readonly XNamespace Kml22 = "http://www.opengis.net/kml/2.2";

        /// <summary>
        /// The kml element, or null when the text is not well-formed XML or its root is not a kml
        /// element in the KML 2.2 namespace or in no namespace.
        /// </summary>
        public Element Root { get; private set; }

        public static KmlFile Load(String path)
        {
            using (FileStream stream = File.OpenRead(path))
            {
                return Load(stream);
            }
        }

        public static KmlFile Load(Stream stream)
        {
            KmlFile file = new KmlFile();
            XElement root;
            try
            {
                root = XDocument.Load(stream).Root;
            }
            catch (XmlException)
            {
                return file;
            }

            XNamespace ns = root.Name.Namespace;
            if (root.Name.LocalName == "kml" && (ns == Kml22 || ns == XNamespace.None))
            {
                file.Root = Read(root, ns);
            }

            return file;
        }

        /// <summary>
        /// Builds the element and its children; only names in the document's namespace are known.
        /// </summary>
        private static Element Read(XElement xml, XNamespace ns)
        {
            Element element;
            switch (xml.Name.Namespace == ns ? xml.Name.LocalName : null)
            {
                case "Polygon":
                    element = new Polygon();
                    break;
                case "outerBoundaryIs":
                    element = new OuterBoundary();
                    break;
                case "LinearRing":
                    element = new LinearRing();
                    break;
                case "coordinates":
                    element = new CoordinateCollection(xml.Value);
                    break;
                default:
                    element = new Element();
                    break;
            }

            foreach (XElement child in xml.Elements())
            {
                element.Children.Add(Read(child, ns));
            }

            return element;
        }
    }

    public static class ElementExtensions
    {
        /// <summary>
        /// The element and all its descendants, in document order.
        /// </summary>
        public static IEnumerable<Element> Flatten(this Element element)
        {
            yield return element;
            foreach (Element child in element.Children)
            {
                foreach (Element descendant in child.Flatten())
                {
                    yield return descendant;
                }
            }
        }
    }
}
