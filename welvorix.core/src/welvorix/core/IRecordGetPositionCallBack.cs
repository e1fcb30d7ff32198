namespace WelvoRix.Core;

/// <summary>
/// Interface for Getting the positon slider
/// </summary>
public interface IRecordGetPositionCallBack
{ 
	
	/// <summary>
	/// Returns the slider position for playing back a recorded call.
	/// </summary>
	public double GetSliderPosition(CallDetail detail);
}
