/*
 * Stores and reads one account's contacts, groups, SIP and XMPP profiles, call and message
 * summaries, preferences, help links and config through Entity Framework Core. Each database
 * operation opens a new MauiDataContext for the account name read at that moment, so returned
 * entities are detached and are later written back with Update, Add or Remove. Contacts, message
 * summaries and config are kept in per-instance caches that the first Get call fills and later
 * writes patch. Changes to the cached ObservableCollections go through Avalonia's UI dispatcher
 * when a call arrives off the UI thread. SIP profile writes are serialized by a static semaphore
 * and rebuild the profile's dial rules and codec lists from the incoming copy, while XMPP profile
 * writes share a second one.
 */
using Avalonia.Threading;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using Prism.Events;
using welvorix.core;
using welvorix.services.interfaces;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;


namespace welvorix.avalonia;

public class MauiDbContextService : IDbContextService
{
    private static readonly SemaphoreSlim _mutex = new SemaphoreSlim(1, 1);
    /// <summary>
    /// Static, so every instance in the process shares it; UpdateSIPAccount holds it with a
    /// blocking Wait, so two SIP profile saves never overlap, even from separate service objects.
    /// </summary>
    private static readonly SemaphoreSlim _sipmutex = new SemaphoreSlim(1, 1);
    /// <summary>
    /// Static count-1 lock awaited by UpdateXmppProfile and RemoveXmppProfile, so adding, updating
    /// and removing XMPP profiles run one at a time.
    /// </summary>
    private static readonly SemaphoreSlim _xmppmutex = new SemaphoreSlim(1, 1);


    private ILogger<IDbContextService> _log;
    private IAppConfiguration _appConfig;
    private IEventAggregator _ea;
    private INativeLogger _logger;
    private ObservableCollection<Config>? _config;
    /// <summary>
    /// Null until the first GetContacts call fills it, and null again after RemoveContacts; every
    /// caller gets the same object, so UpdateCachedContact and RemoveCachedContact change what
    /// bound views show.
    /// </summary>
    private ObservableCollection<PersonModel>? _cachedContacts;
    /// <summary>
    /// Filled once by GetMessageSummaries and patched on the UI thread by UpdateMessageSummary and
    /// RemoveMessageSummary; while it is null, those patches are skipped.
    /// </summary>
    private ObservableCollection<MessageSummary>? _cachedMessageSummaries;
    /// <summary>
    /// Paired with _config: while it is true, GetConfig returns the stored collection without
    /// touching the database, and RefreshConfig clears it to force a reload.
    /// </summary>
    private bool _isConfigLoaded = false;

    /// <summary>
    /// Only stores dependencies; no database work happens until the first call.
    /// </summary>
    public MauiDbContextService(IEventAggregator ea, IAppConfiguration appConfiguration, INativeLogger logger, ILogger<IDbContextService> log)
    {
        _appConfig = appConfiguration;
        _ea = ea;
        _logger = logger;
        _log = log;
    }

    //
    //		Contact specific services
    //

    public ObservableCollection<PersonModel> GetContacts()
    {
        // Once loaded, the list is returned as is, so database changes made outside this class do
        // not show up until RemoveContacts drops it.
        if (_cachedContacts != null)
        {
            return _cachedContacts;
        }

        using MauiDataContext db = new MauiDataContext(_appConfig.AccountName());
        // Load fills the context's local view with every contact plus its groups, details and busy
        // lamp info, so those navigations are populated on the returned entities.
        db.PersonModels
            .Include(x => x.Groups)
            .Include(x => x.ContactDetails)
            .Include(x => x.BusyLampInfo)
            .Load();
        // Copies the local view into a new collection that outlives the using block; the contacts
        // are no longer tracked once db is disposed.
        _cachedContacts = new ObservableCollection<PersonModel>(db.PersonModels.Local.ToObservableCollection());
        return _cachedContacts;
    }

