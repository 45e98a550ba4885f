/*
 * Models movie genres for a browsing screen: each Genre holds a name, the movies filed under it,
 * up to three thumbnail images for its category tile, and an optional backdrop with a transparency
 * level. Genres builds the collection by splitting each movie's comma-separated genre text and can
 * put an "ALL" entry at the front. It also matches backdrop image files in a folder to genres by
 * file-name prefix and fills the tile thumbnails. The same Movie object can sit in several genres,
 * so its CatDraw flag, once set while one genre picks thumbnails, steers the choice in every other
 * genre.
 */
using System;

namespace DVDBrowser.Code
{
    using System.Collections.Generic;    
    using System.IO;
    using ALibrary.Code;
    using Microsoft.MediaCenter.UI;
    [System.Serializable()]
    public class Genre: IComparable
    {
        private string _GenreName = "";
        private Movies _ListMovies = new Movies();       
        /// <summary>
        /// The image fields are NonSerialized, so they are null after deserialization. The Assign
        /// methods rebuild them on demand, creating an image only when the field is null.
        /// </summary>
        [NonSerialized()] private Image _dvdfile1;
        [NonSerialized()] private Image _dvdfile2;
        [NonSerialized()] private Image _dvdfile3;
        [NonSerialized()] private bool _pictureAssigned;
        private float _BackdropAlpha;
        private string _BackdropFileName = "";
        [NonSerialized()] private Image _ImgBackdrop;         

        #region properties

        public string GenreName
        {
            get { return this._GenreName; }
            set { this._GenreName = value; }
        }

        public Image dvdfile1
        {
            get { return this._dvdfile1; }
            set { this._dvdfile1 = value; }
        }

        public Image dvdfile2
        {
            get { return this._dvdfile2; }
            set { this._dvdfile2 = value; }
        }


        public Image dvdfile3
        {
            get { return this._dvdfile3; }
            set { this._dvdfile3 = value; }
        }

        public int DvdCount
        {
            get { return this._ListMovies.Count; }            
        }

        public Movies ListMovies
        {
            get { return this._ListMovies; }
            set { this._ListMovies = value; }
        }

        public bool PictureAssigned
        {
            get { return this._pictureAssigned; }
            set { this._pictureAssigned = value; }
        }

        public string BackdropFileName
        {
            get { return this._BackdropFileName; }
            set { this._BackdropFileName = value; }
        }

        public float BackdropAlpha
        {
            get { return this._BackdropAlpha; }
            set { this._BackdropAlpha = value; }
        }

        public bool IsBackdrop
        {
            // The non-short-circuit & does no harm here, because comparing a null string with !=
            // does not throw. A null or an empty file name both give false.
            get { return (this._BackdropFileName != "") & (this._BackdropFileName != null); }
        }

        public Image ImgBackdrop
        {
            get { return this._ImgBackdrop; }
            set { this._ImgBackdrop = value; }
        }

        #endregion

        #region methodes
        public string GetDVDCount()
        {
            return this.GenreName  + " (" + this.DvdCount.ToString() + ")";

        }
        #endregion
        /// <summary>
        /// Orders genres by name using a culture-sensitive comparison. The argument must be a
        /// Genre, since the cast throws for other types.
        /// </summary>
        int IComparable.CompareTo(object obj)
        {
           Genre rhs = (Genre)obj;
           return String.Compare(this.GenreName, rhs.GenreName);   
        }

        /// <summary>
        /// Fills only movies whose image is still null, so a repeated call keeps existing images.
        /// Each image is the folder.jpg inside the movie's folder.
        /// </summary>
        public void AssignMoviePicture()
        {
            foreach (Movie aMovie in this.ListMovies)
            {                
                if (aMovie.Imagedvd == null)
                {
                    aMovie.Imagedvd = new Microsoft.MediaCenter.UI.Image("file://" + aMovie.folder + "\\folder.jpg");
                }

            }
            
            this.PictureAssigned = true;
        }

        public void AssignBackdrop()
        {
            if (this.IsBackdrop)
            {
                if (this.ImgBackdrop == null)
                {
                    this.ImgBackdrop = new Microsoft.MediaCenter.UI.Image("file://" + this.BackdropFileName);                    
                }
            }
        }
        
