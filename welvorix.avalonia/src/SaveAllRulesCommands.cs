/*
 * Exposes one Prism CompositeCommand created with the instance; child commands registered on it
 * all run when it executes.
 */
using Prism.Ioc;
using Prism.Events;
using Prism.Commands;
using Microsoft.Extensions.Logging;
using welvorix.core;
using welvorix.services.interfaces;

namespace welvorix.avalonia
{
    public class SaveAllRulesCommands : ISaveAllRulesCommands
    {
        public Prism.Commands.CompositeCommand SaveRulesCommand
        {
            get { return _saveRulesCommand; }
        }

        private CompositeCommand _saveRulesCommand = new CompositeCommand();
    }
}