    public void UpdateContact(PersonModel pm)
    {
        try
        {
            using MauiDataContext db = new MauiDataContext(_appConfig.AccountName());
            // Update attaches the whole graph of pm; with store-generated keys, children whose key
            // is still zero are inserted and the rest are updated.
            db.PersonModels.Update(pm);
            // Update stores the groups the contact holds; the rows of groups it was taken out of
            // are removed here.
            var kept = pm.Groups.Select(x => x.Id).ToList();
            // Example: stored memberships have Ids 4 and 7 and pm.Groups now holds only Id 4, so
            // kept is [4] and row 7 is deleted in the same SaveChanges.
            db.RemoveRange(db.Set<PersonGroup>().Where(x => x.GroupPersonModelId == pm.Id && !kept.Contains(x.Id)));
            db.SaveChanges();
            // The cache is patched only after the save succeeds; on a failure the patch is skipped
            // and the message is logged at information level.
            UpdateCachedContact(pm);
        }
        catch (Exception ex)
        {
            _log.LogInformation(ex.Message);
        }
    }

    public void UpdateCachedContact(PersonModel pm)
    {
        // ObservableCollection raises change events to bound views, so the change is made on the
        // UI thread; from any other thread, Post queues the work and this method returns before
        // the cache changes.
        if (Dispatcher.UIThread.CheckAccess())
        {
            UpdateCachedContactCore(pm);
        }
        else
        {
            Dispatcher.UIThread.Post(() => UpdateCachedContactCore(pm));
        }
    }

    private void UpdateCachedContactCore(PersonModel pm)
    {
        try
        {
            // The entry is replaced by Id, which swaps in the caller's object, and Remove followed
            // by Add moves it to the end. Example: with [A(1), B(2)] and pm with Id 1, the list
            // becomes [B(2), pm].
            var match = _cachedContacts.FirstOrDefault(c => c.Id == pm.Id);
            if (match != null)
            {
                _cachedContacts.Remove(match);
                _cachedContacts.Add(pm);
            }
            else
            {
                _cachedContacts.Add(pm);
            }
        }
        catch (Exception ex)
        {
            _log.LogInformation(ex.Message);
        }
    }

    private void RemoveCachedContact(PersonModel removedEntity)
    {
        // With no cache loaded there is nothing to patch, and the next GetContacts reads the
        // database anyway.
        if (_cachedContacts == null) return;

        if (Dispatcher.UIThread.CheckAccess())
        {
            RemoveCachedContactCore(removedEntity);
        }
        else
        {
            Dispatcher.UIThread.Post(() => RemoveCachedContactCore(removedEntity));
        }
    }

    private void RemoveCachedContactCore(PersonModel removedEntity)
    {
        // Matched by Id, so a different object with the same key still removes the cached entry.
        var match = _cachedContacts.FirstOrDefault(c => c.Id == removedEntity.Id);
        if (match != null)
        {
            _cachedContacts.Remove(match);
        }
    }

    public void UpdateGroup(Group gr)
    {
        using MauiDataContext db = new MauiDataContext(_appConfig.AccountName());
        // Update attaches gr as modified and writes it; no cached contact or group list is
        // touched.
        db.Groups.Update(gr);
        db.SaveChanges();
    }

    public ObservableCollection<Profile> GetSIPAccounts()
    {
        using MauiDataContext db = new MauiDataContext(_appConfig.AccountName());

        // The first ToList runs the query with all codec and dial rule lists loaded; the Config
        // filter then runs in memory. Profiles with Config true are left out, so false and, for a
        // nullable flag, null pass.
        return new ObservableCollection<Profile>(db.SIPAccounts
            .Include(x => x.DialRules)
            .Include(x => x.CodecsWifiArray)
            .Include(x => x.CodecsMobileArray)
            .Include(x => x.VideoCodecsWifiArray)
            .Include(x => x.VideoCodecsMobileArray)
            .ToList()
            .Where(x => x.Config != true)
            .ToList());
    }

    /// <summary>
    /// Declared async void, so the caller cannot await the save and gets control back at the first
    /// await; any failure ends up only in the log.
    /// </summary>
    public async void UpdateShortcutKey(ShortcutKey key)
    {
        try
        {
            using MauiDataContext dbcontext = new MauiDataContext(_appConfig.AccountName());
            dbcontext.ShortcutKey.Update(key);
            await dbcontext.SaveChangesAsync();
            return;
        }
        catch (Exception ex)
        {
            _log.LogInformation(ex.Message);
        }
    }

