/*
 * Drives the project list. It loads matching projects on a worker thread, deletes projects, and
 * saves projects received through MessagingCenter. Two one-shot subscriptions share the
 * "SaveProjectItem" message name, and the sender type (ProjectListPage or NewProjectPage) decides
 * which one handles it. The shared IsBusy guard covers loading and deleting, and
 * SQL.DbState.IsBusy keeps these steps from writing while the database is in use.
 */
using ElementCapture.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace ElementCapture.ViewModels
{
    public class ProjectListViewModel : ViewModelBase
    {
        private ObservableCollection<ProjectModel> projectList;
        private string searchString = "";
        int listCount = 0;
        List<SWVersionEnum> swVersions = new List<SWVersionEnum>();

        //Properties
        public ObservableCollection<ProjectModel> ProjectList
        {
            get => projectList;
            set => SetProperty(ref projectList, value);
        }
        public string SearchString
        {
            get => searchString;
            set => SetProperty(ref searchString, value);
        }
        public List<SWVersionEnum> SwVersions
        {
            get => swVersions;
            set => SetProperty(ref swVersions, value);
        }

        /// <summary>
        /// Has no backing field. The ListCount setter raises its change notice, so the empty-state
        /// binding updates whenever the count changes.
        /// </summary>
        public bool EmptyProjectList
        {
            get
            {
                return ListCount < 1;
            }
        }

        public int ListCount
        {
            get => listCount;
            set
            {
                // Both derived properties are re-announced only when the count really changed.
                if (SetProperty(ref listCount, value))
                {
                    OnPropertyChanged("ListCountText");
                    OnPropertyChanged("EmptyProjectList");
                }
            }
        }
        public string ListCountText
        {
            get { return string.Format(ElementCapture.Properties.Resources.ListCountText, ListCount.ToString()); }
        }

        //Commands
        public Command LoadItemsCommand { get; set; }
        public Command DeleteProjectCommand { get; set; }

        /// <summary>
        /// Unlike the loop element list, this view model creates its commands in the constructor,
        /// so it is ready to use immediately.
        /// </summary>
        public ProjectListViewModel()
        {
            ProjectList = new ObservableCollection<ProjectModel>();
            LoadItemsCommand = new Command(async () => await ExecuteLoadItemsCommand());

            DeleteProjectCommand = new Command<ProjectModel>(async (project) => await ExecuteDeleteProjectCommand(project));
        }

        public void SubscribeMessagesProjectList()
        {
            MessagingCenter.Subscribe<Views.ProjectListPage, ProjectModel>(this, "SaveProjectItem", async (obj, item) =>
            {
                MessagingCenter.Unsubscribe<Views.ProjectListPage, ProjectModel>(this, "SaveProjectItem");

                // The subscription is already gone, so a busy database is waited for rather than
                // the project left unsaved.
                while (SQL.DbState.IsBusy)
                    await Task.Delay(50);
                // After the wait this check normally passes. It fails only if the database became
                // busy again in between, and then the project is not saved.
                if (!SQL.DbState.IsBusy)
                {
                    await ProjectDataStore.SaveItemAsync(item);
                    LoadItemsCommand.Execute(null);
                }
            });
        }

        /// <summary>
        /// Same flow as the ProjectListPage handler, but this one is keyed to messages sent from
        /// NewProjectPage.
        /// </summary>
        public void SubscribeMessagesNewProject()
        {
            MessagingCenter.Subscribe<Views.NewProjectPage, ProjectModel>(this, "SaveProjectItem", async (obj, item) =>
            {
                MessagingCenter.Unsubscribe<Views.NewProjectPage, ProjectModel>(this, "SaveProjectItem");

                while (SQL.DbState.IsBusy)
                    await Task.Delay(50);
                if (!SQL.DbState.IsBusy)
                {
                    await ProjectDataStore.SaveItemAsync(item);
                    LoadItemsCommand.Execute(null);
                }
            });
        }

        async Task ExecuteDeleteProjectCommand(ProjectModel project)
        {
            await Task.Run(async () => await DeleteProject(project));
        }

        /// <summary>
        /// A null project is ignored. If the database is busy, the deletion is silently skipped.
        /// Exceptions are swallowed, and the busy flag is always reset afterwards.
        /// </summary>
        async Task DeleteProject(ProjectModel project)
        {
            if (project == null)
                return;

            // IsBusy is set without first checking it, so a delete is not blocked by a running
            // load. A load started during the delete is dropped.
            IsBusy = true;

            try
            {
                if (!SQL.DbState.IsBusy)
                {
                    await ProjectDataStore.DeleteItemAsync(project.Id);
                    // This runs on the worker thread started by ExecuteDeleteProjectCommand, so the
                    // bound list is changed on the main thread.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        ProjectList.Remove(project);
                        ListCount = ProjectList.Count;
                    });
                }
            }
            catch (Exception ex)
            {
            }

            // This can run before the queued main-thread removal, so the list may still show the
            // project for a moment after IsBusy is cleared.
            IsBusy = false;
        }

        async Task ExecuteLoadItemsCommand()
        {
            await Task.Run(async () => await LoadData());
        }

        async Task LoadData()
        {
            // Any load requested while a load or delete is running is dropped.
            if (IsBusy)
                return;

            IsBusy = true;

            try
            {
                var items = await ProjectDataStore.GetItemsAsync(SearchString);
                // The list is cleared and refilled on the main thread. The guard is released
                // there, after the UI update.
                Device.BeginInvokeOnMainThread(() =>
                {
                    ProjectList.Clear();
                    if (items != null)
                    {
                        foreach (var item in items)
                        {
                            ProjectList.Add(item);
                        }
                    }
                    ListCount = ProjectList.Count;
                    IsBusy = false;
                });
            }
            catch (Exception ex)
            {
                // Failures only release the guard. The list keeps its previous contents.
                IsBusy = false;
            }
        }
    }
}
