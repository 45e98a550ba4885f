// Stand-in for Windows Media Center's add-in hosting API: the host program cannot be had here.
// Whatever starts the add-in (the example, a test) creates the AddInHost and calls the entry point.
using System.Collections.Generic;

namespace Microsoft.MediaCenter.Hosting
{
    public class AddInHost
    {
        private readonly MediaCenterEnvironment environment = new MediaCenterEnvironment();

        public MediaCenterEnvironment MediaCenterEnvironment
        {
            get { return environment; }
        }
    }

    public interface IAddInModule
    {
        void Initialize(Dictionary<string, object> appInfo, Dictionary<string, object> entryPointInfo);
        void Uninitialize();
    }

    public interface IAddInEntryPoint
    {
        void Launch(AddInHost host);
    }
}
