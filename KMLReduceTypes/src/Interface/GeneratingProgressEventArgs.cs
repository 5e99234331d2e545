/*
 * A plain record of open and save paths, a cancellation flag and an exception.
 */
namespace KMLReduce.Types.Interface
{
    public class GeneratingProgressEventArgs
    {
        public string OpenPath;
        public string SavePath;
        public bool Cancelled;
        public System.Exception Exception;
    }
}
