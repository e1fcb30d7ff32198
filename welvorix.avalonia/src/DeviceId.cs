using System;
using System.IO;
using welvorix.services.interfaces;

namespace welvorix.avalonia
{
    /// <summary>
    /// Desktop device id: a GUID made on first use and kept in the user's local application data,
    /// so it stays the same for this install.
    /// </summary>
    public class DeviceId : IDeviceId
    {
        private string _id;

        public string GetUniqueDeviceId
        {
            get
            {
                if (_id != null)
                    return _id;
                var file = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "welvorix", "deviceid");
                try
                {
                    if (File.Exists(file))
                        _id = File.ReadAllText(file).Trim();
                    if (string.IsNullOrEmpty(_id))
                    {
                        _id = Guid.NewGuid().ToString();
                        Directory.CreateDirectory(Path.GetDirectoryName(file)!);
                        File.WriteAllText(file, _id);
                    }
                }
                catch (Exception)
                {
                    // Unwritable folder: the id holds for this run only.
                    _id ??= Guid.NewGuid().ToString();
                }
                return _id;
            }
        }
    }
}
