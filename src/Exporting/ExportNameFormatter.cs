/*
 * Builds an export file name from the database type and output format, using a string-table
 * format.
 */
using AlraNor.Entities;

namespace Exporting
{
    internal class ExportNameFormatter
    {
        public static string FormatFileName(DatabaseType database, OutputFormat outputFormat) => string.Format(Localization.StringTable.GetString(8316), database, outputFormat);
    }
}
