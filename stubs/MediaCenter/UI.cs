// Stand-in for Windows Media Center's UI framework: its renderer cannot be had here.
// Nothing is drawn. GoToPage loads the page's markup as XML and keeps the page shown and its properties
// (static, as one host shows one page at a time); images keep their address only; worker
// threads run for real.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Threading;
using System.Xml;

namespace Microsoft.MediaCenter.UI
{
    public class ModelItem : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void FirePropertyChanged(string property)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(property));
        }
    }

    public class HistoryOrientedPageSession
    {
        public static string Page { get; private set; }
        public static IDictionary<string, object> Properties { get; private set; }

        /// <summary>
        /// Opens resx://ASSEMBLY/RESOURCESET/ENTRY: the entry must hold the page's markup as XML.
        /// </summary>
        public void GoToPage(string source, IDictionary<string, object> uiProperties)
        {
            string[] parts = source.Substring("resx://".Length).Split('/');
            Assembly assembly = Assembly.Load(parts[0]);
            byte[] markup = new ResourceManager(parts[1], assembly).GetObject(parts[2]) as byte[];
            if (markup == null)
            {
                throw new MissingManifestResourceException("No page at " + source);
            }
            new XmlDocument().Load(new MemoryStream(markup));
            Properties = uiProperties;
            Page = source;
        }
    }

    public class Image : IDisposable
    {
        public Image(string source) : this(source, null)
        {
        }

        public Image(string source, ImageRequirements requirements)
        {
            Source = source;
        }

        public string Source { get; private set; }

        public void Dispose()
        {
        }
    }

    public class ImageRequirements
    {
        public ImageRequirements(Size maximumSize)
        {
        }
    }

    public struct Size
    {
        public Size(int width, int height) : this()
        {
            Width = width;
            Height = height;
        }

        public int Width { get; set; }
        public int Height { get; set; }

        public static bool operator ==(Size left, Size right)
        {
            return left.Width == right.Width && left.Height == right.Height;
        }

        public static bool operator !=(Size left, Size right)
        {
            return !(left == right);
        }

        public override bool Equals(object obj)
        {
            return obj is Size && this == (Size)obj;
        }

        public override int GetHashCode()
        {
            return Width ^ (Height << 16);
        }
    }

    /// <summary>A copy of the items, as the page's list sees them.</summary>
    public class ListDataSet : List<object>
    {
        public ListDataSet(IEnumerable source)
        {
            foreach (object item in source) Add(item);
        }
    }

    public delegate void DeferredHandler(object args);

    public static class Application
    {
        /// <summary>Runs method at once: the stand-in has no application thread to queue it on.</summary>
        public static void DeferredInvoke(DeferredHandler method, object args)
        {
            method(args);
        }

        /// <summary>Runs work, then complete, on a foreground thread.</summary>
        public static void DeferredInvokeOnWorkerThread(DeferredHandler work, DeferredHandler complete, object args)
        {
            new Thread(() => { work(args); complete(args); }).Start();
        }
    }
}

namespace Microsoft.MediaCenter.UI.Drawing
{
    // Only named by a using in the add-in; nothing in it is called.
    internal static class NamespaceMarker
    {
    }
}
