/*
 * Holds one release-note entry, a version and its notes, for binding; each setter uses ReactiveUI
 * to raise change notification only when the new value differs from the stored one.
 */
using AlraNor.Common.Wpf.Mvvm;
using ReactiveUI;

namespace AlraNor.ViewModels
{
    public class UpdateReleaseNoteViewModel : ViewModelBase
    {
        private string _Version;
        private string _Notes;

        /// <summary>
        /// The parameterless form lets InitializeNotes fill Version and Notes through an object
        /// initializer.
        /// </summary>
        public UpdateReleaseNoteViewModel()
        {
        }

        public UpdateReleaseNoteViewModel(string version, string notes)
        {
            Version = version;
            Notes = notes;
        }

        public string Version
        {
            get { return _Version; }
            set { this.RaiseAndSetIfChanged(ref _Version, value); }
        }

        public string Notes
        {
            get { return _Notes; }
            set { this.RaiseAndSetIfChanged(ref _Notes, value); }
        }
    }
}
