/*
 * Defines one parameterless notification raised when record playback starts.
 */
namespace WelvoRix.Core;

public interface IRecordPlayStartCallBack
{ 
	
	public void OnRecordPlayStart();
}
