using System;
using System.Threading.Tasks;

namespace ElementCapture.Services
{
    public interface IDataStore<T>
    {
        Task<bool> SaveItemAsync(T item);
        /// <summary>
        /// Deletes every item that belongs to the given loop element id.
        /// </summary>
        Task<bool> DeleteItemsAsync(Guid loopElementId);
    }
}
