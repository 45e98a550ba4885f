/*
 * Classifies a path by its extension, compared without regard to case against fixed upper-case
 * lists of media, image, shortcut and playlist types.
 */
using System;
using System.IO;

namespace ALibrary.Code
{
    public class DetectMedia
    {
        /// <summary>
        /// ".ASX" appears here and also in the playlist list, so such a path counts as both media
        /// and playlist.
        /// </summary>
        private static string[] mediaExtensions = { ".WAV", ".MID", ".MIDI", ".WMA", ".MP3", ".OGG", ".RMA", ".AVI", ".MP4", ".DIVX", ".WMV", ".MKV",".MPG", ".MP2", 
                                                    ".ASF",".MPEG",".ASX",".WTV",".TS"};
        private static string[] ImageExtensions = {".JPG", ".BMP", ".PNG", ".GIF", ".EMF", ".TIFF", ".WMF"};        
        private static string[] ShortcutExtensions = { ".LNK" };
        private static string[] PlayListExtensions = { ".ASX" };

        public static bool IsMediaFile(string path)
        {
            // GetExtension keeps the leading dot, which matches the list entries. A path without
            // an extension yields an empty string and is not matched.
            return -1 != Array.IndexOf(mediaExtensions, Path.GetExtension(path).ToUpperInvariant());
        }

        public static bool IsImageFile(string path)
        {
            return -1 != Array.IndexOf(ImageExtensions, Path.GetExtension(path).ToUpperInvariant());
        }

        public static bool IsShortcut(string path)
        {
            return -1 != Array.IndexOf(ShortcutExtensions, Path.GetExtension(path).ToUpperInvariant());
        }

        public static bool IsPlayList(string path)
        {
            return -1 != Array.IndexOf(PlayListExtensions, Path.GetExtension(path).ToUpperInvariant());
        }
    }
}
