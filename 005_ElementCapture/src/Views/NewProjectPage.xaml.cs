using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace ElementCapture.Views {
    [XamlCompilation (XamlCompilationOptions.Compile)]
    public partial class NewProjectPage : global::Xamarin.Forms.ContentPage {
        
        Models.ProjectModel OldProjectData;
        bool SaveChanges;
        /// <summary>
        /// Longest project number allowed, counted after special characters are removed.
        /// </summary>
        const int MAX_PROJECTNOLENGTH = 15;
        
        public ViewModels.NewProjectViewModel ProjectDetailsVM {
            get {
                return this.projectDetailsVM;
            }
            set {
                this.projectDetailsVM = value;
            }
        }
        
        ViewModels.NewProjectViewModel projectDetailsVM = new ViewModels.NewProjectViewModel ();
        
        string OldData = "";

        /// <summary>
        /// New project: versions are copied in order, the picker shows only for more than one, and
        /// the first is preselected; an empty list preselects the enum's default.
        /// </summary>
        public NewProjectPage (List<Models.SWVersionEnum> swVersions)  {
            this.InitializeComponent ();
            this.BindingContext = this.ProjectDetailsVM;
            if (swVersions is object) {
                foreach (var item in swVersions) {
                    this.ProjectDetailsVM.SwVersions.Add (item);
                }
                if (this.ProjectDetailsVM.SwVersions.Count > 1) {
                    this.ProjectDetailsVM.Project.SwSelectorVisible = true;
                }
                this.ProjectDetailsVM.Project.SwVersion = this.ProjectDetailsVM.SwVersions.FirstOrDefault ();
            }
            this.ProjectDetailsVM.Title = Properties.Resources.ProjectNew;
        }

        public NewProjectPage (Models.ProjectModel projectData, List<Models.SWVersionEnum> swVersions)  {
            this.InitializeComponent ();
            if (swVersions is object) {
                foreach (var item in swVersions) {
                    this.ProjectDetailsVM.SwVersions.Add (item);
                }
            }
            // The snapshot is taken before this constructor changes projectData below;
            // CheckChanges compares against it.
            this.OldData = Services.XMLSerilizer.GetXMLString (projectData);
            // A copy, because projectData becomes the bound Project and edits change it in place;
            // Disappearing restores from this copy.
            this.OldProjectData = new Models.ProjectModel {
                Name = projectData.Name,
                Number = projectData.Number,
                SwVersion = projectData.SwVersion
            };
            if (this.ProjectDetailsVM.SwVersions.Count > 1) {
                projectData.SwSelectorVisible = true;
            }
            if (this.ProjectDetailsVM.SwVersions.Count == 1) {
                projectData.SwVersion = this.ProjectDetailsVM.SwVersions.FirstOrDefault ();
            }
            this.ProjectDetailsVM.Project = projectData;
            this.BindingContext = this.ProjectDetailsVM;
            this.ProjectDetailsVM.Title = Properties.Resources.ProjectEdit;
        }

        /// <summary>
        /// Name is checked before number, so only one warning shows at a time.
        /// </summary>
        async void Save_Clicked(object sender, EventArgs e)  {
            if (SQL.DbState.IsBusy) {
                await this.DisplayAlert (Properties.Resources.WarningTitle, Properties.Resources.ErrorDbBusy, Properties.Resources.ButtonOk);
                return;
            }
            var errorMessage = "";
            if (Tools.DataValidator.IsProjectNameValid (this.ProjectDetailsVM.Project.Name)) {
                if (Tools.DataValidator.IsProjectNumberValid (this.ProjectDetailsVM.Project.Number)) {
                    // Set before PopAsync, since popping raises Disappearing, which reads this
                    // flag to choose between saving and discarding.
                    this.SaveChanges = true;
                    await this.Navigation.PopAsync ();
                } else {
                    errorMessage = Properties.Resources.WarningProjectNumber;
                }
            } else {
                errorMessage = Properties.Resources.WarningProjectName;
            }
            if (!String.IsNullOrEmpty(errorMessage)) {
                await this.DisplayAlert (Properties.Resources.WarningTitle, errorMessage, Properties.Resources.ButtonOk);
            }
        }

        bool CheckChanges() {
            if (Services.XMLSerilizer.GetXMLString (this.ProjectDetailsVM.Project) != this.OldData) {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Without Save and with edits, an existing project gets its old name, number and version
        /// back and is still sent so LastViewed updates; a new one is not sent at all. Unedited or
        /// saved, the project is sent as it stands.
        /// </summary>
        async void ContentPage_Disappearing (object sender, EventArgs e) {
            if (!this.SaveChanges) {
                if (this.CheckChanges ()) {
                    // Null only for a new project, which has no old values.
                    if (this.OldProjectData != null) {
                        this.ProjectDetailsVM.Project.Name = this.OldProjectData.Name;
                        this.ProjectDetailsVM.Project.Number = this.OldProjectData.Number;
                        this.ProjectDetailsVM.Project.SwVersion = this.OldProjectData.SwVersion;
                        this.ProjectDetailsVM.Project.LastViewed = DateTime.UtcNow;
                        MessagingCenter.Send<NewProjectPage, Models.ProjectModel> (this, "SaveProjectItem", this.ProjectDetailsVM.Project);
                        await this.DisplayAlert (Properties.Resources.WarningTitle, Properties.Resources.WarningChangesDiscarded, Properties.Resources.ButtonOk);
                    } else if (!String.IsNullOrEmpty(this.ProjectDetailsVM.Project.Name) || !String.IsNullOrEmpty(this.ProjectDetailsVM.Project.Number)) {
                        await this.DisplayAlert (Properties.Resources.WarningTitle, Properties.Resources.WarningChangesDiscarded, Properties.Resources.ButtonOk);
                    }
                } else {
                    this.ProjectDetailsVM.Project.LastViewed = DateTime.UtcNow;
                    MessagingCenter.Send<NewProjectPage, Models.ProjectModel> (this, "SaveProjectItem", this.ProjectDetailsVM.Project);
                }
            } else {
                this.ProjectDetailsVM.Project.LastViewed = DateTime.UtcNow;
                MessagingCenter.Send<NewProjectPage, Models.ProjectModel> (this, "SaveProjectItem", this.ProjectDetailsVM.Project);
            }
        }

        void EntryNumber_TextChanged (object sender, TextChangedEventArgs e) {
            var entry = sender as Entry;
            var number = e.NewTextValue;
            Tools.Helper.RemoveSpecialChars (number, out number);
            SetValidValue (entry, number, MAX_PROJECTNOLENGTH, e.OldTextValue);
        }

        /// <summary>
        /// Reset on each appearance, so a Save from an earlier visit does not carry over.
        /// </summary>
        void ContentPage_Appearing (object sender, EventArgs e) {
            this.SaveChanges = false;
        }

        async void SetValidValue (Entry entry, string newvalue, int maxLength, string oldValue) {
            // A 16th character restores the previous text, or clears the field when there was
            // none, and names the limit in the warning.
            if (newvalue.Length > maxLength) {
                if (String.IsNullOrEmpty(oldValue)) {
                    entry.Text = "";
                } else {
                    entry.Text = oldValue;
                }
                await this.DisplayAlert (Properties.Resources.ErrorProjectNumberToLongTitle, String.Format (Properties.Resources.ErrorProjectNumberToLong, maxLength), Properties.Resources.ButtonOk);
            } else {
                entry.Text = newvalue;
            }
        }

        async void ChangeSwVersion_Clicked (object sender, EventArgs e) {
            var btn = sender as Button;
            if (btn.CommandParameter is object) {
                try {
                    var data = btn.CommandParameter as ViewModels.NewProjectViewModel;
                    if (data is object && this.ProjectDetailsVM.SwVersions is object && this.ProjectDetailsVM.SwVersions.Count > 0) {
                        var transitems = new List<string>();
                        foreach (var item in data.SwVersions) {
                            // Entries are shown by the resource "SWVersion_" plus the enum name,
                            // and the choice is matched back by the same text; the first match
                            // wins.
                            transitems.Add(Properties.Resources.ResourceManager.GetString("SWVersion_" + item.ToString()));
                        }
                        var selected = await this.DisplayActionSheet (Properties.Resources.SelectElementType, Properties.Resources.ButtonCancel, null, transitems.ToArray());
                        if (selected != Properties.Resources.ButtonCancel) {
                            foreach (var item in data.SwVersions) {
                                if (Properties.Resources.ResourceManager.GetString("SWVersion_" + item.ToString()) == selected) {
                                    data.Project.SwVersion = item;
                                    return;
                                }
                            }
                        }
                    }
                } catch (Exception) {
                }
            }
        }
    }
}
