/*
 * Looks up module type settings held in static state and applies them to loop element models: the
 * slave type and module function of a module, the relative positions it has, and the element types
 * each position offers for selection. ReadSettingsfile must run first. Until it has, the methods
 * that check DataReady return their input unchanged, while the others read elementTypeSettings
 * directly. Module lookups share one chain: an exact Id match, then the longest Id that is a
 * prefix of the normalized type name, and in some callers an entry with Id "default". Position
 * lists are then chosen by module function, optionally narrowed to those flagged V1.
 */
using ElementCapture.Models;
using ElementCapture.Models.ElementTypeSettings;
using ElementCapture.Properties;
using ElementCapture.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

namespace ElementCapture.Tools
{
    public static class ElementTypeSettingsHandler
    {
        /// <summary>
        /// Shared by every caller of this static class; it stays null until ReadSettings has run.
        /// </summary>
        private static ElementTypeSettings elementTypeSettings;
        /// <summary>
        /// Guards the model-editing methods so they do nothing before the settings are loaded.
        /// </summary>
        private static bool DataReady;

        public static async Task ReadSettingsfile()
        {
            DataReady = await ReadSettings();
        }

        /// <summary>
        /// Runs synchronously and returns an already completed task, so awaiting it in
        /// ReadSettingsfile does not yield.
        /// </summary>
        private static Task<bool> ReadSettings()
        {
           SettingsDataStore settings = new SettingsDataStore();
            elementTypeSettings = settings.ElementTypeSettings;
            DataReady = true;
           
            return Task.FromResult(DataReady);
        }
        /// <summary>
        /// Edits elementData in place and returns the same instance. Its Elements collection ends
        /// up with one entry per configured position of the chosen position list, and entries for
        /// positions that are not configured are removed.
        /// </summary>
        public static LoopElementModel AddElementListEntries(LoopElementModel elementData, bool IsVersion1)
        {
            if (elementData == null)
                return null;

            if (!DataReady)
                return elementData;

            LoopElementModel model = elementData;
            // Lookup falls back from an exact Id match, to the longest Id prefix, to the "default"
            // entry.
            ModulType modulType = GetModulTypeSetting(elementData.Type, true);
            if (modulType == null)
                modulType = GetModulTypeSetting(elementData.Type, false);
            if (modulType == null)
                modulType = GetModulTypeSetting("default", true);

            if (modulType != null)
            {
                model.SlaveType = modulType.SlaveType;
                PositionList[] positionLists = modulType.PositionLists;
                // When no position list is flagged V1, the full set is kept rather than leaving
                // the module with no positions.
                if (IsVersion1)
                {
                    var filtered = modulType.PositionLists.Where(x => x.V1 == true).ToList();
                    if (filtered != null && filtered.Count > 0)
                    {
                        positionLists = filtered.ToArray();
                    }
                }

                if (positionLists != null && positionLists.Length > 0)
                {
                    // For a non-empty array this returns the list matching ModulFunction or else
                    // the first one. Writing its Function back replaces an unconfigured function
                    // with that first list's function.
                    PositionList positionList = GetModulFunctionModel(positionLists, model.ModulFunction);
                    model.ModulFunction = positionList.Function;
                    if (positionList.Positions != null)
                    {
                        foreach (var position in positionList.Positions)
                        {
                            LoopElementInfoModel elementInfo = new LoopElementInfoModel();
                            elementInfo.RelPos = position.RelPos;
                            var etselectorList = GetElementTypeSelectorList(positionList, position.RelPos);
                            // A new entry is preset to the first element type configured for its
                            // position. The entry stays at its default ElementType when that
                            // position has no types.
                            var etSelector = etselectorList.FirstOrDefault();
                            if (etSelector != null)
                            {
                                elementInfo.ElementType = etSelector.ElementType;
                            }
                            // Positions already present in Elements are not added again, so
                            // existing entries keep their ElementType.
                            AddToElementList(model.Elements, elementInfo);
                        }
                        // Runs after the add loop, so the collection matches the configured
                        // positions exactly, whatever order they are in.
                        RemoveUnusedElements(model.Elements, positionList.Positions);
                    }
                }
            }

            return model;
        }

