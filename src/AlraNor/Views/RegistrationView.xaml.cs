/*
 * Registration view that holds its injected view model and binds it as DataContext only when the
 * view model signals Initialized, doing so just once.
 */
using AlraNor.Common.Wpf.Actions;
using AlraNor.ViewModels;
using System;
using System.Windows.Controls;

namespace AlraNor.Views
{
    /// <summary>
    /// Interaction logic for RegistrationView.xaml
    /// </summary>
    public partial class RegistrationView : UserControl, IViewModelContainer<IRegistrationViewModel>
    {
        /// <summary>
        /// Construtor of the logic.
        /// </summary>
        /// <param name="viewModel">View model to set.</param>
        public RegistrationView(IRegistrationViewModel viewModel)
        {
            ViewModel = viewModel;
            // Attaching the handler before InitializeComponent means the view model is not yet the
            // DataContext while the XAML loads.
            ViewModel.Initialized += OnViewModelInitialized;

            InitializeComponent();
        }

        public IRegistrationViewModel ViewModel { get; private set; }

        private void OnViewModelInitialized(object sender, EventArgs e)
        {
            DataContext = ViewModel;
            // Removing the handler keeps any further Initialized events from rebinding the view.
            ViewModel.Initialized -= OnViewModelInitialized;
        }
    }
}
