using System.Windows;

namespace AlraNor.Common.Wpf.Controls
{
    /// <summary>
    /// The program's window base: the main window, the error view and the popups are PCCWindows.
    /// </summary>
    public class PCCWindow : Window
    {
    }
}
