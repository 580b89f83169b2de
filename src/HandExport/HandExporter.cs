using OverlayTypes;

namespace HandExport
{
    /// <summary>
    /// The text importer registered for HM3, PT4 and H2N: writes each hand as OverlayBase does.
    /// </summary>
    internal class HandExporter : OverlayBase
    {
    }
}
