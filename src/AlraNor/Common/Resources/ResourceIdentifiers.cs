namespace AlraNor.Common.Resources
{
    /// <summary>
    /// Resource keys used by the database selection; each key is the constant's name.
    /// </summary>
    internal static class ResourceIdentifiers
    {
        public const string CheckTrueStarHistorysNotification = nameof(CheckTrueStarHistorysNotification);

        public const string CheckTrueStarHistorysTitle = nameof(CheckTrueStarHistorysTitle);

        public const string EnableTourneyNotification = nameof(EnableTourneyNotification);

        public const string ResetDatabaseCaption = nameof(ResetDatabaseCaption);

        public const string UpgradeHM3DBNotification = nameof(UpgradeHM3DBNotification);

        public const string UpgradeHM3DBTitle = nameof(UpgradeHM3DBTitle);
    }
}
