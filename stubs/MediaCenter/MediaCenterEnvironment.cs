// Stand-in for Windows Media Center's MediaCenterEnvironment: the host program cannot be had here.
// It shows and plays nothing: each call prints one line with what it was given and keeps that
// line in Calls, where the start and the tests read it.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Microsoft.MediaCenter
{
    public enum DialogButtons { Ok }

    public enum DialogResult { Ok }

    public enum MediaType { Video, DvdVideo }

    public enum PageId { ExtensibilityUrl }

    public delegate void DialogClosedCallback(DialogResult result);

    public class MediaCenterEnvironment
    {
        public readonly List<string> Calls = new List<string>();

        public MediaCenterEnvironment()
        {
            MediaExperience = new MediaExperience(this);
        }

        public MediaExperience MediaExperience { get; private set; }

        internal void Record(string call)
        {
            lock (Calls) Calls.Add(call);
            Console.WriteLine(call);
        }

        /// <summary>Answers Ok at once: no one is there to press a button.</summary>
        public void Dialog(string text, string caption, IEnumerable buttons, int timeout, bool isModal, string imagePath, DialogClosedCallback callback)
        {
            Record("Dialog [" + caption + "] " + text);
            if (callback != null) callback(DialogResult.Ok);
        }

        public bool PlayMedia(MediaType mediaType, object media, bool addToQueue)
        {
            Record("PlayMedia " + mediaType + " " + media);
            return true;
        }

        public void NavigateToPage(PageId pageId, object pageParameters)
        {
            Record("NavigateToPage " + pageId + " " + pageParameters);
        }
    }

    public class MediaExperience
    {
        private readonly MediaCenterEnvironment environment;

        internal MediaExperience(MediaCenterEnvironment environment)
        {
            this.environment = environment;
        }

        public void GoToFullScreen()
        {
            environment.Record("GoToFullScreen");
        }
    }
}
