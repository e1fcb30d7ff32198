/*
 * Gives the rest of the app one long-lived EF Core context for reading and changing the stored
 * data. Get methods load a root set, with chosen child collections, into the context and hand back
 * its local view as an ObservableCollection. Update and Remove methods only mark entities in the
 * shared change tracker, and nothing reaches the file until SaveChanges is awaited. Because every
 * call goes through the same context, an entity loaded by a Get method is the tracked instance
 * that later Update, Remove and SaveChanges calls act on.
 */
using WelvoRix.Services.Interfaces;
using WelvoRix.Core;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;

namespace WelvoRix.Services
{
   public class DbContextService : IDbContextService
   {
      /// <summary>
      /// Created once per service and kept for its whole life. Its change tracker holds every
      /// loaded entity and every pending change between SaveChanges calls.
      /// </summary>
      private DataContext _dbcontext;

      /// <summary>
      /// Building the context here also makes or migrates the database file, so constructing the
      /// service touches the disk and throws if that fails.
      /// </summary>
      public DbContextService()
      {

         _dbcontext = new DataContext();


      }

#region Contacts
      public ObservableCollection<PersonModel> GetContacts()
      {
         //using EF Core Include to effectively include the PersonGroup and PersonDetail collections.
         _dbcontext.PersonModels.Include( x => x.Groups ).Include( x => x.ContactDetails ).Load();

         // The collection reflects every tracked PersonModel, including ones added or attached
         // through other calls. Adding or removing items in it adds to or deletes from the context
         // for the next save.
         return _dbcontext.PersonModels.Local.ToObservableCollection();
      }

#endregion

      /// <summary>
      /// Update tracks the whole object graph reachable from pm. Entities with a set key are marked
      /// Modified, and ones whose generated key is still unset are marked Added. Any exception
      /// thrown while marking is caught and dropped, so the caller gets no sign that the change was
      /// not recorded; the same holds for every Update and Remove method here.
      /// </summary>
      public void UpdateContact( PersonModel pm )
      {
         try
         {
            _dbcontext.PersonModels.Update( pm );
         }
         catch ( Exception )
         {
         }


      }

      public void UpdateGroup( Group gr )
      {
         try
         {
            _dbcontext.Groups.Update( gr );
         }
         catch ( Exception )
         {
         }
      }

      /// <summary>
      /// Writes every change pending in the shared context in one call, whichever method marked it.
      /// Unlike the marking methods, errors here reach the caller through the task.
      /// </summary>
      public async Task SaveChanges()
      {
         await _dbcontext.SaveChangesAsync();
      }

      public ObservableCollection<Profile> GetSIPAccounts()
      {

         // Child collections not named in an Include stay empty unless their entities were already
         // tracked.
         _dbcontext.SIPAccounts.Include( x => x.DialRules ).Include( x => x.CodecsWifiArray )
            .Include( x => x.VideoCodecsWifiArray ).Load();
         return _dbcontext.SIPAccounts.Local.ToObservableCollection();
      }

      public void UpdatePreferences( Preferences p )
      {
         try
         {
            _dbcontext.Preferences.Update( p );
         }
         catch ( Exception )
         {
         }

      }

      public void UpdateConfig( Config c )
      {
         try
         {
            _dbcontext.Config.Update( c );
         }
         catch ( Exception )
         {
         }

      }

      public void UpdateCallSummary( CallSummary summary )
      {
         try
         {
            _dbcontext.CallSummaries.Update( summary );
         }
         catch ( Exception )
         {
         }
      }

      public void UpdateMessageSummary( MessageSummary summary )
      {
         try
         {
            _dbcontext.MessageSummaries.Update( summary );
         }
         catch ( Exception )
         {
         }
      }

      public void UpdateSIPAccount( Profile p )
      {

         try
         {
            _dbcontext.SIPAccounts.Update( p );
         }
         catch ( Exception )
         {
         }
      }

      public void RemoveSIPAccount( Profile p )
      {
         try
         {
            // Remove marks the profile Deleted, attaching it first if it was not tracked. On save,
            // child rows on cascading keys, such as its dial rules, go with it.
            _dbcontext.SIPAccounts.Remove( p );
         }
         catch ( Exception )
         {
         }
      }

      public void RemoveContact( PersonModel p )
      {
         try
         {
            _dbcontext.PersonModels.Remove( p );
         }
         catch ( Exception )
         {
         }
      }

      public void RemoveGroup( Group gr )
      {
         try
         {
            _dbcontext.Groups.Remove( gr );
         }
         catch ( Exception )
         {
         }

      }

      public void RemoveCallSummary( CallSummary cs )
      {
         try
         {
            _dbcontext.CallSummaries.Remove( cs );
         }
         catch ( Exception )
         {
         }
      }

      public void RemoveMessageSummary( MessageSummary ms )
      {
         try
         {
            _dbcontext.MessageSummaries.Remove( ms );
         }
         catch ( Exception )
         {
         }
      }

