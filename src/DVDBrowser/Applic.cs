/*
 * Holds the state of a Media Center movie browser and drives its pages: a list of every movie, the
 * genres that group them, the list currently shown, search results and settings. The library comes
 * from a binary cache in TEMP when that cache is present and current. Otherwise it is rebuilt from
 * the Media Center movie folders listed in the registry and from an optional library file, then
 * saved back to the cache. Slow work is queued with DeferredInvokeOnWorkerThread, and each paired
 * Endthread_ callback raises the property changes that make bound pages re-read the data. A
 * plain-text file of seen movie ids is written by MinusNew and PlusNew and read by RefreshMovieNew
 * to build the watch list. The Search and Watch genres only exist after thread_PrepareLibrary has
 * run, so GoToMenu or Refresh must come before Search or DisplayNew.
 */
using System;
using System.IO;
using System.Threading;
using System.Collections.Generic;
using Microsoft.MediaCenter;
using Microsoft.MediaCenter.Hosting;
using Microsoft.MediaCenter.UI;
using ALibrary.Code;
using DVDBrowser.Code;
using Microsoft.Win32;
using System.Reflection;

namespace DVDBrowser
{
    /// <summary>
    /// Model object passed to every page under the "Applic" key; pages bind to its properties,
    /// which raise notifications through ModelItem.FirePropertyChanged.
    /// </summary>
    public class Applic : ModelItem
    {
        /// <summary>
        /// Appended to the caption of the error dialog shown when SerializeData fails.
        /// </summary>
        public string trac = "";
		
		/// <summary>
		/// Persisted root object holding the genre list and a version stamp; static, and replaced
		/// wholesale by ReadSerializedData, so anything that read ser._ListGenres earlier holds the
		/// old list.
		/// </summary>
		private static ObjectToSerialize ser = new ObjectToSerialize();
		/// <summary>
		/// Genres that are not persisted; thread_PrepareLibrary adds the Watch and Search genres
		/// here, and both are built on the same _ListSearch list.
		/// </summary>
		private Genres _ListGenresInt = new Genres();
        /// <summary>
        /// Caption for the list page; thread_BuildReturnList sets it twice, first to the bare genre
        /// name and then with the movie count appended.
        /// </summary>
        private string _GenreName = "";

        private ImageBrowse _ImgBrowse = new ImageBrowse();
        public ImageBrowse ImgBrowse
        {
            get { return _ImgBrowse; }
            set { _ImgBrowse = value; }
        }

        private string _BackdropFileName = "";
        public string BackdropFileName
        {
            get { return _BackdropFileName; }
            set { _BackdropFileName = value; }
        }

        private string mSearchText = "";
        public string SearchText
        {
            get { return mSearchText; }
            // Raises the notification so a bound search box reflects text set from code, as Search
            // and DisplayNew do.
            set
            {
                mSearchText = value;
                FirePropertyChanged("SearchText");
            }
        }
		
		/// <summary>
		/// Empty means plain genre browsing; "Watch" builds the unseen list; "Actor" and "Synopsis"
		/// pick the fields searched; any other value searches titles only.
		/// </summary>
		private String SearchMode = "";
		private string _SettingsResult = "";
		
		private string _BackdropFolder = "";

		
		/// <summary>
		/// Null when the parameterless constructor is used; the navigation methods that check it
		/// then do nothing, while ShowMessage, DisplayListMovie and GotoSearch use it directly.
		/// </summary>
		private HistoryOrientedPageSession session;
		private AddInHost host;
		
		
		/// <summary>
		/// Copied from a genre by SetBackdropToApplic; setting it raises no notification by itself.
		/// </summary>
		public float BackdropAlpha { get; set; }

        /// <summary>
        /// True only when a non-empty backdrop file name is set; SetBackdropToApplic raises its
        /// change notification because the property cannot raise one itself.
        /// </summary>
        public bool IsBackdrop { get { return (BackdropFileName!="" & BackdropFileName!=null); } }
        public Image ImgBackdrop { get; set; }

        /// <summary>
        /// Flat list of all movies; filled by BuildDvdLibrary or, after a cache load, taken from
        /// the first genre.
        /// </summary>
        private Movies _ListMovies = new Movies();
        /// <summary>
        /// List the movie-list page shows; points either at a genre's own list or at _ListSearch,
        /// never at a copy.
        /// </summary>
        private Movies _ListResult = new Movies();
        /// <summary>
        /// Shared result buffer for both Search and Watch, cleared before each rebuild.
        /// </summary>
        private Movies _ListSearch = new Movies();

        private string _Message = "";
        private string _TitleProcess = "";
		
		private string _FileLibrary = "";
		private string _FolderDVDInfo = "";
		
		/// <summary>
		/// Set by DisplayListMovie before the worker job starts; thread_BuildReturnList and
		/// ShowMovie read it.
		/// </summary>
		private Genre CurrentGenre;
		private Genre _GenreSearch;
		private Genre _GenreWatch;	
		
