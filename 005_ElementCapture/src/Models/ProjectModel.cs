/*
 * Project record stored in SQLite with id, name, number, software version and last-viewed time.
 * The Ignore-marked members (element count, its text, the selector flag and the version name)
 * exist only for display. Setting SwVersion also rebuilds SwVersionName from resources, with
 * different text depending on App.AppType.
 */
using ElementCapture.ViewModels;
using SQLite;
using System;
using System.Xml.Serialization;

namespace ElementCapture.Models
{
    public class ProjectModel : ViewModelBase
    {
        private Guid id = Guid.NewGuid();
        private string name = "";
        private string number = "";
        /// <summary>
        /// Defaults to UTC creation time. The setter bypasses SetProperty, so changes raise no
        /// notification.
        /// </summary>
        private DateTime lastViewed = DateTime.UtcNow;
        private SWVersionEnum swVersion;
        private string swVersionName = "";
        private int elementCount;
        private bool swSelectorVisible;        

        [PrimaryKey]
        public Guid Id { get => this.id; set => SetProperty(ref this.id, value); }

        public string Name { get => this.name; set => SetProperty(ref this.name, value); }

        public string Number { get => this.number; set => SetProperty(ref this.number, value); }

        public SWVersionEnum SwVersion
        {
            get => this.swVersion;
            set
            {
                // The SetProperty result is not checked, so SwVersionName is rebuilt on every
                // assignment, even of an unchanged value.
                SetProperty(ref this.swVersion, value);

                // For AppType 0, Version2 gets " IAC8.4" appended to the SWVersion_Version2
                // resource text. Version1, and every other AppType, get the bare resource text.
                if(App.AppType == 0)
                {
                    // The key is "SWVersion_" plus the enum member name. ResourceManager.GetString
                    // returns null when no resource has that key.
                    SwVersionName = Properties.Resources.ResourceManager.GetString("SWVersion_" + this.swVersion.ToString());

                    if(this.swVersion == SWVersionEnum.Version2)
                    {
                        SwVersionName += " IAC8.4";
                    }
                }
                else
                {
                    SwVersionName = Properties.Resources.ResourceManager.GetString("SWVersion_" + this.swVersion.ToString());
                }
            }
        }

        [XmlIgnore]
        public DateTime LastViewed { get => this.lastViewed; set => this.lastViewed = value; }

        /// <summary>
        /// Plain property with no notification. TextElementCount reads it into ListCountText on
        /// every access.
        /// </summary>
        [Ignore]
        [XmlIgnore]
        public int ElementCount { get => this.elementCount; set => this.elementCount = value; }

        /// <summary>
        /// Has Ignore but no XmlIgnore. Being get-only, it is still skipped by XmlSerializer.
        /// </summary>
        [Ignore]
        public string TextElementCount { get => string.Format(Properties.Resources.ListCountText, this.ElementCount.ToString()); }

        /// <summary>
        /// Flag SwVersionen Selector sichtbr
        /// </summary>
        [Ignore]
        [XmlIgnore]
        public bool SwSelectorVisible { get => this.swSelectorVisible; set => SetProperty(ref this.swSelectorVisible, value); }

        /// <summary>
        /// Versionsname
        /// V1, V2 
        /// </summary>
        [Ignore]
        [XmlIgnore]
        public string SwVersionName { get => this.swVersionName; set => SetProperty(ref this.swVersionName, value); }
    }
}
