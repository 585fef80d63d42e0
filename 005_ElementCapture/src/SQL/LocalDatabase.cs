using System;
using System.Collections.Generic;
using System.Linq;

using SQLite;

using ElementCapture.Models;
using ElementCapture.Tools;

namespace ElementCapture.SQL
{
    /// <summary>
    /// Wraps one SQLite connection and guards every public call with the shared DbState flags: a
    /// call made while IsBusy is set returns null or false or does nothing instead of waiting, so
    /// callers must treat null as "busy or cancelled", not "not found".
    /// </summary>
    public class LocalDatabase
    {
        readonly SQLiteConnection database;

        /// <summary>
        /// Creates a SQLtie Database
        /// </summary>
        /// <param name="dbFile">Fild to create local</param>
        public LocalDatabase(string dbFile)
		{
            // Opening the connection creates the file if it does not exist yet, so the tables
            // below can always be created on first run.
            database = new SQLiteConnection(dbFile);
                    
            //Create the table 
            database.CreateTable<ProjectModel>();
            // CreateTable leaves an existing table and its rows in place, so it is run on every
            // construction without wiping data.
            database.CreateTable<LoopElementModel>();
            database.CreateTable<LoopElementInfoModel>();
        }

        /// <summary>
        /// Get a list of Projects, Optionally can be filterd by a search,
        /// can also be cancelled during a search to make it faster.
        /// </summary>
        /// <param name="searchString">Optional search string to filter results</param>
        /// <returns>List of ProjectModels</returns>
        public List<ProjectModel> GetProjects(string searchString)
        {
            // A second caller is turned away rather than queued, so a null result here means the
            // list was not read at all.
            if (DbState.IsBusy)
            {
                //There is another scan happening, need to wait till its done
                return null;
            }

            DbState.IsBusy = true;
            // Cancel is cleared at the start so that only a cancel raised during this read
            // discards the result.
            DbState.Cancel = false;

            List<ProjectModel> projects = new List<ProjectModel>();

            //Get all items if null
            if (string.IsNullOrEmpty(searchString))
            {
                projects = database.Table<ProjectModel>()
                    .OrderByDescending(x => x.LastViewed)
                    .ToList();
            }
            else
            {
                // The filter lowercases both sides, so "ab" matches a project named "AB-12" or
                // numbered "ab12". A null Name or Number on a stored row would fail inside this
                // lambda.
                projects = database.Table<ProjectModel>()
                    .Where(x => x.Name.ToLower().Contains(searchString.ToLower()) || x.Number.ToLower().Contains(searchString.ToLower()))
                    .OrderByDescending(x => x.LastViewed)
                    .ToList();
            }

            //Get Element Count from Loop Elements for project
            foreach(ProjectModel project in projects)
            {
                // ElementCount runs one count query per project, so a list of 50 projects costs 50
                // extra queries.
                project.ElementCount = ElementCount(project.Id);
            }

            // IsBusy is cleared before the cancel check so a cancelled read still frees the
            // database for the next call.
            DbState.IsBusy = false;

            // The rows are already loaded, but they are dropped because the caller is leaving and
            // would not use them.
            if (DbState.Cancel) //Person is trying to go away
            {
                return null;
            }
            else
            {
                return projects;
            }
        }

        /// <summary>
        /// Gets a Project by Project Number
        /// </summary>
        /// <param name="number">Project Number</param>
        /// <returns>ProjectModel</returns>
        public ProjectModel GetProjectFromNumber(string number)
        {
            if (DbState.IsBusy)
            {
                //There is another scan happening, need to wait till its done
                return null;
            }

            DbState.IsBusy = true;
            DbState.Cancel = false;

            // The match ignores case, so "p100" finds a project numbered "P100". If several
            // projects share a number, the first row returned is used.
            var projectList = database.Table<ProjectModel>()
                .Where(x => x.Number.ToLower() == number.ToLower())
                .ToList();

            DbState.IsBusy = false;
            if (DbState.Cancel) //Person is trying to go away
            {
                return null;
            }
            else
            {
                return projectList.FirstOrDefault();
            }
        }