		/// <summary>
		/// Set by ShowMovie; MovieIsNew and MovieIsNotNew read it, so they fail before any movie
		/// has been shown.
		/// </summary>
		private Movie _CurrentMovie;
		
		/// <summary>
		/// Keeps GoToMenu from queuing library preparation more than once; Refresh queues it again
		/// without checking this flag.
		/// </summary>
		private	bool CatPrepared;
		
		Thread mainThread;
		
        /// <summary>
        /// Stores the page session and host, and records this object as the static single instance.
        /// </summary>
        public Applic(HistoryOrientedPageSession session, AddInHost host)
        {
            this.session = session;
            this.host = host;
            Applic.singleApplicationInstance = this;
            
        }
        /// <summary>
        /// Returns null when the object was built without a host.
        /// </summary>
        public Microsoft.MediaCenter.MediaCenterEnvironment MediaCenterEnvironment
        {
            get
            {
                if (host == null)
                {
                    return null;
                }
                return host.MediaCenterEnvironment;
            }
        }
        
		
		
		/// <summary>
		/// Chains with no session or host, and names the calling thread "Main".
		/// </summary>
		public Applic() : this(null, null)
        {
            mainThread = Thread.CurrentThread;
            mainThread.Name = "Main";
            

        }


        /// <summary>
        /// Sets Message before navigating so the Message page reads the new text when it binds.
        /// </summary>
        public void ShowMessage(string AMessage, Genre aGenre)
        {
            Dictionary<string, object> d = new Dictionary<string, object>();

            Message = AMessage;

            d["Applic"] = this;
            d["Genre"] = aGenre;
            session.GoToPage("resx://DVDBrowser/DVDBrowser.Resources/Message", d);
        }

        /// <summary>
        /// Sets the busy flag, which notifies IsBusy and IsNotBusy, and the caption shown while
        /// work runs.
        /// </summary>
        public void SetBusy(string AText, bool AValue)
        {

            IsBusy = AValue;
            TitleProcess = AText;
        }

        /// <summary>
        /// AssignBackdrop runs first so the genre's backdrop fields are filled before they are
        /// copied; only IsBackdrop and ImgBackdrop are notified, because the other two setters
        /// raise nothing.
        /// </summary>
        public void SetBackdropToApplic(Genre aGenre)
        {
            aGenre.AssignBackdrop();

            this.BackdropAlpha = aGenre.BackdropAlpha;
            this.BackdropFileName = aGenre.BackdropFileName;
            this.ImgBackdrop = aGenre.ImgBackdrop;
            FirePropertyChanged("IsBackdrop");
            FirePropertyChanged("ImgBackdrop");

        }
        public string Message
        {
            get { return _Message; }
            set
            {
                _Message = value;
                FirePropertyChanged("Message");

            }
        }

        public string TitleProcess
        {
            get { return _TitleProcess; }
            set
            {
                _TitleProcess = value;
                FirePropertyChanged("TitleProcess");

            }
        }
        public string SettingsResult
        {
            get { return _SettingsResult; }
            set
            {
                _SettingsResult = value;
                FirePropertyChanged("SettingsResult");

            }
        }
        /// <summary>
        /// Wraps whatever genre list ser holds at the moment of the read, so a page sees a cache
        /// load or a rebuild only after "ListGenre" is raised again.
        /// </summary>
        public ListDataSet ListGenre { get { return new ListDataSet(ser._ListGenres); } }

        /// <summary>
        /// Wraps the current _ListResult reference on each read; raising "ListResult" makes the
        /// page pick up a newly assigned list.
        /// </summary>
        public ListDataSet ListResult
        {
            get
            {
                return new ListDataSet(_ListResult);
            }
        }
        public string BackdropFolder
        {
            get { return _BackdropFolder; }
            set
            {
                _BackdropFolder = value;

            }
        }		
		public string FileLibrary
        {
            get { return _FileLibrary; }
            set
            {
                _FileLibrary = value;

            }
        }
		public string FolderDVDInfo
        {
            get { return _FolderDVDInfo; }
            set
            {
                _FolderDVDInfo = value;

            }
        }
		
		public bool MovieIsNew
		{
			get { return _CurrentMovie.IsNew;}
		}
		public bool MovieIsNotNew
		{
			get { return !_CurrentMovie.IsNew;}
		}

