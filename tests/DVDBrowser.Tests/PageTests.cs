/*
 * Checks the embedded UI resources and how title keys are built. The first test reads each page
 * from the assembly's resources as UTF-8 bytes, requires well-formed XML, and checks every
 * bracketed model reference against the model types by reflection. The second passes titles to
 * Movie.RemoveDenominator and compares the keys it returns.
 */
using System;
using System.Linq;
using System.Resources;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using DVDBrowser.Code;
using Xunit;

namespace DVDBrowser.Tests
{
    public class PageTests
    {
        [Fact]
        public void Pages_AreXmlAndBindOnlyMembersThatExist()
        {
            Type[] models = { typeof(Applic), typeof(Movie), typeof(Genre), typeof(ImageBrowse) };
            ResourceManager resources = new ResourceManager("DVDBrowser.Resources", typeof(Applic).Assembly);
            string[] pages = { "Backdrop", "DVD", "Images", "ItemMenu", "Listdvd", "Menu", "Message", "Search", "Settings", "Styles", "Test", "WaitCursor" };
            foreach (string page in pages)
            {
                string markup = Encoding.UTF8.GetString((byte[])resources.GetObject(page));
                // LoadXml throws on malformed markup, and that exception is what fails the test.
                new XmlDocument().LoadXml(markup);
                foreach (Match member in Regex.Matches(markup, @"\[(Applic|Movie|Genre|ImageBrowse)\.(\w+)\]"))
                {
                    // Single cannot miss here, because the regex only captures these four type
                    // names.
                    Type model = models.Single(t => t.Name == member.Groups[1].Value);
                    // GetMember(string) searches only public members, so a reference to a private
                    // member fails.
                    Assert.True(model.GetMember(member.Groups[2].Value).Length > 0, page + " names " + member.Value);
                }
            }
            Assert.IsType<System.Drawing.Bitmap>(resources.GetObject("V3_Controls_Busy_Front"));
            Assert.Equal("New Dialog", resources.GetString("DialogCaption"));
        }

        [Theory]
        [InlineData("The Matrix", "MATRIX")]
        [InlineData("Le Mans", "MANS")]
        [InlineData("L'Avion", "AVION")]
        [InlineData("L' Avion", "AVION")]
        [InlineData("Alien", "ALIEN")]
        [InlineData("The", "THE")]
        public void RemoveDenominator_DropsALeadingArticle(string title, string key)
        {
            // A lone "The" stays as "THE", and "L' Avion" with a space still gives "AVION".
            Assert.Equal(key, new Movie().RemoveDenominator(title));
        }
    }
}
