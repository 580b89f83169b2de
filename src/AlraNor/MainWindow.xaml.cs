/*
 * Code-behind for the main window; the constructor only loads the XAML-defined content through
 * InitializeComponent, and no other logic lives here.
 */
using System.Windows;
using System.Windows.Controls;
using System.Runtime.CompilerServices;

namespace AlraNor
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow
    {
        #region Public Constructors

        [MethodImpl(MethodImplOptions.NoInlining)]
        public MainWindow()
        {
            InitializeComponent();
        }

        #endregion

    }
}