    /// <summary>
    /// Same fire-and-forget pattern as UpdateShortcutKey, writing the Preferences graph through
    /// Update.
    /// </summary>
    public async void UpdatePreferences(Preferences p)
    {
        try
        {
            using MauiDataContext dbcontext = new MauiDataContext(_appConfig.AccountName());
            dbcontext.Preferences.Update(p);
            await dbcontext.SaveChangesAsync();
            return;
        }
        catch (Exception ex)
        {
            _log.LogInformation(ex.Message);
        }
    }

    /// <summary>
    /// As an async void method, a failed lookup or save is logged here instead of being passed back.
    /// </summary>
    public async void RemoveHelpLink(HelpLink h)
    {
        try
        {
            using MauiDataContext dbcontext = new MauiDataContext(_appConfig.AccountName());
            // FindAsync checks tracked entities first and then the database; a link that is
            // already gone is skipped without error.
            var exists = await dbcontext.HelpLink.FindAsync(h.Id);
            if (exists != null)
            {
                dbcontext.HelpLink.Remove(exists);
                await dbcontext.SaveChangesAsync();
            }
        }
        catch (Exception ex)
        {
            _log.LogInformation(ex.Message);
        }
    }

    public async void UpdateHelpLink(HelpLink h)
    {
        try
        {
            using MauiDataContext dbcontext = new MauiDataContext(_appConfig.AccountName());
            dbcontext.HelpLink.Update(h);
            await dbcontext.SaveChangesAsync();
        }
        catch (Exception ex)
        {
            _log.LogInformation(ex.Message);
        }
    }

    /// <summary>
    /// Add marks h and any new children reachable from it for insert; unlike its async neighbours,
    /// the save is synchronous, so it is done when the call returns.
    /// </summary>
    public void AddHelpLink(HelpLink h)
    {
        try
        {
            using MauiDataContext dbcontext = new MauiDataContext(_appConfig.AccountName());
            dbcontext.HelpLink.Add(h);
            dbcontext.SaveChanges();
        }
        catch (Exception ex)
        {
            _log.LogInformation(ex.Message);
        }
    }

    public void UpdateConfig(Config c)
    {
        try
        {
            using MauiDataContext dbcontext = new MauiDataContext(_appConfig.AccountName());

            // Find looks up by primary key; SetValues copies only scalar properties onto the
            // tracked row, so c's brand profile, help links and push servers are not written on
            // this path.
            var existing = dbcontext.Config.Find(c.Id);
            if (existing != null)
            {
                dbcontext.Entry(existing).CurrentValues.SetValues(c);
            }
            else
            {
                // When no row has c.Id, c is inserted together with its whole graph.
                dbcontext.Config.Add(c);
            }
            dbcontext.SaveChanges();
            // Runs only after a successful save, so the cached config matches the stored row.
            RefreshConfig();
        }
        catch (Exception ex)
        {
            _log.LogError(ex.Message);
        }
    }

    public async void UpdateCallSummary(CallSummary summary)
    {
        try
        {
            using MauiDataContext dbcontext = new MauiDataContext(_appConfig.AccountName());
            dbcontext.CallSummaries.Update(summary);
            await dbcontext.SaveChangesAsync();
            return;
        }
        catch (Exception ex)
        {
            _log.LogInformation(ex.Message);
        }
    }

    public async void UpdateCallDetail(CallDetail detail)
    {
        try
        {
            using MauiDataContext dbcontext = new MauiDataContext(_appConfig.AccountName());
            dbcontext.CallDetail.Update(detail);
            await dbcontext.SaveChangesAsync();
            return;
        }
        catch (Exception ex)
        {
            _log.LogInformation(ex.Message);
        }
    }


