/*
 * Shows a modal error dialog. A MessageDialog carrying the title, text and buttons configures a
 * NotificationViewModel, which becomes the data context of an ErrorView owned by the application's
 * main window.
 */
using AlraNor.ViewModels;
using System.Windows.Forms;

namespace AlraNor.Views
{
    public class ErrorBox
    {
        public static void Show(string title, string notification, MessageBoxButtons buttons)
        {
            var content = new MessageDialog { Title = title, Notification = notification };
            content.SetButtons(buttons);

            var notificationViewModel = new NotificationViewModel();
            notificationViewModel.Configure(content);

            var view = new ErrorView
            {
                DataContext = notificationViewModel,
                Owner = System.Windows.Application.Current.MainWindow
            };

            // Closing the view model closes the window, which lets ShowDialog return, so Show
            // blocks until then.
            notificationViewModel.Closed += (s, a) =>
            {
                view?.Close();
            };
            view.ShowDialog();
        }
    }
}
