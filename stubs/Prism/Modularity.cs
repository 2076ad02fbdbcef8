// Stand-in for Prism's module interface.
using Prism.Ioc;

namespace Prism.Modularity
{
    /// <summary>
    /// A module of the program: the shell calls RegisterTypes, then OnInitialized.
    /// </summary>
    public interface IModule
    {
        /// <summary>
        /// Registers the module's types with the container.
        /// </summary>
        void RegisterTypes(IContainerRegistry containerRegistry);

        /// <summary>
        /// Starts the module once its types are registered.
        /// </summary>
        void OnInitialized(IContainerProvider containerProvider);
    }
}