    public async void UpdateMessageSummary(MessageSummary summary)
    {
        // Decided before the save, because saving a new entity can fill in its generated Id, after
        // which this check would read it as an update.
        bool isNew = summary.Id == 0;
        try
        {
            using MauiDataContext dbcontext = new MauiDataContext(_appConfig.AccountName());
            if (isNew)
            {
                dbcontext.MessageSummaries.Add(summary);
            }
            else
            {
                dbcontext.MessageSummaries.Update(summary);
            }
            await dbcontext.SaveChangesAsync();

            // Keep the cached list in sync when a new summary is created.
            // The ObservableCollection<> event must be raised on the UI thread.
            if (isNew && _cachedMessageSummaries != null)
            {
                if (Dispatcher.UIThread.CheckAccess())
                {
                    // The check stops a repeated call for the same object from listing it twice.
                    if (!_cachedMessageSummaries.Contains(summary))
                    {
                        _cachedMessageSummaries.Add(summary);
                    }
                }
                else
                {
                    Dispatcher.UIThread.Post(() =>
                    {
                        if (!_cachedMessageSummaries.Contains(summary))
                        {
                            _cachedMessageSummaries.Add(summary);
                        }
                    });
                }
            }
        }
        catch (Exception ex)
        {
            _log.LogInformation(ex.Message);
        }
    }

    public void UpdateSIPAccount(Profile p)
    {
        // Blocking wait: a caller on the UI thread stalls here while another SIP save holds the
        // lock.
        _sipmutex.Wait();
        try
        {
            using MauiDataContext dbcontext = new MauiDataContext(_appConfig.AccountName());
            // Id 0 marks a profile that was never stored; Add inserts it together with its dial
            // rules and codec lists.
            if (p.Id == 0)
            {
                _logger.LogInfo($"PROVISION_DEBUG: UpdateSIPAccount ADD Id=0 domain='{p.Domain}' proxy='{p.Proxy}' transport='{p.Transport}' username='{p.Username}'");
                dbcontext.SIPAccounts.Add(p);
            }
            else
            {
                // The child lists are loaded so that the Sync methods below clear the stored rows
                // instead of an empty, unloaded collection.
                var existing = dbcontext.SIPAccounts
                    .Include(x => x.DialRules)
                    .Include(x => x.CodecsWifiArray)
                    .Include(x => x.CodecsMobileArray)
                    .Include(x => x.VideoCodecsWifiArray)
                    .Include(x => x.VideoCodecsMobileArray)
                    .FirstOrDefault(x => x.Id == p.Id);

                if (existing != null)
                {
                    _logger.LogInfo($"PROVISION_DEBUG: UpdateSIPAccount UPDATE Id={p.Id} src.domain='{p.Domain}' src.proxy='{p.Proxy}' existing.domain='{existing.Domain}' existing.proxy='{existing.Proxy}'");
                    // SetValues copies p's scalar fields onto the tracked row; it does not copy
                    // the child lists, which are rebuilt next.
                    dbcontext.Entry(existing).CurrentValues.SetValues(p);

                    // Each Sync call clears the tracked list and adds fresh copies, so stored
                    // children are replaced, not matched. Example: stored rules [r5, r6] and p
                    // holding [a, b, c] take r5 and r6 off the profile and insert three new rows.
                    SyncDialRules(existing, p);
                    SyncAudioCodecs(existing, p);
                    SyncAudioMobileCodecs(existing, p);
                    SyncVideoCodecs(existing, p);
                    SyncVideoMobileCodecs(existing, p);
                    dbcontext.SaveChanges();
                    // The caller's rules take the Ids of the rows just written, so a rule on screen
                    // can still be removed (RemoveDialRule) after the save.
                    foreach (var (shown, stored) in p.DialRules.Zip(existing.DialRules))
                        shown.Id = stored.Id;

                    _logger.LogInfo($"PROVISION_DEBUG: UpdateSIPAccount post-SetValues existing.domain='{existing.Domain}' existing.proxy='{existing.Proxy}'");
                }
                else
                {
                    dbcontext.SIPAccounts.Add(p);
                }
            }
            // Commits the add paths; on the update path it follows the save above.
            dbcontext.SaveChanges();
            _logger.LogInfo($"PROVISION_DEBUG: UpdateSIPAccount SaveChanges done Id={p.Id}");
        }
        catch (Exception ex)
        {
            // Logs the full exception text, stack trace included, and does not rethrow.
            _log.LogInformation("UpdateSIPAccount error: " + ex.ToString());
        }
        finally
        {
            // Released in finally, so a failed save cannot leave later SIP saves waiting forever.
            _sipmutex.Release();
        }
    }

