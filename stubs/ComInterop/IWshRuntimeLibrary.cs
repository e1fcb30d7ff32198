// Stands in for the Windows Script Host COM types (IWshRuntimeLibrary) that start-up registration
// calls: a shortcut is kept as a small text file (TargetPath, WorkingDirectory, Description lines).
namespace IWshRuntimeLibrary
{
    public interface IWshShortcut
    {
        string FullName { get; }
        string TargetPath { get; set; }
        string WorkingDirectory { get; set; }
        string Description { get; set; }
        void Save();
    }

    public class WshShellClass
    {
        /// <summary>Opens the shortcut at pathLink, or a new one if there is none yet.</summary>
        public object CreateShortcut(string pathLink) => new WshShortcut(pathLink);
    }

    internal class WshShortcut : IWshShortcut
    {
        public WshShortcut(string fullName)
        {
            FullName = fullName;
            if (File.Exists(fullName))
            {
                foreach (var line in File.ReadAllLines(fullName))
                {
                    var at = line.IndexOf('=');
                    if (at < 0) continue;
                    var value = line.Substring(at + 1);
                    switch (line.Substring(0, at))
                    {
                        case nameof(TargetPath): TargetPath = value; break;
                        case nameof(WorkingDirectory): WorkingDirectory = value; break;
                        case nameof(Description): Description = value; break;
                    }
                }
            }
        }

        public string FullName { get; }
        public string TargetPath { get; set; } = "";
        public string WorkingDirectory { get; set; } = "";
        public string Description { get; set; } = "";

        public void Save()
        {
            File.WriteAllLines(FullName, new[]
            {
                nameof(TargetPath) + "=" + TargetPath,
                nameof(WorkingDirectory) + "=" + WorkingDirectory,
                nameof(Description) + "=" + Description
            });
        }
    }
}