        /// <summary>
        /// Matching is by RelPos only. A duplicate RelPos in the incoming entry never produces a
        /// second list entry, and a null list is ignored.
        /// </summary>
        private static void AddToElementList(ObservableCollection<LoopElementInfoModel> elementList,LoopElementInfoModel elementInfo)
        {
            if (elementList != null)
            {
                bool found = false;
                foreach (var item in elementList)
                {
                    if (item.RelPos == elementInfo.RelPos)
                    {
                        found = true;
                        item.ElementTypeSelectorList = elementInfo.ElementTypeSelectorList;
                        break;
                    }
                }

                if (!found)
                {
                    elementList.Add(elementInfo);
                }
            }
        }

        /// <summary>
        /// Removals are collected first and applied afterwards, because removing from an
        /// ObservableCollection while enumerating it would throw.
        /// </summary>
        private static void RemoveUnusedElements(ObservableCollection<LoopElementInfoModel> elementList, Position[] positions)
        {
            List<LoopElementInfoModel> toRemove = new List<LoopElementInfoModel>();

            foreach (var itemElem in elementList)
            {
                bool found = false;
                foreach (var position in positions)
                {
                    if (itemElem.RelPos == position.RelPos)
                    {
                        found = true;
                    }
                }

                if (!found)
                {
                    toRemove.Add(itemElem);
                }
            }

            if (toRemove.Count > 0)
            {
                foreach (var item in toRemove)
                {
                    elementList.Remove(item);
                }
            }
        }

        /// <summary>
        /// Unlike the other lookups, this has no "default" fallback, so an unknown type leaves the
        /// element untouched. With no position lists, ModulFunction becomes the Function of a
        /// freshly created PositionList.
        /// </summary>
        public static void SetConfigDataToElement(LoopElementModel elementData)
        {
            if (!DataReady)
                return;
            ModulType modulType = GetModulTypeSetting(elementData.Type, true);
            if (modulType == null)
                modulType = GetModulTypeSetting(elementData.Type, false);

            if(modulType == null)
                return;

            elementData.SlaveType = modulType.SlaveType;
            PositionList positionList = GetModulFunctionModel(modulType.PositionLists, elementData.ModulFunction);
            elementData.ModulFunction = positionList.Function;
        }

        /// <summary>
        /// Fills the selector lists used for editing. The module function list is built from
        /// V1-flagged position lists unless isVersion2 is true. Each element gets the element types
        /// allowed at its RelPos, with the current type preselected if it is offered and otherwise
        /// the first one offered.
        /// </summary>
        public static LoopElementModel SetElementTypeSettings(LoopElementModel elementData, bool isVersion2)
        {
            if (!DataReady)
                return elementData;

            ModulType modulType = GetModulTypeSetting(elementData.Type, true);
            if (modulType == null)
                modulType = GetModulTypeSetting(elementData.Type, false);
            if (modulType == null)
                modulType = GetModulTypeSetting("default", true);

            if (modulType != null)
            {
                elementData.ModulFunctionSelectorList = GetModulFunctionSelectorList(modulType, !isVersion2);
                // Returns an empty ModulFunctionSelectorModel when the current function is not in
                // the list, rather than falling back to an entry.
                elementData.SelectedModulFunction = GetModulFunctionModel(elementData.ModulFunctionSelectorList, elementData.ModulFunction);
                foreach (var item in elementData.Elements)
                {
                    PositionList positionList = GetModulFunctionModel(modulType.PositionLists, elementData.ModulFunction);
                    item.ElementTypeSelectorList = GetElementTypeSelectorList(positionList, item.RelPos);
                    item.SelectedElementType = GetElementTypeModel(item.ElementTypeSelectorList, item.ElementType);

                    if (!isVersion2) // loop elements are only possible for V2
                        break;
                }
            }

            return elementData;
        }

        /// <summary>
        /// Returns the entry whose ElementType matches, otherwise the first entry. A null or empty
        /// list yields a new, empty model, so the result is never null.
        /// </summary>
        private static ElementTypeSelectorModel GetElementTypeModel(ObservableCollection<ElementTypeSelectorModel> selectorList, ElementTypeEnum eleType)
        {
            if (selectorList == null || selectorList.Count < 1)
                return new ElementTypeSelectorModel();

            foreach (var item in selectorList)
            {
                if (item.ElementType == eleType)
                {
                    return item;
                }
            }

            return selectorList.FirstOrDefault();
        }

