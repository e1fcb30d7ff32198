/*
 * Persistence contract for the app's stored data: contacts, groups, preferences, config, SIP and
 * XMPP accounts, codecs, dial rules, call and message history, and help links. Writes are Update,
 * Add and Remove members for each entity, while reads return ObservableCollection instances.
 */
using System.Net.Mail;
using welvorix.core;
using System.Collections.ObjectModel;

namespace welvorix.services.interfaces;

using System.Security.Cryptography.X509Certificates;

public interface IDbContextService
{
	void							UpdateContact(PersonModel pm);
	void							UpdateGroup(Group gr);
	void							RemoveGroup(Group gr);
	void							RemoveGroups();
	void							UpdateShortcutKey(ShortcutKey key);
	void							UpdatePreferences(Preferences p);
	void							UpdateConfig(Config p);
	void							UpdateCallSummary(CallSummary summary);
	void 							UpdateCallDetail(CallDetail detail);
	void							UpdateMessageSummary(MessageSummary summary);
	void							UpdateSIPAccount(Profile p);
    void							RemoveSIPAccount(Profile p);
	/// <summary>
	/// Audio and video codecs come in desktop and mobile view types, each with its own update and
	/// remove members; the plural removals take a profileId instead of a single codec.
	/// </summary>
	void							RemoveAudioCodec(AudioCodecView codec);
	void							RemoveAudioMobileCodec(AudioMobileCodecView codec);
	void							RemoveAudioCodecs(int profileId);
	void							RemoveVideoCodec(VideoCodecView codec);
	void							RemoveVideoMobileCodec(VideoMobileCodecView codec);
	void							RemoveVideoCodecs(int profileId);
	void							UpdateDialRule(DialRule rule);
	void							UpdateAudioCodec(AudioCodecView codec);
	void							UpdateAudioMobileCodec(AudioMobileCodecView codec);
	void							UpdateVideoCodec(VideoCodecView codec);
	void							UpdateVideoMobileCodec(VideoMobileCodecView codec);
	void							RemoveDialRule(DialRule rule);
	void							RemoveCallSummary(CallSummary cs);
	void							RemoveCallSummaries();
	void							RemoveMessageSummary(MessageSummary ms);
	void							RemovePersonDetail(PersonDetail detail);
    void							RemoveContact(PersonModel p);
    void							RemoveContacts();
	void							RemoveHelpLink(HelpLink h);
	void							UpdateHelpLink(HelpLink h);
	void							AddHelpLink(HelpLink h);

	/// <summary>
	/// Reads take no arguments and return whole collections.
	/// </summary>
	ObservableCollection<PersonModel>	GetContacts();
    ObservableCollection<Profile>       GetSIPAccounts();
    ObservableCollection<Group>         GetGroups();
	ObservableCollection<Preferences>	GetPreferences();
	ObservableCollection<CallSummary>	GetCallSummaries();
    ObservableCollection<MessageSummary> GetMessageSummaries();
	ObservableCollection<Config>        GetConfig();
	/// <summary>
	/// XMPP profiles have their own read, update and remove members, kept apart from the SIP
	/// account members.
	/// </summary>
	ObservableCollection<XmppProfile> GetXmppProfiles();
	void UpdateXmppProfile(XmppProfile p);
	void RemoveXmppProfile(XmppProfile p);
}
