/*
 * Provisioning request settings. Unlike ProvisioningInfo, which holds its feature flags as
 * strings, the Video, Messaging, CallRecording, AuthUsername and Srtp values here are booleans.
 */
namespace welvorix.core;

public class ProvisioningParams
{
    public string Username { get; set; }
    public string Password { get; set; }
    public string SIPUsername { get; set; }
    public string SIPPassword { get; set; }
    public string Subdomain { get; set; }
    public string Transport { get; set; }
    public bool Video { get; set; }
    public bool Messaging { get; set; }
    public bool CallRecording { get; set; }
    public bool AuthUsername { get; set; }
    public bool Srtp { get; set; }
}
