/*
 * Writes a string to a text file, creating any missing directories and replacing an existing file;
 * WriteLine adds a line break after the text.
 */
using System.IO;

namespace ALibrary.Code
{
    public class FileUtil
    {
        public static void SaveStringToFile(string AString, string aFileName)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(aFileName)));            
            if (File.Exists(aFileName))
            {
                File.Delete(aFileName);
            }

            TextWriter writer = new StreamWriter(aFileName);
            writer.WriteLine(AString);

            writer.Close();
            writer.Dispose();
        }

    }
}