        /// <summary>
        /// Saves a project to the database, INSERT or UPDATE
        /// </summary>
        /// <param name="project">ProjectModel</param>
        public bool SaveProject(ProjectModel project)
        {
            // A save skipped because another call is running returns false, and the data-store
            // wrapper reports that.
            if (DbState.IsBusy)
            {
                //Other activity using 
                return false;
            }

            DbState.IsBusy = true;

            // InsertOrReplace keys on the primary key, so saving a project whose key already
            // exists overwrites that row rather than adding a second one.
            database.InsertOrReplace(project);

            DbState.IsBusy = false;
            return true;
        }

        /// <summary>
        /// Deletes a Project from the database
        /// </summary>
        /// <param name="Id">Project id to remove</param>
        public void DeleteProject(Guid Id)
        {
            if (DbState.IsBusy)
            {
                //Other activity using 
                return;
            }

            DbState.IsBusy = true;
            // Cancel must be cleared before the child lookup, since DoGetLoopElements and the loop
            // below both stop when it is set.
            DbState.Cancel = false;

            //Get all lementels for project
            var loopElements = DoGetLoopElements("", Id, OrderTypeEnum.none);
            // The child lookup returns null when cancelled, and in that case the project row is
            // kept below.
            if(loopElements != null)
            {
                foreach (var loopElement in loopElements)
                {
                    // Stopping here leaves the project and its remaining loop elements in place,
                    // with only some children removed.
                    if (DbState.Cancel) //Person is trying to go away
                    {
                        DbState.IsBusy = false;
                        return;
                    }
                    DoDeleteLoopElement(loopElement.Id);
                }
            }
            // Children are removed first so no loop element or info row is left pointing at a
            // deleted project, and a cancel during them keeps the project row.
            if (DbState.Cancel) //Person is trying to go away
            {
                DbState.IsBusy = false;
                return;
            }
            database.Delete<ProjectModel>(Id);

            DbState.IsBusy = false;
        }

        /// <summary>
        /// Get a list of loop elements filtered by a string
        /// </summary>
        /// <param name="searchString">string to filter loops element by</param>
        /// <param name="ProjectId">Project id for loop elements</param>
        /// <returns>list of loop elements</returns>
        public List<LoopElementModel> GetLoopElements(string searchString, Guid ProjectId, OrderTypeEnum orderType)
        {
            if (DbState.IsBusy)
            {
                //There is another scan happening, need to wait till its done
                return null;
            }

            DbState.IsBusy = true;
            DbState.Cancel = false;

            var listResult = DoGetLoopElements(searchString, ProjectId, orderType);

            // The busy flag is cleared whether or not the result is null from a cancel.
            DbState.IsBusy = false;

            return listResult;
        }