        public string GenreName
        {
            get { return _GenreName; }
            set { _GenreName = value; }
        }
		
		

		
        /// <summary>
        /// Writes ser to filename + ".dat" with BinaryFormatter after deleting any old file, and
        /// stamps the version that ReadSerializedData checks. It returns true on success. On any
        /// exception it shows the message in a dialog, closes the stream and deletes the partial
        /// file, so a later start does not read a truncated cache, and returns false.
        /// </summary>
        public bool SerializeData(string filename)
        {
            Stream stream = null;
            try
            {
                
                if (File.Exists(filename + ".dat"))
                {
                    File.Delete(filename + ".dat");
                }
                ser.Version = "1.3.0";
                


                stream = File.Create(filename + ".dat");
                System.Runtime.Serialization.Formatters.Binary.BinaryFormatter binaryFormatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();

                binaryFormatter.Serialize(stream, ser);

                stream.Close();

                return true;
            }
            catch (System.Exception e)
            {

                MediaCenterEnvironment.Dialog(e.Message, "Error " + trac, new object[] { DialogButtons.Ok }, 0, true, null, dialogResult => { });
                if (stream != null)
                {
                    stream.Close();
                }

                if (File.Exists(filename + ".dat"))
                {
                    File.Delete(filename + ".dat");
                }
                return false;
            }


        }
        /// <summary>
        /// Returns false when the cache file is missing, when deserialization throws, or when the
        /// version stamp differs from "1.3.0". In every case the caller rebuilds the library, which
        /// clears whatever was loaded.
        /// </summary>
        public bool ReadSerializedData(string filename)
        {
            if (!File.Exists(filename + ".dat"))
            {
                return false;
            }

            Stream stream = null;
            try
            {
                stream = File.Open(filename + ".dat", FileMode.Open);

                System.Runtime.Serialization.Formatters.Binary.BinaryFormatter binaryFormatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                // ser is replaced before the version is checked, so a stale cache still becomes
                // the current data until the caller rebuilds.
                ser = (ObjectToSerialize)binaryFormatter.Deserialize(stream);
                stream.Close();
                if (ser._ListGenres.Count != -1)
                {
                    // The flat movie list is not stored in the cache, so it is taken from the
                    // first genre's movie list.
                    this._ListMovies = ser._ListGenres[0].ListMovies;
                }
                if (ser.Version != "1.3.0")
                {
                    return false;
                }

            }
            catch (System.Exception )
            {
                if (stream != null)
                {
                    stream.Close();
                }
                return false;
            }

            return true;
        }
        /// <summary>
        /// Fills _ListSearch with every movie whose id is not a line of the seen-movies file. For
        /// example, with movies A, B and C and file lines "A" and "C", only B is added. If the file
        /// does not exist, it is created with every current id, so on that first run all movies
        /// count as seen and the watch list stays empty.
        /// </summary>
        public void RefreshMovieNew()
        {
            string stNewFile="";
            bool bFound=false;
            _ListSearch.Clear();
            if (BackdropFolder != "")
            {
                // Joined with no separator; folders saved through SaveSettings already end in a
                // backslash.
                stNewFile=BackdropFolder + "ListSeenMovies.dat";
            }
            else
            {
                stNewFile=System.Environment.GetEnvironmentVariable("TEMP") + "\\ListSeenMovies.dat";
            }

            if (File.Exists(stNewFile))
            {
                string[] lines = System.IO.File.ReadAllLines(stNewFile);

                            bFound=false;

                            foreach (Movie movie in _ListMovies)
                            {
                                bFound = false;

                                // Ids must match whole lines exactly; blank lines in the file
                                // never match a movie.
                                foreach (string line in lines)
                                {
                                    if (movie.id == line)
                                    {
                                        bFound = true;
                                        break;
                                    }


                                }

                                if (bFound == false) _ListSearch.Add(movie);

                            }

                            // Called only when the file existed, after the list has been filled.
                            _GenreWatch.AssignMoviePicture();

                        
                

            }
            else
            {
                string st="";
                // Each id ends in CRLF, and WriteLine adds one more line break after the last id.
                foreach (Movie movie in _ListMovies) st=st+movie.id+"\r\n";
                
                    System.IO.StreamWriter objWriter = new System.IO.StreamWriter(stNewFile);
                    objWriter.WriteLine(st);
                    objWriter.Close();
                    

                



            }
        }

