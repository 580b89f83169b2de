namespace Services
{
    /// <summary>
    /// Application service; registered as a singleton, nothing resolves it yet.
    /// </summary>
    internal interface IAppService
    {
    }
}
