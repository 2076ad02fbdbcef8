/*
 * Prism module that, on initialization, attaches TreeSettingsView to the "TreeRegion" region by
 * view discovery; it adds no container registrations.
 */
using Prism.Ioc;
using Prism.Modularity;
using Prism.Regions;

namespace TreeSettingsModule
{
    public class TreeSettingsModule1 : IModule
    {
        private readonly IRegionManager regionManager;

        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
        }

        public void OnInitialized(IContainerProvider containerProvider)
        {
            regionManager.RegisterViewWithRegion("TreeRegion", typeof(TreeSettingsView));
        }

        /// <summary>
        /// Prism's container supplies the region manager that OnInitialized later uses.
        /// </summary>
        public TreeSettingsModule1(IRegionManager regionManager)
        {
            this.regionManager = regionManager;
        }
    }
}
