namespace Chimera.Core
{
    /// <summary>
    /// One module's load: the module sets isSuccessful; the loader sets isDone when LoadModule ends.
    /// </summary>
    public class LoadModuleContext
    {
        public LoadModuleContext(object module)
        {
            this.module = module;
        }

        public object module { get; private set; }
        public bool isSuccessful { get; set; }
        public bool isDone { get; internal set; }
    }

    /// <summary>
    /// How a module's load is ordered with the others.
    /// </summary>
    public interface ILoadableModuleWithSettings
    {
        /// <summary>
        /// No later module starts loading until this one is done.
        /// </summary>
        bool blockNewModulesUntilDone { get; }

        /// <summary>
        /// This module starts loading only once every module started before it is done.
        /// </summary>
        bool waitForNoModulesBeforeStarting { get; }
    }
}
