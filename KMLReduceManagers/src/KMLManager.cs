using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Globalization;
using KMLReduce.Repository.Concrete;
using System.Xml.XPath;
using SharpKml.Dom;
using SharpKml.Engine;
using KMLReduce.Repository.Core;
using KMLReduce.Types;
using KMLReduce.Repository.Interface;
using KMLReduce.Types.Interface;

namespace KMLReduce.Managers
{
    /// <summary>
    /// Reads a map markup file, simplifies the outer boundary of every polygon and writes the whole
    /// text back out with only the coordinate lists swapped. The file text is edited as a string
    /// rather than re-serialised, so everything other than those coordinate lists is written back
    /// as it was read.
    /// </summary>
    public static class KMLManager
    {
        /// <summary>
        /// Shared by every caller, so only one reduction runs at a time across all threads.
        /// </summary>
        private static Object syncObject = new object(); // used to lock to ensure that simultaneous worker threads do not override each other.
        public static void ReduceKML(String filePath, String savePath, Double tolerance, int minimumReducedPolygons, IProgressContext progressContext)
        {
            lock (syncObject)
            {
                progressContext.UpdateStatus("Initializing Progress... 0 of ? polygons found.");
                progressContext.UpdateSubStatus(@"Loading """ + filePath); // notifies the user that the tool is loading the file
                // Load can leave Root null without throwing, which is why Root is tested before
                // use.
                KmlFile file = KmlFile.Load(filePath); // loads the original input file.

                progressContext.UpdateSubStatus("Finding Polygons in input file.");
                // read the raw file contents
                String fileContents = File.ReadAllText(filePath);

                if (file.Root == null) // KMLFile.Load failed to load the kml, lets pull out the tags and load it ourselves...
                {
                    // Second attempt with the opening kml tag stripped of its attributes.
                    file = loadKMLFile(file, fileContents);
                }

                if (file.Root == null)
                {
                    // The raw text is attached to the exception so the user can see what was read,
                    // capped at 10000 characters.
                    String preview = fileContents;
                    if (preview != null) // truncate the preview if it's needed.
                    {
                        if (preview.Length > 10000)
                        {
                            preview = preview.Substring(0, 10000);
                        }

                        preview = "File contents: \n" + preview + "\nTruncated... ";
                    }

                    throw new ArgumentException(@"The file """ + filePath + "\" does not appear to contain any criticial information about the location of its root element.\n\n", new InvalidDataException(preview) );
                }

                progressContext.UpdateSubStatus("Preparing to Find Polygons...");
                // Polygons are counted first so progress can be shown as a fraction, for example 3
                // of 12 gives 0.25 after the fourth polygon starts.
                Int32 max = file.Root.Flatten().OfType<Polygon>().Count(); // gets the max count in the whole file
                Int32 cur = 0; // our current position in the search
                // This order must match the textual order used further down, because the text
                // search picks the polygon by its position alone.
                foreach (var poly in file.Root.Flatten().OfType<Polygon>())
                {
                    if (progressContext.Cancelled) // in the event the user chooses to cancel this long running operation, we'll handle this.
                    {
                        // Breaking here skips the save below, so a cancelled run writes nothing.
                        break;
                    }

                    // update the progress
                    progressContext.UpdateProgress(Convert.ToDouble(cur++) / Convert.ToDouble(max));
                    // cur has already been incremented, so it is the 1-based number of the polygon
                    // being handled and is matched against iter below.
                    progressContext.UpdateStatus("Found " + cur + " of " + max);

                    // create a list of points that we can reduce
                    List<MapPoint> points = new List<MapPoint>();
                    foreach (var point in poly.OuterBoundary.LinearRing.Coordinates)
                    {
                        // A missing altitude becomes 0 and is written back that way.
                        points.Add(new MapPoint(point.Latitude, point.Longitude, point.Altitude.GetValueOrDefault()));
                    }

                    progressContext.UpdateSubStatus("Reducing polygon points...");

                    // reduce the polygonal area
                    var reducedPoints = PolygonManager.DouglasPeuckerReduction(points, tolerance);

                    // in the event that we have a minumum set, and we've reduced below that minimum polygon vertexes
                    // use the original polygon.
                    if (reducedPoints.Count < minimumReducedPolygons)
                    {
                        // The minimum counts vertices, not polygons; with 0 the reduced result is
                        // always kept.
                        reducedPoints = points; // use the original points since we're making too dramatic of changes.
                    }

                    progressContext.UpdateStatus("Saving output file.");
                    progressContext.UpdateSubStatus("Generating the reduced KML data structures...");

                    // generate the replacement polygon
                    String replacementPolygon = string.Empty;
                    foreach (var point in reducedPoints)
                    {
                        if (progressContext.Cancelled) // in the event the user chooses to cancel this long running operation, we'll handle this.
                        {
                            // A partial list may be built here, but cancelling also skips the
                            // save, so it is never written.
                            break;
                        }

                        if (replacementPolygon.Length > 0)
                        {
                            replacementPolygon += " ";
                        }

                        // Markup coordinates are longitude, latitude, altitude, the reverse of
                        // MapPoint's order. Numbers are formatted with the invariant culture, since
                        // the comma separates them.
                        replacementPolygon += point.Longitude.ToString(CultureInfo.InvariantCulture) + "," + point.Latitude.ToString(CultureInfo.InvariantCulture) + "," + point.Altitude.ToString(CultureInfo.InvariantCulture);
                    }

                    // replace it within the input file's copy of the polygon
                    String fileLower = fileContents.ToLower();

                    // 1-based count of coordinate blocks found so far, so the cur-th block is the
                    // one replaced.
                    Int32 iter = 1;
                    for (int i = 0; i > -1; i++)
                    {
                        i = fileLower.IndexOf("<polygon", i); // first find a polygon tag
                        if (i > -1)
                        {
                            int end = fileLower.IndexOf("</polygon>", i); // make sure there's an end tag for that polygon.
                            if (end > -1)
                            {
                                i = fileLower.IndexOf("<outerboundaryis", i);
                                if (i > -1)
                                {
                                    i = fileLower.IndexOf("<linearring", i);
                                    if (i > -1)
                                    {
                                        i = fileLower.IndexOf("<coordinates>", i);
                                        // A coordinates tag past the polygon's end tag belongs to
                                        // a later element, so it is not counted for this polygon.
                                        if (i > -1 && i < end) // we have a polygon (in this section)
                                        {
                                            i = fileLower.IndexOf(">", i);
                                            if (i > -1)
                                            {
                                                ++i;
                                                // The coordinate text runs up to the next closing
                                                // tag.
                                                int fin = fileLower.IndexOf("</", i);
                                                if (fin > -1 && fin < end)
                                                {
                                                    if (iter++ == cur)
                                                    {
                                                        // Only this block is swapped, so the same text
                                                        // elsewhere in the file is left as it was.
                                                        fileContents = fileContents.Remove(i, fin - i).Insert(i, replacementPolygon);
                                                        break;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                
                // The output is written only when the whole run finished.
                if(!progressContext.Cancelled) //  assuming we haven't cancelled the operation, save the file.
                {
                    progressContext.UpdateStatus("Saving file \"" + savePath);
                    progressContext.UpdateSubStatus("Completely Saving the file...");
                    File.WriteAllText(savePath, fileContents);
                }
            }
        }

        /// <summary>
        /// Replaces the first kml tag, attributes included, with a bare one and parses the result
        /// from memory. If no such tag is found, the file passed in is returned unchanged.
        /// </summary>
        private static KmlFile loadKMLFile(KmlFile file, String fileContents)
        {
            // parse out kml namespaces
            String fileLower = fileContents.ToLower();
            int kmlTagStart = fileLower.IndexOf("<kml");
            if (kmlTagStart != -1)
            {
                int kmlTagEnd = fileLower.IndexOf(">", kmlTagStart);
                if (kmlTagEnd != -1)
                {
                    kmlTagEnd++;
                    string oldTag = fileContents.Substring(kmlTagStart, kmlTagEnd - kmlTagStart);
                    string newFile = fileContents.Replace(oldTag, "<kml>"); // updates the regular file in memory
                    using (var s = new MemoryStream()) // duplicate the updated file in memory
                    {
                        using (var sw = new StreamWriter(s))
                        {
                            sw.Write(newFile);
                            sw.Flush();
                            // Rewind so the parser reads from the start of what was just written.
                            s.Position = 0;
                            file = KmlFile.Load(s); // reload the kml file from the memory stream.
                        }
                    }
                }
            }

            return file;
        }
    }
}
