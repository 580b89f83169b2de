using System.Runtime.CompilerServices;

namespace NoOpChecks {
  /// <summary>
  /// Placeholder rule: its check always passes and it has nothing to install.
  /// </summary>
  internal class NoOpRule : IDatabaseInstaller {
    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool CheckRequirement(MessageDialog dialog) => true;
    [MethodImpl(MethodImplOptions.NoInlining)]
    public MessageDialog Install() => null;
  }
}
