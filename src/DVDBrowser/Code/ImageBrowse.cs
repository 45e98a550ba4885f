using System;
using System.Drawing.Imaging;

using Microsoft.MediaCenter.UI;
using Microsoft.MediaCenter;

using Microsoft.MediaCenter.Hosting;

using System.Collections.Generic;

using DVDBrowser.Code;


using System.Web;

using System.Diagnostics;

using ALibrary;
using ALibrary.Code;

using Microsoft.MediaCenter.UI.Drawing;


namespace DVDBrowser.Code
{
    /// <summary>
    /// Image browse model item
    /// </summary>
    public class ImageBrowse : ModelItem
    {
        private Image _Img;
        /// <summary>
        /// Gets or sets the image.
        /// </summary>
        /// <value>The image.</value>
        public Image Img
        {
            get
            {
                return _Img;
            }
            set
            {
                _Img = value;
            }
        }

        private int _ListImagesIndex;
        /// <summary>
        /// Gets or sets the index of the list images.
        /// </summary>
        /// <value>The index of the list images.</value>
        public int ListImagesIndex
        {
            get { return _ListImagesIndex; }
            set { _ListImagesIndex = value; }
        }

        private List<string> _ListImages;
        /// <summary>
        /// Gets or sets the list images.
        /// </summary>
        /// <value>The list images.</value>
        public List<string> ListImages
        {
            get { return _ListImages; }
            set { _ListImages = value; }
        }

        private Size _MaxSize;
        /// <summary>
        /// Gets or sets the size of the max.
        /// </summary>
        /// <value>The size of the max.</value>
        public Size MaxSize
        {
            get { return _MaxSize; }
            set { _MaxSize = value; }
        }

        private Size _MinSize;
        /// <summary>
        /// Gets or sets the size of the min.
        /// </summary>
        /// <value>The size of the min.</value>
        public Size MinSize
        {
            get { return _MinSize; }
            set { _MinSize = value; }
        }

        private int _ImgHeight;
        private int _ImgWidth;

        /// <summary>
        /// _SizeHeight and _SizeWidth bound modes 1 and 2, and _SizeReg is the MinSize of mode 0;
        /// ChangeMode resets _SizeWidth's width on every call.
        /// </summary>
        private Size _SizeHeight = new Size(0, 768);
        private Size _SizeWidth = new Size(1365, 0);
        private Size _SizeReg = new Size(0, 0);

        private decimal _Ratio;

        private decimal _WndHeight;
        private decimal _WndWidth;

        /// <summary>
        /// Initializes a new instance of the <see cref="ImageBrowse" /> class.
        /// </summary>
        public ImageBrowse()
        {
            // Starts in mode 0, the pair ChangeMode recognises as the current mode.
            _MaxSize = _SizeHeight;
            _MinSize = _SizeReg;
        }

        /// <summary>
        /// Sets the images list.
        /// </summary>
        /// <param name="aIndex">a index.</param>
        /// <param name="AFolder">a folder.</param>
        /// <param name="aList">a list.</param>
        public void SetImagesList(int aIndex, string AFolder, List<string> aList)
        {
            _ListImagesIndex = aIndex;
            _ListImagesFolder = AFolder;

            _ListImages = aList;

            // Must run before ChangeMode, which reads _Ratio; a window height of zero makes the
            // decimal division throw DivideByZeroException.
            ScreenUtil.GetScreenSize(ref _WndWidth, ref _WndHeight, 1);

            // For example 1920 by 1080 gives about 1.78, which selects width 1365 in ChangeMode;
            // 1280 by 1024 gives 1.25, which selects 1228.
            _Ratio = _WndWidth / _WndHeight;
        }

        /// <summary>
        /// Sets the default img.
        /// </summary>
        /// <param name="aFilename">a filename.</param>
        public void SetDefaultImg(string aFilename)
        {
            // SetImagesList must have run first, otherwise _ListImages is null and this throws.
            if (_ListImages.Count == 0)
            {
                _Img = new Image("file://" + aFilename);
            }
        }

        private string _ListImagesFolder;

        /// <summary>
        /// Sets the img.
        /// </summary>
        public void SetImg()
        {
            // An out-of-range index, including any index on an empty list, keeps the current image
            // but still raises the change notification.
            if (ListImages.Count > ListImagesIndex && ListImagesIndex >= 0)
            {
                if (Img != null)
                {
                    Img.Dispose();
                    Img = null;
                }

                // The bitmap is opened only to read its size and is disposed at once, so the file
                // is not held open while the image is shown.
                System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(_ListImagesFolder + "\\" + _ListImages[ListImagesIndex]);

                _ImgHeight = bitmap.Height;
                _ImgWidth = bitmap.Width;

                bitmap.Dispose();

                _Img = new Image("file://" + _ListImagesFolder + "\\" + _ListImages[ListImagesIndex]);
            }
            FirePropertyChanged("Img");
        }

        /// <summary>
        /// Previous item
        /// </summary>
        public void Previous()
        {
            // Wraps both ways: with three images, Previous from 0 goes to 2 and Next from 2 goes
            // to 0.
            ListImagesIndex -= 1;
            if (ListImagesIndex < 0)
            {
                ListImagesIndex = ListImages.Count - 1;
            }
            SetImg();
        }

        /// <summary>
        /// Next item
        /// </summary>
        public void Next()
        {
            ListImagesIndex += 1;
            if (ListImagesIndex >= ListImages.Count)
            {
                ListImagesIndex = 0;
            }
            SetImg();
        }
        private int _Curmode;

        /// <summary>
        /// Switch mode of the image browser .Mode 0 : Adjust image to window height Mode 1 : Adjust image to window width Mode 2 : Adjust image to original image size.
        /// </summary>
        public void ChangeMode(bool IsWideScreen)
        {
            // The current mode is inferred from MinSize and MaxSize; any other pair counts as mode
            // 2, so the next mode is 0.
            if (MinSize == _SizeReg & MaxSize == _SizeHeight)
            {
                _Curmode = 0;
            }
            else if (MinSize == _SizeHeight & MaxSize == _SizeHeight)
            {
                _Curmode = 1;
            }
            else
            {
                _Curmode = 2;
            }

            // An image at least as tall as mode 1's height (768 pixels) skips mode 1 and moves
            // straight from mode 0 to mode 2.
            if (_Curmode == 0 & _ImgHeight >= _SizeHeight.Height)
            {
                _Curmode = 1;
            }

            _Curmode += 1;

            if (_Curmode > 2)
            {
                _Curmode = 0;
            }

            // The width is chosen before the switch so mode 2 always uses the width for the
            // current screen shape.
            if (!IsWideScreen)
            {
                _SizeWidth.Width = 1023;
            }
            else if (_Ratio < 1.7m)
            {
                _SizeWidth.Width = 1228;
            }
            else
            {
                _SizeWidth.Width = 1365;
            }

            switch (_Curmode)
            {
                case 0:
                    MinSize = _SizeReg;
                    MaxSize = _SizeHeight;
                    break;
                case 1:
                    MinSize = _SizeHeight;
                    MaxSize = _SizeHeight;
                    break;
                default:
                    MinSize = _SizeWidth;
                    MaxSize = _SizeWidth;
                    break;
            }
            // Both sizes are set before either notification, so a listener reading the other size
            // already sees the new mode.
            FirePropertyChanged("MaxSize");
            FirePropertyChanged("MinSize");
        }

    }
}
