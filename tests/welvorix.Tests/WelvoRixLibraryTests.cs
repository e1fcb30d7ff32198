/*
 * Loads the WPF libraries from the folder named by the test assembly's WelvoRixLibraries metadata
 * into a load context of their own, then drives their types through reflection and dynamic. Core
 * is loaded once for the class; New builds a WelvoRix.Core type by its short name, and the tests
 * call into the instance it returns.
 */
using System.Reflection;
using System.Runtime.Loader;
using Xunit;

namespace welvorix.Tests;

/// <summary>
/// Rules of the WPF program's libraries (WelvoRix.Core, WelvoRix.Business). Their assemblies share
/// the lowercase libraries' names but for case, so they are loaded here in a context of their own
/// and used through dynamic.
/// </summary>
public partial class WelvoRixLibraryTests
{
    private static readonly Assembly Core = LoadLibrary("WelvoRix.Core");

    private static Assembly LoadLibrary(string name)
    {
        var dir = typeof(WelvoRixLibraryTests).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>()
            .Single(a => a.Key == "WelvoRixLibraries").Value;
        return new LibraryContext(dir).LoadFromAssemblyName(new AssemblyName(name));
    }

    private sealed class LibraryContext(string dir) : AssemblyLoadContext("WelvoRix libraries")
    {
        protected override Assembly Load(AssemblyName name)
        {
            var path = Path.Combine(dir, name.Name + ".dll");
            // Returning null lets the runtime fall back to the default context, so assemblies that
            // are not in the folder still resolve.
            return File.Exists(path) ? LoadFromAssemblyPath(path) : null;
        }
    }

    /// <summary>
    /// throwOnError turns a misspelt type name into an immediate failure instead of a null.
    /// </summary>
    private static dynamic New(string type, params object[] args) =>
        Activator.CreateInstance(Core.GetType("WelvoRix.Core." + type, throwOnError: true), args);

    [Fact]
    public void InteropProfileListsTheEnabledKnownCodecsInOrder()
    {
        dynamic profile = New("Profile");
        profile.CodecsWifiArray.Add(New("AudioCodecView", "G711U", true, 0));
        profile.CodecsWifiArray.Add(New("AudioCodecView", "GSM", false, 1));
        profile.CodecsWifiArray.Add(New("AudioCodecView", "G729A", true, 2));
        profile.CodecsWifiArray.Add(New("AudioCodecView", "AMR", true, 3));
        profile.VideoCodecsWifiArray.Add(New("VideoCodecView", "VP8", true, 0));
        profile.VideoCodecsWifiArray.Add(New("VideoCodecView", "H264", false, 1));

        var convert = Core.GetType("WelvoRix.Core.InteropUtility").GetMethod("ConverttoInteropProfile");
        dynamic ip = convert.Invoke(null, [profile]);

        // G711U and G729A are enabled and are listed in array order, with G729A written as g729;
        // GSM is disabled, and AMR is enabled yet absent, so neither appears.
        Assert.Equal("g711u;g729;", (string)ip.audiocodecs);
        Assert.Equal("vp8;", (string)ip.videocodecs);
    }

    [Fact]
    public void EnumConverterShowsTheMemberNameAndNothingForAnUnnamedValue()
    {
        var callType = Core.GetType("WelvoRix.Core.CallType");
        dynamic converter = New("EnumDescriptionTypeConverter", callType);

        Assert.Equal("MISSED", (string)converter.ConvertTo(null, null, Enum.ToObject(callType, 2), typeof(string)));
        // 2 converts to the member name MISSED, while 99 names no member and converts to an empty
        // string.
        Assert.Equal("", (string)converter.ConvertTo(null, null, Enum.ToObject(callType, 99), typeof(string)));
    }
}
