using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ElementCapture.Services
{
    public interface IDataStoreLoop<T>
    {
        Task<bool> SaveItemAsync(T item);
        Task<bool> DeleteItemAsync(Guid id);
        /// <summary>
        /// Filters by search text within the given id and sorts by orderType.
        /// </summary>
        Task<IEnumerable<T>> GetItemsAsync(string searchString, Guid id, ElementCapture.Models.OrderTypeEnum orderType);
        Task<T> GetItemAsync(string serial, Guid id);
        /// <summary>
        /// Looks up an element by type, element number and sub-number within one project.
        /// </summary>
        Task<T> GetItemAsync(ElementCapture.Models.ElementTypeEnum elementType, string elementNumber, string subElementNumber, Guid ProjectId);
    }
}