        /// <summary>
        /// Rebuilds the library from scratch. Each Media Center movie folder in the registry is
        /// read first, then each line of FileLibrary, with every path passed to AjoutRepertoireDvd,
        /// which fills _ListMovies and the genre list. The genres are then sorted, the ALL genre is
        /// added from the flat list, backdrops are scanned when a folder is set, and each genre's
        /// movies are sorted. iEtape is the step reached, shown in the caption of any error dialog.
        /// </summary>
        public void BuildDvdLibrary()
        {
			int iEtape=0;
            try
            {
                String stDvd = "";
                _ListMovies.Clear();

                ser._ListGenres.Clear();
				
				iEtape=1;
				string strKey="";
                string strInfo = "";
				int i = 0;
				int iIndex = 0;
				iEtape=2;
                // Opened only to test that the key exists; the values are read through
                // Registry.GetValue.
                RegistryKey key = Registry.CurrentUser.OpenSubKey("Software\\Microsoft\\Windows\\CurrentVersion\\Media Center\\MediaFolders\\Movie", false);
                if (key != null)
				{
                    // FolderCount gives the number of FolderN values; when it is 2, Folder0 and
                    // Folder1 are read, and a missing value yields 0 so the loop is skipped.
                    i = (int)Microsoft.Win32.Registry.GetValue(@"HKEY_CURRENT_USER\Software\Microsoft\Windows\CurrentVersion\Media Center\MediaFolders\Movie", "FolderCount", 0);
				    iEtape=3;
					iIndex=0;
					strInfo="";
					
					for (int x = 0; x < i; x++)
					{
						iEtape=4;
						strKey="Folder"+x;
						iEtape=5;
						stDvd = (string)Microsoft.Win32.Registry.GetValue(@"HKEY_CURRENT_USER\Software\Microsoft\Windows\CurrentVersion\Media Center\MediaFolders\Movie", strKey, "");
						iEtape=6;
                        // A non-empty returned string is treated as an error report and shown in a
                        // dialog, and the loop goes on with the next folder.
                        strInfo=_ListMovies.AjoutRepertoireDvd(stDvd, ser._ListGenres, true, this, ref iIndex, FolderDVDInfo);
                        if (strInfo != "")
                        {
                            MediaCenterEnvironment.Dialog(strInfo, "BDLError :"+iEtape.ToString(), new object[] { DialogButtons.Ok }, 0, true, null, dialogResult => { });
                        }
						iEtape=7;
					}
                }
				iEtape=8;
				// iIndex is reset so the library file starts its own count; this loop also
				// advances it once per line, after AjoutRepertoireDvd may have changed it through
				// the ref parameter.
				iIndex=0;
				strInfo="";
				if (FileLibrary != "" && System.IO.File.Exists(FileLibrary))
				{
					string line;
					using (System.IO.StreamReader read = new System.IO.StreamReader(FileLibrary))
					{
					// Each line of the library file is handled as one more folder path, the same
					// way as a registry folder.
					while ((line = read.ReadLine()) != null)
					{
						iEtape=9;
						strInfo=_ListMovies.AjoutRepertoireDvd(line, ser._ListGenres, true, this, ref iIndex, FolderDVDInfo);
                        if (strInfo != "")
                        {
                            MediaCenterEnvironment.Dialog(strInfo, "BDLMoviesError :"+iEtape.ToString(), new object[] { DialogButtons.Ok }, 0, true, null, dialogResult => { });
                        }
						iEtape=10;
						iIndex++;
					}
					read.Close();
					}
				}
				iEtape=11;
				TitleProcess="Refreshing Library...Sorting";
                ser._ListGenres.Sort();
				iEtape=12;
                // Runs after the sort, so the ALL genre is added to an already sorted list.
                ser._ListGenres.AjoutGenreAll(_ListMovies);

				iEtape=14;
				if (BackdropFolder != "")
				{
					ser._ListGenres.ScanBackdrop(BackdropFolder, this);
				}

				iEtape=15;
				TitleProcess="Refreshing Library...Sorting";
				iEtape=16;
                foreach (Genre aGenre in ser._ListGenres)
				{
					aGenre.ListMovies.Sort();
				}
				TitleProcess="";
            }
            catch (System.Exception e)
            {
				
                MediaCenterEnvironment.Dialog(e.Message, "BDLError :"+iEtape.ToString(), new object[] { DialogButtons.Ok }, 0, true, null, dialogResult => { });
            }

        }
        /// <summary>
        /// Worker-thread job queued by GoToMenu and Refresh. It loads the three settings from the
        /// registry, mapping null to "" because GetValue returns null when the key is absent. It
        /// creates the Watch and Search genres, loads the cache or rebuilds and saves it, assigns
        /// category pictures and sets the application backdrop from the first genre.
        /// Endthread_PrepareLibrary runs once it returns.
        /// </summary>
        public void thread_PrepareLibrary(Object args)
        {

            BackdropFolder = (string)Microsoft.Win32.Registry.GetValue(@"HKEY_CURRENT_USER\Software\Sample Vendor\DVDBrowser", "BackdropFolder", string.Empty);
            FileLibrary = (string)Microsoft.Win32.Registry.GetValue(@"HKEY_CURRENT_USER\Software\Sample Vendor\DVDBrowser", "FileLibrary", string.Empty);
            FolderDVDInfo = (string)Microsoft.Win32.Registry.GetValue(@"HKEY_CURRENT_USER\Software\Sample Vendor\DVDBrowser", "FolderInfoLibrary", string.Empty);
            if (BackdropFolder == null) { BackdropFolder = ""; }
            if (FileLibrary == null) { FileLibrary = ""; }
            if (FolderDVDInfo == null) { FolderDVDInfo = ""; }
            // Both genres are built on the same _ListSearch list, so whichever of Watch or Search
            // ran last decides what either one shows.
            _GenreWatch = _ListGenresInt.AjoutGenre("Watch", _ListSearch);
            _GenreSearch = _ListGenresInt.AjoutGenre("Search", _ListSearch);

			//generate the backdrop

			if (BackdropFolder != "")
			{
				_ListGenresInt.ScanBackdrop(BackdropFolder, this);
			}
			
			
            string strCachePath = System.Environment.GetEnvironmentVariable("TEMP") + "\\DVDBrowserData";
			
            if (System.IO.File.Exists(strCachePath + ".dat"))
            {
                // A failed read, whether from an error or a version mismatch, leads to a rebuild
                // that overwrites the cache.
                if (!ReadSerializedData(strCachePath))
                {
                    BuildDvdLibrary();
                    SerializeData(strCachePath);
                }
            }
            else
            {
                BuildDvdLibrary();
                SerializeData(strCachePath);


            }
            ser._ListGenres.AssignerAllCategoryPicture();
			
			//Do at last to avoid multi-access on _ListMovies
            SetBackdropToApplic(ser._ListGenres[0]);


        }
        /// <summary>
        /// Completion callback for thread_PrepareLibrary; raising both list properties makes bound
        /// pages re-read the new genres and results, then the busy state is cleared.
        /// </summary>
        public void Endthread_PrepareLibrary(Object args)
        {

            FirePropertyChanged("ListGenre");
            FirePropertyChanged("ListResult");
            SetBusy("", false);

        }
        /// <summary>
        /// Marks the app busy and queues library preparation once, then opens the menu page at
        /// once; the page shows the busy state until Endthread_PrepareLibrary clears it.
        /// </summary>
        public void GoToMenu()
        {

            Dictionary<string, object> d = new Dictionary<string, object>();

            d["Applic"] = this;

            SetBusy("Movie categories", true);
            if (!CatPrepared)
            {
                Application.DeferredInvokeOnWorkerThread(thread_PrepareLibrary, Endthread_PrepareLibrary, this);
                CatPrepared = true;
            }

           
            if (session != null)
                session.GoToPage("resx://DVDBrowser/DVDBrowser.Resources/Menu", d);

        }


