/*
 * Checks how the Prism pieces used by the app behave: the thread options, filters and weak
 * references of the event aggregator, delegate and composite commands, DryIoc registrations, and
 * region navigation and dialogs. Each test builds its own aggregator or container. The region and
 * dialog tests point ContainerLocator at theirs before RegionManager.Default or DialogService use
 * it. The small types at the end serve as subscribers, services, views and view models.
 */
using System.Runtime.CompilerServices;
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.Threading;
using Microsoft.Extensions.Logging;
using Prism.Commands;
using Prism.Dialogs;
using Prism.Events;
using Prism.Ioc;
using Prism.Navigation;
using Prism.Navigation.Regions;
using Xunit;

namespace welvorix.Tests;

public class PrismTests
{
    // ── events ──────────────────────────────────────────────────────────

    [Fact]
    public void PublisherThreadSubscriberRunsInlineOnThePublisher()
    {
        var ev = new EventAggregator().GetEvent<PubSubEvent<int>>();
        int thread = -1, got = 0;
        // PublisherThread runs the handler synchronously inside Publish, so got and thread are
        // already set when Publish returns.
        ev.Subscribe(v => { got = v; thread = Environment.CurrentManagedThreadId; }, ThreadOption.PublisherThread);

        ev.Publish(7);

        Assert.Equal(7, got);
        Assert.Equal(Environment.CurrentManagedThreadId, thread);
    }

    [Fact]
    public async Task BackgroundThreadSubscriberRunsOnThePoolAfterPublishReturns()
    {
        var ev = new EventAggregator().GetEvent<PubSubEvent<int>>();
        var published = new ManualResetEventSlim();
        var delivered = new TaskCompletionSource<bool>();
        // Run inline, the handler would wait for Publish to return and time out.
        ev.Subscribe(_ => delivered.SetResult(published.Wait(5000) && Thread.CurrentThread.IsThreadPoolThread),
            ThreadOption.BackgroundThread);

        ev.Publish(1);
        published.Set();

        // The result is true only if the handler saw Publish finish and ran on a pool thread; the
        // ten-second bound keeps a lost delivery from hanging the test.
        Assert.True(await delivered.Task.WaitAsync(TimeSpan.FromSeconds(10), TestContext.Current.CancellationToken));
    }

    [AvaloniaFact]
    public void UIThreadSubscriberIsPostedToTheDispatcherWhenPublishedElsewhere()
    {
        var ev = new EventAggregator().GetEvent<PubSubEvent>();
        var onUiThread = new List<bool>();
        ev.Subscribe(() => onUiThread.Add(Dispatcher.UIThread.CheckAccess()), ThreadOption.UIThread);

        // Publishing from another thread only queues the handler on the dispatcher; nothing runs
        // until RunJobs drains the queue on the UI thread.
        var publisher = new Thread(ev.Publish);
        publisher.Start();
        publisher.Join();
        Assert.Empty(onUiThread);
        Dispatcher.UIThread.RunJobs();

        Assert.Equal(new[] { true }, onUiThread);
    }

    [Fact]
    public void FilterSkipsPayloadsItRefuses()
    {
        var ev = new EventAggregator().GetEvent<PubSubEvent<int>>();
        var got = new List<int>();
        // The arguments are the thread option, keepSubscriberReferenceAlive set to true, and a
        // filter. 5 fails v > 10 and is dropped, while 15 passes.
        ev.Subscribe(got.Add, ThreadOption.PublisherThread, true, v => v > 10);

        ev.Publish(5);
        ev.Publish(15);

        Assert.Equal(new[] { 15 }, got);
    }

    [Fact]
    public void WeakSubscriberIsDroppedOnceCollectedUnlessKeptAlive()
    {
        var ev = new EventAggregator().GetEvent<PubSubEvent>();
        var weak = new Counter();
        var kept = new Counter();
        // Subscribing inside a non-inlined method leaves no reference to either Forwarder in this
        // frame, so only the keepAlive flag decides whether the subscription holds it.
        SubscribeAndForget(ev, weak, keepAlive: false);
        SubscribeAndForget(ev, kept, keepAlive: true);

        // After the collection the weakly held target is gone and Publish skips it, so the weak
        // counter stays at 0 while the kept one reaches 1.
        GC.Collect();
        GC.WaitForPendingFinalizers();
        ev.Publish();

        Assert.Equal(0, weak.Count);
        Assert.Equal(1, kept.Count);
    }

    // ── commands ────────────────────────────────────────────────────────

