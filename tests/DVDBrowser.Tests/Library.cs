using System;
using System.IO;
using System.Linq;
using DVDBrowser;
using DVDBrowser.Code;
using Microsoft.MediaCenter.Hosting;
using Microsoft.Win32;
using Xunit;

// The add-in keeps static state and shares TEMP and the registry: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DVDBrowser.Tests
{
    /// <summary>
    /// One test's world: a movie folder, a DVD info folder and TEMP under a new folder, the
    /// add-in's settings pointing at that info folder, and a stand-in host to launch on.
    /// </summary>
    public sealed class Library : IDisposable
    {
        public const string SettingsKey = @"Software\Sample Vendor\DVDBrowser";
        const string MovieFoldersKey = @"Software\Microsoft\Windows\CurrentVersion\Media Center\MediaFolders\Movie";

        public readonly string Root = Path.Combine(Path.GetTempPath(), "dvdbrowser-" + Guid.NewGuid().ToString("N"));
        public readonly AddInHost Host = new AddInHost();

        public Library()
        {
            Directory.CreateDirectory(Movies);
            Directory.CreateDirectory(Info);
            Directory.CreateDirectory(Temp);
            Environment.SetEnvironmentVariable("TEMP", Temp);
            Registry.CurrentUser.DeleteSubKeyTree(SettingsKey, false);
            Setting("FolderInfoLibrary", Info + "/");
        }

        public string Movies { get { return Path.Combine(Root, "movies"); } }
        public string Info { get { return Path.Combine(Root, "info"); } }
        public string Temp { get { return Path.Combine(Root, "temp"); } }
        public string Cache { get { return Path.Combine(Temp, "DVDBrowserData.dat"); } }

        public void Setting(string name, string value)
        {
            Registry.SetValue(@"HKEY_CURRENT_USER\" + SettingsKey, name, value);
        }

        /// <summary>A title folder under Movies with its dvdid file and its info file.</summary>
        public string AddTitle(string folder, string id, string title, string genre, string more = "")
        {
            string dir = Path.Combine(Movies, folder);
            Directory.CreateDirectory(dir);
            File.WriteAllText(Path.Combine(dir, "movie.dvdid.xml"), "<DVD><ID>" + id + "</ID></DVD>");
            File.WriteAllText(Path.Combine(Info, id + ".xml"),
                "<METADATA><dvdTitle>" + title + "</dvdTitle><genre>" + genre + "</genre>" + more + "</METADATA>");
            return dir;
        }

        public Applic Launch()
        {
            return global::Launch.Program.Start(Host, Movies);
        }

        public static Genre GenreNamed(Applic applic, string name)
        {
            return applic.ListGenre.Cast<Genre>().Single(g => g.GenreName == name);
        }

        public static string[] Counts(Applic applic)
        {
            return applic.ListGenre.Cast<Genre>().Select(g => g.GetDVDCount()).ToArray();
        }

        public static string[] Titles(Applic applic)
        {
            return applic.ListResult.Cast<Movie>().Select(m => m.Title).ToArray();
        }

        public void Dispose()
        {
            Registry.CurrentUser.DeleteSubKeyTree(SettingsKey, false);
            Registry.CurrentUser.DeleteSubKeyTree(MovieFoldersKey, false);
            Directory.Delete(Root, true);
        }
    }
}
