/*
 * Asynchronous file picker that takes a title, a list of file types and an untyped window, and
 * returns a string.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace WelvoRix.Services.Interfaces
{
    public interface IFilePickerService
    {
        Task<string> PickFileAsync(string pickerTitle, List<string> fileTypes, object win);
    }
}