    [Fact]
    public void DelegateCommandAsksItsDelegateAndNotifiesOnlyWhenRaised()
    {
        bool allowed = false;
        int changed = 0;
        var command = new DelegateCommand(() => { }, () => allowed);
        // ObservesProperty returns the same command for chaining. allowed is a captured local, not
        // a property of a notifying object, so changing it raises nothing, as the zero count
        // shows.
        Assert.Same(command, command.ObservesProperty(() => allowed));
        command.CanExecuteChanged += (_, _) => changed++;

        Assert.False(command.CanExecute(null));
        allowed = true;
        Assert.Equal(0, changed);
        // Only an explicit raise notifies listeners; CanExecute asks the delegate afresh on every
        // call.
        command.RaiseCanExecuteChanged();

        Assert.Equal(1, changed);
        Assert.True(command.CanExecute(null));
    }

    [Fact]
    public void GenericDelegateCommandConvertsItsParameterOrFallsBackToDefault()
    {
        var got = new List<int>();
        var command = new DelegateCommand<int>(got.Add);

        // The string "42" converts to 42; "abc" cannot be converted, so the command receives
        // default(int), which is 0.
        command.Execute((object)"42");
        command.Execute((object)"abc");

        Assert.Equal(new[] { 42, 0 }, got);
    }

    [Fact]
    public void CompositeCommandRunsTheChildrenThatCanExecute()
    {
        int ran = 0, changed = 0;
        // With monitoring on, the composite listens to each child's CanExecuteChanged and raises
        // its own; while it is empty, it cannot execute.
        var composite = new CompositeCommand(monitorCanExecuteChanged: true);
        Assert.False(composite.CanExecute(null));
        var refusing = new DelegateCommand(() => ran += 100, () => false);
        composite.RegisterCommand(new DelegateCommand(() => ran++));
        composite.RegisterCommand(refusing);
        composite.CanExecuteChanged += (_, _) => changed++;

        // CanExecute is false because one child refuses. Execute called directly still runs the
        // child that can execute and skips the refusing one, so ran ends at 1 and not 101.
        Assert.False(composite.CanExecute(null));
        composite.Execute(null);
        // One raise on a child reaches the composite's listener once.
        refusing.RaiseCanExecuteChanged();

        Assert.Equal(1, ran);
        Assert.Equal(1, changed);
    }

    // ── container ───────────────────────────────────────────────────────

    [Fact]
    public void OpenGenericRegistrationServesClosedTypes()
    {
        var container = new DryIocContainerExtension();
        container.RegisterInstance<ILoggerFactory>(new LoggerFactory());
        // An open generic mapping lets ILogger<T> resolve to Logger<T> for any T, built on the
        // registered factory.
        container.Register(typeof(ILogger<>), typeof(Logger<>));

        Assert.IsType<Logger<PrismTests>>(container.Resolve<ILogger<PrismTests>>());
    }

    [Fact]
    public void RegistrationAfterResolveReplacesTheEarlierOne()
    {
        var container = new DryIocContainerExtension();
        container.Register<IShape, Square>();
        Assert.IsType<Square>(container.Resolve<IShape>());

        // Registering the same service again, even after a resolve, replaces the mapping for later
        // resolves.
        container.Register<IShape, Circle>();

        Assert.IsType<Circle>(container.Resolve<IShape>());
    }

    [Fact]
    public void SingletonIsSharedWhileTransientIsNew()
    {
        var container = new DryIocContainerExtension();
        // A singleton gives the same instance on every resolve; a transient registration gives a
        // new one each time.
        container.RegisterSingleton<IShape, Square>();
        container.Register<Circle>();

        Assert.Same(container.Resolve<IShape>(), container.Resolve<IShape>());
        Assert.NotSame(container.Resolve<Circle>(), container.Resolve<Circle>());
    }

    // ── regions and dialogs (through ContainerLocator) ──────────────────

    [AvaloniaFact]
    public void RequestNavigatePutsTheRegisteredViewInTheRegionAndCallsNavigationAware()
    {
        var container = new DryIocContainerExtension();
        // Region and dialog code find their container through ContainerLocator, so it is pointed
        // at this test's container first.
        ContainerLocator.SetContainerExtension(() => container);
        container.RegisterForNavigation<NavPageA, NavPageAViewModel>("PrismTestsPageA");
        container.RegisterForNavigation<NavPageB>("PrismTestsPageB");
        var host = new ContentControl();
        // Naming the region on a control makes it reachable through RegionManager.Default; the
        // control is never placed in a window.
        RegionManager.SetRegionName(host, "PrismTestsRegion");
        var results = new List<NavigationResult>();

        // Navigating with id=5 builds PageA and gives the parameter to its view model's
        // OnNavigatedTo; navigating to PageB then calls OnNavigatedFrom on that view model.
        RegionManager.Default.RequestNavigate("PrismTestsRegion", "PrismTestsPageA", results.Add,
            new NavigationParameters("id=5"));
        var pageA = Assert.IsType<NavPageA>(host.Content);
        var vm = Assert.IsType<NavPageAViewModel>(pageA.DataContext);
        RegionManager.Default.RequestNavigate("PrismTestsRegion", "PrismTestsPageB", results.Add);

        Assert.IsType<NavPageB>(host.Content);
        Assert.Equal("5", vm.ArrivedWith);
        Assert.True(vm.Left);
        Assert.All(results, r => Assert.True(r.Result));
    }

