using Services;

namespace ServiceImplementations
{
    /// <summary>
    /// The registered IAppService; it has no members.
    /// </summary>
    internal class AppService : IAppService
    {
    }
}
