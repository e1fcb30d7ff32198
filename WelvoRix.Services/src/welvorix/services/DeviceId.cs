// Added for the WPF program's services (WelvoRix.Services): the device id SIPProvisioning sends,
// written from the desktop program's DeviceId (welvorix.avalonia).
using System;
using System.IO;
using WelvoRix.Services.Interfaces;

namespace WelvoRix.Services
{
    /// <summary>
    /// A GUID made on first use and kept in the user's local application data, so it stays the
    /// same for this install.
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
                var file = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "WelvoRix", "deviceid");
                try
                {
                    if (File.Exists(file))
                        _id = File.ReadAllText(file).Trim();
                    if (string.IsNullOrEmpty(_id))
                    {
                        _id = Guid.NewGuid().ToString();
                        Directory.CreateDirectory(Path.GetDirectoryName(file));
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
