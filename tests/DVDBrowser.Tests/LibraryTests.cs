/*
 * Checks how the library is built and browsed. The tests cover the cache in TEMP, Refresh,
 * backdrops per genre, the genre lists, the DVD page, cover browsing, playback and errors met
 * while scanning. Files are written before Launch or Refresh, since those are when the folders are
 * read. What the add-in did is then seen through the page session, Applic's properties, the calls
 * the host recorded and the error log under TEMP.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using DVDBrowser.Code;
using Microsoft.MediaCenter.UI;
using Xunit;
using Start = Launch.Program;

namespace DVDBrowser.Tests
{
    public class LibraryTests
    {
        [Fact]
        public void Cache_ALaterLaunchReadsItInsteadOfScanning()
        {
            using (Library library = new Library())
            {
                library.AddTitle("alien", "2", "Alien", "Horror");
                library.Launch();
                // This title is added after the first launch wrote the cache. A second launch that
                // still counts one title shows the library was read from the cache, not from the
                // folders.
                library.AddTitle("matrix", "1", "The Matrix", "Action");

                Assert.Equal(new[] { "ALL (1)", "Horror (1)" }, Library.Counts(library.Launch()));
            }
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void Cache_OfAnotherVersionOrBroken_IsRebuilt(bool broken)
        {
            using (Library library = new Library())
            {
                library.AddTitle("alien", "2", "Alien", "Horror");
                if (broken)
                {
                    // Text that does not deserialize as a cache counts as broken.
                    File.WriteAllText(library.Cache, "not a cache");
                }
                else
                {
                    // This cache is well formed but written by version 1.2.0, with one made-up
                    // title, Old, under ALL.
                    ObjectToSerialize old = new ObjectToSerialize();
                    old.Version = "1.2.0";
                    old._ListGenres.AjoutGenreAll(new Movies { new Movie { Title = "Old" } });
                    using (Stream stream = File.Create(library.Cache)) new BinaryFormatter().Serialize(stream, old);
                }

                // In both cases the launch disregards the file's content and scans the folders,
                // finding Alien alone, then rewrites the cache with version 1.3.0.
                Assert.Equal(new[] { "ALL (1)", "Horror (1)" }, Library.Counts(library.Launch()));
                using (Stream stream = File.OpenRead(library.Cache))
                {
                    Assert.Equal("1.3.0", ((ObjectToSerialize)new BinaryFormatter().Deserialize(stream)).Version);
                }
            }
        }

        [Fact]
        public void Refresh_RebuildsSoANewTitleShows()
        {
            using (Library library = new Library())
            {
                library.AddTitle("alien", "2", "Alien", "Horror");
                Applic applic = library.Launch();
                library.AddTitle("matrix", "1", "The Matrix", "Action");
                List<bool> busy = new List<bool>();
                // Records IsBusy at each change. The list is locked because changes may arrive
                // from the worker thread.
                applic.PropertyChanged += (sender, e) => { if (e.PropertyName == "IsBusy") lock (busy) busy.Add(applic.IsBusy); };

                applic.Refresh();
                Start.WaitWhileBusy(applic);

                // The first recorded change must switch IsBusy on. If Refresh never did,
                // WaitWhileBusy would return at once and the counts would not prove a rebuild.
                Assert.True(busy[0]);
                Assert.Equal(new[] { "ALL (2)", "Action (1)", "Horror (1)" }, Library.Counts(applic));
            }
        }

        /// <summary>
        /// Fills a backdrop folder with empty files of the given names and points BackdropFolder at
        /// it, with a trailing slash.
        /// </summary>
        static string Backdrops(Library library, params string[] names)
        {
            string folder = Path.Combine(library.Root, "backdrops");
            Directory.CreateDirectory(folder);
            foreach (string name in names) File.WriteAllText(Path.Combine(folder, name), "");
            library.Setting("BackdropFolder", folder + "/");
            return folder;
        }

        [Fact]
        public void Backdrops_GoToTheGenreTheyAreNamedAfterAndAllToTheMenu()
        {
            using (Library library = new Library())
            {
                library.AddTitle("alien", "2", "Alien", "Drama, Thriller");
                // DRAMA.jpg matches the genre Drama despite the different case and gives the
                // default alpha 0.25. The _40 suffix in THRILLER_40.jpg sets the alpha to 0.4.
                // ALL.jpg becomes the Menu's backdrop.
                Backdrops(library, "DRAMA.jpg", "THRILLER_40.jpg", "ALL.jpg", "notes.txt");

                Applic applic = library.Launch();

                Genre drama = Library.GenreNamed(applic, "Drama"), thriller = Library.GenreNamed(applic, "Thriller");
                Assert.EndsWith("/DRAMA.jpg", drama.BackdropFileName);
                Assert.Equal(0.25F, drama.BackdropAlpha);
                Assert.EndsWith("/THRILLER_40.jpg", thriller.BackdropFileName);
                Assert.Equal(0.4F, thriller.BackdropAlpha);
                Assert.True(applic.IsBackdrop);
                Assert.Equal(0.25F, applic.BackdropAlpha);
                Assert.EndsWith("/ALL.jpg", applic.ImgBackdrop.Source);
            }
        }

        [Fact]
        public void DisplayListMovie_OpensListdvdWithTheGenresTitles()
        {
            using (Library library = new Library())
            {
                library.AddTitle("matrix", "1", "The Matrix", "Drama");
                library.AddTitle("alien", "2", "Alien", "Drama");
                library.AddTitle("qp", "3", "A Quiet Place", "Horror");
                Applic applic = library.Launch();
                Genre drama = Library.GenreNamed(applic, "Drama"), all = Library.GenreNamed(applic, "ALL");
                // Opening ALL first is what assigns the genre pictures, so Drama has its picture
                // before its own list is opened.
                applic.DisplayListMovie(all, all.GenreName);
                Start.WaitWhileBusy(applic);
                Assert.True(drama.PictureAssigned);

                applic.DisplayListMovie(drama, drama.GenreName);
                Start.WaitWhileBusy(applic);

                Assert.Equal("resx://DVDBrowser/DVDBrowser.Resources/Listdvd", HistoryOrientedPageSession.Page);
                Assert.Same(drama, HistoryOrientedPageSession.Properties["Genre"]);
                // The list holds only Drama's two titles, sorted, although The Matrix was added
                // first.
                Assert.Equal(new[] { "Alien", "The Matrix" }, Library.Titles(applic));
                Assert.Equal("Drama (2)", applic.GenreName);
            }
        }

        [Fact]
        public void ShowMovie_OpensDVDWithItsSeenStateAndBackdrop()
        {
            using (Library library = new Library())
            {
                string alienFolder = library.AddTitle("alien", "2", "Alien", "Drama",
                    "<studio>Fox</studio><director>Ridley Scott</director><language>English</language>" +
                    "<leadPerformer>Sigourney Weaver, Tom Skerritt</leadPerformer><releaseDate>1979 01 01</releaseDate><duration>117</duration>");
                File.WriteAllText(Path.Combine(alienFolder, "backdrop.jpg"), "");
                library.AddTitle("matrix", "1", "The Matrix", "Drama");
                string backdrops = Backdrops(library, "DRAMA.jpg");
                // With a backdrop folder set, the seen list is read from that folder. It marks id
                // 2, Alien, as seen but not id 1, The Matrix.
                File.WriteAllText(Path.Combine(backdrops, "ListSeenMovies.dat"), "2\r\n");
                Applic applic = library.Launch();
                Genre drama = Library.GenreNamed(applic, "Drama");
                applic.DisplayListMovie(drama, drama.GenreName);
                Start.WaitWhileBusy(applic);
                Movie alien = drama.ListMovies[0], matrix = drama.ListMovies[1];

                applic.ShowMovie(alien);
                Assert.Equal("resx://DVDBrowser/DVDBrowser.Resources/DVD", HistoryOrientedPageSession.Page);
                Assert.Same(alien, HistoryOrientedPageSession.Properties["Movie"]);
                Assert.False(applic.MovieIsNew);
                // Only the year of the release date is kept, and the duration gains a min suffix.
                Assert.Equal("1979", alien.ReleaseDate);
                Assert.Equal("117 min", alien.Duration);
                // A backdrop.jpg in the title's own folder is used for that title.
                Assert.EndsWith("backdrop.jpg", alien.ImgBackdrop.Source);
                // Performers separated by a comma come out one per line. The line ends mix CR and
                // CRLF exactly as expected, and the title's folder closes the text.
                Assert.Equal("Studio : Fox\rDirector : Ridley Scott\r\nLanguage : English\r\nCast + Crew : \r------------- \r" +
                    "Sigourney Weaver\rTom Skerritt\r\r\n " + alien.folder + "\r\n ", alien.GetCastCrew());

                applic.ShowMovie(matrix);
                Assert.True(applic.MovieIsNew);
                // The Matrix has no backdrop of its own, so it takes the very image object its
                // genre holds.
                Assert.Same(drama.ImgBackdrop, matrix.ImgBackdrop);
            }
        }

        /// <summary>
        /// Saves a picture of that height under folder, and again under the name ImageBrowse
        /// opens: it joins folder and name with a backslash, which MONO_IOMAP maps for the
        /// add-in's file calls but not for System.Drawing, which opens that name as it is.
        /// </summary>
        static void Picture(string folder, string name, int height)
        {
            using (System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(4, height))
            {
                bitmap.Save(folder + "/" + name.Replace('\\', '/'));
                bitmap.Save(folder + "\\" + name);
            }
        }

        [Fact]
        public void ShowCover_BrowsesCoverFirstBackdropLastAndChangesSize()
        {
            using (Library library = new Library())
            {
                string folder = library.AddTitle("alien", "2", "Alien", "Drama");
                // Five pictures, one of them in a subfolder; the still is 800 pixels high and all
                // the others 20.
                Directory.CreateDirectory(Path.Combine(folder, "artwork"));
                Picture(folder, "folder.png", 20);
                Picture(folder, "cover.png", 20);
                Picture(folder, "still.png", 800);
                Picture(folder, "\\artwork\\art.png", 20);
                Picture(folder, "backdrop_40.png", 20);
                Applic applic = library.Launch();
                Movie alien = Library.GenreNamed(applic, "ALL").ListMovies[0];

                applic.ShowCover(alien);

                Assert.Equal("resx://DVDBrowser/DVDBrowser.Resources/Images", HistoryOrientedPageSession.Page);
                ImageBrowse browse = (ImageBrowse)HistoryOrientedPageSession.Properties["ImageBrowse"];
                // Four images are browsed, so folder.png is not among them. The cover comes first,
                // the backdrop last, and the subfolder picture keeps its relative name with
                // backslashes.
                Assert.Equal(4, browse.ListImages.Count);
                Assert.Equal("cover.png", browse.ListImages[0]);
                Assert.Contains("\\artwork\\art.png", browse.ListImages);
                Assert.Equal("backdrop_40.png", browse.ListImages[3]);
                // The _40 suffix of the backdrop's name sets the movie's alpha to 0.4.
                Assert.Equal(0.4F, alien.BackdropAlpha);
                Assert.Equal("file://" + folder + "\\cover.png", browse.Img.Source);
                // Previous from the first image wraps to the last, and Next from the last wraps
                // back to index 0.
                browse.Previous();
                Assert.Equal("file://" + folder + "\\backdrop_40.png", browse.Img.Source);
                browse.Next();
                Assert.Equal(0, browse.ListImagesIndex);

                Size[] sizes = new Size[3];
                for (int i = 0; i < 3; i++)
                {
                    // Each change reads MinSize: first 768 high with no width, then a size with a
                    // width, then 0 by 0.
                    browse.ChangeMode(true);
                    sizes[i] = browse.MinSize;
                }
                Assert.Equal(new Size(0, 768), sizes[0]);
                Assert.NotEqual(0, sizes[1].Width);
                Assert.Equal(new Size(0, 0), sizes[2]);

                // With the 800-high still shown, the next change gives the same size the second
                // change gave for the cover.
                browse.ListImagesIndex = browse.ListImages.IndexOf("still.png");
                browse.SetImg();
                browse.ChangeMode(true);
                Assert.Equal(sizes[1], browse.MinSize);
            }
        }

        [Fact]
        public void PlayMovie_PlaysADiscFolderAsDVDAndOtherwiseItsFirstMediaFile()
        {
            using (Library library = new Library())
            {
                string disc = library.AddTitle("alien", "2", "Alien", "Drama");
                // A VIDEO_TS folder holding VIDEO_TS.IFO makes this title a disc folder.
                Directory.CreateDirectory(Path.Combine(disc, "VIDEO_TS"));
                File.WriteAllText(Path.Combine(disc, "VIDEO_TS", "VIDEO_TS.IFO"), "");
                string film = library.AddTitle("Amélie", "3", "Amelie", "Drama");
                // The other title's folder holds a text file beside the film, and both its folder
                // and its file name carry an accent.
                File.WriteAllText(Path.Combine(film, "notes.txt"), "");
                File.WriteAllText(Path.Combine(film, "Amélie.mkv"), "");
                Applic applic = library.Launch();
                Movies all = Library.GenreNamed(applic, "ALL").ListMovies;

                applic.PlayMovie(all.Single(m => m.Title == "Alien"));
                applic.PlayMovie(all.Single(m => m.Title == "Amelie"));

                Assert.Equal(new[] {
                    "PlayMedia DvdVideo DVD://" + disc, "GoToFullScreen",
                    "PlayMedia Video " + Path.Combine(library.Movies, "Amelie") + "\\Amelie.mkv", "GoToFullScreen" },
                    library.Host.MediaCenterEnvironment.Calls);
            }
        }

        [Fact]
        public void ScanErrors_ADvdidWithoutIdIsReportedAndOtherFoldersStillLoad()
        {
            using (Library library = new Library())
            {
                // This folder is passed to Start ahead of Movies, and its dvdid file has no ID
                // element.
                string broken = Path.Combine(library.Root, "broken");
                Directory.CreateDirectory(broken);
                File.WriteAllText(Path.Combine(broken, "bad.dvdid.xml"), "<DVD></DVD>");
                library.AddTitle("alien", "2", "Alien", "Drama");

                Applic applic = Start.Start(library.Host, broken, library.Movies);

                Assert.Equal(new[] { "ALL (1)", "Drama (1)" }, Library.Counts(applic));
                // The error shows as exactly one host dialog, and the same text begins
                // DADError.txt under TEMP's DVDBrowser folder. Alien still loads from the next
                // folder.
                string dialog = Assert.Single(library.Host.MediaCenterEnvironment.Calls);
                Assert.StartsWith("Dialog [BDLError :6] ADError @ " + broken, dialog);
                Assert.StartsWith("ADError @ " + broken, File.ReadAllText(Path.Combine(library.Temp, "DVDBrowser", "DADError.txt")));
            }
        }

        [Fact]
        public void ScanErrors_ATitleWithoutItsInfoFileIsLoggedAndTheOthersStillLoad()
        {
            using (Library library = new Library())
            {
                string lost = library.AddTitle("lost", "9", "Lost", "Drama");
                // Without its info file, the title's dvdid points at no info, yet the scan goes on
                // to Alien.
                File.Delete(Path.Combine(library.Info, "9.xml"));
                library.AddTitle("alien", "2", "Alien", "Drama");

                Applic applic = library.Launch();
                Assert.Equal(new[] { "ALL (1)", "Drama (1)" }, Library.Counts(applic));
                string log = File.ReadAllText(Path.Combine(library.Temp, "DVDBrowser", "DADError.txt"));
                Assert.Contains("CurFile=" + Path.Combine(lost, "movie.dvdid.xml"), log);
                // The log names the failing dvdid file after CurFile= and calls it invalid.
                Assert.Contains("invalid dvdid", log);

                List<string> status = new List<string>();
                // TitleProcess changes as the rebuild goes. The lock covers changes that may come
                // from the worker thread, and one of them must name the failing dvdid file.
                applic.PropertyChanged += (sender, e) => { if (e.PropertyName == "TitleProcess") lock (status) status.Add(applic.TitleProcess); };
                applic.Refresh();
                Start.WaitWhileBusy(applic);
                Assert.Contains("Error with " + Path.Combine(lost, "movie.dvdid.xml"), status);
            }
        }
    }
}
