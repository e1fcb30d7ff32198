/*
 * Persistence contract with update and remove methods for each stored entity type, getters that
 * return each stored set as an ObservableCollection, and an asynchronous SaveChanges.
 * ISettingsService and IContactsService expose matching update and remove calls, but with a
 * synchronous SaveChanges.
 */
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using WelvoRix.Core;

namespace WelvoRix.Services.Interfaces
{
    //
    // Required internal functions for the database context.
    public interface IDbContextService
    {
        void UpdateContact(PersonModel pm);

        void UpdateGroup(Group gr);

        void RemoveGroup(Group gr);

        void UpdateShortcutKey(ShortcutKey key);

        void UpdatePreferences(Preferences p);

        void UpdateConfig(Config p);

        void UpdateCallSummary(CallSummary summary);

        void UpdateCallDetail(CallDetail detail);

        void UpdateMessageSummary(MessageSummary summary);

        void UpdateSIPAccount(Profile p);

        void RemoveSIPAccount(Profile p);

        void RemoveAudioCodec(AudioCodecView codec);

        void RemoveAudioMobileCodec(AudioMobileCodecView codec);

        /// <summary>
        /// Codecs can be removed one at a time or all at once for a profile id, here and in
        /// RemoveVideoCodecs.
        /// </summary>
        void RemoveAudioCodecs(int profileId);

        void RemoveVideoCodec(VideoCodecView codec);

        void RemoveVideoMobileCodec(VideoMobileCodecView codec);

        void RemoveVideoCodecs(int profileId);

        void UpdateDialRule(DialRule rule);

        void UpdateAudioCodec(AudioCodecView codec);

        void UpdateAudioMobileCodec(AudioMobileCodecView codec);

        void UpdateVideoCodec(VideoCodecView codec);

        void UpdateVideoMobileCodec(VideoMobileCodecView codec);

        void RemoveDialRule(DialRule rule);

        void RemoveCallSummary(CallSummary cs);

        /// <summary>
        /// Takes no argument, unlike RemoveCallSummary, which removes a single summary.
        /// </summary>
        void RemoveCallSummaries();

        void RemoveMessageSummary(MessageSummary ms);

        void RemovePersonDetail(PersonDetail detail);

        void RemoveContact(PersonModel p);

        void RemoveHelpLink(HelpLink h);

        void UpdateHelpLink(HelpLink h);

        /// <summary>
        /// The getters return ObservableCollection, so later changes raise CollectionChanged for
        /// bound views.
        /// </summary>
        ObservableCollection<PersonModel> GetContacts();

        ObservableCollection<Profile> GetSIPAccounts();

        ObservableCollection<Group> GetGroups();

        ObservableCollection<Preferences> GetPreferences();

        ObservableCollection<CallSummary> GetCallSummaries();

        ObservableCollection<MessageSummary> GetMessageSummaries();

        ObservableCollection<Config> GetConfig();
        /// <summary>
        /// Returns a Task; callers must await it to observe completion and any exception.
        /// </summary>
        Task SaveChanges();
    }
}