    /// <summary>
    /// Copies made through DialRule's copy constructor become new entities owned by existing, so
    /// the caller's objects are never attached to this context.
    /// </summary>
    private static void SyncDialRules(Profile existing, Profile source)
    {
        existing.DialRules.Clear();
        foreach (var incoming in source.DialRules)
            existing.DialRules.Add(new DialRule(incoming));
    }

    /// <summary>
    /// Only name, enabled flag and sequence number are carried over, here and in the three codec
    /// methods below; the new objects get new rows on save.
    /// </summary>
    private static void SyncAudioCodecs(Profile existing, Profile source)
    {
        existing.CodecsWifiArray.Clear();
        foreach (var incoming in source.CodecsWifiArray)
            existing.CodecsWifiArray.Add(new AudioCodecView(incoming.CodecName, incoming.CodecEnabled, incoming.SequenceNo));
    }

    private static void SyncAudioMobileCodecs(Profile existing, Profile source)
    {
        existing.CodecsMobileArray.Clear();
        foreach (var incoming in source.CodecsMobileArray)
            existing.CodecsMobileArray.Add(new AudioMobileCodecView(incoming.CodecName, incoming.CodecEnabled, incoming.SequenceNo));
    }

    private static void SyncVideoCodecs(Profile existing, Profile source)
    {
        existing.VideoCodecsWifiArray.Clear();
        foreach (var incoming in source.VideoCodecsWifiArray)
            existing.VideoCodecsWifiArray.Add(new VideoCodecView(incoming.CodecName, incoming.CodecEnabled, incoming.SequenceNo));
    }

    private static void SyncVideoMobileCodecs(Profile existing, Profile source)
    {
        existing.VideoCodecsMobileArray.Clear();
        foreach (var incoming in source.VideoCodecsMobileArray)
            existing.VideoCodecsMobileArray.Add(new VideoMobileCodecView(incoming.CodecName, incoming.CodecEnabled, incoming.SequenceNo));
    }

    public void RemoveDialRule(DialRule rule)
    {
        using MauiDataContext dbcontext = new MauiDataContext(_appConfig.AccountName());
        // Remove attaches the detached rule and marks it deleted by key; if no stored row has that
        // key, SaveChanges throws, and nothing in this method catches it.
        dbcontext.DialRule.Remove(rule);
        dbcontext.SaveChanges();
    }

    public void RemovePersonDetail(PersonDetail detail)
    {
        using MauiDataContext dbcontext = new MauiDataContext(_appConfig.AccountName());
        dbcontext.PersonDetail.Remove(detail);
        dbcontext.SaveChanges();
    }

    public void RemoveAudioCodec(AudioCodecView codec)
    {
        // A null codec, or one with Id 0, has no stored row, so the call returns without opening a
        // context.
        if (codec == null || codec.Id == 0) return;
        using MauiDataContext dbcontext = new MauiDataContext(_appConfig.AccountName());
        dbcontext.AudioCodecView.Remove(codec);
        dbcontext.SaveChanges();
    }
    public void RemoveAudioMobileCodec(AudioMobileCodecView codec)
    {
        if (codec == null || codec.Id == 0) return;
        using MauiDataContext dbcontext = new MauiDataContext(_appConfig.AccountName());
        dbcontext.AudioMobileCodecView.Remove(codec);
        dbcontext.SaveChanges();
    }

    public void RemoveAudioCodecs(int profileId)
    {
        using MauiDataContext dbcontext = new MauiDataContext(_appConfig.AccountName());
        // Filters through the AudioProfile navigation; RemoveRange enumerates the query, loading
        // the matching rows before marking them deleted. Example: profileId 3 with four wifi audio
        // codecs gives four deletes in one save.
        var toRemove = dbcontext.AudioCodecView.Where(x => x.AudioProfile.Id == profileId);
        dbcontext.AudioCodecView.RemoveRange(toRemove);
        dbcontext.SaveChanges();
    }