        /// <summary>
        /// Performs the actual Get Loop Elements from the Database
        /// </summary>
        /// <param name="searchString">string to filter loops element by</param>
        /// <param name="ProjectId">Project id for loop elements</param>
        /// <returns>list of loop elements</returns>
        private List<LoopElementModel> DoGetLoopElements(string searchString, Guid ProjectId, OrderTypeEnum orderType)
        {
            // Loop elements without a search string return every row in the project; with one, the
            // serial, element-number and type matches are merged without duplicates.
            List<LoopElementModel> result = new List<LoopElementModel>();

            //Get all items
            if (string.IsNullOrEmpty(searchString))
            {
                result = database.Table<LoopElementModel>()
                    .Where(x => x.ProjectId == ProjectId)
                    .ToList();
            }
            else
            {
                //Check Serial number first
                result = database.Table<LoopElementModel>()
                    .Where(x => x.ProjectId == ProjectId && (x.Serial.ToLower().Contains(searchString.ToLower())))
                    .ToList();

                // The serial match is already held in result, but the whole search is abandoned so
                // the caller gets null and not a partial list.
                if (DbState.Cancel) //Person is trying to go away
                {
                    return null;
                }

                //Check Element Numbers
                string elementNumber;
                string subElementNumber;
                // The search text is split into an element number and a sub-element number, and
                // the element-number check below runs only if either part is non-empty.
                Helper.ReformatElementNumber(searchString, out elementNumber, out subElementNumber);

                // Every loop element in the project is loaded again here and each is checked by a
                // separate info query, so a project with n loop elements costs n extra queries per
                // search.
                if (!string.IsNullOrEmpty(elementNumber) || !string.IsNullOrEmpty(subElementNumber))
                {
                    //Loop through the loop element list to see if Element number matches
                    var loopElements = database.Table<LoopElementModel>()
                        .Where(x => x.ProjectId == ProjectId)
                        .ToList();

                    if (loopElements != null)
                    {
                        foreach (LoopElementModel element in loopElements)
                        {
                            if (DbState.Cancel) //Person is trying to go away
                            {
                                return null;
                            }

                            List<LoopElementInfoModel> loopElementInfos = GetLoopElementInfos(elementNumber, subElementNumber, element.Id);
                            if (loopElementInfos != null && loopElementInfos.Count > 0)
                            {
                                //Check if it exists
                                if (!result.Exists(x => x.Id == element.Id))
                                {
                                    result.Add(element);
                                }
                            }
                        }
                    }
                }

                //Check Element Type
                List<LoopElementModel> loops = database.Table<LoopElementModel>()
                    .Where(x => x.ProjectId == ProjectId && x.Type.ToLower().Contains(searchString.ToLower()))
                    .ToList();

                if (loops != null)
                {
                    foreach (LoopElementModel element in loops)
                    {
                        if (DbState.Cancel) //Person is trying to go away
                        {
                            return null;
                        }

                        //Check if it exists
                        if (!result.Exists(x => x.Id == element.Id))
                        {
                            result.Add(element);
                        }
                    }
                }
            }

            // Infos are attached before sorting because the element sort reads each item's first
            // info.
            var sortList = SortList(AddElements(result), orderType);

            if (DbState.Cancel) //Person is trying to go away
            {
                return null;
            }
            else
            {
                return sortList;
            }
        }

        /// <summary>
        /// Sorts a list of loops elements by type
        /// </summary>
        /// <param name="list">List to sort</param>
        /// <param name="orderType">Type to sort by</param>
        /// <returns>Sorted list</returns>
        private List<LoopElementModel> SortList(List<LoopElementModel> list, OrderTypeEnum orderType)
        {
            // A null list means an earlier step saw a cancel, so null is passed on.
            if (list == null)
            {
                return null;
            }

            List<LoopElementModel> sortList = new List<LoopElementModel>();

            switch (orderType)
            {
                // Any unknown order value falls through to none and keeps the database order.
                default:
                case OrderTypeEnum.none:
                    sortList = list;
                    break;
                case OrderTypeEnum.time:
                    sortList = list.OrderBy(x => x.Timestamp).ToList();
                    break;
                case OrderTypeEnum.element:
                    
                    // The first-element fields are filled in here and used as sort keys. Items
                    // with no infos get 0 in all three and sort ahead of others. A cancel gives
                    // null, which is passed on.
                    list = AddFirstElementForOrder(list);

                    //Order by first element
                    sortList = list?.
                        OrderBy(x => x.FirstElementType)
                        .ThenBy(x => x.FirstElementNumber)
                        .ThenBy(x => x.FirstSubElementNumber)
                        .ToList();
                    break;
            }

            if (DbState.Cancel) //Person is trying to go away
            {
                return null;
            }
            else
            {
                return sortList;
            }
        }

