using AlraNor.Common.Wpf.Controls;
using System.Windows;

namespace AlraNor.Views
{
    /// <summary>
    /// Interaction logic for ErrorView.xaml
    /// </summary>
    public partial class ErrorView : PCCWindow
    {
        /// <summary>
        /// All behaviour comes from the XAML and the PCCWindow base; ErrorBox supplies the
        /// DataContext.
        /// </summary>
        public ErrorView()
        {
            InitializeComponent();
        }
    }
}
