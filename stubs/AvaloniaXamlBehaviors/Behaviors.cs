// Stands in for Avalonia.Xaml.Behaviors (Interaction.Behaviors, EventTriggerBehavior, InvokeCommandAction),
// whose served version does not load on Avalonia 12: a behavior attached to a control runs its actions
// when the named event of its source object is raised.
using System.Collections.Specialized;
using System.Reflection;
using System.Windows.Input;
using Avalonia;
using Avalonia.Collections;
using Avalonia.Controls;
using Avalonia.LogicalTree;
using Avalonia.Metadata;

[assembly: XmlnsDefinition("https://github.com/avaloniaui", "Avalonia.Xaml.Interactivity")]
[assembly: XmlnsDefinition("https://github.com/avaloniaui", "Avalonia.Xaml.Interactions.Core")]

namespace Avalonia.Xaml.Interactivity
{
    /// <summary>
    /// An element of the logical tree below the control it is attached to, so it inherits the
    /// control's DataContext and its bindings find the control's ancestors.
    /// </summary>
    public abstract class Behavior : StyledElement
    {
        public AvaloniaObject AssociatedObject { get; private set; }

        public void Attach(AvaloniaObject associatedObject)
        {
            AssociatedObject = associatedObject;
            if (associatedObject is StyledElement parent)
            {
                ((ISetLogicalParent)this).SetParent(parent);
                // Not among the control's logical children, so told of its logical attachment here:
                // bindings that look up an ancestor ($parent[ListBox]) wait for it.
                parent.AttachedToLogicalTree += (_, e) => ((ILogical)this).NotifyAttachedToLogicalTree(e);
                parent.DetachedFromLogicalTree += (_, e) => ((ILogical)this).NotifyDetachedFromLogicalTree(e);
            }
            OnAttached();
        }

        protected virtual void OnAttached()
        {
        }
    }

    /// <summary>Behaviors of one control; each is attached to it as it is added.</summary>
    public class BehaviorCollection : AvaloniaList<Behavior>
    {
        private readonly AvaloniaObject _owner;

        public BehaviorCollection(AvaloniaObject owner)
        {
            _owner = owner;
            CollectionChanged += (_, e) =>
            {
                if (e.Action == NotifyCollectionChangedAction.Add)
                    foreach (Behavior behavior in e.NewItems)
                        behavior.Attach(_owner);
            };
        }
    }

    public static class Interaction
    {
        public static readonly AttachedProperty<BehaviorCollection> BehaviorsProperty =
            AvaloniaProperty.RegisterAttached<AvaloniaObject, BehaviorCollection>("Behaviors", typeof(Interaction));

        public static BehaviorCollection GetBehaviors(AvaloniaObject obj)
        {
            var behaviors = obj.GetValue(BehaviorsProperty);
            if (behaviors == null)
            {
                behaviors = new BehaviorCollection(obj);
                obj.SetValue(BehaviorsProperty, behaviors);
            }
            return behaviors;
        }

        public static void SetBehaviors(AvaloniaObject obj, BehaviorCollection value) => obj.SetValue(BehaviorsProperty, value);
    }

    public interface IAction
    {
        object Execute(object sender, object parameter);
    }
}

namespace Avalonia.Xaml.Interactions.Core
{
    using Avalonia.Xaml.Interactivity;

    /// <summary>Runs its actions, in order, each time the event of the source object is raised.</summary>
    public class EventTriggerBehavior : Behavior
    {
        public static readonly StyledProperty<string> EventNameProperty =
            AvaloniaProperty.Register<EventTriggerBehavior, string>(nameof(EventName), "AttachedToVisualTree");

        public static readonly StyledProperty<object> SourceObjectProperty =
            AvaloniaProperty.Register<EventTriggerBehavior, object>(nameof(SourceObject));

        private object _hookedSource;
        private EventInfo _hookedEvent;
        private Delegate _handler;

        public EventTriggerBehavior()
        {
            Actions = new AvaloniaList<StyledElement>();
            Actions.CollectionChanged += (_, e) =>
            {
                if (e.Action == NotifyCollectionChangedAction.Add)
                    foreach (StyledElement action in e.NewItems)
                        ((ISetLogicalParent)action).SetParent(this);
            };
        }

        public string EventName
        {
            get => GetValue(EventNameProperty);
            set => SetValue(EventNameProperty, value);
        }

        /// <summary>The object whose event is watched; the control the behavior is attached to when unset.</summary>
        public object SourceObject
        {
            get => GetValue(SourceObjectProperty);
            set => SetValue(SourceObjectProperty, value);
        }

        [Content]
        public AvaloniaList<StyledElement> Actions { get; }

        protected override void OnAttached() => Hook();

        protected override void OnAttachedToLogicalTree(LogicalTreeAttachmentEventArgs e)
        {
            base.OnAttachedToLogicalTree(e);
            foreach (ILogical action in Actions)
                action.NotifyAttachedToLogicalTree(e);
        }

        protected override void OnDetachedFromLogicalTree(LogicalTreeAttachmentEventArgs e)
        {
            base.OnDetachedFromLogicalTree(e);
            foreach (ILogical action in Actions)
                action.NotifyDetachedFromLogicalTree(e);
        }

        protected override void OnPropertyChanged(AvaloniaPropertyChangedEventArgs change)
        {
            base.OnPropertyChanged(change);
            if (change.Property == EventNameProperty || change.Property == SourceObjectProperty)
                Hook();
        }

        private void Hook()
        {
            if (AssociatedObject == null)
                return;
            _hookedEvent?.RemoveEventHandler(_hookedSource, _handler);
            _hookedEvent = null;

            var source = SourceObject ?? AssociatedObject;
            // An event the source type does not have (Avalonia 12 dropped ToggleButton.Checked and
            // Unchecked) is not watched.
            var ev = EventName == null ? null : source.GetType().GetEvent(EventName);
            if (ev == null)
                return;
            _handler = Delegate.CreateDelegate(ev.EventHandlerType, this,
                typeof(EventTriggerBehavior).GetMethod(nameof(OnEvent), BindingFlags.Instance | BindingFlags.NonPublic));
            ev.AddEventHandler(source, _handler);
            _hookedSource = source;
            _hookedEvent = ev;
        }

        private void OnEvent(object sender, object eventArgs)
        {
            foreach (var action in Actions)
                (action as IAction)?.Execute(AssociatedObject, eventArgs);
        }
    }

    /// <summary>Executes a command with CommandParameter, or with the event arguments when no parameter is set.</summary>
    public class InvokeCommandAction : StyledElement, IAction
    {
        public static readonly StyledProperty<ICommand> CommandProperty =
            AvaloniaProperty.Register<InvokeCommandAction, ICommand>(nameof(Command));

        public static readonly StyledProperty<object> CommandParameterProperty =
            AvaloniaProperty.Register<InvokeCommandAction, object>(nameof(CommandParameter));

        public ICommand Command
        {
            get => GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        public object CommandParameter
        {
            get => GetValue(CommandParameterProperty);
            set => SetValue(CommandParameterProperty, value);
        }

        public object Execute(object sender, object parameter)
        {
            var argument = IsSet(CommandParameterProperty) ? CommandParameter : parameter;
            if (Command == null || !Command.CanExecute(argument))
                return false;
            Command.Execute(argument);
            return true;
        }
    }
}
