/*
 * Looks up an application resource by key and returns it as T, or null when there is no current
 * application or the resource is not a T.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data.Converters;
using welvorix.core;


namespace welvorix.avalonia;

public static class Helper
{
    public static T? Get<T>(string resourceName) where T : class
    {
        return Application.Current?.FindResource(resourceName) as T;
    }
}
