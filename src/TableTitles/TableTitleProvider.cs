namespace TableTitles
{
    /// <summary>
    /// The iPoker XML importer registered for HM3 and PT4: titles the table window and stores the hand
    /// exactly as HandCapture.HandHistoryImporter does.
    /// </summary>
    internal class TableTitleProvider : HandCapture.HandHistoryImporter
    {
    }
}
