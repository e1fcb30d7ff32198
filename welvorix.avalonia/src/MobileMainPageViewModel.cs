using DynamicData;
using DynamicData.Aggregation;
using DynamicData.Binding;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Navigation;
using Prism.Navigation.Regions;
using Serilog;
using welvorix.business;
using welvorix.core;
using welvorix.services.interfaces;
using static System.Runtime.InteropServices.JavaScript.JSType;

namespace welvorix.avalonia
{
    /// <summary>
    /// Has no members of its own; everything it offers comes from ViewModelBase.
    /// </summary>
    public class MobileMainPageViewModel : ViewModelBase
    {
        public MobileMainPageViewModel()
        {
        }
    }
}
