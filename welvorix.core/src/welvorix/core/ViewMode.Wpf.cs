/*
 * Two view mode strings, MasterMode and DetailMode, each equal to its name.
 */
namespace WelvoRix.Core;

public class ViewMode
{
    public const String MasterMode = "MasterMode";
    public const String DetailMode = "DetailMode";
}
