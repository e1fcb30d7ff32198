using System;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace welvorix.business
{
    /// <summary>
    /// Redirects <c>P/Invoke</c> calls against the logical library name
    /// <c>"engine"</c> to the bundled <c>libengine.framework</c> on iOS and
    /// Mac Catalyst.
    /// </summary>
    /// <remarks>
    /// On other platforms this type is inert and installs nothing.
    /// </remarks>
    public static class NativeEngineResolver
    {
        /// <summary>
        /// Set only after a resolver is registered or one is found already registered, so a failed
        /// install leaves it false.
        /// </summary>
        private static bool _installed;

        /// <summary>
        /// Module initializer; runs once, when this assembly is first touched.
        /// </summary>
        [ModuleInitializer]
        public static void Initialize()
        {
            if (_installed)
            {
                return;
            }

            // Only iOS and Mac Catalyst need the redirect.
            if (!OperatingSystem.IsIOS() && !OperatingSystem.IsMacCatalyst())
            {
                return;
            }

            try
            {
                // The runtime allows one resolver per assembly; a second registration throws
                // InvalidOperationException, handled below.
                NativeLibrary.SetDllImportResolver(typeof(NativeEngineResolver).Assembly, Resolve);
                _installed = true;
                WriteDiag("NativeEngineResolver: installed for welvorix.business");
            }
            catch (InvalidOperationException)
            {
                // A resolver is already registered for this assembly.
                _installed = true;
            }
            catch (Exception ex)
            {
                WriteDiag($"NativeEngineResolver: install failed: {ex.GetType().Name}: {ex.Message}");
            }
        }

        /// <summary>
        /// Any name other than "engine" returns Zero, which hands that library back to the
        /// runtime's default probing.
        /// </summary>
        private static IntPtr Resolve(string libraryName, Assembly assembly, DllImportSearchPath? searchPath)
        {
            if (libraryName != "engine")
            {
                return IntPtr.Zero;
            }

            var frameworksDir = Path.Combine(AppContext.BaseDirectory ?? string.Empty, "Frameworks");

            // Tried in order and the first handle that loads wins: the absolute path under the
            // app's Frameworks folder, then relative and @rpath forms, then the bare name.
            var candidates = new[]
            {
                Path.Combine(frameworksDir, "libengine.framework", "libengine"),
                "libengine.framework/libengine",
                "@rpath/libengine.framework/libengine",

                // Bare logical name as the last fallback.
                "libengine",
            };

            foreach (var candidate in candidates)
            {
                // A throwing candidate is logged and skipped so the later ones still get a try.
                try
                {
                    if (NativeLibrary.TryLoad(candidate, assembly, searchPath, out var handle))
                    {
                        WriteDiag($"NativeEngineResolver: loaded via '{candidate}'");
                        return handle;
                    }
                }
                catch (Exception ex)
                {
                    WriteDiag($"NativeEngineResolver: TryLoad('{candidate}') threw {ex.GetType().Name}: {ex.Message}");
                }
            }

            WriteDiag("NativeEngineResolver: all candidates failed");
            // Returning Zero lets the default probing run and throw
            // DllNotFoundException at the call site.
            return IntPtr.Zero;
        }

        /// <summary>
        /// Appends a timestamped line to <c>engine_resolver.log</c> in the
        /// user's documents folder.
        /// </summary>
        private static void WriteDiag(string line)
        {
            try
            {
                // Resolved on every call, so each line is appended to the current documents
                // folder.
                var path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "engine_resolver.log");
                File.AppendAllText(path, $"{DateTime.UtcNow:HH:mm:ss.fff} {line}{Environment.NewLine}");
            }
            catch
            {
                // Diagnostics must never throw.
            }
        }
    }
}
