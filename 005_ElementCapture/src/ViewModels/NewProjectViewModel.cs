/*
 * Bindable state for the new-project form: the project being edited, the software versions offered
 * for selection, and the page title.
 */
using ElementCapture.Models;
using System.Collections.ObjectModel;

namespace ElementCapture.ViewModels
{
    public class NewProjectViewModel : ViewModelBase
    {
        private ProjectModel project = new ProjectModel();
        /// <summary>
        /// Starts empty, so the version picker offers no choices until a caller fills or replaces
        /// this collection.
        /// </summary>
        private ObservableCollection<SWVersionEnum> swVersions = new ObservableCollection<SWVersionEnum>();
        private string title = "";
        public NewProjectViewModel()
        {

        }

        public ProjectModel Project
        {
            get => project;
            set => SetProperty(ref project, value);
        }

        public ObservableCollection<SWVersionEnum> SwVersions
        {
            get => swVersions;
            set => SetProperty(ref swVersions, value);
        }

        public string Title
        {
            get => title;
            set => SetProperty(ref title, value);
        }
    }
}
