using System.Drawing.Imaging;
using Microsoft.MediaCenter.UI;
using Microsoft.MediaCenter;
using Microsoft.MediaCenter.Hosting;
using System.Collections.Generic;
using DVDBrowser.Code;
using System.Web;
using ALibrary;
using ALibrary.Code;

namespace DVDBrowser {
    public class MyAddIn : IAddInModule, IAddInEntryPoint
    {

        private static HistoryOrientedPageSession s_session;

        /// <summary>
        /// No set-up happens here; all state is built in Launch.
        /// </summary>
        public void Initialize(Dictionary<string, object> appInfo, Dictionary<string, object> entryPointInfo)
        {
        }

        public void Uninitialize()
        {
        }

        /// <summary>
        /// MyAddIn's single entry point.  This is called when the user navigates to this add-in.
        /// </summary>
        /// <param name="host">The AddInHost object.</param>
        public void Launch(AddInHost host)
        {
            // Each launch replaces the static session, so page history from an earlier launch is
            // not carried over.
            s_session = new HistoryOrientedPageSession();
            Applic applic = new Applic(s_session, host);
            // Navigation always starts at the main menu.
            applic.GoToMenu();
        }
    }

}
