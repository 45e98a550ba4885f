using System.Windows.Forms;

namespace ALibrary.Code
{
    public class ScreenUtil
    {
        /// <summary>
        /// Sets the size of screen number AScreen, 1 being the first. With no such screen both
        /// values are left as they are.
        /// </summary>
        public static void GetScreenSize(ref decimal AWidth, ref decimal AHeight, int AScreen)
        {
            Screen[] screens = Screen.AllScreens;
            if (AScreen >= 1 && AScreen <= screens.Length)
            {
                AWidth = screens[AScreen - 1].Bounds.Width;
                AHeight = screens[AScreen - 1].Bounds.Height;
            }
        }
    }
}