        /// <summary>
        /// Fills each empty thumbnail slot, the first at 120x171 and the other two at 60x85. With
        /// VerCatDraw true, a slot takes the first movie not yet drawn on any tile, so the three
        /// slots get different movies. With VerCatDraw false, the test ignores the movie, so every
        /// slot whose movie-count threshold is met takes the list's first movie. Returns true while
        /// any slot is still empty.
        /// </summary>
        public bool AssignerCategoryPicture(bool VerCatDraw)
        {
            
            bool retval = false;

            if (this.dvdfile1 == null)
            {
                foreach (Movie aMovie in this.ListMovies)
                {
                if ((!VerCatDraw && DvdCount >= 1) || (VerCatDraw && !aMovie.CatDraw))
                    {
                        this.dvdfile1 = new Microsoft.MediaCenter.UI.Image("file://" + aMovie.folder + "\\folder.jpg", new ImageRequirements(new Size(120, 171)));
                        aMovie.CatDraw = true;
                        break;
                    }
                }
            }

            if (this.dvdfile2 == null)
            {
                foreach (Movie aMovie in this.ListMovies)
                {
                    if ((!VerCatDraw && DvdCount >= 2) || (VerCatDraw && !aMovie.CatDraw))
                    {
                        this.dvdfile2 = new Microsoft.MediaCenter.UI.Image("file://" + aMovie.folder + "\\folder.jpg", new ImageRequirements(new Size(60, 85)));
                        aMovie.CatDraw = true;
                        break;
                    }
                }
            }

            if (this.dvdfile3 == null)
            {
                foreach (Movie aMovie in this.ListMovies)
                {
                    if ((!VerCatDraw && DvdCount >= 3) || (VerCatDraw && !aMovie.CatDraw))
                    {
                        this.dvdfile3 = new Microsoft.MediaCenter.UI.Image("file://" + aMovie.folder + "\\folder.jpg", new ImageRequirements(new Size(60, 85)));
                        aMovie.CatDraw = true;
                        break;
                    }
                }
            }
            if ((this.dvdfile1 == null) || (this.dvdfile2 == null) || (this.dvdfile3 == null))
            {
                retval = true;
            }
            
                                
            return retval;
        }
    }

    [System.Serializable()]
    public class Genres : List<Genre>
    {
        #region methode
        /// <summary>
        /// A separate list exposed through the Genre property. The methods of this class work on
        /// the base list through this, not on this field.
        /// </summary>
        private List<Genre> _Genres;

        public Genres()
        {
            this._Genres = new List<Genre>();
        }

        public List<Genre> Genre
        {
            get { return this._Genres; }
            set { this._Genres = value; }
        }
            
        
        public void AjoutGenreAll(Movies ListMovies)
        {
            Genre Item = new Genre();
            Item.GenreName = "ALL";
            Item.dvdfile1 = null;
            Item.dvdfile2 = null;
            Item.dvdfile3 = null;
            Item.ListMovies = ListMovies ;
            // Inserted at index 0 so that ALL comes first. It shares the caller's Movies instance
            // rather than a copy, so later changes to that list show here.
            this.Insert(0,Item);
        }

        
        public Genre AjoutGenre(string aTitle, Movies ListMovies)
        {
            Genre Item = new Genre();
            Item.GenreName = aTitle;
            Item.dvdfile1 = null;
            Item.dvdfile2 = null;
            Item.dvdfile3 = null;
            Item.ListMovies = ListMovies;
            Item.AssignBackdrop();

            this.Insert(0, Item);
            return Item;
        }

        public void SetPictureAssigned(bool avalue)
        {
            foreach (Genre aGenre in this)
            {                
                aGenre.PictureAssigned = avalue;
            }
        }

        /// <summary>
        /// Runs the strict pass first so that tiles prefer movies not shown elsewhere, and runs the
        /// loose pass only when a slot stays empty. For example, a genre of two movies that are
        /// both drawn elsewhere gets nothing in the first pass, then slots one and two from its
        /// first movie; slot three stays empty.
        /// </summary>
        public void AssignerAllCategoryPicture()
        {
            foreach (Genre aGenre in this)
            {
                if (aGenre.AssignerCategoryPicture(true))
                {
                    aGenre.AssignerCategoryPicture(false);
                }                
                
            }

        }

