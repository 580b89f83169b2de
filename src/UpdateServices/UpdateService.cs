namespace UpdateServices
{
    /// <summary>
    /// PT4 follow-ups offered after PT4 is selected. Each one is recorded as done for the running
    /// session (the service is resolved anew each time, hence the static state).
    /// </summary>
    internal class UpdateService : IUpdateService
    {
        private static bool applied;
        private static bool tourneyFeatureEnabled;

        public bool IsApplied() => applied;

        public void Apply() => applied = true;

        public bool IsTourneyFeatureEnabled() => tourneyFeatureEnabled;

        public void EnableTourneyFeature() => tourneyFeatureEnabled = true;
    }
}