        /// <summary>
        /// Returns the matching entry or a new empty model, so the result is never null and never a
        /// different function.
        /// </summary>
        private static ModulFunctionSelectorModel GetModulFunctionModel(ObservableCollection<ModulFunctionSelectorModel> selectorList, ModulFunctionEnum modulFunction)
        {
            if (selectorList == null)
                return new ModulFunctionSelectorModel();

            foreach (var item in selectorList)
            {
                if (item.ModulFunction == modulFunction)
                {
                    return item;
                }
            }

            return new ModulFunctionSelectorModel();
        }

        /// <summary>
        /// Array overload used on configured position lists. It falls back to the first list when
        /// no Function matches, and to a new PositionList when the array is null or empty.
        /// </summary>
        private static PositionList GetModulFunctionModel(PositionList[] selectorList, ModulFunctionEnum modulFunction)
        {
            if (selectorList == null || selectorList.Length < 1)
                return new PositionList();

            foreach (var item in selectorList)
            {
                if (item.Function == modulFunction)
                {
                    return item;
                }
            }

            return selectorList.FirstOrDefault();
        }

        /// <summary>
        /// Builds selector entries from the first position whose RelPos matches, in configured
        /// order. Titles come from resource keys "ElementType_" plus the enum name. An unknown
        /// relPos gives an empty list.
        /// </summary>
        private static ObservableCollection<ElementTypeSelectorModel> GetElementTypeSelectorList(PositionList positionList, int relPos)
        {
            ObservableCollection<ElementTypeSelectorModel> list = new ObservableCollection<ElementTypeSelectorModel>();
            if (positionList.Positions != null)
            {
                foreach (var position in positionList.Positions)
                {
                    if (position.RelPos == relPos)
                    {
                        foreach (var etype in position.ElementTypes)
                        {
                            ElementTypeSelectorModel model = new ElementTypeSelectorModel();
                            model.HasSubNumber = etype.HasSubNumber;
                            model.HasNumber = etype.HasNumber;
                            model.ElementType = etype.Type;
                            model.Title = Properties.Resources.ResourceManager.GetString("ElementType_" + etype.Type.ToString());
                            // A Detector's number placeholder uses the Zone title instead of its
                            // own; every other type uses its own title.
                            model.PlaceHolderNo = etype.Type == ElementTypeEnum.Detector ? Properties.Resources.ResourceManager.GetString("ElementType_" + ElementTypeEnum.Zone.ToString()) : Properties.Resources.ResourceManager.GetString("ElementType_" + etype.Type.ToString());
                            list.Add(model);
                        }
                        break;
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// Applies the same V1 narrowing as AddElementListEntries, so both present the same set of
        /// functions for a version 1 element. Titles are read from resource keys "ModuleFunction_"
        /// plus the enum name.
        /// </summary>
        private static ObservableCollection<ModulFunctionSelectorModel> GetModulFunctionSelectorList(ModulType modulSettings, bool IsVersion1)
        {
            ObservableCollection<ModulFunctionSelectorModel> list = new ObservableCollection<ModulFunctionSelectorModel>();
            PositionList[] positionLists = modulSettings.PositionLists;
            if (IsVersion1)
            {
                var filtered = modulSettings.PositionLists.Where(x => x.V1 == true).ToList();
                if (filtered != null && filtered.Count > 0)
                {
                    positionLists = filtered.ToArray();
                }
            }

            foreach (var item in positionLists)
            {
                ModulFunctionSelectorModel model = new ModulFunctionSelectorModel();
                model.ModulFunction = item.Function;
                model.Title = Properties.Resources.ResourceManager.GetString("ModuleFunction_" + item.Function.ToString());
                list.Add(model);
            }
            return list;
        }

        /// <summary>
        /// The type name is normalized by removing spaces, hyphens, dots and commas, then
        /// lower-casing. For example "AB-12 x" becomes "ab12x". An exact search compares it with
        /// each lower-cased Id. A prefix search takes named entries whose lower-cased Id starts it,
        /// so Ids "ab" and "ab12" both qualify and "ab12" wins as the longer one. On equal lengths
        /// the first entry is kept. A null typeName throws.
        /// </summary>
        private static ModulType GetModulTypeSetting(string typeName, bool ExactMatch)
        {
            string mtype = typeName.Replace(" ", "").Replace("-", "").Replace(".", "").Replace(",", "").ToLower();
           
            List< ModulType> settings = new List<ModulType>();
            if (ExactMatch)
            {
                settings = elementTypeSettings.ModulList.Where(x => x.Id.ToLower() == mtype).ToList();
            }
            else
            {
                settings = elementTypeSettings.ModulList.Where(x => !string.IsNullOrEmpty(x.Name) && mtype.StartsWith(x.Id.ToLower())).ToList();
            }

            if (settings != null && settings.Count > 0)
            {
                int longestIdLength = 0;
                ModulType modul = new ModulType();
                foreach (var item in settings)
                {
                    if(item.Id.Length > longestIdLength)
                    {
                        longestIdLength = item.Id.Length;
                        modul = item;
                    }
                }
                return modul;
            }

            return null;
        }

        private static Position GetPositionSetting(Position[]settings, int relPos)
        {
            if (settings == null)
                return null;

            foreach (var item in settings)
            {
                if (item.RelPos == relPos)
                {
                    return item;
                }
            }

            return null;
        }

        /// <summary>
        /// Walks module type, then the first position list with that exact function, then the first
        /// position with that RelPos, then the first element type of that type. Any miss yields a
        /// new ElementType instead of null. No "default" module and no fallback function are used
        /// here.
        /// </summary>
        public static ElementType GetElementType(string ModuleType, ModulFunctionEnum modulFunction, int relPos, ElementTypeEnum elementType)
        {
            ElementType model = new ElementType();

            ModulType modulType = GetModulTypeSetting(ModuleType, true);
            if (modulType == null)
                modulType = GetModulTypeSetting(ModuleType, false);

            if (modulType != null)
            {
                var positionLists = modulType.PositionLists.Where(x => x.Function == modulFunction).ToList();
                if (positionLists != null && positionLists.Count > 0)
                {
                    PositionList positionList = positionLists.FirstOrDefault();
                    if (positionList != null)
                    {
                        var relPositions = positionList.Positions.Where(x => x.RelPos == relPos).ToList();
                        if (relPositions != null && relPositions.Count > 0)
                        {
                            Position position = relPositions.FirstOrDefault();
                            if (position != null)
                            {
                                var settings = position.ElementTypes.Where(x => x.Type == elementType).ToList();
                                if (settings != null && settings.Count > 0)
                                {
                                    ElementType et = settings.FirstOrDefault();
                                    if (et != null)
                                    {
                                        model = et;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return model;
        }
        
        public static ElementTypeSettings GetAllSettings()
                {
                    return elementTypeSettings;
                }

        /// <summary>
        /// An FASType of 99 in the settings matches any requested FASType. For example, a request
        /// for 2 returns entries with 2 or 99. With WithNames set, entries with an empty or null
        /// Name are skipped.
        /// </summary>
        public static ObservableCollection<ModulType> GetModulTypeSettings(int FASType, bool WithNames)
        {
            ObservableCollection<ModulType> list = new ObservableCollection<ModulType>();

            var allowed = elementTypeSettings.ModulList.Where(x => (x.FASType == 99 || x.FASType == FASType)  && (!WithNames || !string.IsNullOrEmpty(x.Name))).ToList();
            if (allowed != null)
            {
                foreach (var item in allowed)
                {
                    list.Add(item);
                }
            }
            return list;
        }

        public static ModulType GetModulTypeSettingByName(string Name)
        {
            // A configured entry with a null Name matches no name.
            List<ModulType> elements = elementTypeSettings.ModulList.Where(x => x.Name?.ToLower() == Name.ToLower()).ToList();
            if (elements != null && elements.Count > 0)
            {
                return elements.FirstOrDefault();
            }
            else
            {
                return null;
            }
        }
    }
}