    [AvaloniaFact]
    public void RequestNavigateToAnUnknownViewReportsFailure()
    {
        // The container holds no registrations, so the view name cannot be resolved.
        ContainerLocator.SetContainerExtension(() => new DryIocContainerExtension());
        RegionManager.SetRegionName(new ContentControl(), "PrismTestsRegion2");
        NavigationResult result = null;

        // The failure is reported through the callback, with Result false and an error set,
        // instead of being thrown.
        RegionManager.Default.RequestNavigate("PrismTestsRegion2", "PrismTestsNoSuchPage", r => result = r);

        Assert.False(result.Result);
        Assert.NotNull(result.Error);
    }

    [AvaloniaFact]
    public void DialogServiceShowsTheRegisteredDialogAndReturnsItsResult()
    {
        var container = new DryIocContainerExtension();
        ContainerLocator.SetContainerExtension(() => container);
        container.RegisterDialog<TestDialogView, TestDialogViewModel>("PrismTestsDialog");
        // A singleton registration lets the test resolve the very view model the dialog received.
        container.RegisterSingleton<TestDialogViewModel>();
        var parameters = new DialogParameters();
        parameters.Add("question", "ok?");
        IDialogResult result = null;

        new DialogService().ShowDialog("PrismTestsDialog", parameters, r => result = r);
        // The dialog opens through the dispatcher; RunJobs lets it open, which passes the
        // parameters to OnDialogOpened.
        Dispatcher.UIThread.RunJobs();
        var vm = container.Resolve<TestDialogViewModel>();
        Assert.Equal("ok?", vm.Question);
        // Invoking RequestClose with OK closes the dialog, calls OnDialogClosed and hands the
        // result to the callback.
        vm.RequestClose.Invoke(ButtonResult.OK);

        Assert.Equal(ButtonResult.OK, result.Result);
        Assert.True(vm.Closed);
    }

    // ── helpers ─────────────────────────────────────────────────────────

    private sealed class Counter
    {
        public int Count;
        public void Hit() => Count++;
    }

    /// <summary>Subscribes a fresh target that counts into <paramref name="into"/>, then drops it.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private static void SubscribeAndForget(PubSubEvent ev, Counter into, bool keepAlive)
    {
        // This local is the only reference to the target; NoInlining keeps it from living on in
        // the caller's frame across GC.Collect.
        var target = new Forwarder(into);
        // keepAlive false makes the subscription hold the target weakly, true holds it strongly.
        ev.Subscribe(target.Hit, keepAlive);
    }

    /// <summary>
    /// A separate object is needed because subscribing Counter.Hit directly would tie the
    /// subscription to a counter that the test still references.
    /// </summary>
    private sealed class Forwarder(Counter counter)
    {
        public void Hit() => counter.Hit();
    }

    public interface IShape { }
    public sealed class Square : IShape { }
    public sealed class Circle : IShape { }

    public sealed class NavPageA : UserControl { }
    public sealed class NavPageB : UserControl { }

    /// <summary>
    /// Records the parameter it arrives with and whether it was navigated away from. Returning true
    /// from IsNavigationTarget lets the region reuse this instance when navigated to again.
    /// </summary>
    public sealed class NavPageAViewModel : INavigationAware
    {
        public string ArrivedWith;
        public bool Left;
        public void OnNavigatedTo(NavigationContext navigationContext) =>
            ArrivedWith = navigationContext.Parameters.GetValue<string>("id");
        public bool IsNavigationTarget(NavigationContext navigationContext) => true;
        public void OnNavigatedFrom(NavigationContext navigationContext) => Left = true;
    }

    public sealed class TestDialogView : UserControl { }

    /// <summary>
    /// CanCloseDialog returning true lets a RequestClose go through; the opened and closed hooks
    /// record what the test checks.
    /// </summary>
    public sealed class TestDialogViewModel : IDialogAware
    {
        public string Question;
        public bool Closed;
        public DialogCloseListener RequestClose { get; } = new();
        public bool CanCloseDialog() => true;
        public void OnDialogClosed() => Closed = true;
        public void OnDialogOpened(IDialogParameters parameters) => Question = parameters.GetValue<string>("question");
    }
}
