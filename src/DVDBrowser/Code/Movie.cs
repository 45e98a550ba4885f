/*
 * Builds the movie library from DVD metadata. Movies scans a folder for *dvdid.xml files, reads
 * each DVD ID and loads the matching XML from a DVD info cache folder. It turns that XML into a
 * Movie and adds it both to itself and to the genre collection. Each Movie keeps the cached
 * details as text, a sort title with a leading article removed, and the image files found in its
 * folder and artwork subfolder, one of which may serve as a backdrop. Scan failures are written to
 * text files under the TEMP folder and returned as message text.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Xml;
using ALibrary.Code;
using Microsoft.MediaCenter.UI;


namespace DVDBrowser.Code
{
    [System.Serializable()]
    public class Movie : IComparable
    {
        private string _folder = "";
        private string _id = "";
        private string _Title = "";
        private string _TitleSort = "";
        private string _Strgenre = "";
        /// <summary>
        /// The image fields are NonSerialized and come back null after deserialization;
        /// AssignBackdrop recreates the backdrop image when it is needed.
        /// </summary>
        [NonSerialized()] private Image _Imagedvd;
        private string _ReleaseDate = "";
        private string _Duration = "";
        private string _Studio = "";
        private string _LeadPerformer = "";
        private string _Director = "";
        private string _Language = "";
        private string _MPAARating = "";
        private string _Synopsis = "";
        private bool _IsBackdrop;
        private string _BackdropFileName = "";
        private bool _IsNew;
        [NonSerialized()] private Image _ImgBackdrop;
        private float _BackdropAlpha;
        /// <summary>
        /// Paths relative to the movie folder of the images found by GetListImages, with the cover
        /// first and the backdrop last.
        /// </summary>
        private List<string> _ListImages;
        /// <summary>
        /// Set once the movie's picture is used on a genre tile. Because one Movie can belong to
        /// several genres, the flag is shared between them.
        /// </summary>
        private bool _CatDraw;

        public Movie()
        {
            _ListImages = new List<string>();
        }

        #region properties
        public bool IsListImages
        {
            get { return this.ListImages.Count > 0; }
        }

        public string folder
        {
            get { return this._folder; }
            set { this._folder = value; }
        }

        
        public string id
        {
            get { return this._id; }
            set { this._id = value; }
        }

        
        public string Title
        {
            get { return this._Title; }
            set { this._Title = value; }
        }

        public string TitleSort
        {
            get { return this._TitleSort; }
            set { this._TitleSort = value; }
        }

        
        public string Strgenre
        {
            get { return this._Strgenre; }
            set { this._Strgenre = value; }
        }

        public Image Imagedvd
        {
            get { return this._Imagedvd; }
            set { this._Imagedvd = value; }
        }

        
        public string ReleaseDate
        {
            get { return this._ReleaseDate; }
            set { this._ReleaseDate = value; }
        }

        
        public string Duration
        {
            get { return this._Duration; }
            set { this._Duration = value; }
        }

        
        public string Studio
        {
            get { return this._Studio; }
            set { this._Studio = value; }
        }

        
        public string LeadPerformer
        {
            get { return this._LeadPerformer; }
            set { this._LeadPerformer = value; }
        }

        
        public string Director
        {
            get { return this._Director; }
            set { this._Director = value; }
        }

        
        public string Language
        {
            get { return this._Language; }
            set { this._Language = value; }
        }

        
        public string MPAARating
        {
            get { return this._MPAARating; }
            set { this._MPAARating = value; }
        }

        
        public string Synopsis
        {
            get { return this._Synopsis; }
            set { this._Synopsis = value; }
        }

        public bool CatDraw
        {
            get { return this._CatDraw; }
            set { this._CatDraw = value; }
        }

        public List<string> ListImages
        {
            get { return this._ListImages; }
            set { this._ListImages = value; }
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
            get { return this._IsBackdrop; }
            set { this._IsBackdrop = value; }
        }

        public Image ImgBackdrop
        {
            get { return this._ImgBackdrop; }
            set { this._ImgBackdrop = value; }
        }

        public bool IsNew
        {
            get { return this._IsNew; }
            set { this._IsNew = value; }
        }

    
        #endregion

        #region Method
        /// <summary>
        /// Looks the ID up line by line in ListSeenMovies.dat, which sits in BackdropFolder or,
        /// when that is empty, in the TEMP folder. The movie is new when the file is missing or no
        /// line equals the ID exactly. The result is also stored in IsNew.
        /// </summary>
        public bool CheckIsNew(string BackdropFolder)
        {
            string fname = "";
            _IsNew = true;

            if (BackdropFolder != "")
            {
                fname = BackdropFolder + @"\ListSeenMovies.dat";
            }
            else
            {
                fname = Environment.GetEnvironmentVariable("TEMP") + @"\ListSeenMovies.dat";
            }
            if (File.Exists(fname))
            {
                
                string[] curlist = File.ReadAllLines(fname);
                foreach (string curtxt in curlist)
                {
                    if (this.id == curtxt)
                    {
                        _IsNew = false;
                        break;
                    }
                }                
            }
            return _IsNew;
        }

        public void SetNew(bool AValue)
        {
            
        }

        /// <summary>
        /// Builds the sort key: the title upper-cased, with a leading LE, LA, LES, THE, A or L'
        /// word removed when more words follow, or with an L' prefix glued to the first word
        /// removed. For example, "The Matrix" gives "MATRIX", "L'Avion" gives "AVION", and a
        /// one-word "The" stays "THE".
        /// </summary>
        public string RemoveDenominator(string atext)
        {
            string retval = "";

            string[] words = atext.ToUpper().Split(' ');
          
            if ((words.Length > 1) && ((words[0] == "LE") || (words[0] == "LA") || (words[0] == "LES") || (words[0] == "THE") || (words[0] == "A") || (words[0] == "L'")))
            {
                // Skips the article and one space after it. Because the split is on single spaces,
                // "The  Matrix" with two spaces leaves " MATRIX" with a leading space.
                retval = atext.Substring(words[0].Length + 1, atext.Length - words[0].Length - 1).ToUpper();
            }
            else
            {
                if ((words[0].Length >= 2) && (words[0].Substring(0, 2) == "L'"))
                {
                    retval = atext.Substring(2, atext.Length - 2).ToUpper();
                }
                else
                {
                    retval = atext.ToUpper(); 
                }
            }
           
            return retval;
        }

        public string RemoveAccent(string atext)
        {
            byte[] bytes = System.Text.Encoding.GetEncoding("ISO-8859-8").GetBytes(atext);            
            return System.Text.Encoding.UTF8.GetString(bytes).ToUpper();           
        }

        /// <summary>
        /// If the movie has no backdrop file of its own and its genre has one, it borrows the
        /// genre's alpha and image object, which is null until the genre's AssignBackdrop has run.
        /// Otherwise, a movie flagged IsBackdrop loads its own file lazily, relative to its folder.
        /// </summary>
        public void AssignBackdrop(Genre aGenre)

        {
            if ((this.BackdropFileName == "") & aGenre.IsBackdrop)
            {                
                    this.BackdropAlpha = aGenre.BackdropAlpha;
                    this.IsBackdrop = true;
                    this.ImgBackdrop = aGenre.ImgBackdrop;                                       
            }
            else
            {                
                if (this.IsBackdrop)
                {
                    if (this.ImgBackdrop == null)
                    {                        
                        this.ImgBackdrop = new Microsoft.MediaCenter.UI.Image("file://" + this.folder + @"\" + this.BackdropFileName);
                    }
                }
            }
        }
        
        /// <summary>
        /// Builds the details text: studio, director, an optional language line, a header, each
        /// comma-separated performer trimmed onto its own line, and finally the folder path; "A, B"
        /// lists A and B. Some lines end with \r and others with \r\n.
        /// </summary>
        public string GetCastCrew()
        {            
            string retval = "";

            string[] actorlist = this._LeadPerformer.Split(',');
            string lang = "";
            if (this.Language != "")
            {
                lang = "Language : " + this.Language + "\r\n";
            }
            
            foreach (string actor in actorlist)
            {
                retval = retval + actor.Trim()  + "\r";
            }
            retval = "Studio : " + this.Studio + "\r" + "Director : " + this.Director + "\r\n" + lang  + "Cast + Crew : \r" + "------------- \r" + retval + "\r\n " + this.folder + "\r\n "; 
            
            return retval;           
        }

        /// <summary>
        /// Scans the top level of AFolder, or AFolder plus sub, for image files and sorts them by
        /// name. A file named COVER becomes CoverImg, a name starting with BACKDROP becomes
        /// BackdropImg, FOLDER is skipped, and the rest are appended to ListImages. Stored paths
        /// are sub plus the file name, so they stay relative to the movie folder, and a later match
        /// overwrites an earlier one in the ref values.
        /// </summary>
        public string GetListImagesAt(string AFolder, string sub,ref string CoverImg,ref string BackdropImg)
        {
            string separator = "";
            // xstep records how far the scan got, so the error report shows the failing stage.
            int xstep = 0;
            string curfile = "";

            if (sub !="") separator = "\\";
            xstep = 1;
            try
            {
                DirectoryInfo topdir = new DirectoryInfo(AFolder + separator + sub);
                xstep = 2;
                FileInfo[] allFiles;
                allFiles = topdir.GetFiles("*.*", SearchOption.TopDirectoryOnly);

                xstep = 3;
                
                foreach (FileInfo aFile in allFiles)
                {
                    curfile = aFile.FullName;
                    xstep = 4;
                    if (DetectMedia.IsImageFile(aFile.FullName))
                    {
                        xstep = 5;
                        if (Path.GetFileNameWithoutExtension(aFile.Name).ToUpper() == "COVER")
                        {
                            CoverImg = sub + separator + Path.GetFileName(aFile.Name);
                        }
                        else if (Path.GetFileName(aFile.Name).ToUpper().StartsWith("BACKDROP"))
                        {
                            BackdropImg = sub + separator + Path.GetFileName(aFile.Name);
                        }
                        else
                        {
                           if (Path.GetFileNameWithoutExtension(aFile.Name).ToUpper() != "FOLDER") 
                           {
                              ListImages.Add(sub + separator + Path.GetFileName(aFile.Name)); 
                           }
                        }
                        xstep = 6;
                    }
                }

                return "";
            }
            
            catch(Exception ex)
            {
                // On any failure, the report overwrites DADErrorListImg.txt under TEMP\DVDBrowser
                // and is also returned. Success returns an empty string, so callers can test for
                // "".
                string msg = "ADErrorListImg @ " + AFolder + separator + sub + " \n> " + curfile + "\n> " + xstep.ToString() + "\n> " + ex.Message;
                string savePath = Environment.GetEnvironmentVariable("TEMP") + @"\DVDBrowser";
                ALibrary.Code.FileUtil.SaveStringToFile(msg, savePath + "\\DADErrorListImg.txt");
                return msg;    

            }          
                        
        }

        /// <summary>
        /// Skips the first 8 characters, the length of BACKDROP, and an optional underscore, then
        /// reads a percentage. For example, "BACKDROP_30" gives 0.3, and a non-numeric rest gives
        /// 0. The name must be at least 8 characters long, which holds for names starting with
        /// BACKDROP.
        /// </summary>
        public float GetBackdropAlpha(string aAlpha)
        {
            double retval = 0;

            aAlpha = aAlpha.Substring(8);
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
        /// Appends to ListImages without clearing it. It scans the movie folder, then the artwork
        /// subfolder when that exists, so a cover or backdrop found there replaces one from the
        /// folder itself.
        /// </summary>
        public void GetListImages()
        {
            string cover = "";
            string backdrop = "";

            this.GetListImagesAt(this.folder, "",ref cover,ref backdrop);
            if (Directory.Exists(this.folder + @"\artwork"))
            {
                this.GetListImagesAt(this.folder, @"\artwork", ref cover, ref backdrop);
            }
            
            // Sorting happens before the cover and backdrop are placed, so the cover stays first
            // and the backdrop last.
            ListImages.Sort();
            if (cover != "")
            {
                ListImages.Insert(0, cover);
            }

            if (backdrop != "")
            {
                // A plain BACKDROP file keeps the default alpha of 0.25, while a suffixed one such
                // as BACKDROP_60 gives 0.6.
                this.BackdropAlpha = 0.25F;
                this.IsBackdrop = true;

                string fname = Path.GetFileNameWithoutExtension(backdrop).ToUpper();
                if (fname != "BACKDROP")
                {
                    this.BackdropAlpha = GetBackdropAlpha(fname);
                }
                
                this.BackdropFileName = backdrop;
                ListImages.Add(backdrop);
            }
        }
        #endregion
        /// <summary>
        /// Sorts movies by the article-free TitleSort key using a culture-sensitive comparison. The
        /// argument must be a Movie.
        /// </summary>
        int IComparable.CompareTo(object obj)
        {
            Movie rhs = (Movie)obj;
            return String.Compare(this.TitleSort, rhs.TitleSort);  
        }
    }


    [System.Serializable()]
    public class Movies : List<Movie>
    {
        #region methode
        /// <summary>
        /// A separate list exposed through the Movie property. Loading adds to the base list
        /// through this, not to this field.
        /// </summary>
        private List<Movie> _Movies;
        public Movies()
        {
            this._Movies = new List<Movie>();
        }

        public List<Movie> Movie
        {
            get { return this._Movies; }
            set { this._Movies = value; }
        }
               
        /// <summary>
        /// Returns an empty string when done or when AFolder does not exist, and the error text
        /// otherwise. ctr is passed by reference, so the progress count keeps growing across calls
        /// for several folders.
        /// </summary>
        public string AjoutRepertoireDvd(string AFolder, Genres aListGenres, bool IsScanSubFolder, Applic aApplic,ref int ctr,string FolderDVDInfo)
        {
            string DvdInfoFolder = "";            
            string curfilename = "";
            string curdvdid = "";
            int xstep = 0;

            try
            {
                // Without FolderDVDInfo, the cache path is built from the parent of the
                // ApplicationData folder. A given FolderDVDInfo must end with a path separator,
                // since the ID and ".xml" are appended directly.
                if (FolderDVDInfo == "")
                {                    
                    string aFolder = Path.GetDirectoryName(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData));

                    DvdInfoFolder = aFolder + @"\Roaming\Microsoft\eHome\DvdInfoCache\";
                }
                else
                {
                    DvdInfoFolder = FolderDVDInfo;
                }

                
                DirectoryInfo topdir = new DirectoryInfo(AFolder);
                xstep = 1;
                if (!topdir.Exists) return "";
                xstep = 2;
                XmlDocument XDoc = new XmlDocument();
                XmlDocument XInfo = new XmlDocument();
                xstep = 3;
                XmlNodeList nodeLst;                
                xstep = 4;

                FileInfo[] dvdTitles;

                if (IsScanSubFolder)
                {
                    dvdTitles = topdir.GetFiles("*dvdid.xml", SearchOption.AllDirectories);
                }
                else
                {
                    dvdTitles = topdir.GetFiles("*dvdid.xml", SearchOption.TopDirectoryOnly);
                }

                xstep = 5;
                foreach (System.IO.FileInfo aFile in dvdTitles)
                {
                    curfilename = aFile.FullName;
                    ctr = ctr + 1;
                    // Progress text is posted every 100 files; for example, at ctr 200 it reads
                    // "Refreshing Library...Movie 200".
                    if (ctr % 100 == 0)
                    {
                        aApplic.TitleProcess = "Refreshing Library...Movie " + ctr.ToString();
                    }

                    xstep = 6;                    
                    // Both XmlDocument objects are reused, and each Load replaces the previous
                    // content.
                    XDoc.Load(aFile.FullName);
                    nodeLst = XDoc.GetElementsByTagName("ID");
                    xstep = 7;
                    // A dvdid file without an ID element gives a null node here, and the resulting
                    // exception ends the whole scan through the outer catch.
                    curdvdid = nodeLst[0].InnerText;


                    if (File.Exists(DvdInfoFolder + curdvdid + ".xml"))
                    {
                        XInfo.Load(DvdInfoFolder + curdvdid + ".xml");
                        xstep = 8;
                        nodeLst = XInfo.GetElementsByTagName("dvdTitle");
                        // A cached file without a dvdTitle or genre element is skipped with no
                        // report.
                        if (nodeLst.Count != 0)
                        {
                            xstep = 9;
                            string curTitre = nodeLst[0].InnerText;
                            nodeLst = XInfo.GetElementsByTagName("genre");
                            if (nodeLst.Count != 0)
                            {                               
                                Movie Item = new Movie();

                                xstep = 10;
                                
                                Item.folder = aFile.DirectoryName;
                                Item.id = curdvdid;
                                Item.Title = curTitre;
                                Item.Strgenre = nodeLst[0].InnerText;
                                xstep = 11;
                                nodeLst = XInfo.GetElementsByTagName("releaseDate");
                                if (nodeLst.Count != 0)
                                {
                                    // Strips a " 01 01" month-day part, so "1999 01 01" is shown
                                    // as "1999".
                                    Item.ReleaseDate = nodeLst[0].InnerText.Replace(" 01 01", "");
                                }
                                xstep = 12;
                                nodeLst = XInfo.GetElementsByTagName("duration");
                                if (nodeLst.Count != 0)
                                {
                                    Item.Duration = nodeLst[0].InnerText;
                                }
                                // A bare number gets a unit, so "120" becomes "120 min". A value
                                // that already holds h or m letters is kept, and a missing
                                // duration becomes " min".
                                if (Item.Duration.IndexOfAny(new char[] { 'h', 'H', 'm', 'M' }) == -1)
                                {
                                    Item.Duration = Item.Duration + " min";
                                }
                                xstep = 14;                                
                                nodeLst = XInfo.GetElementsByTagName("studio");
                                if (nodeLst.Count != 0)
                                {
                                    Item.Studio = nodeLst[0].InnerText;
                                }
                                nodeLst = XInfo.GetElementsByTagName("leadPerformer");
                                if (nodeLst.Count != 0)
                                {
                                    Item.LeadPerformer = nodeLst[0].InnerText;
                                }
                                nodeLst = XInfo.GetElementsByTagName("director");
                                if (nodeLst.Count != 0)
                                {
                                    Item.Director = nodeLst[0].InnerText;
                                }
                                nodeLst = XInfo.GetElementsByTagName("language");
                                if (nodeLst.Count != 0)
                                {
                                    Item.Language = nodeLst[0].InnerText;
                                }
                                nodeLst = XInfo.GetElementsByTagName("MPAARating");
                                if (nodeLst.Count != 0)
                                {
                                    Item.MPAARating = nodeLst[0].InnerText;
                                }
                                nodeLst = XInfo.GetElementsByTagName("synopsis");
                                if (nodeLst.Count != 0)
                                {
                                    Item.Synopsis = nodeLst[0].InnerText + "\r\n ";
                                }
                                xstep = 15;
                                Item.TitleSort = Item.RemoveDenominator(curTitre);
                                xstep = 16;
                                Item.Imagedvd = null;
                                Item.CatDraw = false;
                                xstep = 17;                                
                                // Must run after folder is set, because the image scan reads that
                                // folder.
                                Item.GetListImages();
                                xstep = 18;
                                this.Add(Item);
                                xstep = 19;
                                // With a null genre collection, the movie is added only to this
                                // list.
                                if (aListGenres != null)
                                {
                                    aListGenres.Ajout(Item.Strgenre, Item);
                                }
                            }
                        }
                    }
                    else
                    {
                        // A missing cache entry is reported by overwriting DADError.txt under
                        // TEMP\DVDBrowser and in the status text; the scan then goes on with the
                        // next file.
                        string msg = "ADError @ " + AFolder + " \n> CurFile=" + curfilename + "\n> CurId=" + curdvdid + "\n> " + xstep.ToString() + "\n> invalid dvdid";
                        string savePath = Environment.GetEnvironmentVariable("TEMP") + @"\DVDBrowser";
                        ALibrary.Code.FileUtil.SaveStringToFile(msg, savePath + "\\DADError.txt");
                        aApplic.TitleProcess = "Error with " + curfilename;
                    }
                }
                                
            }
            catch (Exception ex)               
            {               
                // Any exception stops the loop, so the remaining files are not read. The report
                // holds the current file, ID and xstep, and replaces any earlier DADError.txt.
                string msg = "ADError @ " + AFolder + " \n> CurFile=" + curfilename + "\n> CurId=" + curdvdid + "\n> " + xstep.ToString() + "\n> " + ex.Message;
                string savePath = Environment.GetEnvironmentVariable("TEMP") + @"\DVDBrowser";
                ALibrary.Code.FileUtil.SaveStringToFile(msg, savePath + "\\DADError.txt");
                return msg;    
                       
            }

           return "";
        }
        #endregion
    }
}
