/*
 * Holds a dialog view model with no state, commands or behaviour yet.
 */
using Prism.Mvvm;
using Prism.Commands;
using Prism.Services.Dialogs;

namespace WelvoRix.Windows.ViewModels
{
    public class NetworkTraversalViewModel : BindableBase
    {

        public NetworkTraversalViewModel()
        {
        }
    }
}
