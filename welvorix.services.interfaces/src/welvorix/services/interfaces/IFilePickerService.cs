/*
 * Asynchronously picks a file using a title and a list of file types, with an optional window
 * object.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace welvorix.services.interfaces;

public interface IFilePickerService
{
    Task<string> PickFileAsync(string pickerTitle, List<string> fileTypes, object win = null);
}
