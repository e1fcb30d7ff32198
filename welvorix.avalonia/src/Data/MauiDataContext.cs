/*
 * Opens one SQLite database per account name and brings its schema up to date before use. The
 * account-name constructor works under a process-wide lock in three stages. First it records
 * schema changes that already exist in the Entity Framework migrations history. Then it applies
 * pending migrations. Last, it adds a fixed set of Config and SIPAccounts columns if they are
 * still missing. Each stage logs its own failure to the console and does not stop the next one.
 * OnConfiguring turns the stored name into the database path, and OnModelCreating sets up the
 * foreign keys, delete rules, value conversions and owned types behind the DbSets.
 */
using System;
using Microsoft.EntityFrameworkCore;
using welvorix.core;

namespace welvorix.avalonia
{ 
    /// <summary>
    /// Entity Framework context whose schema is checked and repaired every time it is built with an
    /// account name. Entities with no DbSet here, such as TextMessage, BLFInfo, PersonGroup and
    /// PushServer, still enter the model through OnModelCreating.
    /// </summary>
    public class MauiDataContext : DbContext
    {
        /// <summary>
        /// Static, so it serialises the migrate-and-repair work of every instance in the process,
        /// even instances opened for different account names.
        /// </summary>
        private static readonly object _ctorLock = new();

        /// <summary>
        /// Read by OnConfiguring to choose the database file, so it must be set before anything
        /// touches Database.
        /// </summary>
        public string? ProductName;
        /// <summary>
        /// By EF convention each DbSet property name becomes its table name. This is why the raw
        /// SQL below targets "PersonModels", "MessageSummaries", "Config" and "SIPAccounts" rather
        /// than the entity type names.
        /// </summary>
        public DbSet<PersonModel> PersonModels { get; set; }
        public DbSet<PersonDetail> PersonDetail { get; set; }
     
        public DbSet<AudioCodecView> AudioCodecView { get; set; }
        public DbSet<AudioMobileCodecView> AudioMobileCodecView { get; set; }

        public DbSet<VideoCodecView>? VideoCodecView { get; set; }
        public DbSet<VideoMobileCodecView>? VideoMobileCodecView { get; set; }

        public DbSet<CallSummary> CallSummaries { get; set; }
        public DbSet<CallDetail> CallDetail { get; set; }
        public DbSet<ShortcutKey> ShortcutKey { get; set; }
        public DbSet<Group> Groups { get; set; }
        public DbSet<DialRule> DialRule { get; set; }

        public DbSet<HelpLink> HelpLink { get; set; }

        public DbSet<MessageSummary> MessageSummaries { get; set; }
        /// <summary>
        /// The entity type is Profile but the table is named SIPAccounts after this property, which
        /// is the name EnsureManualColumns uses.
        /// </summary>
        public DbSet<Profile> SIPAccounts { get; set; }
        public DbSet<XmppProfile> XmppProfiles { get; set; }
        /// <summary>
        /// EF fills DbSet properties when the context is constructed, whether or not they are
        /// declared nullable.
        /// </summary>
        public DbSet<Preferences>? Preferences { get; set; }
        public DbSet<MessageReaction> MessageReactions { get; set; }
        public DbSet<Config> Config { get; set; }

        /// <summary>
        /// Leaves ProductName null and skips all schema checks, so OnConfiguring receives null for
        /// the path lookup.
        /// </summary>
        public MauiDataContext()
        {
         
        }

        /// <summary>
        /// Each account name maps to its own database file through OnConfiguring; the repair steps
        /// below run on every construction, and each one is written to be repeatable.
        /// </summary>
        public MauiDataContext(string accountName)
        {
            // Assigned first because the first use of Database below runs OnConfiguring, which
            // reads this field.
            ProductName = accountName;
            lock (_ctorLock)
            {
                try
                {
                    // Must run before Migrate. Migrate applies every migration missing from
                    // __EFMigrationsHistory, so a migration whose column already exists would try
                    // to add it again. SQLite rejects a duplicate column, which would abort the
                    // rest of the migration run.
                    FixOrphanedColumns();
                    Database.Migrate();
                }
                catch (Exception ex)
                {
                    // A failed migration is only logged; construction carries on and the repair
                    // step below still runs against whatever schema exists.
                    Console.WriteLine("MauiDataContext.Migrate failed: " + ex.Message);
                    Console.WriteLine(ex.StackTrace);
                }

                // Safety net: always try to add columns that may not have been applied
                // via migrations.
                try
                {
                    // Runs even after a migration failure, so the listed columns exist for queries
                    // built from the current model.
                    EnsureManualColumns();
                }
                catch (Exception ex)
                {
                    Console.WriteLine("MauiDataContext.EnsureManualColumns failed: " + ex.Message);
                    Console.WriteLine(ex.StackTrace);
                }
            }
        }

