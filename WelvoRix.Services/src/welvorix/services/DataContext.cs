/*
 * Maps contacts, call and message history, SIP profiles, preferences and app config onto a SQLite
 * file in a WelvoRix folder under the user's ApplicationData directory, using EF Core.
 * OnConfiguring makes that folder and points the context at the file. OnModelCreating ties each
 * child entity to its parent with a named foreign key that deletes on cascade. The constructor's
 * create-or-migrate step already needs both the options and the model, so configuration is settled
 * before the caller's first query.
 */
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Diagnostics;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using WelvoRix.Core;
using System.IO;

namespace WelvoRix.Services
{
   /// <summary>
   /// EF Core context over the local SQLite file. Every instance makes the database or applies
   /// pending migrations in its constructor, so opening a context can change the schema on disk.
   /// </summary>
   public class DataContext : DbContext
   {

      /// <summary>
      /// Each set maps one root entity. Child rows such as person details, call details or dial
      /// rules have no set here; they are reached through the relationships in OnModelCreating or
      /// through Set&lt;T&gt;().
      /// </summary>
      public DbSet<PersonModel> PersonModels { get; set; }
      public DbSet<CallSummary> CallSummaries { get; set; }
      public DbSet<Group> Groups { get; set; }
      public DbSet<MessageSummary> MessageSummaries { get; set; }
      /// <summary>
      /// Profile rows are exposed under the name SIPAccounts, and the service code queries them by
      /// that name.
      /// </summary>
      public DbSet<Profile> SIPAccounts { get; set; }
      public DbSet<Preferences> Preferences { get; set; }
      public DbSet<Config> Config { get; set; }

      public DataContext()
      {
         // Runs before any query so the tables match the model. The migrations hold no first one
         // that makes the tables, so a new database is made from the model; one made by the
         // migrations (it keeps their history) is brought up to date. A failure throws here.
         if (!Database.EnsureCreated() && this.GetService<IHistoryRepository>().Exists())
            Database.Migrate();
      }

      protected override void OnConfiguring( DbContextOptionsBuilder optionsBuilder )
      {
         //return a default empty string if GetFolderPath is invalid
         Directory.CreateDirectory( System.IO.Path.Combine( System.Environment.GetFolderPath( System.Environment.SpecialFolder.ApplicationData ) ?? "",
               "WelvoRix" ) );



         // The path is joined with backslash separators, so on Windows the file lands inside the
         // folder created above. The connection below is built from this full path.
         var dbPath = System.Environment.GetFolderPath( System.Environment.SpecialFolder.ApplicationData ) + "\\WelvoRix\\welvorix.db";
         var csb = new SqliteConnectionStringBuilder { DataSource = "welvorix.db" };

         // The context is handed a connection object rather than a connection string, and EF Core
         // opens it when a command needs it.
         optionsBuilder.UseSqlite( new SqliteConnection( "Data Source= " + dbPath ) );
         // Lets EF Core put entity property values into its log messages and exception text, which
         // helps trace a failed save.
         optionsBuilder.EnableSensitiveDataLogging();
         // The snapshot is older than the model; Migrate would refuse to run for that alone.
         optionsBuilder.ConfigureWarnings( w => w.Ignore( RelationalEventId.PendingModelChangesWarning ) );
      }