    public void RemoveVideoCodec(VideoCodecView codec)
    {
        if (codec == null || codec.Id == 0) return;
        using MauiDataContext dbcontext = new MauiDataContext(_appConfig.AccountName());
        dbcontext.VideoCodecView.Remove(codec);
        dbcontext.SaveChanges();
    }
    public void RemoveVideoMobileCodec(VideoMobileCodecView codec)
    {
        if (codec == null || codec.Id == 0) return;
        using MauiDataContext dbcontext = new MauiDataContext(_appConfig.AccountName());
        dbcontext.VideoMobileCodecView.Remove(codec);
        dbcontext.SaveChanges();
    }

    public void UpdateDialRule(DialRule rule)
    {
        try
        {
            using MauiDataContext dbcontext = new MauiDataContext(_appConfig.AccountName());
            // Any failure is discarded without a log entry, so the caller cannot tell whether the
            // rule was saved; the four codec update methods below do the same.
            dbcontext.DialRule.Update(rule);
            dbcontext.SaveChanges();
        }
        catch (Exception) { }
    }

    public void UpdateAudioCodec(AudioCodecView codec)
    {
        try
        {
            using MauiDataContext dbcontext = new MauiDataContext(_appConfig.AccountName());
            dbcontext.AudioCodecView.Update(codec);
            dbcontext.SaveChanges();
        }
        catch (Exception) { }
    }

    public void UpdateAudioMobileCodec(AudioMobileCodecView codec)
    {
        try
        {
            using MauiDataContext dbcontext = new MauiDataContext(_appConfig.AccountName());
            dbcontext.AudioMobileCodecView.Update(codec);
            dbcontext.SaveChanges();
        }
        catch (Exception) { }
    }

    public void UpdateVideoCodec(VideoCodecView codec)
    {
        try
        {
            using MauiDataContext dbcontext = new MauiDataContext(_appConfig.AccountName());
            dbcontext.VideoCodecView.Update(codec);
            dbcontext.SaveChanges();
        }
        catch (Exception) { }
    }

    public void UpdateVideoMobileCodec(VideoMobileCodecView codec)
    {
        try
        {
            using MauiDataContext dbcontext = new MauiDataContext(_appConfig.AccountName());
            dbcontext.VideoMobileCodecView.Update(codec);
            dbcontext.SaveChanges();
        }
        catch (Exception) { }
    }

    public void RemoveVideoCodecs(int profileId)
    {
        using MauiDataContext dbcontext = new MauiDataContext(_appConfig.AccountName());
        // Same as RemoveAudioCodecs, but for wifi video codecs; mobile video codecs are in another
        // set and are not touched.
        var toRemove = dbcontext.VideoCodecView.Where(x => x.VideoProfile.Id == profileId);
        dbcontext.VideoCodecView.RemoveRange(toRemove);
        dbcontext.SaveChanges();
    }

    public void RemoveSIPAccount(Profile p)
    {
        // Null or never-stored profiles are ignored; Find then gets the stored row, so the delete
        // does not depend on the caller's object being attached.
        if (p == null || p.Id == 0) return;
        using MauiDataContext dbcontext = new MauiDataContext(_appConfig.AccountName());
        var target = dbcontext.SIPAccounts.Find(p.Id);
        if (target == null) return;
        dbcontext.SIPAccounts.Remove(target);
        dbcontext.SaveChanges();
    }

    //
    //		XMPP account services
    //

    public ObservableCollection<XmppProfile> GetXmppProfiles()
    {
        using MauiDataContext dbcontext = new MauiDataContext(_appConfig.AccountName());
        // Each call reads the table again; no cache is kept for XMPP profiles.
        return new ObservableCollection<XmppProfile>(dbcontext.XmppProfiles.ToList());
    }

    public async void UpdateXmppProfile(XmppProfile p)
    {
        // WaitAsync hands control back to the caller while another XMPP save or removal holds the
        // lock.
        await _xmppmutex.WaitAsync();
        try
        {
            using MauiDataContext dbcontext = new MauiDataContext(_appConfig.AccountName());
            if (p.Id == 0)
            {
                dbcontext.XmppProfiles.Add(p);
            }
            else
            {
                // A non-zero Id is written with Update, which inserts nothing: if the row is
                // missing, the save throws and the error is logged.
                dbcontext.XmppProfiles.Update(p);
            }
            dbcontext.SaveChanges();
        }
        catch (Exception ex)
        {
            _log.LogInformation(ex.Message);
        }
        finally
        {
            _xmppmutex.Release();
        }
    }

