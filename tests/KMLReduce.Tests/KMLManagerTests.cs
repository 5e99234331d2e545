/*
 * Runs KMLManager.ReduceKML and Program.Main end to end on files in fresh temporary folders. Kml
 * builds both the input and the expected output from one template, changing only the kml tag and
 * the coordinate lists, so each equality check also requires names, styles and other text to come
 * back unchanged. ProgramTests joins the Options collection because Main saves the shared options
 * file.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using KMLReduce.Managers;
using KMLReduce.Repository.Concrete;
using Xunit;

namespace KMLReduce.Tests
{
    public class KMLManagerTests
    {
        // A six-cornered ring with one point halfway along its first edge.
        internal const String Reducible = "-122,37,0 -121.995,37,0 -121.99,37,0 -121.98,37.01,0 -121.98,37.02,0 -121.99,37.03,0 -122,37.02,0 -122,37,0";
        /// <summary>
        /// Reducible with its second point dropped: that point lies on the straight edge between
        /// its neighbours, so at tolerance 10 it goes while every corner stays.
        /// </summary>
        internal const String Reduced = "-122,37,0 -121.99,37,0 -121.98,37.01,0 -121.98,37.02,0 -121.99,37.03,0 -122,37.02,0 -122,37,0";
        // A square with one point halfway along an edge: it would reduce to 5 points.
        internal const String Square = "-121.9,37,0 -121.89,37,0 -121.89,37.01,0 -121.895,37.01,0 -121.9,37.01,0 -121.9,37,0";

        /// <summary>
        /// Each ring becomes one Placemark whose Polygon has only an outer boundary; the style,
        /// name and styleUrl must survive as they are.
        /// </summary>
        internal static String Kml(String kmlTag, params String[] rings)
        {
            String text = "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n" + kmlTag + "\n<Document><Style id=\"s\"><PolyStyle><color>7f00ff00</color></PolyStyle></Style>\n";
            foreach (String ring in rings)
            {
                text += "<Placemark><name>Area</name><styleUrl>#s</styleUrl><Polygon><outerBoundaryIs><LinearRing><coordinates>" + ring + "</coordinates></LinearRing></outerBoundaryIs></Polygon></Placemark>\n";
            }

            return text + "</Document>\n</kml>\n";
        }

        /// <summary>
        /// A new GUID-named folder per call keeps runs apart, and the file is absent until
        /// something writes it, which the File.Exists checks rely on.
        /// </summary>
        internal static String TempPath(String name)
        {
            String folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(folder);
            return Path.Combine(folder, name);
        }

        [Fact]
        public void OldNamespaceIsReadOnTheSecondAttempt()
        {
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            String input = TempPath("in.kml");
            String output = TempPath("out.kml");
            // KmlFile.Load leaves Root null for this namespace, yet the test expects the file to
            // be reduced and the 2.1 tag kept.
            File.WriteAllText(input, Kml("<kml xmlns=\"http://earth.google.com/kml/2.1\">", Reducible));

            KMLManager.ReduceKML(input, output, 10, 0, new ConsoleProgressContext());

            Assert.Equal(Kml("<kml xmlns=\"http://earth.google.com/kml/2.1\">", Reduced), File.ReadAllText(output));
        }

        [Fact]
        public void OnlyThePolygonsOwnListIsSwappedWithPointDecimals()
        {
            // Under de-DE the decimal separator is a comma, yet the reduced polygon is expected
            // with points.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            String input = TempPath("in.kml");
            String output = TempPath("out.kml");
            // The LineString carries the same reducible list, but the expected output keeps it
            // whole, so only Polygon coordinates may be rewritten.
            String line = "<Placemark><LineString><coordinates>" + Reducible + "</coordinates></LineString></Placemark>\n</Document>";
            File.WriteAllText(input, Kml("<kml>", Reducible).Replace("</Document>", line));

            KMLManager.ReduceKML(input, output, 10, 0, new ConsoleProgressContext());

            Assert.Equal(Kml("<kml>", Reduced).Replace("</Document>", line), File.ReadAllText(output));
        }

        [Fact]
        public void TextThatIsNotKmlThrowsWithItsPreview()
        {
            String input = TempPath("in.kml");
            String output = TempPath("out.kml");
            File.WriteAllText(input, "just some notes");

            ArgumentException error = Assert.Throws<ArgumentException>(() => KMLManager.ReduceKML(input, output, 10, 0, new ConsoleProgressContext()));

            // The message must end with two newlines, and the inner exception must quote the
            // file's text.
            Assert.EndsWith("element.\n\n", error.Message);
            InvalidDataException inner = Assert.IsType<InvalidDataException>(error.InnerException);
            Assert.Contains("just some notes", inner.Message);
            Assert.False(File.Exists(output));
        }

        [Fact]
        public void CancelledRunWritesNothing()
        {
            String input = TempPath("in.kml");
            String output = TempPath("out.kml");
            File.WriteAllText(input, Kml("<kml xmlns=\"http://www.opengis.net/kml/2.2\">", Reducible));
            ConsoleProgressContext context = new ConsoleProgressContext();
            // Cancelling before the run starts must still leave no output file.
            context.Cancel();

            KMLManager.ReduceKML(input, output, 10, 0, context);

            Assert.False(File.Exists(output));
        }
    }

    [Collection("Options")]
    public class ProgramTests
    {
        [Fact]
        public void MainReducesWhatItCanAndSavesTheOptions()
        {
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            String input = KMLManagerTests.TempPath("in.kml");
            String output = KMLManagerTests.TempPath("out.kml");
            String kmlTag = "<kml xmlns=\"http://www.opengis.net/kml/2.2\">";
            File.WriteAllText(input, KMLManagerTests.Kml(kmlTag, KMLManagerTests.Reducible, KMLManagerTests.Square));

            // With tolerance 10 and minimum 6, Reducible reduces to 7 points and is written
            // reduced, while Square, whose reduction would have 5, is expected unchanged.
            Assert.Equal(0, Program.Main(new[] { input, output, "10", "6" }));

            Assert.Equal(KMLManagerTests.Kml(kmlTag, KMLManagerTests.Reduced, KMLManagerTests.Square), File.ReadAllText(output));
            Assert.Equal(6, new OptionRepository().GetAll().Single().MinimumReducedPolygons);
        }

        [Fact]
        public void BadArgumentsExitWithOneAndWriteNothing()
        {
            String input = KMLManagerTests.TempPath("in.kml");
            String output = KMLManagerTests.TempPath("out.kml");
            File.WriteAllText(input, KMLManagerTests.Kml("<kml>", KMLManagerTests.Reducible));

            Assert.Equal(1, Program.Main(new[] { input }));
            // "six" fails the whole-number parse, which returns 1 before the options are saved or
            // ReduceKML is called.
            Assert.Equal(1, Program.Main(new[] { input, output, "10", "six" }));
            Assert.False(File.Exists(output));
        }
    }
}
