/*
 * Keeps the injected view model and makes it the DataContext only after the view model raises
 * Initialized. Bindings in the XAML therefore see no data before initialization has happened.
 */
using AlraNor.Common.Wpf.Actions;
using AlraNor.ViewModels;
using System;
using System.Windows.Controls;

namespace AlraNor.Views
{
    /// <summary>
    /// Interaction logic for DBSelectionView.xaml
    /// </summary>
    public partial class DBSelectionView : UserControl, IViewModelContainer<IDBSelectionViewModel>
    {
        /// <summary>
        /// Construtor of the logic.
        /// </summary>
        /// <param name="viewModel">View model to set.</param>
        public DBSelectionView(IDBSelectionViewModel viewModel)
        {
            ViewModel = viewModel;
            // The handler is attached in the constructor. If Initialized was raised before this
            // view existed, the event is missed and DataContext stays unset.
            ViewModel.Initialized += OnViewModelInitialized;

            InitializeComponent();
        }

        public IDBSelectionViewModel ViewModel { get; private set; }

        private void OnViewModelInitialized(object sender, EventArgs e)
        {
            DataContext = ViewModel;
            // Detaching makes the binding happen once, so later Initialized events do not reassign
            // DataContext.
            ViewModel.Initialized -= OnViewModelInitialized;
        }
    }
}
