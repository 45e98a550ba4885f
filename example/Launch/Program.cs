// The start: does Windows Media Center's part in launching the add-in, and no more.
// Usage: mono Launch.exe MOVIEFOLDER [MOVIEFOLDER ...]
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using DVDBrowser;
using DVDBrowser.Code;
using Microsoft.MediaCenter.Hosting;
using Microsoft.MediaCenter.UI;
using Microsoft.Win32;

namespace Launch
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            Applic applic = Start(new AddInHost(), args);
            Console.WriteLine("Page: " + HistoryOrientedPageSession.Page);
            foreach (Genre genre in applic.ListGenre)
            {
                Console.WriteLine("  " + genre.GetDVDCount());
            }
            return 0;
        }

        /// <summary>
        /// Writes the movie folders where Media Center keeps them, launches the add-in on host and
        /// returns the Applic of the page shown once it is no longer busy.
        /// </summary>
        public static Applic Start(AddInHost host, params string[] movieFolders)
        {
            RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\Microsoft\Windows\CurrentVersion\Media Center\MediaFolders\Movie");
            key.SetValue("FolderCount", movieFolders.Length, RegistryValueKind.DWord);
            for (int i = 0; i < movieFolders.Length; i++)
            {
                key.SetValue("Folder" + i, Path.GetFullPath(movieFolders[i]));
            }
            key.Close();

            MyAddIn addIn = new MyAddIn();
            addIn.Initialize(new Dictionary<string, object>(), new Dictionary<string, object>());
            addIn.Launch(host);
            Applic applic = (Applic)HistoryOrientedPageSession.Properties["Applic"];
            WaitWhileBusy(applic);
            return applic;
        }

        /// <summary>Waits for the add-in's work, a minute at the most.</summary>
        public static void WaitWhileBusy(Applic applic)
        {
            for (int i = 0; applic.IsBusy && i < 1200; i++)
            {
                Thread.Sleep(50);
            }
        }
    }
}
