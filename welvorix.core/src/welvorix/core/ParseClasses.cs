/*
 * Holds one server provisioning result as public mutable fields: a pending Parse object task with
 * its password, code, type, SIP account provisioning entries and scheme.
 */
using System.Threading.Tasks;
using Parse;

namespace welvorix.core;

public class
    ParseServerData(
        Task<ParseObject> task,
        string password,
        string code,
        string type,
        ProvisioningInfo[] sipaccounts,
        string scheme)
{
    public Task<ParseObject> task = task;
    public string password = password;
    public string type = type;
    public string code = code;

    public ProvisioningInfo[] _sipaccounts = sipaccounts;
    public string _scheme = scheme;
}
