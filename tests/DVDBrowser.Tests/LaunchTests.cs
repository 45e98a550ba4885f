/*
 * Launches on three titles and checks the first page the add-in shows: Menu, with Applic as its
 * property. The test also checks the genre list with ALL first and the rest sorted by name, the
 * titles in each genre, and the cache written to TEMP.
 */
using System.IO;
using System.Linq;
using DVDBrowser.Code;
using Microsoft.MediaCenter.UI;
using Xunit;

namespace DVDBrowser.Tests
{
    public class LaunchTests
    {
        [Fact]
        public void Launch_ShowsTheMenuWithGenresSortedAndWritesTheCache()
        {
            using (Library library = new Library())
            {
                library.AddTitle("qp", "3", "A Quiet Place", "Horror");
                library.AddTitle("matrix", "1", "The Matrix", "Action");
                // A genre text with a comma puts Alien in two genres, so Action and Horror each
                // count 2, while ALL counts 3.
                library.AddTitle("alien", "2", "Alien", "Horror, Action");

                Applic applic = library.Launch();

                Assert.Equal("resx://DVDBrowser/DVDBrowser.Resources/Menu", HistoryOrientedPageSession.Page);
                Assert.Same(applic, HistoryOrientedPageSession.Properties["Applic"]);
                Genre[] genres = applic.ListGenre.Cast<Genre>().ToArray();
                Assert.Equal(new[] { "ALL (3)", "Action (2)", "Horror (2)" }, Library.Counts(applic));
                // Titles sort as if a leading The or A were dropped: Alien, Matrix, Quiet Place.
                Assert.Equal(new[] { "Alien", "The Matrix", "A Quiet Place" }, genres[0].ListMovies.Select(m => m.Title));
                Assert.Equal(new[] { "Alien", "The Matrix" }, genres[1].ListMovies.Select(m => m.Title));
                Assert.Equal(new[] { "Alien", "A Quiet Place" }, genres[2].ListMovies.Select(m => m.Title));
                Assert.True(File.Exists(library.Cache));
            }
        }
    }
}
