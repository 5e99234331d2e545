/*
 * A contract for reporting a numeric progress value and status texts, finishing, and exposing a
 * cancel flag and settable event arguments.
 */
namespace KMLReduce.Types.Interface
{
    public interface IProgressContext
    {
        void UpdateProgress(double progress);
        void UpdateStatus(string status);
        void UpdateSubStatus(string status);
        void Finish();

        bool Cancelled { get; }
        GeneratingProgressEventArgs EventArgs { get; set; }
    }
}