        /// <summary>
        /// Worker-thread job that picks the list to show for CurrentGenre. GenreName change
        /// notifications go through DeferredInvoke so they are raised on the UI thread. When
        /// SearchMode is set, _ListSearch is rebuilt either from the seen-movies file or by text
        /// matching. Otherwise the genre's own list is used, and its pictures are assigned on first
        /// display.
        /// </summary>
        public void thread_BuildReturnList(object args)
        {
            String stTemp;
            // The search text is upper-cased, and Contains below is a case-sensitive ordinal
            // match, so a hit depends on the casing RemoveAccent returns; an empty search text
            // matches every movie.
            string StSearch = SearchText.ToUpper();
				
			GenreName=CurrentGenre.GenreName;
			
			Application.DeferredInvoke(delegate { FirePropertyChanged("GenreName"); }, null);

            if (SearchMode != "")
            {
                _ListSearch.Clear();
                if (SearchMode == "Watch")
                {
                    RefreshMovieNew();
                }
                else
                {


                    foreach (Movie movie in _ListMovies)
                    {
                        switch (SearchMode)
                        {
                            case "Actor":
                                // For example, mode "Actor" with text "smith" looks for "SMITH" in
                                // the lead performer and director joined by a comma.
                                stTemp = movie.RemoveAccent(movie.LeadPerformer) + "," + movie.RemoveAccent(movie.Director);
                                break;
                            case "Synopsis":
                                stTemp = movie.RemoveAccent(movie.Title) + "," + movie.RemoveAccent(movie.Synopsis);
                                break;
                            default:
                                stTemp = movie.RemoveAccent(movie.Title);
                                break;

                        }
                        if (stTemp.Contains(StSearch))
                        {

                            _ListSearch.Add(movie);
                        }
                    }
                }

                this._GenreSearch.AssignMoviePicture();

                this._ListResult = this._ListSearch;
            }
            else
            {
                if (!CurrentGenre.PictureAssigned)
                {
                    CurrentGenre.AssignMoviePicture();
                    if (CurrentGenre.GenreName == "ALL")
                    {
                        // Once the ALL genre's pictures are assigned, every genre is flagged as
                        // assigned and later skips AssignMoviePicture.
                        ser._ListGenres.SetPictureAssigned(true);
                    }
                }
                this._ListResult = CurrentGenre.ListMovies;
            }
            // DvdCount is read after the list is built, so the caption shows the count for this
            // result.
            GenreName=CurrentGenre.GenreName+" ("+CurrentGenre.DvdCount+")";
			
			Application.DeferredInvoke(delegate { FirePropertyChanged("GenreName"); }, null);
			
        }
        /// <summary>
        /// Completion callback for thread_BuildReturnList; clears the busy flag and makes the page
        /// re-read the chosen list.
        /// </summary>
        public void Endthread_BuildReturnList(Object args)
        {
			
			IsBusy=false;
			FirePropertyChanged("ListResult");

        }
        /// <summary>
        /// Sets CurrentGenre before queuing the worker job that reads it, opens the list page first
        /// so it shows the busy state, then builds the list in the background. SearchMode is
        /// cleared for ordinary genres, so Search and DisplayNew must set it before calling here
        /// with their own genre.
        /// </summary>
        public void DisplayListMovie(Genre aGenre,string strGenreName)
        {		
            CurrentGenre=aGenre;
					
			IsBusy=true;
									
            if (aGenre != _GenreSearch && aGenre != _GenreWatch)
            {
                SearchMode = "";
            }
			
			//Assign the backdrop now, important for no wait at rendering
            CurrentGenre.AssignBackdrop();



            Dictionary<string, object> d = new Dictionary<string, object>();

            d["Applic"] = this;
            d["Genre"] = aGenre;
            // Overwrites the genre's name with the caption passed in, such as "Search result".
            aGenre.GenreName = strGenreName;
            session.GoToPage("resx://DVDBrowser/DVDBrowser.Resources/Listdvd", d);

            //set treatment in a thread
			
            Application.DeferredInvokeOnWorkerThread(thread_BuildReturnList,Endthread_BuildReturnList, aGenre);

        }
        /// <summary>
        /// Sets _CurrentMovie before navigating so the page's MovieIsNew bindings read this movie,
        /// and prepares its new-state and backdrop first; nothing happens without a session.
        /// </summary>
        public void ShowMovie(Movie MovieObj)
        {
            if (session != null)
            {
                Dictionary<string, object> d = new Dictionary<string, object>();

                d["Applic"] = this;
                d["Movie"] = MovieObj;
                _CurrentMovie=MovieObj;
                MovieObj.CheckIsNew(BackdropFolder);
                MovieObj.AssignBackdrop(CurrentGenre);
                session.GoToPage("resx://DVDBrowser/DVDBrowser.Resources/DVD", d);

            }

        }
		/// <summary>
		/// Loads the movie's image list into the shared ImageBrowse, with folder.jpg in the movie
		/// folder as the default image, before opening the Images page.
		/// </summary>
		public void ShowCover(Movie aMovie)
		{
			ImgBrowse.SetImagesList(0,aMovie.folder,aMovie.ListImages);
			ImgBrowse.SetDefaultImg(aMovie.folder+"\\folder.jpg");
            ImgBrowse.SetImg();
			if (session != null)
            {
                Dictionary<string, object> d = new Dictionary<string, object>();

                d["Applic"] = this;
                d["ImageBrowse"] = ImgBrowse;
                session.GoToPage("resx://DVDBrowser/DVDBrowser.Resources/Images", d);

            }
		}
		
