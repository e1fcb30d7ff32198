/*
 * Picks the view for a call collection from the call groups its call control reports: an empty
 * template when there are none, a single-call view for one group holding at most one call, and a
 * multiple-call view otherwise.
 */
using Avalonia.Controls;
using Avalonia.Controls.Templates;
using Avalonia.Metadata;
using welvorix.services.interfaces;
using System.Collections.Generic;

namespace welvorix.avalonia
{
    public class CallTemplateSelector : IDataTemplate
    {
        [Content]
        public Dictionary<string, IDataTemplate> AvailableTemplates { get; } = new();

        public Control Build(object? param) {

            // The cast is unchecked, so a null or non-CallCollection param throws here, as does a
            // missing template key below.
            ICallControl callControl = ((CallCollection)param).GetCallControl();

            if (callControl.CallDisplayList.Count == 0 )
                return AvailableTemplates["Empty"].Build(param);
            else if (callControl.CallDisplayList.Count == 1)
            {
                if (callControl.CallDisplayList[0].CallList.Count > 1)
                    return AvailableTemplates["MultipleCallView"].Build(param);
                else
                    return AvailableTemplates["SingleCallView"].Build(param);
            }
            else
                return AvailableTemplates["MultipleCallView"].Build(param);

        }

        public bool Match(object? data)
        {      
            return data is CallCollection;
        }
    }
}
