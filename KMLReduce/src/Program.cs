/*
 * Runs one reduction from the command line. The saved Option supplies tolerance and minimum, and
 * values given as arguments replace them and are saved before the run. Ctrl+C becomes a cancel on
 * the ConsoleProgressContext, and any exception from ReduceKML is caught so that Finish can report
 * it. The exit code is 0 only when the run neither failed nor was cancelled.
 */
using System;
using System.Globalization;
using KMLReduce.Managers;
using KMLReduce.Types;
using KMLReduce.Types.Interface;

namespace KMLReduce
{
    /// <summary>
    /// Reduces the polygons of a KML file with the saved options, or with those given, which are
    /// then saved.
    /// </summary>
    public class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.Error.WriteLine("Usage: KMLReduce <input.kml> <output.kml> [tolerance] [minimumReducedPolygons]");
                return 1;
            }

            OptionManager optionManager = new OptionManager();
            Option option = optionManager.GetOption();
            Double tolerance = option.Tolerance;
            Int32 minimum = option.MinimumReducedPolygons;
            // Both numbers are read with the invariant culture, so "2.5" works under any locale;
            // with exactly three arguments the minimum keeps its saved value.
            if (args.Length > 2 && !Double.TryParse(args[2], NumberStyles.Float, CultureInfo.InvariantCulture, out tolerance))
            {
                Console.Error.WriteLine("The tolerance \"" + args[2] + "\" is not a number.");
                return 1;
            }

            if (args.Length > 3 && !Int32.TryParse(args[3], NumberStyles.Integer, CultureInfo.InvariantCulture, out minimum))
            {
                Console.Error.WriteLine("The minimum \"" + args[3] + "\" is not a whole number.");
                return 1;
            }

            // Saving waits until both arguments have parsed, so a bad minimum leaves the options
            // file as it was.
            if (args.Length > 2)
            {
                option.Tolerance = tolerance;
                option.MinimumReducedPolygons = minimum;
                optionManager.SetOption(option);
                optionManager.SaveChanges();
            }

            ConsoleProgressContext context = new ConsoleProgressContext();
            Console.CancelKeyPress += (sender, e) =>
            {
                // The process lives on, so the conversion can stop and write nothing.
                e.Cancel = true;
                context.Cancel();
            };

            Exception exception = null;
            try
            {
                KMLManager.ReduceKML(args[0], args[1], option.Tolerance, option.MinimumReducedPolygons, context);
            }
            catch (Exception ex)
            {
                exception = ex;
            }

            // Finish reads EventArgs without a null check, so it must be set first; Cancelled is
            // read after the run, so a Ctrl+C during it counts.
            context.EventArgs = new GeneratingProgressEventArgs { OpenPath = args[0], SavePath = args[1], Cancelled = context.Cancelled, Exception = exception };
            context.Finish();
            return exception == null && !context.Cancelled ? 0 : 1;
        }
    }
}
