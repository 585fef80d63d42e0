using ElementCapture.Models;
using ElementCapture.SQL;
using ElementCapture.Tools;

using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace ElementCapture.Services
{
    /// <summary>
    /// Interface for data store
    /// </summary>
    /// <typeparam name="T">Object Type</typeparam>
    public interface IDataStore<T>
    {
        /// <summary>
        /// Saves an object to the database async
        /// </summary>
        /// <param name="item">Object to save</param>
        /// <returns>bool of success/failure</returns>
        Task<bool> SaveItemAsync(T item);

        /// <summary>
        /// Deletes an object from the database async
        /// </summary>
        /// <param name="loopElementId">the id of the object to delete</param>
        /// <returns>bool of success/failure</returns>
        Task<bool> DeleteItemsAsync(Guid loopElementId);
    }

    /// <summary>
    /// Project Datastore interface used via dependancy service
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public interface IDataStoreProject<T> 
    {
        /// <summary>
        /// Gets a list of Projects by string , async
        /// </summary>
        /// <param name="searchString">search term</param>
        /// <returns>list of project models</returns>
        Task<IEnumerable<T>> GetItemsAsync(string searchString);

        /// <summary>
        /// Gets a project by project number, async
        /// </summary>
        /// <param name="number"></param>
        /// <returns></returns>
        Task<T> GetItemAsync(string number);

        /// <summary>
        /// Saves a Object via data store, async
        /// </summary>
        /// <param name="item">Project to save</param>
        /// <returns>true/false save success</returns>
        Task<bool> SaveItemAsync(T item);

        /// <summary>
        /// Deletes a object via the database, async
        /// </summary>
        /// <param name="id">Project id to delete</param>
        /// <returns>true/false success</returns>
        Task<bool> DeleteItemAsync(Guid id);
    }

    /// <summary>
    /// Loop Element DataStore interface used via dependancy service
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public interface IDataStoreLoop<T>
    {
        /// <summary>
        /// Gets a list of loop elements based on string, async
        /// </summary>
        /// <param name="searchString">term to search for</param>
        /// <param name="ProjectId">Project associated with loop element</param>
        /// <returns>list of loop elements</returns>
        Task<IEnumerable<T>> GetItemsAsync(string searchString, Guid ProjectId, OrderTypeEnum orderType);

        /// <summary>
        /// Gets a Loop Element based on element number, async
        /// </summary>
        /// <param name="serial">Serial Number of loop element to search for</param>
        /// <param name="ProjectId">Project Id associated with loop elemnet</param>
        /// <returns></returns>
        Task<T> GetItemAsync(string serial, Guid ProjectId);

        /// <summary>
        /// Gets a Loop Element based on element number, async
        /// </summary>
        /// <param name="elementType">Element Type search for</param>
        /// <param name="elementNumber">Element number to search for</param>
        /// <param name="ProjectId">Project Id associated with element</param>
        /// <returns></returns>
        Task<T> GetItemAsync(ElementTypeEnum elementType, string elementNumber, string subElementNumber, Guid ProjectId);

        /// <summary>
        /// Saves a Loop Element, async
        /// </summary>
        /// <param name="item">Loop Element to save</param>
        /// <returns>true/false sucess</returns>
        Task<bool> SaveItemAsync(T item);

        /// <summary>
        /// Deletes a Loop Element for database
        /// </summary>
        /// <param name="id">Id of Loop element to Delete</param>
        /// <returns>true/false success</returns>
        Task<bool> DeleteItemAsync(Guid id);
    }

    /// <summary>
    /// Helper class to combine the datas stores to allow ease of access
    /// </summary>
    public class DataStoreBase
    {
        /// <summary>
        /// Datastore for Project
        /// </summary>
        public IDataStoreProject<ProjectModel> ProjectDataStore => DependencyService.Get<IDataStoreProject<ProjectModel>>() ?? new ProjectDataStore();

        /// <summary>
        /// Datastore for Loop Element
        /// </summary>
        public IDataStoreLoop<LoopElementModel> LoopDataStore => DependencyService.Get<IDataStoreLoop<LoopElementModel>>() ?? new LoopElementDataStore();

        /// <summary>
        /// Datastore for LoopElementInfo Element
        /// </summary>
        public IDataStore<LoopElementInfoModel> LoopElementInfoDataStore => DependencyService.Get<IDataStore<LoopElementInfoModel>>() ?? new LoopElementInfoDataStore();
    }

    /// <summary>
    /// SQL Datastore for loop elements
    /// </summary>
    public class LoopElementDataStore : IDataStoreLoop<LoopElementModel>
    {
        /// <summary>
        /// Each store creates its own LocalDatabase and connection on the same file, so project,
        /// loop and info stores coordinate only through the shared DbState flags.
        /// </summary>
        private LocalDatabase localDB;

        public LoopElementDataStore()
        {
            // The file name must match in all three stores so they read and write the same
            // database.
            localDB = new LocalDatabase(DependencyService.Get<IFileHandler>().GetLocalFilePath("IntegralScanDatabase.db3"));
        }

        public async Task<bool> SaveItemAsync(LoopElementModel item)
        {
            // This returns false when the save was skipped because the database was busy.
            return await Task.FromResult(localDB.SaveLoopElement(item));
        }

        public async Task<bool> DeleteItemAsync(Guid id)
        {
            localDB.DeleteLoopElement(id);
            return await Task.FromResult(true);
        }

        public async Task<IEnumerable<LoopElementModel>> GetItemsAsync(string searchString, Guid ProjectId, OrderTypeEnum orderType)
        {
            // The work runs synchronously on the calling thread. Task.FromResult only wraps the
            // finished result, so a busy or cancelled read comes back as null.
            return await Task.FromResult(localDB.GetLoopElements(searchString, ProjectId, orderType));
        }

        public async Task<LoopElementModel> GetItemAsync(string serial, Guid ProjectId)
        {
            return await Task.FromResult(localDB.GetLoopElement(serial, ProjectId));
        }

        public async Task<LoopElementModel> GetItemAsync(ElementTypeEnum elementType, string elementNumber, string subElementNumber, Guid ProjectId)
        {
            return await Task.FromResult(localDB.GetFirstLoopElement(elementType, elementNumber, subElementNumber, ProjectId));
        }
    }

    /// <summary>
    /// SQL Datastore for loop element infos
    /// </summary>
    internal class LoopElementInfoDataStore : IDataStore<LoopElementInfoModel>
    {
        private LocalDatabase localDB;

        public LoopElementInfoDataStore()
        {
            localDB = new LocalDatabase(DependencyService.Get<IFileHandler>().GetLocalFilePath("IntegralScanDatabase.db3"));
        }

        public async Task<bool> SaveItemAsync(LoopElementInfoModel item)
        {
            return await Task.FromResult(localDB.SaveLoopElementInfo(item));
        }

        public async Task<bool> DeleteItemsAsync(Guid loopElementId)
        {
            localDB.DeleteLoopElementInfos(loopElementId);
            return await Task.FromResult(true);
        }
    }

    /// <summary>
    /// SQL Datastore for Project
    /// </summary>
    public class ProjectDataStore : IDataStoreProject<ProjectModel>
    {
        private LocalDatabase localDB;

        public ProjectDataStore()
        {
            localDB = new LocalDatabase(DependencyService.Get<IFileHandler>().GetLocalFilePath("IntegralScanDatabase.db3"));
        }

        public async Task<bool> SaveItemAsync(ProjectModel item)
        {
            return await Task.FromResult(localDB.SaveProject(item));
        }

        public async Task<bool> DeleteItemAsync(Guid id)
        {
            localDB.DeleteProject(id);
            return await Task.FromResult(true);
        }

        public async Task<IEnumerable<ProjectModel>> GetItemsAsync(string searchString)
        {
            return await Task.FromResult(localDB.GetProjects(searchString));
        }

        public async Task<ProjectModel> GetItemAsync(string number)
        {
            return await Task.FromResult(localDB.GetProjectFromNumber(number));
        }
    }

    /// <summary>
    /// Class to Deserialize settings
    /// </summary>
    public class SettingsDataStore
	{
        private Models.ElementTypeSettings.ElementTypeSettings elementTypeSettings;
        public Models.ElementTypeSettings.ElementTypeSettings ElementTypeSettings
        {
            get { return elementTypeSettings; }
            set { elementTypeSettings = value; }
        }

        /// <summary>
        /// The main constructor
        /// </summary>
        public SettingsDataStore()
        {
            var assembly = typeof(SettingsDataStore).GetTypeInfo().Assembly;
            // The resource name must match the assembly's embedded file path including its
            // namespace prefix. If it does not, stream is null and the StreamReader throws.
            using (Stream stream = assembly.GetManifestResourceStream("ElementCapture.Resources.ElementTypeSettings.xml"))
            {
                using (var reader = new StreamReader(stream))
                {
                    // Any XML that does not match the ElementTypeSettings shape throws here, from
                    // inside the constructor.
                    var deserializer = new System.Xml.Serialization.XmlSerializer(typeof(Models.ElementTypeSettings.ElementTypeSettings));
                    ElementTypeSettings = (Models.ElementTypeSettings.ElementTypeSettings)deserializer.Deserialize(reader);
                }
            }
        }
    }
}