        /// <summary>
        /// Drops the first ALen characters and an optional underscore, then reads the rest as a
        /// percentage, so "ACTION_40" with ALen 6 gives 0.4. Text that does not parse gives 0. ALen
        /// must not exceed the string's length, because the Substring call sits outside the try.
        /// </summary>
        public float GetBackdropAlpha(string aAlpha,int ALen)
        {
            double retval = 0;

            aAlpha = aAlpha.Substring(ALen);
            if (aAlpha.StartsWith("_"))
            {
                aAlpha = aAlpha.Substring(1);
            }

            try
            {
                retval = Convert.ToDouble(aAlpha);
                retval = retval / 100;
            }
            catch (Exception)
            {
                retval = 0;
            }


            return (float)retval;
        }

        /// <summary>
        /// Looks only at the folder's top level; a missing folder leaves every genre unchanged.
        /// </summary>
        public void ScanBackdrop(string AFolder,Applic aApplic)
        {
            
            DirectoryInfo topdir = new DirectoryInfo(AFolder);
            if (!topdir.Exists) return;            
                                    
            aApplic.TitleProcess = "Refreshing Library...Backdrop";
            FileInfo[] allFiles;
            string curfile = "";
            int ctrgenre = 0;
            bool isFound = false;                       

            allFiles = topdir.GetFiles("*.*", SearchOption.TopDirectoryOnly);
            foreach (FileInfo aFile in allFiles)
            {
                curfile = aFile.FullName;
                if (DetectMedia.IsImageFile(curfile))
                {
                    string fname = Path.GetFileNameWithoutExtension(curfile).ToUpper();
                    isFound = false;                    
                    ctrgenre = 0;
                    // The first genre in list order whose upper-cased name is a prefix of the file
                    // name wins. With genres DRAMA and then DRAMATIC, the file DRAMATIC.jpg goes
                    // to DRAMA.
                    while(ctrgenre < this.Count)
                    {

                        if (fname.StartsWith(this[ctrgenre].GenreName.ToUpper()))
                        {
                            isFound = true;
                            break;
                        }

                        ctrgenre++;
                    }

                    if (isFound)
                    {
                        Genre aGenre = this[ctrgenre];
                        aGenre.BackdropFileName = curfile;
                        aGenre.BackdropAlpha = 0.25F;
                        // An exact name match keeps the default 0.25; otherwise the suffix is
                        // parsed, so DRAMA_60 gives 0.6 and DRAMATIC gives 0. A later matching
                        // file overwrites an earlier one's settings.
                        if (fname != aGenre.GenreName.ToUpper())
                        {
                            aGenre.BackdropAlpha = GetBackdropAlpha(fname,aGenre.GenreName.Length);
                        }                                                
                    }
                }
            }
        }

        /// <summary>
        /// Uses an exact, case-sensitive match on the name and returns the first matching index, or
        /// -1 when there is none.
        /// </summary>
        public int FindGenreByName(string AGenreName)
        {
            int curfind = -1;
            for (int i = 0; i < this.Count; i++)
            {
                if (this[i].GenreName == AGenreName)
                {
                    curfind = i;
                    break;
                }
            }

            return curfind;
        }

        /// <summary>
        /// Adds the movie to every genre named in the comma-separated text, appending any genre
        /// that does not exist yet. Names are trimmed, so "Action, Drama" gives Action and Drama.
        /// An empty entry, such as after a trailing comma, creates a genre with an empty name, and
        /// a name listed twice adds the movie twice.
        /// </summary>
        public void Ajout(string strgenre, Movie movieitem)
        {
            string[] genre = strgenre.Split(',');

            int curfind;
            string curgenre;
            Genre curitem = null;

            foreach (string genrename in genre)
            {
                curgenre = genrename.Trim();
                curfind = FindGenreByName(curgenre);
                
                if (curfind == -1)
                {                    
                    curitem = new Genre();
                    curitem.GenreName = curgenre;                                        
                    curitem.dvdfile1 = null;
                    curitem.dvdfile2 = null;
                    curitem.dvdfile3 = null;
                    curitem.ListMovies.Add(movieitem);
                    this.Add(curitem);                    
                }
                else
                {
                    curitem = this[curfind];                    
                    curitem.ListMovies.Add(movieitem);                    
                }
            }
        }
        #endregion
    }
}
