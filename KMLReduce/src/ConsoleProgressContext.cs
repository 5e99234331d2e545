using System;
using KMLReduce.Types.Interface;

namespace KMLReduce
{
    /// <summary>
    /// Prints a conversion's progress and outcome to the console; Cancel() stops the conversion.
    /// </summary>
    public class ConsoleProgressContext : IProgressContext
    {
        private volatile bool cancelled;

        public bool Cancelled
        {
            get { return cancelled; }
        }

        public GeneratingProgressEventArgs EventArgs { get; set; }

        /// <summary>
        /// Asks the conversion to stop at its next check.
        /// </summary>
        public void Cancel()
        {
            cancelled = true;
        }

        public void UpdateProgress(double progress)
        {
            Console.WriteLine((progress * 100).ToString("0") + "%");
        }

        public void UpdateStatus(string status)
        {
            Console.WriteLine(status);
        }

        public void UpdateSubStatus(string status)
        {
            Console.WriteLine("  " + status);
        }

        /// <summary>
        /// Prints the outcome that EventArgs gives.
        /// </summary>
        public void Finish()
        {
            if (EventArgs.Exception != null)
            {
                Console.Error.WriteLine("Failed: " + EventArgs.Exception.Message);
                if (EventArgs.Exception.InnerException != null)
                {
                    Console.Error.WriteLine(EventArgs.Exception.InnerException.Message);
                }
            }
            else if (EventArgs.Cancelled)
            {
                Console.WriteLine("Cancelled, nothing written.");
            }
            else
            {
                Console.WriteLine("Saved to \"" + EventArgs.SavePath + "\".");
            }
        }
    }
}