    public async void RemoveXmppProfile(XmppProfile p)
    {
        await _xmppmutex.WaitAsync();
        try
        {
            using MauiDataContext dbcontext = new MauiDataContext(_appConfig.AccountName());
            // Looks the profile up by Id, so the caller's copy need not be tracked; a missing
            // profile is skipped without error.
            var target = dbcontext.XmppProfiles.FirstOrDefault(x => x.Id == p.Id);
            if (target != null)
            {
                dbcontext.XmppProfiles.Remove(target);
                dbcontext.SaveChanges();
            }
        }
        catch (Exception ex)
        {
            _log.LogInformation(ex.Message);
        }
        finally
        {
            _xmppmutex.Release();
        }
    }

    public void RemoveContact(PersonModel p)
    {
        try
        {
            using MauiDataContext dbcontext = new MauiDataContext(_appConfig.AccountName());
            var exists = dbcontext.PersonModels.FirstOrDefault(x => x.Id == p.Id);
            if (exists != null)
            {
                dbcontext.PersonModels.Remove(exists);
                dbcontext.SaveChanges();
            }

            // Runs whether or not a row was found, so a contact already gone from the database
            // still leaves the cache.
            RemoveCachedContact(p);
        }
        catch (Exception ex)
        {
            _log.LogInformation(ex.Message);
        }
    }

    /// <summary>
    /// Deletes all contacts and drops the in-memory contact list so that callers rebuild it from the database.
    /// </summary>
    public void RemoveContacts()
    {
        using MauiDataContext dbcontext = new MauiDataContext(_appConfig.AccountName());

        // RemoveRange enumerates the set, loading every contact before marking it deleted.
        dbcontext.PersonModels.RemoveRange(dbcontext.PersonModels);
        dbcontext.SaveChanges();

        DropCachedContactsAfterBulkDelete();
    }

    private void DropCachedContactsAfterBulkDelete()
    {
        // Setting the field to null rather than clearing the list gives later GetContacts callers
        // a new collection; views bound to the old one keep its contents.
        _cachedContacts = null;
    }

    public void RemoveGroup(Group gr)
    {
        using MauiDataContext dbcontext = new MauiDataContext(_appConfig.AccountName());
        // Remove attaches gr and marks it deleted by its key; its membership rows are matched by
        // GroupIdentifier, not by the group's Id.
        dbcontext.Groups.Remove(gr);
        // The group's memberships go with it: the stored rows and those of the loaded contacts,
        // whose next save would otherwise update a row that is gone.
        dbcontext.RemoveRange(dbcontext.Set<PersonGroup>().Where(x => x.GroupIdentifier == gr.GroupIdentifier));
        dbcontext.SaveChanges();
        // A missing cache falls back to an empty list; ToList takes a snapshot, so removing from
        // pm.Groups does not disturb the enumeration.
        foreach (var pm in _cachedContacts ?? new ObservableCollection<PersonModel>())
            foreach (var pg in pm.Groups.Where(x => x.GroupIdentifier == gr.GroupIdentifier).ToList())
                pm.Groups.Remove(pg);
    }

    public void RemoveGroups()
    {
        using MauiDataContext dbcontext = new MauiDataContext(_appConfig.AccountName());
        // Loads every group and deletes them all in one save.
        dbcontext.Groups.RemoveRange(dbcontext.Groups);
        dbcontext.SaveChanges();
    }

    public void RemoveCallSummaries()
    {
        using MauiDataContext dbcontext = new MauiDataContext(_appConfig.AccountName());
        // Enumerating the set loads each summary, which is then marked deleted; all the deletes go
        // out in one SaveChanges.
        foreach (var cs in dbcontext.CallSummaries)
        {
            dbcontext.CallSummaries.Remove(cs);
        }
        dbcontext.SaveChanges();
    }

    public void RemoveCallSummary(CallSummary cs)
    {
        using MauiDataContext dbcontext = new MauiDataContext(_appConfig.AccountName());
        // Deleted by the key of cs; if no row matches, SaveChanges throws and the exception
        // reaches the caller.
        dbcontext.CallSummaries.Remove(cs);
        dbcontext.SaveChanges();
    }