        /// <summary>
        /// Searches through Elements and looks for 1st Element for sort Order
        /// </summary>
        /// <param name="list">List of Loop Elements</param>
        /// <returns>List of Loops with 1st Element added</returns>
        private List<LoopElementModel> AddFirstElementForOrder( List<LoopElementModel> list)
        {
            // The items are changed in place, so the caller's list gets the same first-element
            // values.
            foreach (var item in list)
            {
                if (DbState.Cancel) //Person is trying to go away
                {
                    return null;
                }

                // Items with no infos are given zero keys so the sort below has a value for every
                // item.
                if(item.Elements == null || item.Elements.Count < 1)
                {
                    item.FirstElementType = 0;
                    item.FirstElementNumber = 0;
                    item.FirstSubElementNumber = 0;
                    continue;
                }

                var firstElement = item.Elements.FirstOrDefault();
                if(firstElement != null)
                {
                    item.FirstElementType = (int)firstElement.ElementType;
                    // Element numbers are stored as text but sorted as integers, so "10" comes
                    // after "9". Text that does not parse as a whole number becomes 0.
                    item.FirstElementNumber = ConvertToInt(firstElement.ElementNumber);
                    item.FirstSubElementNumber = ConvertToInt(firstElement.SubElementNumber);
                }
            }

            if (DbState.Cancel) //Person is trying to go away
            {
                return null;
            }
            else
            {
                return list;
            }
        }

        /// <summary>
        /// Converts a string to int, default 0
        /// </summary>
        /// <param name="data">string to parse to int</param>
        /// <returns>int value from string, or 0 for non int</returns>
        private int ConvertToInt(string data)
        {
            int number = 0;

            // TryParse sets number to 0 on failure, so returning 0 afterward is the same value.
            // For example "12" gives 12 and "12a" gives 0.
            if (int.TryParse(data, out number))
            {
                return number;
            }

            return 0;
        }

        /// <summary>
        /// Finds the 1st LoopElement in project with an element that contains element number
        /// </summary>
        /// <param name="ProjectId">Project id associated with loop elements</param>
        /// <param name="elementNumber">search string</param>
        /// <returns></returns>
        public LoopElementModel GetFirstLoopElement(ElementTypeEnum elementType, string elementNumber, string subElementNumber, Guid ProjectId)
        {
            if (DbState.IsBusy)
            {
                //There is another scan happening, need to wait till its done
                return null;
            }

            DbState.IsBusy = true;
            DbState.Cancel = false;

            //Placeholder for loopelement
            LoopElementModel result = null;
            //Loop through the loop element list to see if Element number matches
            var loopElements = database.Table<LoopElementModel>()
                .Where(x => x.ProjectId == ProjectId)
                .ToList();

            // Without an element or sub-element number the loop is skipped and result stays null,
            // the same as "not found".
            if (!string.IsNullOrEmpty(elementNumber) || !string.IsNullOrEmpty(subElementNumber))
            {
                if (loopElements != null)
                {
                    foreach (LoopElementModel element in loopElements)
                    {
                        if (DbState.Cancel) //Person is trying to go away
                        {
                            // IsBusy is cleared before leaving so a cancel here does not lock out
                            // later calls.
                            DbState.IsBusy = false;
                            return null;
                        }

                        // Unlike the search, this overload needs an exact case-insensitive match
                        // and the same element type, and the first loop element that matches is
                        // returned.
                        List<LoopElementInfoModel> loopElementInfos = GetLoopElementInfos(elementType, elementNumber, subElementNumber, element.Id);
                        if (loopElementInfos != null && loopElementInfos.Count > 0)
                        {
                            result = element;
                            break;
                        }
                    }
                }
            }

            DbState.IsBusy = false;

            if (DbState.Cancel) //Person is trying to go away
            {
                return null;
            }
            else
            {
                return result;
            }
        }

        /// <summary>
        /// Get a Loop ELement by Serial Number
        /// </summary>
        /// <param name="serial">serial to search for</param>
        /// <param name="ProjectId">Project ID of loop element</param>
        /// <returns>Loop element if found in database</returns>
        public LoopElementModel GetLoopElement(string serial, Guid ProjectId)
        {
            if (DbState.IsBusy)
            {
                //There is another scan happening, need to wait till its done
                return null;
            }

            DbState.IsBusy = true;
            DbState.Cancel = false;

            // Serial is compared without case. A null serial argument would fail here after IsBusy
            // is set, and IsBusy would stay set.
            List<LoopElementModel> loopList = database.Table<LoopElementModel>()
                .Where(x => x.Serial.ToLower() == serial.ToLower() && x.ProjectId == ProjectId)
                .ToList();

            //Add Elements to List
            loopList = AddElements(loopList);

            DbState.IsBusy = false;

            // If more than one loop element in the project has this serial, only the first is
            // returned; a cancel while the infos were added gives null.
            return loopList?.FirstOrDefault();
        }