        /// <summary>
        /// Marks a movie as new by removing its id from the seen-movies file. For example, lines
        /// "A", "B" and "C" with movie B rewrite the file as A and C. The file is rewritten only
        /// when the id was present, and it is never created; the in-memory flag and notifications
        /// are updated in every case.
        /// </summary>
        public void PlusNew(Movie aMovie)
        {
            string stNewFile="";
            string[] lines;
            bool bFound=false;
            string stLines="";
            if (BackdropFolder != "")
            {
                stNewFile=BackdropFolder + "\\ListSeenMovies.dat";
            }
            else
            {
                stNewFile=System.Environment.GetEnvironmentVariable("TEMP") + "\\ListSeenMovies.dat";
            }

            if (File.Exists(stNewFile))
            {
                lines = System.IO.File.ReadAllLines(stNewFile);
                foreach (string line in lines)
                {
                    // Blank lines are kept here, unlike in MinusNew.
                    if (aMovie.id != line) { stLines = stLines + line + "\r\n"; }
                    else { bFound=true;}

                }
                if (bFound)
                {
                    System.IO.StreamWriter objWriter = new System.IO.StreamWriter(stNewFile);
                    objWriter.WriteLine(stLines);
                    objWriter.Close();

                }



            }
            aMovie.IsNew = true;
            FirePropertyChanged("MovieIsNew");
            FirePropertyChanged("MovieIsNotNew");
            
        }

        /// <summary>
        /// Marks a movie as seen by appending its id to the seen-movies file when absent, dropping
        /// blank lines as the file is rewritten. When the id is already there, the file is left
        /// untouched. When the file does not exist, nothing is written and only the in-memory flag
        /// changes.
        /// </summary>
        public void MinusNew(Movie aMovie)
        {
            string stNewFile="";
            string[] lines;
            string stLines="";
            bool bFound=false;
            if (BackdropFolder != "")
            {
                stNewFile=BackdropFolder + "\\ListSeenMovies.dat";
            }
            else
            {
                stNewFile=System.Environment.GetEnvironmentVariable("TEMP") + "\\ListSeenMovies.dat";
            }

            if (File.Exists(stNewFile))
            {
                lines = System.IO.File.ReadAllLines(stNewFile);
                foreach (string line in lines)
                {
                    if (aMovie.id != line)
                    {
                        if (line.Trim() != "") stLines = stLines + line + "\r\n";
                    }
                    else { bFound=true;}

                }
                if (!bFound)
                {
                    stLines = stLines + aMovie.id + "\r\n";

                    System.IO.StreamWriter objWriter = new System.IO.StreamWriter(stNewFile);
                    objWriter.WriteLine(stLines);
                    objWriter.Close();
                }
            }
            aMovie.IsNew = false;
            FirePropertyChanged("MovieIsNew");
            FirePropertyChanged("MovieIsNotNew");
        }

