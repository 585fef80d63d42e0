using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ElementCapture.Services
{
    public interface IDataStoreProject<T>
    {
        Task<bool> SaveItemAsync(T item);
        Task<bool> DeleteItemAsync(Guid id);
        /// <summary>
        /// An omitted searchString defaults to empty.
        /// </summary>
        Task<IEnumerable<T>> GetItemsAsync(string searchString = "");
        Task<T> GetItemAsync(string number);
    }
}