        /// <summary>
        /// Adds Config and SIPAccounts columns that may be missing from upgraded databases.
        /// </summary>
        private void EnsureManualColumns()
        {
            // Any failure, including one inside AddColumnIfMissing, lands in the catch below, and
            // the remaining columns in the list are skipped.
            try
            {
                // This is the connection EF itself uses, so it is opened and closed here by hand
                // rather than through EF.
                var conn = Database.GetDbConnection();

                void AddColumnIfMissing(string table, string column, string sqlType)
                {
                    using var check = conn.CreateCommand();
                    check.CommandText = "SELECT COUNT(*) FROM pragma_table_info(@table) WHERE name=@column";
                    var tableParam = check.CreateParameter();
                    tableParam.ParameterName = "@table";
                    tableParam.Value = table;
                    check.Parameters.Add(tableParam);
                    var columnParam = check.CreateParameter();
                    columnParam.ParameterName = "@column";
                    columnParam.Value = column;
                    check.Parameters.Add(columnParam);
                    // ExecuteScalar returns object, so the COUNT result is converted before
                    // comparing.
                    if (Convert.ToInt64(check.ExecuteScalar()) == 0)
                    {
                        using var alter = conn.CreateCommand();
                        // Identifiers are wrapped in double quotes with any inner quote doubled,
                        // while sqlType is inserted as given. For example, ("Config",
                        // "CustomTabUrl", "TEXT NULL") becomes ALTER TABLE "Config" ADD COLUMN
                        // "CustomTabUrl" TEXT NULL.
                        alter.CommandText = $"ALTER TABLE \"{table.Replace("\"", "\"\"")}\" ADD COLUMN \"{column.Replace("\"", "\"\"")}\" {sqlType}";
                        alter.ExecuteNonQuery();
                    }
                }

                // The connection may already be open when the caller left it so; opening an open
                // connection would throw.
                if (conn.State != System.Data.ConnectionState.Open)
                    conn.Open();

                // SQLite only accepts a NOT NULL column in ADD COLUMN when it has a non-null
                // default, which is why each NOT NULL type here carries a DEFAULT. Existing rows
                // take that default.
                AddColumnIfMissing("Config", "busylampEnabled", "INTEGER NOT NULL DEFAULT 0");
                AddColumnIfMissing("Config", "imPresenceEnabled", "INTEGER NOT NULL DEFAULT 0");
                AddColumnIfMissing("Config", "CustomTabEnabled", "INTEGER NOT NULL DEFAULT 0");
                AddColumnIfMissing("Config", "CustomTabTitle", "TEXT NULL");
                AddColumnIfMissing("Config", "CustomTabIcon", "TEXT NULL");
                AddColumnIfMissing("Config", "CustomTabUrl", "TEXT NULL");
                // These SIPAccounts columns are added only here and not in FixOrphanedColumns.
                AddColumnIfMissing("SIPAccounts", "LocalSipPort", "INTEGER NOT NULL DEFAULT 0");
                AddColumnIfMissing("SIPAccounts", "PushSipPort", "INTEGER NOT NULL DEFAULT 0");
                AddColumnIfMissing("SIPAccounts", "RegFromTag", "TEXT NOT NULL DEFAULT ''");

                // Not reached when an earlier call throws.
                conn.Close();
            }
            catch (Exception ex)
            {
                // Only the message is logged here, so the constructor's own catch around this call
                // sees no exception from it.
                Console.WriteLine("EnsureManualColumns: " + ex.Message);
            }
        }

        /// <summary>
        /// Marks migrations as applied in __EFMigrationsHistory when their schema changes
        /// already exist, and adds a few TextMessage and Config columns directly.
        /// </summary>
        private void FixOrphanedColumns()
        {
            // Each block below checks for a marker table or column. When the marker exists, it
            // inserts the matching migration id with INSERT OR IGNORE. Because MigrationId is the
            // history table's key, running the same insert again leaves the table unchanged.
            try
            {
                // The same connection EF uses for Migrate right after this method returns.
                var conn = Database.GetDbConnection();
                // Opened unconditionally, since nothing before this point in the constructor has
                // opened it.
                conn.Open();
                using (var checkHistory = conn.CreateCommand())
                {
                    // Nothing to mark when the migrations history table doesn't exist yet.
                    checkHistory.CommandText = "SELECT COUNT(*) FROM sqlite_master WHERE type='table' AND name='__EFMigrationsHistory'";
                    // Without a history table the database is new or was never migrated, so
                    // Migrate will build everything and there is nothing to mark.
                    var hasHistory = Convert.ToInt64(checkHistory.ExecuteScalar()) > 0;
                    if (!hasHistory)
                    {
                        conn.Close();
                        return;
                    }
                }
                using (var check = conn.CreateCommand())
                {
                    // A present PresenceEnabled column on PersonModels is taken as proof that this
                    // migration's change is already in place.
                    check.CommandText = "SELECT COUNT(*) FROM pragma_table_info('PersonModels') WHERE name='PresenceEnabled'";
                    if (Convert.ToInt64(check.ExecuteScalar()) > 0)
                    {
                        using var mark = conn.CreateCommand();
                        mark.CommandText = "INSERT OR IGNORE INTO __EFMigrationsHistory (MigrationId, ProductVersion) VALUES ('20260223000000_presence_enabled', '7.0.3')";
                        mark.ExecuteNonQuery();
                    }
                }
                // This block uses a whole table's existence as the marker rather than a column.
                using (var check = conn.CreateCommand())
                {
                    check.CommandText = "SELECT COUNT(*) FROM sqlite_master WHERE type='table' AND name='XmppProfiles'";
                    if (Convert.ToInt64(check.ExecuteScalar()) > 0)
                    {
                        using var mark = conn.CreateCommand();
                        mark.CommandText = "INSERT OR IGNORE INTO __EFMigrationsHistory (MigrationId, ProductVersion) VALUES ('20260224000000_xmpp_profiles', '7.0.3')";
                        mark.ExecuteNonQuery();
                    }
                }
                using (var check = conn.CreateCommand())
                {
                    check.CommandText = "SELECT COUNT(*) FROM pragma_table_info('MessageSummaries') WHERE name='IsXmpp'";
                    if (Convert.ToInt64(check.ExecuteScalar()) > 0)
                    {
                        using var mark = conn.CreateCommand();
                        mark.CommandText = "INSERT OR IGNORE INTO __EFMigrationsHistory (MigrationId, ProductVersion) VALUES ('20260225000000_xmpp_messaging_fields', '7.0.3')";
                        mark.ExecuteNonQuery();
                    }
                }
                using (var check = conn.CreateCommand())
                {
                    check.CommandText = "SELECT COUNT(*) FROM pragma_table_info('PersonModels') WHERE name='PresenceEnabled'";
                    if (Convert.ToInt64(check.ExecuteScalar()) > 0)
                    {
                        using var mark = conn.CreateCommand();
                        mark.CommandText = "INSERT OR IGNORE INTO __EFMigrationsHistory (MigrationId, ProductVersion) VALUES ('20260223000000_presence_enabled', '7.0.3')";
                        mark.ExecuteNonQuery();
                    }
                }
                using (var check = conn.CreateCommand())
                {
                    check.CommandText = "SELECT COUNT(*) FROM pragma_table_info('PersonModels') WHERE name='XmppJid'";
                    if (Convert.ToInt64(check.ExecuteScalar()) > 0)
                    {
                        using var mark = conn.CreateCommand();
                        mark.CommandText = "INSERT OR IGNORE INTO __EFMigrationsHistory (MigrationId, ProductVersion) VALUES ('20260226000000_xmpp_jid', '7.0.3')";
                        mark.ExecuteNonQuery();
                    }
                }
                using (var check = conn.CreateCommand())
                {
                    // TextMessage has no DbSet, so its table carries the entity type name.
                    check.CommandText = "SELECT COUNT(*) FROM pragma_table_info('TextMessage') WHERE name='ImageUrl'";
                    if (Convert.ToInt64(check.ExecuteScalar()) > 0)
                    {
                        using var mark = conn.CreateCommand();
                        mark.CommandText = "INSERT OR IGNORE INTO __EFMigrationsHistory (MigrationId, ProductVersion) VALUES ('20260227000000_image_messaging', '7.0.3')";
                        mark.ExecuteNonQuery();
                    }
                }
                using (var check = conn.CreateCommand())
                {
                    check.CommandText = "SELECT COUNT(*) FROM pragma_table_info('TextMessage') WHERE name='EncryptionKey'";
                    if (Convert.ToInt64(check.ExecuteScalar()) > 0)
                    {
                        using var mark = conn.CreateCommand();
                        mark.CommandText = "INSERT OR IGNORE INTO __EFMigrationsHistory (MigrationId, ProductVersion) VALUES ('20260225080503_encrypted_file_transfer', '7.0.3')";
                        mark.ExecuteNonQuery();
                    }
                }
                // The marker is the MessageReactions table, which the MessageReactions DbSet maps
                // to.
                using (var check = conn.CreateCommand())
                {
                    check.CommandText = "SELECT COUNT(*) FROM sqlite_master WHERE type='table' AND name='MessageReactions'";
                    if (Convert.ToInt64(check.ExecuteScalar()) > 0)
                    {
                        using var mark = conn.CreateCommand();
                        mark.CommandText = "INSERT OR IGNORE INTO __EFMigrationsHistory (MigrationId, ProductVersion) VALUES ('20260228000000_message_reactions', '7.0.3')";
                        mark.ExecuteNonQuery();
                    }
                }
                // Each of these Config blocks relies on a single marker column, so the migration
                // is marked as applied as soon as that one column exists.
                using (var check = conn.CreateCommand())
                {
                    check.CommandText = "SELECT COUNT(*) FROM pragma_table_info('Config') WHERE name='xmppEnabled'";
                    if (Convert.ToInt64(check.ExecuteScalar()) > 0)
                    {
                        using var mark = conn.CreateCommand();
                        mark.CommandText = "INSERT OR IGNORE INTO __EFMigrationsHistory (MigrationId, ProductVersion) VALUES ('20260314000000_xmpp_enabled', '7.0.3')";
                        mark.ExecuteNonQuery();
                    }
                }
                using (var check = conn.CreateCommand())
                {
                    check.CommandText = "SELECT COUNT(*) FROM pragma_table_info('Config') WHERE name='lastPresenceState'";
                    if (Convert.ToInt64(check.ExecuteScalar()) > 0)
                    {
                        using var mark = conn.CreateCommand();
                        mark.CommandText = "INSERT OR IGNORE INTO __EFMigrationsHistory (MigrationId, ProductVersion) VALUES ('20260316000000_last_presence_state', '7.0.3')";
                        mark.ExecuteNonQuery();
                    }
                }
                using (var check = conn.CreateCommand())
                {
                    check.CommandText = "SELECT COUNT(*) FROM pragma_table_info('Config') WHERE name='lastCustomNote'";
                    if (Convert.ToInt64(check.ExecuteScalar()) > 0)
                    {
                        using var mark = conn.CreateCommand();
                        mark.CommandText = "INSERT OR IGNORE INTO __EFMigrationsHistory (MigrationId, ProductVersion) VALUES ('20260604000000_last_custom_note', '7.0.3')";
                        mark.ExecuteNonQuery();
                    }
                }
                using (var check = conn.CreateCommand())
                {
                    check.CommandText = "SELECT COUNT(*) FROM pragma_table_info('Config') WHERE name='xmppDomain'";
                    if (Convert.ToInt64(check.ExecuteScalar()) > 0)
                    {
                        using var mark = conn.CreateCommand();
                        mark.CommandText = "INSERT OR IGNORE INTO __EFMigrationsHistory (MigrationId, ProductVersion) VALUES ('20260318000000_xmpp_domain', '7.0.3')";
                        mark.ExecuteNonQuery();
                    }
                }
                // Unlike the marker-only blocks, this one first adds the Type column itself when
                // TextMessage exists but lacks it. Then it marks the migration in either case, so
                // Migrate never adds the column.
                using (var check = conn.CreateCommand())
                {
                    check.CommandText = "SELECT COUNT(*) FROM sqlite_master WHERE type='table' AND name='TextMessage'";
                    if (Convert.ToInt64(check.ExecuteScalar()) > 0)
                    {
                        using var typeCheck = conn.CreateCommand();
                        typeCheck.CommandText = "SELECT COUNT(*) FROM pragma_table_info('TextMessage') WHERE name='Type'";
                        // New rows and existing rows get 0 from the default, which satisfies NOT
                        // NULL.
                        if (Convert.ToInt64(typeCheck.ExecuteScalar()) == 0)
                        {
                            using var addType = conn.CreateCommand();
                            addType.CommandText = "ALTER TABLE TextMessage ADD COLUMN Type INTEGER NOT NULL DEFAULT 0";
                            addType.ExecuteNonQuery();
                        }
                        // Reached both when Type was just added and when it already existed.
                        using var mark = conn.CreateCommand();
                        mark.CommandText = "INSERT OR IGNORE INTO __EFMigrationsHistory (MigrationId, ProductVersion) VALUES ('20260311000000_message_type', '7.0.3')";
                        mark.ExecuteNonQuery();
                    }
                }
                // Whether FileUrl is missing is the only test for all three columns, so FileName
                // and FileSize are added together with it.
                using (var check = conn.CreateCommand())
                {
                    check.CommandText = "SELECT COUNT(*) FROM sqlite_master WHERE type='table' AND name='TextMessage'";
                    if (Convert.ToInt64(check.ExecuteScalar()) > 0)
                    {
                        using var fileUrlCheck = conn.CreateCommand();
                        fileUrlCheck.CommandText = "SELECT COUNT(*) FROM pragma_table_info('TextMessage') WHERE name='FileUrl'";
                        // When FileUrl exists, no column is added and the migration is only
                        // marked.
                        if (Convert.ToInt64(fileUrlCheck.ExecuteScalar()) == 0)
                        {
                            using var addFileUrl = conn.CreateCommand();
                            addFileUrl.CommandText = "ALTER TABLE TextMessage ADD COLUMN FileUrl TEXT";
                            addFileUrl.ExecuteNonQuery();
                            using var addFileName = conn.CreateCommand();
                            addFileName.CommandText = "ALTER TABLE TextMessage ADD COLUMN FileName TEXT";
                            addFileName.ExecuteNonQuery();
                            using var addFileSize = conn.CreateCommand();
                            addFileSize.CommandText = "ALTER TABLE TextMessage ADD COLUMN FileSize INTEGER";
                            addFileSize.ExecuteNonQuery();
                        }
                        using var mark = conn.CreateCommand();
                        mark.CommandText = "INSERT OR IGNORE INTO __EFMigrationsHistory (MigrationId, ProductVersion) VALUES ('20260313000000_file_attachments', '7.0.3')";
                        mark.ExecuteNonQuery();
                    }
                }
                // Adds these two Config columns directly without marking any migration.
                // EnsureManualColumns later checks the same two columns, finds them present, and
                // skips them.
                using (var check = conn.CreateCommand())
                {
                    check.CommandText = "SELECT COUNT(*) FROM sqlite_master WHERE type='table' AND name='Config'";
                    if (Convert.ToInt64(check.ExecuteScalar()) > 0)
                    {
                        using var busylampCheck = conn.CreateCommand();
                        busylampCheck.CommandText = "SELECT COUNT(*) FROM pragma_table_info('Config') WHERE name='busylampEnabled'";
                        if (Convert.ToInt64(busylampCheck.ExecuteScalar()) == 0)
                        {
                            using var addCol = conn.CreateCommand();
                            addCol.CommandText = "ALTER TABLE Config ADD COLUMN busylampEnabled INTEGER NOT NULL DEFAULT 0";
                            addCol.ExecuteNonQuery();
                        }
                        using var imCheck = conn.CreateCommand();
                        imCheck.CommandText = "SELECT COUNT(*) FROM pragma_table_info('Config') WHERE name='imPresenceEnabled'";
                        if (Convert.ToInt64(imCheck.ExecuteScalar()) == 0)
                        {
                            using var addCol = conn.CreateCommand();
                            addCol.CommandText = "ALTER TABLE Config ADD COLUMN imPresenceEnabled INTEGER NOT NULL DEFAULT 0";
                            addCol.ExecuteNonQuery();
                        }
                    }
                }
                // Closed so EF can open the connection again on its own terms for Migrate.
                conn.Close();
            }
            catch (Exception ex)
            {
                // Swallowed so Migrate still runs; any markers inserted before the failure stay in
                // the history table.
                Console.WriteLine("FixOrphanedColumns: " + ex.Message);
            }
        }

        /// <summary>
        /// Called by EF when the context is first used, not at construction. The path comes from
        /// ProductName, so it reflects the value set in the account-name constructor.
        /// </summary>
        protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
        {
            try
            {
                // The null-forgiving operator only silences the compiler; from the parameterless
                // constructor the lookup gets null.
                var dbPath = DbConstants.DatabasePath(ProductName!);
                optionsBuilder.UseSqlite("Data Source=" + dbPath);
                // This makes EF include parameter values in its log output and exception messages.
                optionsBuilder.EnableSensitiveDataLogging(true);
            }
            catch(Exception ex)
            {
                // Only the stack trace is printed, and the options stay unconfigured, so the first
                // database access fails later instead of here.
                Console.WriteLine(ex.StackTrace);
            }
        }

        /// <summary>
        /// Calling Entity&lt;T&gt;() also adds T to the model, which is how the entities without a
        /// DbSet get their tables.
        /// </summary>
        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            
            // Deleting a contact keeps its call summaries and sets their ContactId to null.
            modelBuilder.Entity<CallSummary>()
    .HasOne(c => c.Contact) // The CallSummary has one Contact
    .WithMany()            // The Contact has zero or more CallSummaries
    .HasForeignKey(c => c.ContactId) // Foreign key is ContactId
    .OnDelete(DeleteBehavior.SetNull); // Set to null if Contact is deleted

        
            // The remaining relationships with Cascade delete their child rows together with the
            // parent. For example, deleting a PersonModel also removes its BLFInfo, PersonGroup
            // and PersonDetail rows.
            modelBuilder.Entity<BLFInfo>()        
            .HasOne<PersonModel>(e => e.BLFPersonModel)
            .WithMany(c => c.BusyLampInfo)
            .HasForeignKey(e => e.PersonModelId)
            .HasConstraintName("BLFInfo_FK")
            .OnDelete(DeleteBehavior.Cascade);

            modelBuilder.Entity<PersonGroup>()
            .HasOne<PersonModel>(e => e.GroupPersonModel)
            .WithMany(c => c.Groups)
            .HasForeignKey(e => e.GroupPersonModelId)
            .HasConstraintName("GroupPM_FK")
            .OnDelete(DeleteBehavior.Cascade);

            modelBuilder.Entity<PersonDetail>()
            .HasOne<PersonModel>(e => e.DetailPersonModel)
            .WithMany(c => c.ContactDetails)
            .HasForeignKey(e => e.PersonModelId)
            .HasConstraintName("DetailPM_FK")
            .OnDelete(DeleteBehavior.Cascade);

            modelBuilder.Entity<ShortcutKey>()
            .HasOne<Preferences>(e => e.Parent)
            .WithMany(c => c.ShortcutKeys)
            .HasForeignKey(e => e.PreferencesId)
            .HasConstraintName("ShortcutKeys_FK")
            .OnDelete(DeleteBehavior.Cascade);

            // Both properties are stored as integer columns through a conversion to int.
            modelBuilder.Entity<PersonDetail>()
            .Property(c => c.DetailType)
            .HasConversion<int>();

            modelBuilder.Entity<PersonDetail>()
           .Property(c => c.DetailName)
           .HasConversion<int>();

            modelBuilder.Entity<DialRule>()
            .HasOne<Profile>(e => e.DialRuleProfile)
            .WithMany(c => c.DialRules)
            .HasForeignKey(e => e.DialRuleProfileId)
            .HasConstraintName("DialRuleProfile_FK")
            .OnDelete(DeleteBehavior.Cascade);

            // The same Profile–AudioCodecView relationship is configured again from the other side
            // below. EF merges the two into one relationship, and the second call adds the
            // constraint name.
            modelBuilder.Entity<Profile>()
            .HasMany(p => p.CodecsWifiArray) 
            .WithOne(ac => ac.AudioProfile)  
            .HasForeignKey(ac => ac.AudioProfileId)  
            .OnDelete(DeleteBehavior.Cascade);

            
            modelBuilder.Entity<AudioCodecView>()
            .HasOne<Profile>(e => e.AudioProfile)
            .WithMany(c => c.CodecsWifiArray)
            .HasForeignKey(e => e.AudioProfileId)
            .HasConstraintName("AudioProfile_FK")
            .OnDelete(DeleteBehavior.Cascade);

            modelBuilder.Entity<AudioMobileCodecView>()
            .HasOne<Profile>(e => e.AudioProfileMobile)
            .WithMany(c => c.CodecsMobileArray)
            .HasForeignKey(e => e.AudioProfileMobileId)
            .HasConstraintName("AudioProfileMobile_FK")
            .OnDelete(DeleteBehavior.Cascade);

            // No OnDelete is given for the two video codec relationships, so EF picks its default
            // from whether the foreign key is nullable.
            modelBuilder.Entity<VideoCodecView>()
            .HasOne<Profile>(e => e.VideoProfile)
            .WithMany(c => c.VideoCodecsWifiArray)
            .HasForeignKey(e => e.VideoProfileId)
            .HasConstraintName("VideoProfile_FK");

            modelBuilder.Entity<VideoMobileCodecView>()
            .HasOne<Profile>(e => e.VideoProfileMobile)
            .WithMany(c => c.VideoCodecsMobileArray)
            .HasForeignKey(e => e.VideoProfileMobileId)
            .HasConstraintName("VideoProfileMobile_FK");

            // Deleting a call summary removes its call detail rows.
            modelBuilder.Entity<CallDetail>()
            .HasOne<CallSummary>(e => e.Summary)
            .WithMany(c => c.CallDetailList)
            .HasForeignKey(e => e.CallSummaryId)
            .HasConstraintName("Summary_FK")
            .OnDelete(DeleteBehavior.Cascade);

            modelBuilder.Entity<HelpLink>()
            .HasOne<Config>(e => e.Parent)
            .WithMany(c => c.helplinks)
            .HasForeignKey(e => e.ConfigId)
            .HasConstraintName("Config_FK")
            .OnDelete(DeleteBehavior.Cascade);

            modelBuilder.Entity<PushServer>()
            .HasOne<Config>(e => e.Parent)
            .WithMany(c => c.pushservers)
            .HasForeignKey(e => e.ConfigId)
            .HasConstraintName("ConfigPushservers_FK")
            .OnDelete(DeleteBehavior.Cascade);

            // Cascades chain: deleting a MessageSummary removes its TextMessages, and each of
            // those removes its MessageErrors and MessageReactions.
            modelBuilder.Entity<TextMessage>()
            .HasOne<MessageSummary>(e => e.MsgSummary)
            .WithMany(c => c.MessageList)
            .HasForeignKey(e => e.MessageSummaryId)
            .HasConstraintName("MsgSummary_FK")
            .OnDelete(DeleteBehavior.Cascade);

            modelBuilder.Entity<TextMessageNumberDetail>()
            .HasOne<MessageSummary>(e => e.MsgSummary)
            .WithMany(c => c.MessageNumbersList)
            .HasForeignKey(e => e.MessageSummaryId)
            .HasConstraintName("MsgSummaryTN_FK")
            .OnDelete(DeleteBehavior.Cascade);

            modelBuilder.Entity<MessageError>()
            .HasOne<TextMessage>(e => e.TextMsg)
            .WithMany(c => c.MessageErrors)
            .HasForeignKey(e => e.TextMessageId)
            .HasConstraintName("TextMsg_FK")
            .OnDelete(DeleteBehavior.Cascade);

            // Written in the generic HasOne form without a type argument, which configures the
            // same kind of relationship as the others.
            modelBuilder.Entity<MessageReaction>()
                .HasOne(r => r.TextMessage)
                .WithMany(t => t.Reactions)
                .HasForeignKey(r => r.TextMessageId)
                .HasConstraintName("TextMsgReaction_FK")
                .OnDelete(DeleteBehavior.Cascade);

            // By EF's default each owned selection is stored as extra columns in the Preferences
            // table, not as a table of its own.
            modelBuilder.Entity<Preferences>()
            .OwnsOne(p => p.HeadsetPlayoutSelection);
            modelBuilder.Entity<Preferences>()
                .OwnsOne(p => p.HeadsetRecordSelection);
            modelBuilder.Entity<Preferences>()
                .OwnsOne(p => p.SpeakerPlayoutSelection);
            modelBuilder.Entity<Preferences>()
                .OwnsOne(p => p.SpeakerRecordSelection);
            modelBuilder.Entity<Preferences>()
                .OwnsOne(p => p.OnRingPlayoutSelection);
            modelBuilder.Entity<Preferences>()
                .OwnsOne(p => p.CameraDeviceSelection);
        }

        
        
    }
}
