/*
 * Wraps a single file path, which is supplied once through the constructor.
 */
namespace KMLReduce.Types
{
    public class GeneratingProgressType
    {
        public string FilePath;
        public GeneratingProgressType(string filePath)
        {
            FilePath = filePath;
        }
    }
}
