using AlraNor.Common.Wpf.Actions;
using AlraNor.ViewModels;
using System;
using System.Windows.Controls;

namespace AlraNor.Views
{
    /// <summary>
    /// Interaction logic for SettingsView.xaml
    /// </summary>
    public partial class SettingsView : UserControl, IViewModelContainer<ISettingsViewModel>
    {
        /// <summary>
        /// Construtor of the logic.
        /// </summary>
        /// <param name="viewModel">View model to set.</param>
        public SettingsView(ISettingsViewModel viewModel)
        {
            ViewModel = viewModel;
            // Attached before InitializeComponent so an Initialized raised while the XAML loads is
            // still caught.
            ViewModel.Initialized += OnViewModelInitialized;

            InitializeComponent();
        }

        public ISettingsViewModel ViewModel { get; private set; }

        private void OnViewModelInitialized(object sender, EventArgs e)
        {
            // Bindings see the view model only after it reports ready, so settings are not shown
            // half-loaded.
            DataContext = ViewModel;
            // One-shot: later Initialized events leave DataContext alone and release this view.
            ViewModel.Initialized -= OnViewModelInitialized;
        }
    }
}