      public ObservableCollection<Preferences> GetPreferences()
      {
         // Device selections are owned by Preferences and load with it, so only ShortcutKeys needs
         // an Include.
         _dbcontext.Preferences.Include( x => x.ShortcutKeys ).Load();
         return _dbcontext.Preferences.Local.ToObservableCollection();
      }

      public ObservableCollection<Group> GetGroups()
      {
         // Groups load without any child collections.
         _dbcontext.Groups.Load();
         return _dbcontext.Groups.Local.ToObservableCollection();
      }

      public ObservableCollection<CallSummary> GetCallSummaries()
      {
         _dbcontext.CallSummaries.Include( x => x.CallDetailList ).Load();
         return _dbcontext.CallSummaries.Local.ToObservableCollection();
      }

      public ObservableCollection<MessageSummary> GetMessageSummaries()
      {

         _dbcontext.MessageSummaries.Include( x => x.MessageList ).Include( x => x.MessageNumbersList ).Load();
         return _dbcontext.MessageSummaries.Local.ToObservableCollection();
      }

      public ObservableCollection<Config> GetConfig()
      {
         _dbcontext.Config.Include( x => x.helplinks ).Include( x => x.pushservers ).Load();
         return _dbcontext.Config.Local.ToObservableCollection();
      }


      // Added for the interface: like the methods above, these only mark changes until SaveChanges.
      public void UpdateShortcutKey( ShortcutKey key )
      {
         try
         {
            _dbcontext.Update( key );
         }
         catch ( Exception )
         {
         }
      }

      public void UpdateCallDetail( CallDetail detail )
      {
         try
         {
            _dbcontext.Update( detail );
         }
         catch ( Exception )
         {
         }
      }

      public void UpdateDialRule( DialRule rule )
      {
         try
         {
            _dbcontext.Update( rule );
         }
         catch ( Exception )
         {
         }
      }

      public void RemoveDialRule( DialRule rule )
      {
         try
         {
            _dbcontext.Remove( rule );
         }
         catch ( Exception )
         {
         }
      }

      public void UpdateAudioCodec( AudioCodecView codec )
      {
         try
         {
            _dbcontext.Update( codec );
         }
         catch ( Exception )
         {
         }
      }

      public void RemoveAudioCodec( AudioCodecView codec )
      {
         try
         {
            _dbcontext.Remove( codec );
         }
         catch ( Exception )
         {
         }
      }

      public void UpdateAudioMobileCodec( AudioMobileCodecView codec )
      {
         try
         {
            _dbcontext.Update( codec );
         }
         catch ( Exception )
         {
         }
      }

      public void RemoveAudioMobileCodec( AudioMobileCodecView codec )
      {
         try
         {
            _dbcontext.Remove( codec );
         }
         catch ( Exception )
         {
         }
      }

      public void UpdateVideoCodec( VideoCodecView codec )
      {
         try
         {
            _dbcontext.Update( codec );
         }
         catch ( Exception )
         {
         }
      }

      public void RemoveVideoCodec( VideoCodecView codec )
      {
         try
         {
            _dbcontext.Remove( codec );
         }
         catch ( Exception )
         {
         }
      }

      public void UpdateVideoMobileCodec( VideoMobileCodecView codec )
      {
         try
         {
            _dbcontext.Update( codec );
         }
         catch ( Exception )
         {
         }
      }

      public void RemoveVideoMobileCodec( VideoMobileCodecView codec )
      {
         try
         {
            _dbcontext.Remove( codec );
         }
         catch ( Exception )
         {
         }
      }

      public void UpdateHelpLink( HelpLink h )
      {
         try
         {
            _dbcontext.Update( h );
         }
         catch ( Exception )
         {
         }
      }

      public void RemoveHelpLink( HelpLink h )
      {
         try
         {
            _dbcontext.Remove( h );
         }
         catch ( Exception )
         {
         }
      }

      public void RemovePersonDetail( PersonDetail detail )
      {
         try
         {
            _dbcontext.Remove( detail );
         }
         catch ( Exception )
         {
         }
      }

      public void RemoveAudioCodecs( int profileId )
      {
         try
         {
            // The Where runs as a database query when RemoveRange enumerates it, and each matching
            // row is tracked and marked Deleted. With profileId 7, every AudioCodecView whose
            // AudioProfileId is 7 goes on the next save; if no row matches, nothing is marked.
            _dbcontext.RemoveRange( _dbcontext.Set<AudioCodecView>().Where( c => c.AudioProfileId == profileId ) );
         }
         catch ( Exception )
         {
         }
      }

      public void RemoveVideoCodecs( int profileId )
      {
         try
         {
            _dbcontext.RemoveRange( _dbcontext.Set<VideoCodecView>().Where( c => c.VideoProfileId == profileId ) );
         }
         catch ( Exception )
         {
         }
      }

      public void RemoveCallSummaries()
      {
         try
         {
            // Enumerating the set queries all stored call summaries and marks each one Deleted.
            // The next save then empties the table and, through the cascading key, every
            // CallDetail row.
            _dbcontext.CallSummaries.RemoveRange( _dbcontext.CallSummaries );
         }
         catch ( Exception )
         {
         }
      }

   }
}