    public void RemoveMessageSummary(MessageSummary ms)
    {
        using MauiDataContext dbcontext = new MauiDataContext(_appConfig.AccountName());
        dbcontext.MessageSummaries.Remove(ms);
        dbcontext.SaveChanges();

        if (_cachedMessageSummaries != null)
        {
            // A local function, so the same removal runs directly on the UI thread or is posted to
            // it.
            void Remove() => _cachedMessageSummaries.Remove(ms);

            if (Dispatcher.UIThread.CheckAccess())
            {
                Remove();
            }
            else
            {
                Dispatcher.UIThread.Post(Remove);
            }
        }
    }

    public ObservableCollection<Preferences> GetPreferences()
    {
        using MauiDataContext dbcontext = new MauiDataContext(_appConfig.AccountName());
        // No cache: each call opens a context, loads every Preferences row with its shortcut keys
        // and returns them untracked once the context is disposed.
        dbcontext.Preferences
            .Include(x => x.ShortcutKeys)
            .Load();
        return dbcontext.Preferences.Local.ToObservableCollection();
    }

    public ObservableCollection<Group> GetGroups()
    {
        using MauiDataContext dbcontext = new MauiDataContext(_appConfig.AccountName());
        dbcontext.Groups
            .Load();
        return dbcontext.Groups.Local.ToObservableCollection();
    }

    public ObservableCollection<CallSummary> GetCallSummaries()
    {
        using MauiDataContext dbcontext = new MauiDataContext(_appConfig.AccountName());
        // Call details are loaded with each summary, and the list is rebuilt on every call.
        dbcontext.CallSummaries
            .Include(x => x.CallDetailList)
            .Load();
        return dbcontext.CallSummaries.Local.ToObservableCollection();
    }

    public ObservableCollection<MessageSummary> GetMessageSummaries()
    {
        // The cached list is returned as is; new summaries enter it through UpdateMessageSummary,
        // not by reading the database again.
        if (_cachedMessageSummaries != null)
        {
            return _cachedMessageSummaries;
        }

        using MauiDataContext dbcontext = new MauiDataContext(_appConfig.AccountName());
        dbcontext.MessageSummaries
            .Include(x => x.MessageList)
            .Include(x => x.MessageNumbersList)
            .Load();

        // Copied from the local view into a separate collection, so the cache does not depend on
        // the disposed context.
        _cachedMessageSummaries = new ObservableCollection<MessageSummary>(dbcontext.MessageSummaries.Local);

        return _cachedMessageSummaries;
    }


    public void RefreshConfig()
    {
        // Reloaded as GetConfig loads it, brand profile codecs and dial rules included: copies of
        // the brand profile (the SIP login's new account) take them.
        _isConfigLoaded = false;
        GetConfig();
    }

    public ObservableCollection<Config> GetConfig()
    {
        // The first call, or the first after RefreshConfig, reads the database; the rest return
        // the stored collection.
        if (!_isConfigLoaded)
        {
            using (MauiDataContext dbcontext = new MauiDataContext(_appConfig.AccountName()))
            {
                _logger.LogInfo("dbcontext GetConfig");
                // brandProfile is named again before each ThenInclude because each chain loads
                // only one of its child lists.
                dbcontext.Config
                    .Include(x => x.brandProfile)
                        .ThenInclude(x => x.CodecsWifiArray)
                    .Include(x => x.brandProfile)
                        .ThenInclude(x => x.CodecsMobileArray)
                    .Include(x => x.brandProfile)
                        .ThenInclude(x => x.VideoCodecsWifiArray)
                    .Include(x => x.brandProfile)
                        .ThenInclude(x => x.VideoCodecsMobileArray)
                    .Include(x => x.brandProfile)
                        .ThenInclude(x => x.DialRules)
                    .Include(x => x.helplinks)
                    .Include(x => x.pushservers)
                    .Load();
                // Takes the local view's entities; the context is disposed right after, so they
                // are no longer tracked.
                _config = dbcontext.Config.Local.ToObservableCollection();
                _isConfigLoaded = true;
            }
        }
        return _config;
    }
}