        /// <summary>
        /// Saves a Loop element
        /// </summary>
        /// <param name="loopElement"></param>
        public bool SaveLoopElement(LoopElementModel loopElement)
        {
            if (DbState.IsBusy)
            {
                //Other activity using 
                return false;
            }

            DbState.IsBusy = true;
            DbState.Cancel = false;

            database.InsertOrReplace(loopElement);

            DbState.IsBusy = false;
            return true;
        }

        /// <summary>
        /// Deletes a Loop Element from the database
        /// </summary>
        /// <param name="Id">Project id to remove</param>
        public void DeleteLoopElement(Guid Id)
        {
            if (DbState.IsBusy)
            {
                //Other activity using 
                return;
            }

            DbState.IsBusy = true;
            DbState.Cancel = false;

            DoDeleteLoopElement(Id);

            DbState.IsBusy = false;
        }

        /// <summary>
        /// Infos are deleted before the loop element so none are left without a parent. This does
        /// not touch IsBusy, so callers must set and clear it.
        /// </summary>
        private void DoDeleteLoopElement(Guid Id)
		{
            //Delete all the element items
            List<LoopElementInfoModel> infoElements = GetLoopElementInfos(Id);
            if (infoElements != null)
            {
                foreach (var elementInfo in infoElements)
                {
                    // On cancel the loop element row and some infos remain, and the project delete
                    // that called this carries on to its next child.
                    if (DbState.Cancel) //Person is trying to go away
                    {
                        return;
                    }
                    DoDeleteLoopElementInfo(elementInfo.Id);
                }
            }
            database.Delete<LoopElementModel>(Id);
        }

        /// <summary>
        /// Adds Loop Element Infos to Loop list
        /// </summary>
        /// <param name="loopElementList">loop lost submitted</param>
        /// <returns>Loop list with Loop Element Infos</returns>
        private List<LoopElementModel> AddElements(List<LoopElementModel> loopElementList)
        {
            if (loopElementList == null)
            {
                return null;
            }

            foreach (var loopElement in loopElementList)
            {
                // Elements is replaced rather than added to, so calling this twice does not list
                // the same infos twice.
                loopElement.Elements = new System.Collections.ObjectModel.ObservableCollection<LoopElementInfoModel>();
                List<LoopElementInfoModel> elementInfos = GetLoopElementInfos(loopElement.Id);
                foreach (var elementInfo in elementInfos)
                {
                    if (DbState.Cancel) //Person is trying to go away
                    {
                        return null;
                    }
                    loopElement.Elements.Add(elementInfo);
                }
            }

            if (DbState.Cancel) //Person is trying to go away
            {
                return null;
            }
            else
            {
                return loopElementList;
            }
        }

        /// <summary>
        /// Gets the count of Loop Elements in a project
        /// </summary>
        /// <param name="projectId">Project scanners to count</param>
        /// <returns>Element Count</returns>
        private int ElementCount(Guid projectId)
        {
            return database.Table<LoopElementModel>()
                .Count(x => x.ProjectId == projectId);
        }

        /// <summary>
        /// Gets a list of Loop element infos filterd by string, 
        /// used for searching for a specific loop element info
        /// </summary>
        /// <param name="elementNumber">Element Number</param>
        /// <param name="subElementNumber">Sub Element Number</param>
        /// <param name="loopElementId">Loop Element id associated with number</param>
        /// <returns></returns>
        private List<LoopElementInfoModel> GetLoopElementInfos(string elementNumber, string subElementNumber, Guid loopElementId)
        {

            // Contains makes this a partial match: searching element number "1" matches "1", "10"
            // and "21". A null elementNumber with a non-empty subElementNumber would fail in this
            // query.
            List<LoopElementInfoModel> infoElements = new List<LoopElementInfoModel>();

            //Get all items
            if (string.IsNullOrEmpty(subElementNumber))
            {
                infoElements = database.Table<LoopElementInfoModel>()
                    .Where(x => x.LoopElementId == loopElementId && (x.ElementNumber.ToLower().Contains(elementNumber.ToLower())))
                    .ToList();
            }
            else
            {
                infoElements = database.Table<LoopElementInfoModel>()
                    .Where(x => x.LoopElementId == loopElementId && (x.ElementNumber.ToLower().Contains(elementNumber.ToLower()) && x.SubElementNumber.ToLower().Contains(subElementNumber.ToLower())))
                    .ToList();
            }
            return infoElements;
        }

