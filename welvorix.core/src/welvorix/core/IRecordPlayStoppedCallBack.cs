/*
 * Defines one notification for playback stopping, given the affected CallDetail.
 */
namespace WelvoRix.Core;

public interface IRecordPlayStoppedCallBack
{
    public void OnRecordPlayStopped(CallDetail detail);
}
