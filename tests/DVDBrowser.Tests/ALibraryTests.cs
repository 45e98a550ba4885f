/*
 * Checks ALibrary's static helpers directly, with no launch: accent stripping, file size text,
 * base 36 and base 62 conversion, file classification by extension, and saving a string to a file.
 * Each test compares the helpers' results with fixed values. The size test pins the thread's
 * culture and the save test moves the working folder; both are put back in finally, so later tests
 * run with their usual settings.
 */
using System.Globalization;
using System.IO;
using System.Threading;
using ALibrary.Code;
using Xunit;

namespace DVDBrowser.Tests
{
    public class ALibraryTests
    {
        [Fact]
        public void RemoveDiacritics_KeepsTheBaseLetters()
        {
            Assert.Equal("Amelie a l'ecole", Conversion.RemoveDiacritics("Amélie à l'école"));
        }

        [Fact]
        public void GetFileSizeText_UsesTheLargestWholeUnit()
        {
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            // Under the invariant culture the decimal separator is a point, so the expected texts
            // hold whatever culture the machine runs in.
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            try
            {
                // 512 is half of 1024, so a size below one KB still shows in KB as 0.5. 1572864 is
                // 1.5 × 1024 × 1024, giving 1.5 MB. A whole number of GB still keeps one decimal:
                // 3.0.
                Assert.Equal("0.5 KB", Conversion.GetFileSizeText(512));
                Assert.Equal("1.5 MB", Conversion.GetFileSizeText(1572864));
                Assert.Equal("3.0 GB", Conversion.GetFileSizeText(3L * 1024 * 1024 * 1024));
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void Base36AndBase62_EncodeAndDecode()
        {
            // 71 is 1 × 36 + 35, and 35 is the last digit, z. Encoding writes lower case, while
            // decoding also accepts upper case.
            Assert.Equal("1z", Conversion.base36encode(71));
            Assert.Equal(71, Conversion.base36decode("1Z"));
            Assert.Equal("10", Conversion.base62encode(62));
            Assert.Equal(62, Conversion.base62decode("10"));
            Assert.Equal(123456789012L, Conversion.base36decode(Conversion.base36encode(123456789012L)));
            Assert.Equal(123456789012L, Conversion.base62decode(Conversion.base62encode(123456789012L)));
            // Zero encodes to an empty string rather than to a single digit.
            Assert.Equal("", Conversion.base62encode(0));
        }

        [Fact]
        public void DetectMedia_ClassifiesByExtension()
        {
            Assert.True(DetectMedia.IsMediaFile("/films/a.MKV"));
            Assert.False(DetectMedia.IsMediaFile("/films/a.txt"));
            // A name with no extension, such as a disc folder, is not a media file.
            Assert.False(DetectMedia.IsMediaFile("/films/VIDEO_TS"));
            Assert.True(DetectMedia.IsImageFile("cover.Jpg"));
            Assert.True(DetectMedia.IsShortcut("film.lnk"));
            Assert.True(DetectMedia.IsPlayList("list.asx"));
            // A playlist counts both as a playlist and as a media file.
            Assert.True(DetectMedia.IsMediaFile("list.asx"));
        }

        [Fact]
        public void SaveStringToFile_MakesTheFolderAndReplacesTheFile()
        {
            string folder = Path.Combine(Path.GetTempPath(), "alibrary-" + Path.GetRandomFileName());
            string file = Path.Combine(folder, "sub", "a.txt");

            // The sub folder does not exist yet, so this first save must create it.
            FileUtil.SaveStringToFile("first, longer text", file);
            // The shorter second text must replace the longer file outright; otherwise the tail of
            // the first text would remain.
            FileUtil.SaveStringToFile("second", file);

            // The saved text ends with a line end, CRLF or LF by platform, so the line ends are
            // normalised before comparing.
            Assert.Equal("second\n", File.ReadAllText(file).Replace("\r\n", "\n"));

            string workingFolder = Directory.GetCurrentDirectory();
            // A bare file name is saved relative to the working folder, so the working folder is
            // pointed at the test folder for this one call.
            Directory.SetCurrentDirectory(folder);
            try
            {
                FileUtil.SaveStringToFile("plain name", "b.txt");
            }
            finally
            {
                Directory.SetCurrentDirectory(workingFolder);
            }
            Assert.True(File.Exists(Path.Combine(folder, "b.txt")));
            Directory.Delete(folder, true);
        }
    }
}
