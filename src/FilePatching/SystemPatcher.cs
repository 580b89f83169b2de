using Betting;

namespace FilePatching
{
    /// <summary>
    /// The registered IBetRules; it has no members.
    /// </summary>
    internal class SystemPatcher : IBetRules
    {
    }
}
