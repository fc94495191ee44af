/*
 * Reads and writes whole text files at a path; reading turns I/O failures into null.
 */
using System.IO;

namespace SolneDex.Bubble.Level
{
    public static class FileIoUtility
    {
        /// <summary>The file's text, or null when it cannot be read.</summary>
        public static string ReadFileAsString(string path)
        {
            try
            {
                return File.ReadAllText(path);
            }
            catch (IOException)
            {
                // A missing file or directory is an IOException and gives null; access errors
                // still throw.
                return null;
            }
        }

        public static void SaveFile(string path, string text)
        {
            File.WriteAllText(path, text);
        }
    }
}
