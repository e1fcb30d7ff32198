/*
 * Holds the single string that identifies the incoming alert.
 */
namespace WelvoRix.Core;

public class Alerts
{
    public const string kIncoming = "IncomingAlert";
}
