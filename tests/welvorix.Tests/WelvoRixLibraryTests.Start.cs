using System.Collections.ObjectModel;
using System.Reflection;
using System.Runtime.Loader;
using Microsoft.Extensions.Logging.Abstractions;
using Xunit;

namespace welvorix.Tests;

/// <summary>
/// The WPF program's SIP account settings as its RegistrationControl (WelvoRix.Business) takes
/// them: the default account from DefaultProfileEvent, the deleted account out of the engine.
/// </summary>
public partial class WelvoRixLibraryTests
{
    [Fact]
    public void DefaultAccountBecomesTheOutgoingProfileAndADeletedOneLeavesTheEngine()
    {
        // in the context of Core, as the other tests: proxies of one interface name are made for one context
        var context = AssemblyLoadContext.GetLoadContext(Core);
        var business = context.LoadFromAssemblyName(new AssemblyName("WelvoRix.Business"));
        var prism = context.LoadFromAssemblyName(new AssemblyName("Prism.Core"));
        var core = context.LoadFromAssemblyName(new AssemblyName("WelvoRix.Core"));
        var calls = new List<string>();
        dynamic ea = Activator.CreateInstance(prism.GetType("Prism.Events.EventAggregator"));
        var regType = business.GetType("WelvoRix.Business.RegistrationControl");
        var args = regType.GetConstructors().Single().GetParameters().Select(p =>
            p.ParameterType.Name == "IEventAggregator" ? ea
            : p.ParameterType.IsGenericType ? typeof(NullLogger<>).MakeGenericType(regType).GetField("Instance").GetValue(null)
            : Recorder.Create(p.ParameterType, calls)).ToArray();
        dynamic reg = Activator.CreateInstance(regType, args);
        dynamic account = Activator.CreateInstance(core.GetType("WelvoRix.Core.AccountInfo"));
        account.profileId = 3;
        reg.DisplayState.Add(account);

        var defaultEvent = prism.GetType("Prism.Events.IEventAggregator").GetMethod("GetEvent")
            .MakeGenericMethod(core.GetType("WelvoRix.Core.DefaultProfileEvent")).Invoke(ea, null);
        ((dynamic)defaultEvent).Publish(account);
        dynamic profile = Activator.CreateInstance(core.GetType("WelvoRix.Core.Profile"));
        profile.ProfileId = 3;
        reg.DeleteSIPAccount(profile);

        Assert.Equal(["SetOutgoingProfile 3", "RemoveProfile 3", "RemoveSIPAccount"], calls.Where(c => c.StartsWith("Set") || c.StartsWith("Remove")));
        Assert.Empty((IEnumerable<object>)reg.DisplayState);
    }

    /// <summary>An interface of the WPF libraries whose calls are written down; each returns its default (an empty list for a list).</summary>
    public class Recorder : DispatchProxy
    {
        private List<string> _calls;

        public static object Create(Type type, List<string> calls)
        {
            var proxy = Create(type, typeof(Recorder));
            ((Recorder)proxy)._calls = calls;
            return proxy;
        }

        protected override object Invoke(MethodInfo method, object[] args)
        {
            _calls.Add(string.Join(" ", new[] { method.Name }.Concat(args.Where(a => a is int).Select(a => a.ToString()))));
            var type = method.ReturnType;
            return type == typeof(Task) ? Task.CompletedTask
                : type.IsValueType && type != typeof(void) || type.IsGenericType && type.Name.StartsWith("ObservableCollection") ? Activator.CreateInstance(type) : null;
        }
    }
}
