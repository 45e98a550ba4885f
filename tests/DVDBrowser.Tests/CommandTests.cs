/*
 * Drives the commands a user reaches after a launch on a temporary library: search, the watch
 * list, marking a title new or seen, saving settings, the web site link and the message page. Each
 * test builds titles through Library, launches, and calls one Applic command. Where that command
 * runs in the background, the test waits with WaitWhileBusy. It then reads the page the session
 * shows, that page's properties, Applic's lists and the calls the host recorded.
 */
using System.IO;
using System.Linq;
using DVDBrowser.Code;
using Microsoft.MediaCenter.UI;
using Microsoft.Win32;
using Xunit;
using Start = Launch.Program;

namespace DVDBrowser.Tests
{
    /// <summary>The commands of the Menu and DVD pages, after a launch.</summary>
    public class CommandTests
    {
        /// <summary>
        /// Every page address is this prefix followed by the page name, as in Search or Listdvd.
        /// </summary>
        const string Page = "resx://DVDBrowser/DVDBrowser.Resources/";

        /// <summary>
        /// Title mode ignores case and looks at titles only, so ALIEN misses The Matrix even though
        /// its synopsis contains Alien. Actor mode also matches directors, so scott finds both
        /// films directed by Scott. Synopsis mode finds space in In space.
        /// </summary>
        [Theory]
        [InlineData("Title", "ALIEN", new[] { "Alien" })]
        [InlineData("Actor", "scott", new[] { "Alien", "Gladiator" })]
        [InlineData("Synopsis", "space", new[] { "Alien" })]
        public void Search_ByModeOpensListdvdWithTheMatchingTitles(string mode, string text, string[] titles)
        {
            using (Library library = new Library())
            {
                library.AddTitle("alien", "1", "Alien", "Horror",
                    "<leadPerformer>Sigourney Weaver</leadPerformer><director>Ridley Scott</director><synopsis>In space</synopsis>");
                library.AddTitle("gladiator", "2", "Gladiator", "Action", "<director>Ridley Scott</director>");
                library.AddTitle("matrix", "3", "The Matrix", "Action", "<synopsis>Alien machines</synopsis>");
                Applic applic = library.Launch();

                applic.GotoSearch();
                Assert.Equal(Page + "Search", HistoryOrientedPageSession.Page);
                // Search finishes in the background, so the page and its results are read only
                // after WaitWhileBusy.
                applic.Search(text, mode);
                Start.WaitWhileBusy(applic);

                Assert.Equal(Page + "Listdvd", HistoryOrientedPageSession.Page);
                Assert.Equal(titles, Library.Titles(applic));
                // The heading carries the number of results in brackets.
                Assert.Equal("Search result (" + titles.Length + ")", applic.GenreName);
            }
        }

        /// <summary>
        /// Opens the watch list and returns its titles. Each call also checks that the heading's
        /// count equals ListResult's size.
        /// </summary>
        static string[] WatchList(Applic applic)
        {
            applic.DisplayNew();
            Start.WaitWhileBusy(applic);
            Assert.Equal("Watch List (" + applic.ListResult.Count + ")", applic.GenreName);
            return Library.Titles(applic);
        }

        [Fact]
        public void DisplayNew_ListsTheTitlesNotSeenYet()
        {
            using (Library library = new Library())
            {
                library.AddTitle("alien", "1", "Alien", "Horror");
                Applic applic = library.Launch();

                // The first watch list marks every title present as seen. It is empty, and
                // ListSeenMovies.dat in TEMP then holds id 1 followed by an empty line.
                Assert.Empty(WatchList(applic));
                Assert.Equal(Page + "Listdvd", HistoryOrientedPageSession.Page);
                Assert.Equal(new[] { "1", "" }, File.ReadAllLines(Path.Combine(library.Temp, "ListSeenMovies.dat")));

                // The Matrix comes in only through Refresh, after the seen file was written, so it
                // is the one title the next watch list shows.
                library.AddTitle("matrix", "2", "The Matrix", "Action");
                applic.Refresh();
                Start.WaitWhileBusy(applic);
                Assert.Equal(new[] { "The Matrix" }, WatchList(applic));
            }
        }

        [Fact]
        public void PlusNewAndMinusNew_MarkATitleNewOrSeen()
        {
            using (Library library = new Library())
            {
                library.AddTitle("alien", "1", "Alien", "Horror");
                Applic applic = library.Launch();
                WatchList(applic);
                Movie alien = Library.GenreNamed(applic, "ALL").ListMovies[0];
                applic.ShowMovie(alien);
                // The watch list above recorded Alien as seen, so the DVD page shows it as not
                // new.
                Assert.False(applic.MovieIsNew);

                // PlusNew and MinusNew update MovieIsNew at once. Each is also checked through a
                // fresh watch list; after MinusNew, id 1 is back in the seen file.
                applic.PlusNew(alien);
                Assert.True(applic.MovieIsNew);
                Assert.Equal(new[] { "Alien" }, WatchList(applic));

                applic.MinusNew(alien);
                Assert.False(applic.MovieIsNew);
                Assert.Contains("1", File.ReadAllLines(Path.Combine(library.Temp, "ListSeenMovies.dat")));
                Assert.Empty(WatchList(applic));
            }
        }

