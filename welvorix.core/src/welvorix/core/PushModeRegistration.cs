/*
 * Push registration choices as strings; each value is identical to its constant name.
 */
namespace WelvoRix.Core;

public class PushModeRegistration
{ 
	public const string MultipleRegistrations = "MultipleRegistrations";
	public const string PushSynchronous = "PushSynchronous";
	public const string PushSingleRegister = "PushSingleRegister";
}
