namespace DVDBrowser.Code
{
    /// <summary>
    /// What the library cache holds: the genres, with ALL first, and the version that wrote them.
    /// </summary>
    [System.Serializable()]
    public class ObjectToSerialize
    {
        public Genres _ListGenres = new Genres();
        public string Version = "";
    }
}
