/*
 * Extension helpers for IList and for ObservableCollection of CallCollection call lists. The
 * lookups search each collection's CallList in order and match entries whose callId contains the
 * given id.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using WelvoRix.Core;

namespace WelvoRix.Services.Interfaces
{
    public static class ExtensionMethods
    {
        //
        // Summary:
        //     Helper function to reverse a IList without creating a copy of the list.
        public static IEnumerable<T> FastReverse<T>(this IList<T> items)
        {
            // Starts at the last index and yields lazily; an empty list gives -1 and yields
            // nothing.
            var count = items.Count - 1;
            while (count >= 0)
                yield return items[count--];
        }

        public static CallDisplayInfo FindItem(this ObservableCollection<CallCollection> collection, int callId)
        {
            // Returns the first match in collection order, or null when no entry holds the id.
            foreach (var cc in collection)
                foreach (var c in cc.CallList)
                    if (c.callId.Contains(callId))
                        return c;

            return null;
        }

        public static CallCollection FindCollection(this ObservableCollection<CallCollection> collection, int callId)
        {
            try
            {
                foreach (var cc in collection)
                    foreach (var c in cc.CallList)
                        if (c.callId.Contains(callId))
                            return cc;
            }
            catch (Exception e)
            {
                // Any exception during the search is written to the console, and the method falls
                // through to return null.
                Console.WriteLine(e.StackTrace);
            }

            return null;
        }

        public static void RemoveItem(this ObservableCollection<CallCollection> collection, int callId)
        {
            foreach (var cc in collection)
                for (int i = cc.CallList.Count - 1; i >= 0; i--)
                {
                    // Walking backwards lets removal proceed without skipping the following entry,
                    // and every match in every collection is removed.
                    var c = cc.CallList[i];
                    if (c.callId.Contains(callId))
                        cc.CallList.Remove(c);
                }
        }
    }
}
