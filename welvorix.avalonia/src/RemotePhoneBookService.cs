/*
 * Keeps a contacts group in step with a remote phone book that is fetched through the Parse
 * service for each configured SIP account. StartPhoneBookTimer sweeps the accounts at once and
 * arms a one-shot timer; each timed sweep re-arms it, so polling repeats about every ten minutes.
 * SyncPhoneBookNow and RefreshPhoneBook run the same sweep on demand. Each fetch returns a task
 * whose continuation coerces the result into a contact list. It then imports that list under
 * _importLock, tagged with a "user@domain" account key. Imports add or update PersonModel rows by
 * remote Id and checksum through UI-thread dispatches, and rows no account still returns are
 * pruned once as many accounts have reported as are configured.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Prism.Commands;
using Prism.Common;
using Prism.Events;
using Prism.Ioc;
using welvorix.core;
using welvorix.services.interfaces;

namespace welvorix.avalonia
{
    public class RemotePhoneBookService : IPhoneBookService
    {
        private IParseService _parse;
        private IContactsService _contactsService;
        private ISettingsService _settingsService;
        private IAppConfiguration _appConfig;
        private IEventAggregator _ea;

        /// <summary>
        /// Polling period: 600000 ms is ten minutes. The timer is one-shot (period -1) and each
        /// sweep re-arms it with Change, so the next tick counts from the end of the previous sweep
        /// rather than on a fixed beat.
        /// </summary>
        private int PHONEBOOK_TIME_INTERVAL_IN_MILLISECONDS = 600000;
        private Config _config;
        private ILogger<RemotePhoneBookService> _log;
        private INativeLogger _native;
        private System.Threading.Timer _phoneBooktTimer;
        /// <summary>
        /// Set once a start or timed sweep has run; StartPhoneBookTimer checks it so repeated calls
        /// don't create a second timer, and StopPhoneBookTimer clears it.
        /// </summary>
        private bool _phoneBookTimerStarted;
        private readonly object _importLock = new object();
        /// <summary>
        /// 0 when idle, 1 while a sweep holds it; switched only with Interlocked so
        /// RequestPhoneBook and SyncPhoneBookNow on different threads cannot both start a sweep.
        /// </summary>
        private int _syncInFlight;
        /// <summary>
        /// Latest set of remote Ids imported per account, guarded by _importLock.
        /// </summary>
        private readonly Dictionary<string, HashSet<string>> _remoteIdsByAccount = new Dictionary<string, HashSet<string>>();
        /// <summary>
        /// Account key ("user@domain") for the import about to run; the caller sets it under
        /// _importLock right before ImportRemoteContacts, which files the incoming Ids under it and
        /// then clears it.
        /// </summary>
        private string _importAccount;

        public RemotePhoneBookService(
            ISettingsService settingsService,
            IParseService parse,
            IContactsService contactsService,
            IEventAggregator ea,
            ILogger<RemotePhoneBookService> log)
        {
            _parse = parse;
            _contactsService = contactsService;
            _settingsService = settingsService;
            _ea = ea;
            // Only the first Config entry is used, and it is null when Config is null or empty,
            // which is why later reads go through ?. and fall back to empty strings.
            _appConfig = settingsService.AppConfig();
            _config = settingsService.Config?.FirstOrDefault();
            _log = log;
            // The native logger is optional: if resolving it throws, _native stays null and every
            // native log call is skipped through ?.
            try { _native = ContainerLocator.Container.Resolve<INativeLogger>(); } catch { }
        }

        private void RequestPhoneBook()
        {
            // Claims the sweep slot; if another sweep already has it, this tick is skipped but the
            // timer is still re-armed so polling continues.
            if (Interlocked.CompareExchange(ref _syncInFlight, 1, 0) != 0)
            {
                _log.LogInformation("RequestPhoneBook: another sync in flight, skipping tick");
                _phoneBooktTimer?.Change(PHONEBOOK_TIME_INTERVAL_IN_MILLISECONDS, -1);
                return;
            }
            try
            {
                // Sweep every account.
                foreach (var profile in _settingsService.SIPAccounts)
                {
                    // A null domain becomes empty for logging and the request; the account key
                    // built later is the same either way, because concatenating null also gives an
                    // empty string.
                    var dom = profile.Domain ?? string.Empty;
                    _native?.LogInfo($"[PhoneBook] profile user={profile.Username} sipdomain='{dom}'");
                    RequestRemotePhoneBook(
                        _config?.operatorcode ?? string.Empty,
                        _config?.provisioningpassword ?? string.Empty,
                        profile.Username,
                        profile.Password,
                        dom);
                }

                _log.LogInformation("RemotePhoneBook 10 min check");
                // Re-arms the one-shot timer; when reached from StartPhoneBookTimer before the
                // timer exists this is a no-op, and the timer is created right afterwards.
                _phoneBooktTimer?.Change(PHONEBOOK_TIME_INTERVAL_IN_MILLISECONDS, -1);
                _phoneBookTimerStarted = true;
            }
            finally
            {
                // RequestRemotePhoneBook only starts each Parse request and returns, and the
                // imports run later in continuations. The flag is released 2 s after the loop
                // ends, and any sweep requested within that window is skipped.
                Task.Delay(2000).ContinueWith(_ => Interlocked.Exchange(ref _syncInFlight, 0));
            }
        }

        /// <summary>
        /// Fire a one-shot sync on a background thread without waiting for
        /// the periodic timer.
        /// </summary>
        public void RefreshPhoneBook()
        {
            // Returns at once; the sweep, including its enabled and account checks, runs on a
            // thread-pool thread.
            ThreadPool.QueueUserWorkItem(_ => SyncPhoneBookNow());
        }

        /// <summary>
        /// Force a phonebook fetch right now, regardless of the polling timer.
        /// Re-reads config and SIP accounts so newly-registered profiles are
        /// picked up.
        /// </summary>
        public void SyncPhoneBookNow()
        {
            // Re-reads the first Config so a changed remotePhoneBookEnabled or operator code takes
            // effect on this sync.
            _config = _settingsService.Config?.FirstOrDefault();
            _native?.LogInfo($"[PhoneBook] SyncPhoneBookNow: enabled={_config?.remotePhoneBookEnabled} accounts={_settingsService.SIPAccounts.Count}");
            // Requires the feature to be enabled (a null config counts as off) and at least one
            // SIP account; otherwise nothing is fetched.
            if (_config?.remotePhoneBookEnabled != true || _settingsService.SIPAccounts.Count == 0)
            {
                _native?.LogInfo($"[PhoneBook] SyncPhoneBookNow: SKIPPED (enabled={_config?.remotePhoneBookEnabled}, accounts={_settingsService.SIPAccounts.Count})");
                return;
            }
            // Shares the in-flight flag with RequestPhoneBook, but a skipped manual sync re-arms
            // nothing and simply returns.
            if (Interlocked.CompareExchange(ref _syncInFlight, 1, 0) != 0)
            {
                _log.LogInformation("SyncPhoneBookNow: another sync in flight, skipping");
                return;
            }
            try
            {
                // Sweep every account so each one gets to import.
                _native?.LogInfo($"[PhoneBook] SyncPhoneBookNow: fetching for {_settingsService.SIPAccounts.Count} SIP account(s)");
                foreach (var profile in _settingsService.SIPAccounts)
                {
                    _native?.LogInfo($"[PhoneBook] SyncPhoneBookNow: user={profile.Username} domain='{profile.Domain}' opcode='{_config?.operatorcode}'");
                    RequestRemotePhoneBook(
                        _config?.operatorcode ?? string.Empty,
                        _config?.provisioningpassword ?? string.Empty,
                        profile.Username,
                        profile.Password,
                        profile.Domain);
                }
            }
            finally
            {
                Task.Delay(2000).ContinueWith(_ => Interlocked.Exchange(ref _syncInFlight, 0));
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread when the timer fires. Monitor.TryEnter(this) drops the tick
        /// instead of blocking when another thread holds the instance lock, such as
        /// StopPhoneBookTimer while it disposes the timer.
        /// </summary>
        private void PhonebookCallback(object state)
        {
            if (Monitor.TryEnter(this))
            {
                try { RequestPhoneBook(); }
                finally { Monitor.Exit(this); }
            }
        }

        public void StartPhoneBookTimer()
        {
            _config = _settingsService.Config?.FirstOrDefault();
            // Does nothing once started. It rereads config, and it sweeps at once and arms the
            // timer only when the feature is enabled and at least one SIP account exists.
            if (!_phoneBookTimerStarted)
            {
                if (_config?.remotePhoneBookEnabled == true && _settingsService.SIPAccounts.Count > 0)
                {
                    // CRITICAL: fetch immediately, don't wait 10 min.
                    try { RequestPhoneBook(); }
                    catch (Exception) { /* don't take down the caller if this throws */ }

                    // The polling timer is armed only on desktop platforms; elsewhere only the
                    // immediate sweep runs, yet the started flag is still set, so later calls do
                    // nothing until StopPhoneBookTimer.
                    if (OperatingSystem.IsWindows() || OperatingSystem.IsMacOS() || OperatingSystem.IsLinux())
                    {
                        _log.LogInformation("StartPhoneBookTimer()");
                        // Due time is the full interval with period -1, so the first timed sweep
                        // comes ten minutes after the immediate one and each later one is re-armed
                        // inside RequestPhoneBook.
                        _phoneBooktTimer = new System.Threading.Timer(PhonebookCallback, null, PHONEBOOK_TIME_INTERVAL_IN_MILLISECONDS, -1);
                    }

                    // Mark started regardless of whether the initial fetch succeeded.
                    _phoneBookTimerStarted = true;
                }
            }
        }

        public void StopPhoneBookTimer()
        {
            _log.LogInformation("StopPhoneBookTimer");
            // Takes the same lock as PhonebookCallback so the timer isn't disposed mid-callback;
            // if a callback holds it at that moment, this call returns without disposing the timer
            // or clearing the started flag.
            if (Monitor.TryEnter(this))
            {
                try
                {
                    _phoneBooktTimer?.Dispose();
                    _phoneBooktTimer = null;
                    _phoneBookTimerStarted = false;
                }
                finally
                {
                    Monitor.Exit(this);
                }
            }
        }

        /// <summary>
        /// Persists a new group through the contacts service, then adds it to the in-memory Groups
        /// list when that list exists.
        /// </summary>
        private Group CreateGroup(string groupname)
        {
            var g = new Group();
            g.Name = groupname;
            _contactsService.UpdateGroup(g);
            _contactsService.Groups?.Add(g);
            return g;
        }

        /// <summary>
        /// Returns the first group whose name matches exactly (case-sensitive), or null when there
        /// is none or Groups is null or empty.
        /// </summary>
        private Group GroupCheck(string groupname)
        {
            Group g = null;
            if (_contactsService.Groups != null && _contactsService.Groups.Count != 0)
                g = _contactsService.Groups.FirstOrDefault(x => x.Name == groupname);
            return g;
        }

        /// <summary>
        /// Truncated, type-tagged description of the raw Parse result. Used in
        /// diagnostic logs so we can tell whether we got null, an empty
        /// collection, or a real list when the cast fails.
        /// </summary>
        private static string DescribeRaw(object raw)
        {
            if (raw == null) return "null";
            try
            {
                // Strings longer than 200 characters are cut to their first 200 plus "...", so a
                // 250-character string becomes 203 characters.
                if (raw is string s) return s.Length > 200 ? s.Substring(0, 200) + "..." : s;
                if (raw is System.Collections.ICollection c) return $"<collection count={c.Count}>";
                var str = raw.ToString() ?? "null";
                return str.Length > 200 ? str.Substring(0, 200) + "..." : str;
            }
            catch (Exception ex) { return "<describe-failed: " + ex.Message + ">"; }
        }

        /// <summary>
        /// Extract a list of contact records from whatever Parse returned:
        /// a flat IList, a dictionary wrapper or any IEnumerable. Returns null
        /// if nothing usable is found.
        /// </summary>
        private IList<object> CoerceContacts(object raw)
        {
            // A direct IList<object> is returned as is, even when empty, so an empty list still
            // leads to an import that records the account with no Ids.
            if (raw == null) return null;

            // Already a list of objects — fast path.
            if (raw is IList<object> direct) return direct;

            // Some Parse responses come back as a dictionary with a result key.
            if (raw is IDictionary<string, object> dict)
            {
                // Keys are tried in this order and the first whose value coerces to a non-null
                // list wins. A dictionary with none of them falls through to the IEnumerable
                // branch and is enumerated as its key/value pairs.
                foreach (var key in new[] { "result", "results", "contacts", "data" })
                {
                    if (dict.TryGetValue(key, out var inner))
                    {
                        var coerced = CoerceContacts(inner);
                        if (coerced != null) return coerced;
                    }
                }
            }

            // Generic IEnumerable → materialize as a list.
            if (raw is IEnumerable enumerable)
            {
                var list = new List<object>();
                foreach (var item in enumerable)
                {
                    if (item != null) list.Add(item);
                }
                // Null items are dropped, and an enumerable that yields nothing returns null
                // rather than an empty list, so the caller treats it as no list.
                if (list.Count > 0) return list;
            }

            return null;
        }

        /// <summary>
        /// Both callers in this class already hold _importLock and have set _importAccount; Monitor
        /// locks are re-entrant, so taking it again here is allowed, and a call with no account set
        /// files the Ids under the empty-string key.
        /// </summary>
        public void ImportRemoteContacts(IList<object> contacts)
        {
            lock (_importLock)
            {
                // Remote contacts live in a group named by remotePhoneBookDisplayName, empty when
                // unset. The group is looked up by name, or created on the first import.
                var cg = _config?.remotePhoneBookDisplayName ?? string.Empty;
                var remotecontactsgroup = GroupCheck(cg);
                if (remotecontactsgroup == null)
                    remotecontactsgroup = CreateGroup(cg);

                // Sweep any other groups with the same display name, leaving
                // only the one in use.
                if (_contactsService.Groups != null)
                {
                    // ToList copies the matches first, because Groups is modified inside the loop
                    // and enumerating it directly while removing would throw.
                    foreach (var stale in _contactsService.Groups
                        .Where(x => x.Name == cg && x.GroupIdentifier != remotecontactsgroup.GroupIdentifier)
                        .ToList())
                    {
                        _contactsService.RemoveGroup(stale);
                        _contactsService.Groups.Remove(stale);
                    }
                }

                // Track which contacts the server still knows about. Anything we
                // have stored but didn't see in any account's latest upload is stale — prune it
                // so the user sees a clean mirror of the shared directory.
                var incomingIds = new HashSet<string>();

                // Errors inside the body for one contact are written to the console and the loop
                // moves on to the next contact.
                foreach (IDictionary<string, object> contact in contacts)
                {
                    try
                    {
                        // An Id that is not a string throws and is caught below; a null or empty
                        // Id is skipped.
                        var contactId = (string)contact["Id"];
                        // Without an Id there's no stable key — skip rather than
                        // append a duplicate row every sync.
                        if (string.IsNullOrEmpty(contactId))
                            continue;

                        incomingIds.Add(contactId);

                        var checksum = (string)contact["Checksum"];
                        // Materialize the query immediately.
                        var matches = _contactsService.Contacts?
                            .Where(x => x.RemoteContactId == contactId)
                            .ToList() ?? new List<PersonModel>();
                        // No local row has this remote Id, so a new person is created, tagged with
                        // the Id and filled in; it is only stored once UpdateContactDetails'
                        // UI-thread work calls UpdateContact.
                        if (matches.Count == 0)
                        {
                            var pm = PersonModel.CreatePerson();
                            pm.RemoteContactId = contactId;
                            UpdateContactDetails(pm, contact, remotecontactsgroup);
                        }
                        else
                        {
                            // The first match is kept and updated, and extra rows with the same
                            // remote Id are removed on the UI thread; with three matches,
                            // matches[1] and matches[2] are removed.
                            var pm = matches[0];
                            // Self-heal duplicates — if we have more than one row
                            // for this server Id, drop the extras and keep one, so
                            // the user's contacts list doesn't accumulate clones.
                            if (matches.Count > 1)
                            {
                                _log.LogInformation("ImportRemoteContacts: removing {N} duplicates of {Id}", matches.Count - 1, contactId);
                                for (int d = 1; d < matches.Count; d++)
                                {
                                    var dup = matches[d];
                                    // Each removal is posted separately; copying matches[d] into
                                    // dup gives each lambda its own person instead of the shared
                                    // loop index.
                                    Avalonia.Threading.Dispatcher.UIThread.InvokeAsync(() =>
                                    {
                                        try { _contactsService.RemoveContact(dup); }
                                        catch (Exception ex) { _log.LogWarning("dedup remove failed: {Msg}", ex.Message); }
                                    });
                                }
                            }
                            // Only a changed checksum triggers a refresh, so a sync with no server
                            // changes makes no update for an existing contact.
                            if (pm.RemoteChecksum != checksum)
                                UpdateContactDetails(pm, contact, remotecontactsgroup);
                        }
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(ex.StackTrace);
                    }
                }

                // Replaces this account's Id set rather than merging it, so an Id the account
                // stopped returning drops out of keepIds unless another account still returns it.
                _remoteIdsByAccount[_importAccount ?? string.Empty] = incomingIds;
                _importAccount = null;
                // keepIds is the union across all recorded accounts; with account A returning
                // {1,2} and B returning {2,3}, only rows whose remote Id is outside {1,2,3} are
                // stale.
                var keepIds = new HashSet<string>(_remoteIdsByAccount.Values.SelectMany(s => s));
                // Pruning waits until as many accounts have reported as are configured; with two
                // SIP accounts the first import records one key and prunes nothing, and the second
                // makes the count 2 so pruning runs. Nothing in this class removes keys, so
                // accounts seen in earlier syncs still count and keep their Ids.
                var pruneReady = _remoteIdsByAccount.Count >= _settingsService.SIPAccounts.Count;

                // Expire stale rows on the UI thread, after the updates queued
                // by UpdateContactDetails.
                Avalonia.Threading.Dispatcher.UIThread.InvokeAsync(() =>
                {
                    try
                    {
                        // Only rows carrying a remote Id are candidates, so contacts created
                        // locally are never pruned here.
                        var stale = _contactsService.Contacts?
                            .Where(x => !string.IsNullOrEmpty(x.RemoteContactId) && !keepIds.Contains(x.RemoteContactId))
                            .ToList();
                        // keepIds and pruneReady are locals computed under the lock, so this
                        // UI-thread pass uses the state as of this import even if a later import
                        // changes the map before it runs.
                        if (!pruneReady || stale == null || stale.Count == 0) return;

                        _log.LogInformation("ImportRemoteContacts: pruning {Count} stale remote contacts", stale.Count);
                        foreach (var pm in stale)
                        {
                            if (_contactsService.Contacts?.Contains(pm) != true)
                            {
                                // Already removed by another path (e.g. dedup loop above).
                                continue;
                            }
                            try
                            {
                                _contactsService.RemoveContact(pm);
                            }
                            catch (Microsoft.EntityFrameworkCore.DbUpdateConcurrencyException)
                            {
                                // Row was already deleted elsewhere; benign.
                            }
                            catch (Exception ex)
                            {
                                _log.LogWarning("prune failed for {Id}: {Msg}", pm.RemoteContactId, ex.Message);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        _log.LogWarning("ImportRemoteContacts prune outer error: {Msg}", ex.Message);
                    }
                });
            }
        }

        /// <summary>
        /// An account whose fetch gave no list still counts as heard from, with no Ids of its own,
        /// so it does not hold back pruning; Ids it imported before are kept.
        /// </summary>
        private void NoteAccountWithoutList(string account)
        {
            // Takes the same lock as the imports so the map isn't changed while
            // ImportRemoteContacts reads it.
            lock (_importLock)
            {
                if (!_remoteIdsByAccount.ContainsKey(account))
                    _remoteIdsByAccount[account] = new HashSet<string>();
            }
        }

        /// <summary>
        /// Called from ImportRemoteContacts under _importLock. Checksum and names are set on the
        /// calling thread; the detail rebuild, store and refresh event are posted to the UI thread.
        /// </summary>
        private void UpdateContactDetails(PersonModel pm, IDictionary<string, object> contact, Group remotecontactsgroup)
        {
            // The checksum is stored before the early return below, so an existing row skipped for
            // having both names empty still records it and is not refreshed again until the
            // server's checksum changes.
            pm.RemoteChecksum = (string)contact["Checksum"];
            if (contact.TryGetValue("FirstName", out string firstname))
                pm.FirstName = firstname;
            if (contact.TryGetValue("LastName", out string lastname))
                pm.LastName = lastname;

            // When both names are exactly empty strings nothing is posted: a new person in that
            // state is never stored, and an existing one keeps its old details.
            if(firstname == "" && lastname == "")
            {
                return;
            }

            // If we are coming in via Parse we'll effectively be in a task with no UI context
            // dispatch to the UI thread to do the update
            Avalonia.Threading.Dispatcher.UIThread.InvokeAsync(() => {
            try
            {
                // Details are rebuilt from scratch on each update, so numbers removed on the
                // server disappear locally; entries are added in the order home, mobile, work,
                // softphone, email.
                pm.ContactDetails.Clear();
                if (contact.TryGetValue("HomeNumber", out IList<object> homeNumbers))
                {
                    if (homeNumbers != null)
                    {
                        foreach (var hn in homeNumbers)
                        {
                            if (!Object.Equals(hn, ""))
                            {
                                pm.ContactDetails.Add(new PersonDetail(ContactDetail.Home, (string)hn, PersonDetailType.PhoneNumber));
                            }
                        }
                    }
                }

                if (contact.TryGetValue("MobileNumber", out IList<object> mobileNumbers))
                {
                    if (mobileNumbers != null)
                    {
                        foreach (var mn in mobileNumbers)
                        {
                            if (!Object.Equals(mn, ""))
                            {
                                pm.ContactDetails.Add(new PersonDetail(ContactDetail.Mobile, (string)mn, PersonDetailType.PhoneNumber));
                            }
                        }
                    }
                }

                if (contact.TryGetValue("WorkNumber", out IList<object> workNumbers))
                {
                    if (workNumbers != null)
                    {
                        foreach (var wn in workNumbers)
                        {
                            // Work numbers are added as given, without the empty-string check the
                            // other lists use.
                            pm.ContactDetails.Add(new PersonDetail(ContactDetail.Work, (string)wn, PersonDetailType.PhoneNumber));
                        }
                    }
                }

                if (contact.TryGetValue("Softphone", out IList<object> sps))
                {
                    if (sps != null)
                    {
                        foreach (var sp in sps)
                        {
                            if (!Object.Equals(sp, ""))
                            {
                                pm.ContactDetails.Add(new PersonDetail(ContactDetail.Softphone, (string)sp, PersonDetailType.PhoneNumber));
                            }
                        }
                    }
                }

                if (contact.TryGetValue("Email", out IList<object> emails))
                {
                    if (emails != null)
                    {
                        foreach (var email in emails)
                        {
                            if (!Object.Equals(email, ""))
                            {
                                pm.ContactDetails.Add(new PersonDetail(ContactDetail.Email, (string)email, PersonDetailType.Email));
                            }
                        }
                    }
                }
                if (pm.ContactDetails.Count > 0)
                {
                    // The first phone-number detail in that order becomes primary; with no home
                    // numbers and mobile ["555"], the mobile is primary, and an email-only contact
                    // gets no primary.
                    var primary = pm.ContactDetails.FirstOrDefault(x => x.DetailType == PersonDetailType.PhoneNumber);
                    if (primary != null)
                        primary.PrimaryDetail = true;
                }

                // The group link is added before UpdateContact so the stored row is in the remote
                // group, and RefreshContactsAdd is then published with the person.
                AddGroupToContact(pm, remotecontactsgroup);
                _contactsService.UpdateContact(pm);
                _ea.GetEvent<RefreshContactsAdd>().Publish(pm);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.StackTrace);
            }
        });
        }
        /// <summary>
        /// Adds the group link only if the person has none with this GroupIdentifier, so repeated
        /// imports don't stack links.
        /// </summary>
        private void AddGroupToContact(PersonModel person, Group g)
        {
            if (!person.Groups.Any(x => x.GroupIdentifier == g.GroupIdentifier))
                person.Groups.Add(new PersonGroup(g.GroupIdentifier));
        }

        /// <summary>
        /// Starts one account's fetch and returns without waiting, and the result is handled in a
        /// continuation on another thread. Synchronous errors are logged by the outer catch,
        /// including a null code in the non-whitelabel branch.
        /// </summary>
        public void RequestRemotePhoneBook(string code, string password, string sipusername, string sippassword, string sipdomain)
        {
            try
            {
            // "Whitelabel" sends the operator code as username plus the app's account name; any
            // other cloud type derives accountName and username from the code below.
            var sessioncloudtype = _appConfig.SessionCloudType();
            if (sessioncloudtype == "Whitelabel")
            {
                var accountname = _appConfig.AccountName();
                IDictionary<string, object> parameters = new Dictionary<string, object>();
                parameters.Add("username", code);
                parameters.Add("password", password);
                parameters.Add("classtype", sessioncloudtype);
                parameters.Add("accountName", accountname);
                parameters.Add("sipusername", sipusername);
                parameters.Add("sippassword", sippassword);
                parameters.Add("sipdomain", sipdomain);
                var r = _parse.ParseRemotePhoneBook(parameters);
                // A null task means no request was made; this branch then logs nothing and the
                // account is not noted, so it doesn't count toward pruning.
                r?.ContinueWith(task =>
                {
                    if (task.IsFaulted || task.IsCanceled)
                    {
                        // Soft-failure: don't StopPhoneBookTimer. Next 10-min tick
                        // retries. Same behaviour as the non-whitelabel branch.
                        _log.LogWarning(task.Exception?.Flatten().InnerException,
                            "RequestRemotePhoneBook (whitelabel): task faulted/cancelled — keeping timer");
                        // In this branch fault and cancellation are handled alike, and both note
                        // the account.
                        NoteAccountWithoutList(sipusername + "@" + sipdomain);
                        return;
                    }
                    try
                    {
                        var rawWL = task.Result;
                        _native?.LogInfo("[PhoneBook] raw result type=" + (rawWL?.GetType().FullName ?? "null") + " value=" + DescribeRaw(rawWL));
                        var importWL = CoerceContacts(rawWL);
                        _native?.LogInfo($"[PhoneBook] coerced contacts: {importWL != null} count={importWL?.Count ?? -1}");
                        if (importWL != null)
                        {
                            // Setting _importAccount and importing inside one lock keeps another
                            // account's continuation from overwriting the key before this import
                            // files its Ids.
                            lock (_importLock) { _importAccount = sipusername + "@" + sipdomain; ImportRemoteContacts(importWL); }
                        }
                        else
                        {
                            _log.LogWarning("RequestRemotePhoneBook (whitelabel): null/non-list result — keeping timer for next tick");
                            NoteAccountWithoutList(sipusername + "@" + sipdomain);
                        }
                    }
                    catch (Exception ex)
                    {
                        _log.LogWarning(ex, "RequestRemotePhoneBook (whitelabel): continuation error — keeping timer");
                    }
                });
            }
            else
            {
                IDictionary<string, object> parameters = new Dictionary<string, object>();

                var accountname = "";
                var usr = _config?.provisioningusername;
                string username = null;

                // The code is split at its last colon: "ops:acme" gives username "ops" and
                // accountName "acme", and "a:b:c" gives username "a:b" and accountName "c".
                if (code.Contains(":"))
                {
                    var length = code.Length;
                    var lastcolon = code.LastIndexOf(":");
                    if (lastcolon != -1)
                    {
                        accountname = code.Substring(lastcolon + 1, length - lastcolon - 1);
                        username = code.Substring(0, lastcolon);
                        parameters.Add("accountName", accountname);
                        parameters.Add("username", username);
                    }
                }
                else if (usr != "" && usr != null)
                {
                    // With no colon but a provisioning username set, the code is sent as the
                    // account name along with that username.
                    parameters.Add("accountName", code);
                    parameters.Add("username", usr);
                }
                else
                {
                    // With neither, accountName is sent empty and the code itself is the username.
                    parameters.Add("accountName", accountname);
                    parameters.Add("username", code);
                }

                parameters.Add("password", password);
                parameters.Add("classtype", sessioncloudtype);
                parameters.Add("sipusername", sipusername);
                parameters.Add("sippassword", sippassword);
                parameters.Add("sipdomain", sipdomain);

                var r = _parse.ParseRemotePhoneBook(parameters);
                // Unlike the whitelabel branch, a null task is logged here, though the account is
                // still not noted.
                if (r == null)
                {
                    _log.LogWarning("RequestRemotePhoneBook: Parse client not initialized");
                    return;
                }
                r.ContinueWith(task =>
                {
                    // If Parse was slow / errored, DON'T stop the timer — next tick
                    // will retry.
                    if (task.IsFaulted)
                    {
                        _log.LogWarning(task.Exception?.Flatten().InnerException,
                            "RequestRemotePhoneBook: task faulted — keeping timer");
                        NoteAccountWithoutList(sipusername + "@" + sipdomain);
                        return;
                    }
                    // Unlike a fault, cancellation returns without noting the account, so it adds
                    // nothing toward pruning.
                    if (task.IsCanceled)
                    {
                        return;
                    }
                    var raw = task.Result;
                    _native?.LogInfo("[PhoneBook] raw result type=" + (raw?.GetType().FullName ?? "null") + " value=" + DescribeRaw(raw));
                    var import = CoerceContacts(raw);
                    _native?.LogInfo($"[PhoneBook] coerced contacts: {import != null} count={import?.Count ?? -1}");
                    if (import != null)
                    {
                        _log.LogInformation("RequestRemotePhoneBook: importing {Count} contacts", import.Count);
                        // Pairs the account key and the import under one lock, as the whitelabel
                        // branch does.
                        lock (_importLock) { _importAccount = sipusername + "@" + sipdomain; ImportRemoteContacts(import); }
                    }
                    else
                    {
                        // No results — log it instead of disabling the timer.
                        // A future 10-min tick may have different luck.
                        _log.LogWarning("RequestRemotePhoneBook: result not IList<object> (type={Type}) — keeping timer for next tick",
                            raw?.GetType().FullName ?? "null");
                        NoteAccountWithoutList(sipusername + "@" + sipdomain);
                    }
                });
            }
            }
            catch (Exception ex)
            {
                // ParseRemotePhoneBook can throw synchronously. Don't let that
                // propagate up and poison StartPhoneBookTimer.
                _log.LogWarning(ex, "RequestRemotePhoneBook: synchronous error — keeping timer");
            }
        }
    }
}
