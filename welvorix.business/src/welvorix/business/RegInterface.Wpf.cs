using WelvoRix.Core;

namespace WelvoRix.Business
{
    /// <summary>
    /// The REGInterface adapts the state changes of the registration control into client 
    /// observable state.
    /// </summary>
    public interface RegInterface
    {
        /// <summary>
        /// Reports a new display state for one profile.
        /// </summary>
        void SyncUpdateRegState(RegistrationDisplayState ds, int profileId);
        /// <summary>
        /// Also carries an error code with the state.
        /// </summary>
        void SyncUpdateRegState(RegistrationDisplayState ds, int profileId, int err);

        /// <summary>
        /// Signals that the account data for the profile changed.
        /// </summary>
        void receivedAccountChanged(int profileId);
    }

}
