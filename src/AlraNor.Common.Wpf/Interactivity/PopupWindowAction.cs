using System;
using System.Reflection;
using System.Windows;
using AlraNor.Common.Wpf.Actions;
using AlraNor.Common.Wpf.Controls;
using AlraNor.Common.Wpf.Mvvm;
using CommonServiceLocator;

namespace AlraNor.Common.Wpf.Interactivity
{
    /// <summary>
    /// Placed in a view's XAML, it listens to an interaction request (any object with a Raised
    /// event whose arguments carry the notification as Context) and, when it is raised, opens the
    /// view registered under ViewName in a modal PCCWindow. The view's view model is configured
    /// with the notification's Content first; its Closed event closes the window. Raise returns
    /// once the window is closed.
    /// </summary>
    public class PopupWindowAction : FrameworkElement
    {
        public static readonly DependencyProperty RequestProperty = DependencyProperty.Register(
            nameof(Request), typeof(object), typeof(PopupWindowAction), new PropertyMetadata(OnRequestChanged));

        public static readonly DependencyProperty ViewNameProperty = DependencyProperty.Register(
            nameof(ViewName), typeof(string), typeof(PopupWindowAction));

        public PopupWindowAction()
        {
            Visibility = Visibility.Collapsed;
        }

        public object Request
        {
            get => GetValue(RequestProperty);
            set => SetValue(RequestProperty, value);
        }

        public string ViewName
        {
            get => (string)GetValue(ViewNameProperty);
            set => SetValue(ViewNameProperty, value);
        }

        private static void OnRequestChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            MethodInfo handler = typeof(PopupWindowAction).GetMethod(nameof(OnRaised), BindingFlags.NonPublic | BindingFlags.Instance);
            if (e.OldValue?.GetType().GetEvent("Raised") is EventInfo oldEvent)
            {
                oldEvent.RemoveEventHandler(e.OldValue, Delegate.CreateDelegate(oldEvent.EventHandlerType, d, handler));
            }

            if (e.NewValue?.GetType().GetEvent("Raised") is EventInfo newEvent)
            {
                newEvent.AddEventHandler(e.NewValue, Delegate.CreateDelegate(newEvent.EventHandlerType, d, handler));
            }
        }

        private void OnRaised(object sender, EventArgs e)
        {
            object notification = e.GetType().GetProperty("Context").GetValue(e);
            IViewModelContainer view = ServiceLocator.Current.GetInstance<IViewModelContainer>(ViewName);
            PopupWindowViewModel viewModel = (PopupWindowViewModel)((IViewModelContainer<object>)view).ViewModel;

            PCCWindow window = new PCCWindow
            {
                Title = (string)notification.GetType().GetProperty("Title").GetValue(notification),
                Content = view,
                Owner = Window.GetWindow(this),
                SizeToContent = SizeToContent.WidthAndHeight,
                WindowStartupLocation = WindowStartupLocation.CenterOwner
            };
            viewModel.Closed += (s, a) => window.Close();
            viewModel.Configure(notification.GetType().GetProperty("Content").GetValue(notification));
            window.ShowDialog();
        }
    }
}