        /// <summary>
        /// Reads one value from the add-in's settings key, or null when it is absent.
        /// </summary>
        static object Setting(string name)
        {
            return Registry.GetValue(@"HKEY_CURRENT_USER\" + Library.SettingsKey, name, null);
        }

        [Fact]
        public void SaveSettings_StoresTheThreeSettingsThatRefreshThenUses()
        {
            using (Library library = new Library())
            {
                // This title lies outside the movie folders. list.txt names its parent folder, its
                // dvdid gives id 7 and its info file sits in info2, so it loads only once Refresh
                // uses the saved FileLibrary and FolderInfoLibrary.
                string backdrops = Path.Combine(library.Root, "backdrops");
                string info = Path.Combine(library.Root, "info2");
                string more = Path.Combine(library.Root, "more", "alien");
                string list = Path.Combine(library.Root, "list.txt");
                Directory.CreateDirectory(info);
                Directory.CreateDirectory(more);
                File.WriteAllText(Path.Combine(more, "alien.dvdid.xml"), "<DVD><ID>7</ID></DVD>");
                File.WriteAllText(Path.Combine(info, "7.xml"), "<METADATA><dvdTitle>Alien</dvdTitle><genre>Horror</genre></METADATA>");
                File.WriteAllText(list, Path.GetDirectoryName(more) + "\n");
                Applic applic = library.Launch();

                applic.GoToSettings();
                Assert.Equal(Page + "Settings", HistoryOrientedPageSession.Page);
                // Before any save the result text is empty.
                Assert.Equal("", applic.SettingsResult);
                // The backdrop folder does not exist yet, so the save must create it.
                applic.SaveSettings(backdrops, list, info);

                Assert.Equal("Backdrop ok File for Library ok Folder Lib Info ok", applic.SettingsResult);
                Assert.True(Directory.Exists(backdrops));
                // Folder settings are stored with a trailing backslash; the library file is stored
                // as given.
                Assert.Equal(backdrops + "\\", Setting("BackdropFolder"));
                Assert.Equal(list, Setting("FileLibrary"));
                Assert.Equal(info + "\\", Setting("FolderInfoLibrary"));
                applic.Refresh();
                Start.WaitWhileBusy(applic);
                Assert.Equal(new[] { "ALL (1)", "Horror (1)" }, Library.Counts(applic));

                // An unreadable library file and a missing info folder are each rejected with
                // their own message. The last two checks show that neither failed save replaced
                // the values stored by the first save.
                applic.SaveSettings("", Path.Combine(library.Root, "none.txt"), "");
                Assert.Equal("Cannot read file for library " + Path.Combine(library.Root, "none.txt"), applic.SettingsResult);
                applic.SaveSettings("", "", Path.Combine(library.Root, "none"));
                Assert.StartsWith("Cannot read Folder for lib Info " + Path.Combine(library.Root, "none"), applic.SettingsResult);
                Assert.Equal(list, Setting("FileLibrary"));
                Assert.Equal(info + "\\", Setting("FolderInfoLibrary"));
            }
        }

        [Fact]
        public void GoToWebSite_AsksTheHostToNavigateToTheAddInsPage()
        {
            using (Library library = new Library())
            {
                // The only host call is a navigation to the add-in's page, so the recorded list
                // holds exactly that one line.
                library.Launch().GoToWebSite();

                Assert.Equal(new[] { "NavigateToPage ExtensibilityUrl http://dvdbrowser.example/" }, library.Host.MediaCenterEnvironment.Calls);
            }
        }

        [Fact]
        public void ShowMessage_OpensMessageWithTheText()
        {
            using (Library library = new Library())
            {
                library.AddTitle("alien", "1", "Alien", "Horror");
                Applic applic = library.Launch();
                Genre all = Library.GenreNamed(applic, "ALL");

                // The genre passes to the Message page as its Genre property, and the text is read
                // back through Applic.Message.
                applic.ShowMessage("Nothing found", all);

                Assert.Equal(Page + "Message", HistoryOrientedPageSession.Page);
                Assert.Same(all, HistoryOrientedPageSession.Properties["Genre"]);
                Assert.Equal("Nothing found", applic.Message);
            }
        }
    }
}