      /// <summary>
      /// Every relationship below is one-to-many, with its own foreign key property and constraint
      /// name. Cascade deletes a parent's child rows in the database, and EF Core also marks
      /// tracked children deleted when their parent is removed. For example, removing a CallSummary
      /// takes its CallDetail rows with it on SaveChanges.
      /// </summary>
      protected override void OnModelCreating( ModelBuilder modelBuilder )
      {
         modelBuilder.Entity<PersonGroup>().HasOne( e => e.GroupPersonModel ).WithMany( c => c.Groups )
            .HasForeignKey( e => e.GroupPersonModelId ).HasConstraintName( "GroupPM_FK" ).OnDelete( DeleteBehavior.Cascade );
         modelBuilder.Entity<PersonDetail>().HasOne( e => e.DetailPersonModel ).WithMany( c => c.ContactDetails )
            .HasForeignKey( e => e.PersonModelId ).HasConstraintName( "DetailPM_FK" ).OnDelete( DeleteBehavior.Cascade );
         modelBuilder.Entity<ShortcutKey>().HasOne( e => e.Parent ).WithMany( c => c.ShortcutKeys )
            .HasForeignKey( e => e.PreferencesId ).HasConstraintName( "ShortcutKeys_FK" ).OnDelete( DeleteBehavior.Cascade );
         // Both properties are stored as integers, so renumbering or reordering the enum members
         // behind them would change what existing rows mean.
         modelBuilder.Entity<PersonDetail>().Property( c => c.DetailType ).HasConversion<int>();
         modelBuilder.Entity<PersonDetail>().Property( c => c.DetailName ).HasConversion<int>();
         modelBuilder.Entity<DialRule>().HasOne( e => e.DialRuleProfile ).WithMany( c => c.DialRules )
            .HasForeignKey( e => e.DialRuleProfileId ).HasConstraintName( "DialRuleProfile_FK" ).OnDelete( DeleteBehavior.Cascade );
         modelBuilder.Entity<AudioCodecView>().HasOne( e => e.AudioProfile ).WithMany( c => c.CodecsWifiArray )
            .HasForeignKey( e => e.AudioProfileId ).HasConstraintName( "AudioProfile_FK" ).OnDelete( DeleteBehavior.Cascade );
         modelBuilder.Entity<VideoCodecView>().HasOne( e => e.VideoProfile ).WithMany( c => c.VideoCodecsWifiArray )
            .HasForeignKey( e => e.VideoProfileId ).HasConstraintName( "VideoProfile_FK" ).OnDelete( DeleteBehavior.Cascade );
         modelBuilder.Entity<CallDetail>().HasOne( e => e.Summary ).WithMany( c => c.CallDetailList )
            .HasForeignKey( e => e.CallSummaryId ).HasConstraintName( "Summary_FK" ).OnDelete( DeleteBehavior.Cascade );
         modelBuilder.Entity<HelpLink>().HasOne( e => e.Parent ).WithMany( c => c.helplinks )
            .HasForeignKey( e => e.ConfigId ).HasConstraintName( "Config_FK" ).OnDelete( DeleteBehavior.Cascade );
         modelBuilder.Entity<PushServer>().HasOne( e => e.Parent ).WithMany( c => c.pushservers )
            .HasForeignKey( e => e.ConfigId ).HasConstraintName( "ConfigPushservers_FK" ).OnDelete( DeleteBehavior.Cascade );
         modelBuilder.Entity<TextMessage>().HasOne( e => e.MsgSummary ).WithMany( c => c.MessageList )
            .HasForeignKey( e => e.MessageSummaryId ).HasConstraintName( "MsgSummary_FK" ).OnDelete( DeleteBehavior.Cascade );
         modelBuilder.Entity<TextMessageNumberDetail>().HasOne( e => e.MsgSummary ).WithMany( c => c.MessageNumbersList )
            .HasForeignKey( e => e.MessageSummaryId ).HasConstraintName( "MsgSummaryTN_FK" ).OnDelete( DeleteBehavior.Cascade );
         modelBuilder.Entity<MessageError>().HasOne( e => e.TextMsg ).WithMany( c => c.MessageErrors )
            .HasForeignKey( e => e.TextMessageId ).HasConstraintName( "TextMsg_FK" ).OnDelete( DeleteBehavior.Cascade );
         // Owned types have no table or key of their own. Each selection is saved as extra columns
         // of the Preferences row and loads with it, so no Include is needed.
         modelBuilder.Entity<Preferences>().OwnsOne( p => p.HeadsetPlayoutSelection );
         modelBuilder.Entity<Preferences>().OwnsOne( p => p.HeadsetRecordSelection );
         modelBuilder.Entity<Preferences>().OwnsOne( p => p.SpeakerPlayoutSelection );
         modelBuilder.Entity<Preferences>().OwnsOne( p => p.SpeakerRecordSelection );
         modelBuilder.Entity<Preferences>().OwnsOne( p => p.OnRingPlayoutSelection );
         modelBuilder.Entity<Preferences>().OwnsOne( p => p.CameraDeviceSelection );
      }
   }
}
