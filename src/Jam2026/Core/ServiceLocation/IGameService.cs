namespace Jam2026.Core.ServiceLocation
{
    /// <summary>
    /// Marker for everything the ServiceLocator holds; a service registers itself under this
    /// interface's subtypes or its own type.
    /// </summary>
    public interface IGameService
    {
    }
}
