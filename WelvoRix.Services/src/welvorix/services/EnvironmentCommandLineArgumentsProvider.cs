/*
 * Captures the process's command-line arguments once, when the object is built, as a read-only
 * list; as with Environment.GetCommandLineArgs, element 0 is the program name.
 */
using System;
using System.Collections.ObjectModel;
using WelvoRix.Services.Interfaces;

namespace WelvoRix.Services
{
   public class EnvironmentCommandLineArgumentsProvider : ICommandLineArgumentsProvider
   {
      private readonly ReadOnlyCollection<string> _arguments =
         new ReadOnlyCollection<string>(Environment.GetCommandLineArgs());
      public ReadOnlyCollection<string> Arguments { get { return _arguments; } }
   }
}