        /// <summary>
        /// Gets A Loop Element info based on element to search for,
        /// Used to see if specific loop element and info exists
        /// </summary>
        /// <param name="elementType">Element Type</param>
        /// <param name="elementNumber">Element number</param>
        /// <param name="subElementNumber">Sub Element Number</param>
        /// <param name="loopElementId">Loop Element under the info</param>
        /// <returns></returns>
        private List<LoopElementInfoModel> GetLoopElementInfos(ElementTypeEnum elementType, string elementNumber, string subElementNumber, Guid loopElementId)
        {

            List<LoopElementInfoModel> infoElements = new List<LoopElementInfoModel>();

            //Get all items
            if (string.IsNullOrEmpty(subElementNumber))
            {
                infoElements = database.Table<LoopElementInfoModel>()
                    .Where(x => x.LoopElementId == loopElementId && (x.ElementNumber.ToLower() == elementNumber.ToLower())
                        && x.ElementType == elementType)
                    .ToList();
            }
            else
            {
                infoElements = database.Table<LoopElementInfoModel>()
                    .Where(x => x.LoopElementId == loopElementId && (x.ElementNumber.ToLower() == elementNumber.ToLower() && x.SubElementNumber.ToLower() == subElementNumber.ToLower())
                        && x.ElementType == elementType)
                    .ToList();
            }
            return infoElements;
        }

        /// <summary>
        /// Gets all the loop element infos for a specific loop element
        /// </summary>
        /// <param name="LoopElementId"></param>
        /// <returns>List of loop element infos based on loop element id</returns>
        private List<LoopElementInfoModel> GetLoopElementInfos(Guid LoopElementId)
        {
            return database.Table<LoopElementInfoModel>()
                .Where(x => x.LoopElementId == LoopElementId)
                .ToList();
        }

        /// <summary>
        /// Saves a loop element info to the database
        /// </summary>
        /// <param name="loopElementInfo">Loop Element Info</param>
        public bool SaveLoopElementInfo(LoopElementInfoModel loopElementInfo)
        {
            if (DbState.IsBusy)
            {
                //Other activity using 
                return false;
            }

            DbState.IsBusy = true;
            DbState.Cancel = false;

            database.InsertOrReplace(loopElementInfo);

            DbState.IsBusy = false;
            return true;
        }

        /// <summary>
        /// Deletes a Loop Element Info from the database
        /// </summary>
        /// <param name="Id">Project id to remove</param>
        private void DoDeleteLoopElementInfo(Guid id)
        {
            database.Delete<LoopElementInfoModel>(id);
        }

        /// <summary>
        /// Deletes all loop element infos associated with a loop element
        /// </summary>
        /// <param name="loopElementId">Loop element to delete from</param>
        public void DeleteLoopElementInfos(Guid loopElementId)
        {
            if (DbState.IsBusy)
            {
                //Other activity using 
                return;
            }

            DbState.IsBusy = true;
            DbState.Cancel = false;

            List<LoopElementInfoModel> infoElements = GetLoopElementInfos(loopElementId);
            if (infoElements != null)
            {
                foreach (var element in infoElements)
                {
                    // Unlike DoDeleteLoopElement, this loop does not check Cancel, so every info
                    // row for the loop element is removed.
                    database.Delete<LoopElementInfoModel>(element.Id);
                }
            }

            DbState.IsBusy = false;
        }
    }
}