		/// <summary>
		/// Opens the add-in's web page through Media Center's extensibility navigation; this needs
		/// a host.
		/// </summary>
		public void GoToWebSite()
		{
			host.MediaCenterEnvironment.NavigateToPage(PageId.ExtensibilityUrl, "http://dvdbrowser.example/");
		}		
		
		/// <summary>
		/// Clears the previous result text so the Settings page opens without a stale message.
		/// </summary>
		public void GoToSettings()
		{
		
			Dictionary<string,object> d = new Dictionary<string,object>(); 
			
			
			d["Applic"]=this;
			
			SettingsResult="";
			
            if (session != null)
                session.GoToPage("resx://DVDBrowser/DVDBrowser.Resources/Settings", d);		
		}
        /// <summary>
        /// Validates and stores each non-empty setting independently, updating both the property
        /// and the HKCU registry value that thread_PrepareLibrary reads. Successes append text to
        /// SettingsResult, while most failures assign it and so replace earlier messages. A path
        /// with no extension is taken as the backdrop folder; for example "D:\Backdrops" becomes
        /// "D:\Backdrops\" and is created if missing.
        /// </summary>
        public void SaveSettings(string strBackdrop, string strFileLibrary, string strInfoLibrary)
        {
			SettingsResult="";
            
            if (strBackdrop != "" && System.IO.Path.GetExtension(strBackdrop) == "")
            {
                //Test if it's a path
                if (!strBackdrop.EndsWith("\\"))
                {
                    strBackdrop = strBackdrop + "\\";
                }
                try
                {
                        
                        
                        if (strBackdrop != "")
                        {
                            System.IO.Directory.CreateDirectory(strBackdrop);
                        }
                        
                        BackdropFolder = strBackdrop;
                        Microsoft.Win32.Registry.SetValue(@"HKEY_CURRENT_USER\Software\Sample Vendor\DVDBrowser", "BackdropFolder", BackdropFolder);
                        SettingsResult = SettingsResult + "Backdrop ok";
                        
                
                }
                catch (System.Exception e)
                {
					MediaCenterEnvironment.Dialog(e.Message, "Cannot create folder for backdrop", new object[] { DialogButtons.Ok }, 0, true, null, dialogResult => { });					
                }
                        
            }
            if (strFileLibrary != "")
            {
                // The library file must have an extension and already exist to be accepted.
                if (System.IO.Path.GetExtension(strFileLibrary) != "")
                {

                    try
                    {
                        if (System.IO.File.Exists(strFileLibrary))
                        {
                            FileLibrary = strFileLibrary;
                            Microsoft.Win32.Registry.SetValue(@"HKEY_CURRENT_USER\Software\Sample Vendor\DVDBrowser", "FileLibrary", FileLibrary);
                            SettingsResult = SettingsResult + " File for Library ok";
                        }
                        else
                        {
                            SettingsResult = "Cannot read file for library " + strFileLibrary;
                        }
                        
                
                    }
                    catch (System.Exception e)
                    {
						MediaCenterEnvironment.Dialog(e.Message, "Cannot read file for library " + strFileLibrary, new object[] { DialogButtons.Ok }, 0, true, null, dialogResult => { });					
                    }
                }
                else
                {
                    SettingsResult = "Cannot read file for library " + strFileLibrary;
                }
            }
			if (strInfoLibrary != "")
            {
                // The info folder is given a trailing backslash, like the backdrop folder.
                if (!strInfoLibrary.EndsWith("\\"))
                {
                    strInfoLibrary = strInfoLibrary + "\\";
                }
				try
                {
						if (System.IO.Directory.Exists(strInfoLibrary))
                        {
                            FolderDVDInfo = strInfoLibrary;
                        }
                        else
                        {
                            SettingsResult = "Cannot read Folder for lib Info " + strInfoLibrary;
                        }
                        // The registry gets whatever FolderDVDInfo now holds, which is the
                        // previous value when the folder was not found.
                        Microsoft.Win32.Registry.SetValue(@"HKEY_CURRENT_USER\Software\Sample Vendor\DVDBrowser", "FolderInfoLibrary", FolderDVDInfo);
                        SettingsResult = SettingsResult + " Folder Lib Info ok";
                        
                
                }
                catch (System.Exception e)
                {
					MediaCenterEnvironment.Dialog(e.Message, "Cannot read Folder for lib Info " + strInfoLibrary, new object[] { DialogButtons.Ok }, 0, true, null, dialogResult => { });					
                }
                
            }

        }
        public void PlayMovie(Movie MovieObj)
        {
            int iEtape = 0;
            String st="";

            MediaType aMedia;
            string mediaitem;
            DirectoryInfo dirinfo;
            FileInfo[] allfile;


            try
            {
                mediaitem = "";
                // iEtape records the last step reached and is written to PMError.txt under
                // %TEMP%\DVDBrowser when playback throws.
                iEtape = 1;
                if (System.IO.File.Exists(MovieObj.folder + "\\VIDEO_TS\\VIDEO_TS.IFO") | File.Exists(MovieObj.folder + "\\VIDEO_TS.IFO"))
                {
                    iEtape=2;
                    aMedia=MediaType.DvdVideo;
                    iEtape=3;
                    mediaitem = "DVD://" + MovieObj.folder;

                }
                else
                {
                    iEtape=4;
                    aMedia=MediaType.Video;
                    dirinfo = new DirectoryInfo(MovieObj.folder);
                    iEtape=5;
                    allfile = dirinfo.GetFiles("*.*", SearchOption.TopDirectoryOnly);
                    iEtape=6;
                    foreach (FileInfo fs in allfile)
                    {
                        iEtape=7;
                        if (DetectMedia.IsMediaFile(fs.Name))
                        {
                            iEtape=8;
                            mediaitem = MovieObj.folder + "\\" + fs.Name;

                            break;
                        }
                    }

                }

                iEtape=9;
                if (session != null)
                {
                    iEtape=10;
                    // The path passes through RemoveDiacritics before PlayMedia; st is also
                    // reported in the error file, so it is set before the call that can throw.
                    st=Conversion.RemoveDiacritics(mediaitem);
                    // Short pauses are placed before and after PlayMedia, ahead of the full-screen
                    // switch.
                    Thread.Sleep(100);
                    MediaCenterEnvironment.PlayMedia(aMedia, st, false);
					Thread.Sleep(200);
                    
                
                    iEtape=11;
                    if (MediaCenterEnvironment.MediaExperience != null)
                    {
                        // MediaExperience is null-checked because full screen can only be
                        // requested once a media experience exists.
                        MediaCenterEnvironment.MediaExperience.GoToFullScreen();
					    
                    }
                    iEtape=12;
                }

            }
            catch (System.Exception e)
            {
                string content ="PMError @ "+st+" \n> "+iEtape.ToString()+"\n> "+ e.Message;
                string savePath = System.Environment.GetEnvironmentVariable("TEMP") + "\\DVDBrowser";
                FileUtil.SaveStringToFile(content, savePath + "\\PMError.txt");


            }
        }
		/// <summary>
		/// Stores the text and mode that thread_BuildReturnList reads, then shows the Search genre.
		/// </summary>
		public void Search(string strSearch,string strMode)
		{		
			SearchText = strSearch;
            SearchMode = strMode;
            
            DisplayListMovie(_GenreSearch,"Search result");
		}
        /// <summary>
        /// Empty text plus "Watch" mode makes thread_BuildReturnList rebuild the unseen list
        /// through RefreshMovieNew.
        /// </summary>
        public void DisplayNew()
        {
            SearchText = "";
            SearchMode = "Watch";
            
            DisplayListMovie(_GenreWatch,"Watch List");

        }

