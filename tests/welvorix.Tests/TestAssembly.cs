using System.Runtime.CompilerServices;
using welvorix.business;
using Xunit;

// The engine stand-in, the app's container and its database are one per process: test classes run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class TestAssembly
{
    // The engine's log goes to a file of the tests' own, so the documents folder holds only what a test puts there.
    [ModuleInitializer]
    internal static void KeepTheEngineLogOutOfTheDocumentsFolder() =>
        SipEngine.SetSipLogPath(Path.Combine(Path.GetTempPath(), "welvorix-tests-siplog.txt"));
}
