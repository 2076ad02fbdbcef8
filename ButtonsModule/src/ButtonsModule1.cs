/*
 * Prism module that registers ButtonsView with the region named ButtonsRegion when the module is
 * initialized, using the region manager passed to its constructor; it registers no types.
 */
using Prism.Ioc;
using Prism.Modularity;
using Prism.Regions;

namespace ButtonsModule
{
    public class ButtonsModule1 : IModule
    {
        private readonly IRegionManager regionManager;

        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
        }

        public void OnInitialized(IContainerProvider containerProvider)
        {
            regionManager.RegisterViewWithRegion("ButtonsRegion", typeof(ButtonsView));
        }

        public ButtonsModule1(IRegionManager regionManager)
        {
            this.regionManager = regionManager;
        }
    }
}