        private bool _isBusy = false;
        /// <summary>
        /// Each change notifies IsNotBusy as well, because that property has no setter of its own
        /// to raise it.
        /// </summary>
        public bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                _isBusy = value;
                FirePropertyChanged("IsBusy");
                FirePropertyChanged("IsNotBusy");
            }
        }
        public bool IsNotBusy
        {
            get { return !_isBusy; }
        }
		
		/// <summary>
		/// Takes the version from the assembly full name, in the form "Name, Version=a.b.c.d,
		/// Culture=...". The offset 8 skips the eight characters of "Version=", and the cut at the
		/// next comma leaves "a.b.c.d".
		/// </summary>
		public string CurrentVersion
		{
			get {
					string stVersion = Assembly.GetExecutingAssembly().FullName;
					stVersion=stVersion.Substring(stVersion.IndexOf("Version=",0)+8);
					stVersion=stVersion.Substring(0,stVersion.IndexOf(",",0));	
					
					return "DVDBrowser "+stVersion;
				}
		}
		
        /// <summary>
        /// Opens the search page; the page later calls Search with the text and mode.
        /// </summary>
        public void GotoSearch()
        {
            Dictionary<string, object> d = new Dictionary<string, object>();
            d["Applic"] = this;
            session.GoToPage("resx://DVDBrowser/DVDBrowser.Resources/Search", d);

        }
        /// <summary>
        /// Deletes the cache so thread_PrepareLibrary has to rebuild, and empties the lists. The
        /// immediate notifications show empty lists while the rebuild runs;
        /// Endthread_PrepareLibrary raises them again when it finishes.
        /// </summary>
        public void Refresh()
        {

            string strCachePath = System.Environment.GetEnvironmentVariable("TEMP") + "\\DVDBrowserData";
            if (File.Exists(strCachePath + ".dat"))
            {
                File.Delete(strCachePath + ".dat");
            }
            _ListMovies.Clear();
            ser._ListGenres.Clear();
					

			SetBusy("Refreshing Library",true);			
							
			Application.DeferredInvokeOnWorkerThread(thread_PrepareLibrary, Endthread_PrepareLibrary, this);

			FirePropertyChanged("ListResult");
            FirePropertyChanged("ListGenre");



        }
        

		/// <summary>
		/// Assigned by the constructor, so it refers to the most recently created instance.
		/// </summary>
		private static Applic singleApplicationInstance;

   

        

    }

        

}
