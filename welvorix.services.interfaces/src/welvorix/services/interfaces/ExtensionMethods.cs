/*
 * Extension helpers that walk a collection of CallCollection groups and their CallList entries to
 * find or remove calls by id, plus a lazy reverse iterator over any IList.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using welvorix.core;

namespace welvorix.services.interfaces
{

public static class ExtensionMethods
{
    /// <summary>
    /// Yields lazily from the last index down to the first without copying the list; Count is read
    /// only once, when enumeration starts.
    /// </summary>
    public static IEnumerable<T> FastReverse<T>(this IList<T> items)
    {
        for (int i = items.Count - 1; i >= 0; i--)
        {
            yield return items[i];
        }
    }
	
    public static CallDisplayInfo FindItem(this ObservableCollection<CallCollection> collection, int callId)
    {
        // search and find the call id in the list
        foreach (var cc in collection)
        {
            foreach (var c in cc.CallList)
            {
                // callId is itself a collection, so one display entry can match several call ids;
                // the first match in collection order wins, and null means nothing matched.
                if(c.callId.Contains(callId))
                {
                    return c;
                }
            }
        }

        return null;
    }

    public static CallCollection FindCollection(this ObservableCollection<CallCollection> collection, int callId)
    {
        try
        {
            // search and find the call id in the list
            foreach (var cc in collection)
            {
                foreach (var c in cc.CallList)
                {
                    if(c.callId.Contains(callId))
                    {
                        return cc;
                    }
                }
            }
        }
        catch(Exception ex)
        {
            Console.WriteLine(ex.StackTrace);
        }

        return null;
    }

    public static void RemoveItem(this ObservableCollection<CallCollection> collection, int callId)
    {
        foreach (var cc in collection)
        {
            // Walks backwards so that removing an entry does not shift the indices still to be
            // visited; every matching entry in every group is removed.
            for (int x = cc.CallList.Count() - 1; x >= 0; x--)
            {
                var c = cc.CallList[x];
                if(c.callId.Contains(callId))
                {
                    cc.CallList.Remove(c);
                }
            }
        }
    }	
}
}
