// Added for the WPF program's core (WelvoRix.Core): a contact's busy-lamp (BLF) status as the
// registration code fills it from the engine's BLF notifications.
namespace WelvoRix.Core;

public enum BLFState
{
    kBS_Off,
    kBS_Ringing,
    kBS_InCall,
    kBS_Error
}

public class BLFInfo
{
    public BLFState State { get; set; }
    public string Entity { get; set; }
    public string Remote { get; set; }
    public string Local { get; set; }
    public string Domain { get; set; }
    public string From { get; set; }
    public string Error { get; set; }
}
