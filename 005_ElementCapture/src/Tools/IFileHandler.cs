/*
 * Contract that turns a file name into a local file path string.
 */
namespace ElementCapture.Tools
{
    public interface IFileHandler
    {
        string GetLocalFilePath(string filename);
    }
}
