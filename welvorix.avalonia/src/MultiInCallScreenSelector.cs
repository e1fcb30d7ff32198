/*
 * Picks the in-call screen for a call collection: the single-call template while it holds fewer
 * than two calls, and the hold template from two upward.
 */
using Avalonia.Controls;
using Avalonia.Controls.Templates;
using Avalonia.Metadata;
using welvorix.services.interfaces;
using System;
using System.Collections.Generic;

namespace welvorix.avalonia {
    public class MultiInCallScreenSelector : IDataTemplate
    {
        [Content]
        public Dictionary<string, IDataTemplate> AvailableTemplates { get; } = new();

        public Control Build(object? param) {

            if (((CallCollection)param).CallList.Count < 2)
                return AvailableTemplates["MultiInCallSingle"].Build(param);
            else
                return AvailableTemplates["MultiInCallHold"].Build(param);
        }

        public bool Match(object? data)
        {
            // Writes the runtime type of each accepted item to the console every time matching
            // runs.
            if(data is CallCollection)
                Console.WriteLine("MultiInCallScreenSelector.Match: " + data.GetType().ToString());

            return data is CallCollection;
        } 
    }
}
