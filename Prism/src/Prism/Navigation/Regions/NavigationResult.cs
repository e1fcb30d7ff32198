/*
 * Outcome of a navigation passed to callbacks. The bool constructor records success or failure,
 * while the exception constructor sets Result to false and keeps the error; Error stays null on
 * the bool path.
 */
using System;

namespace Prism.Navigation.Regions
{
    public class NavigationResult
    {
        public NavigationResult(NavigationContext context, bool result)
        {
            Context = context;
            Result = result;
        }

        public NavigationResult(NavigationContext context, Exception error)
        {
            Context = context;
            Result = false;
            Error = error;
        }

        public NavigationContext Context { get; }

        public bool? Result { get; }

        public Exception Error { get; }
    }
}
