/*
 * A string-keyed store of typed values, letting AccountService persist state without calling
 * JavaScript itself.
 */
using System.Threading.Tasks;

namespace UserAttendanceApp.Services
{
    public interface ILocalStorageService
    {
        Task<T> GetItem<T>(string key);
        Task SetItem<T>(string key, T value);
        Task RemoveItem(string key);
    }
}
