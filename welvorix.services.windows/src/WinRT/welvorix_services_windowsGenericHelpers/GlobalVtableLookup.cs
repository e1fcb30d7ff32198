/*
 * Registers two lookups with ComWrappersSupport when the module loads, so the WinRT interop layer
 * can ask this assembly for COM interface entries and a runtime class name for a managed type.
 * Only NAudio's WaveOutEvent is recognised, by comparing its full type name. It gets the
 * IDisposable vtable entry and is reported as Windows.Foundation.IClosable. Every other type gets
 * null from both lookups.
 */
using System;
using System.Runtime.CompilerServices;
using ComInterfaceEntry = System.Runtime.InteropServices.ComWrappers.ComInterfaceEntry;

namespace WinRT.welvorix_services_windowsGenericHelpers
{
    internal static class GlobalVtableLookup
    {
        [ModuleInitializer]
        internal static void InitializeGlobalVtableLookup()
        {
            ComWrappersSupport.RegisterTypeComInterfaceEntriesLookup(LookupVtableEntries);
            ComWrappersSupport.RegisterTypeRuntimeClassNameLookup(LookupRuntimeClassName);
        }

        private static ComInterfaceEntry[] LookupVtableEntries(Type type)
        {
            // NAudio Support
            if (type.ToString() == "NAudio.Wave.WaveOutEvent")
            {
                return [new ComInterfaceEntry { IID = ABI.System.IDisposableMethods.IID, Vtable = ABI.System.IDisposableMethods.AbiToProjectionVftablePtr }];
            }

            return null;
        }

        private static string LookupRuntimeClassName(Type type)
        {
            // NAudio Support
            if (type.ToString() == "NAudio.Wave.WaveOutEvent")
            {
                return "Windows.Foundation.IClosable";
            }

            return null;
        }
    }
}
