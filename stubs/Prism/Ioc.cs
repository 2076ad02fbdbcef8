// Stand-in for Prism's container interfaces: the modules take them as arguments and call nothing on them.
namespace Prism.Ioc
{
    /// <summary>
    /// The container that a module registers its types with.
    /// </summary>
    public interface IContainerRegistry
    {
    }

    /// <summary>
    /// The container that a module resolves its types from.
    /// </summary>
    public interface IContainerProvider
    {
    }
}
