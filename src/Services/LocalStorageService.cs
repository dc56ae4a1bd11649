/*
 * Implements the key-value store over the browser's localStorage through JS interop, saving every
 * value as a JSON string and parsing it back on read.
 */
using Microsoft.JSInterop;
using System.Text.Json;
using System.Threading.Tasks;

namespace UserAttendanceApp.Services
{
    public class LocalStorageService : ILocalStorageService
    {
        private IJSRuntime _jsRuntime;

        public LocalStorageService(IJSRuntime jsRuntime)
        {
            _jsRuntime = jsRuntime;
        } 

        public async Task<T> GetItem<T>(string key)
        {
            var json = await _jsRuntime.InvokeAsync<string>("localStorage.getItem", key);

            // localStorage.getItem yields null for an absent key, which maps to default(T) without
            // parsing.
            return json == null ? default : JsonSerializer.Deserialize<T>(json);
        }

        public async Task SetItem<T>(string key, T value)
        {
            // A null value is written as the text null, which reads back as default.
            await _jsRuntime.InvokeVoidAsync("localStorage.setItem", key, JsonSerializer.Serialize(value));
        }

        public async Task RemoveItem(string key)
        {
            await _jsRuntime.InvokeVoidAsync("localStorage.removeItem", key);
        }
    }
}
