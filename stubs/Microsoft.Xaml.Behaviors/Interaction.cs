// Stand-in for Microsoft.Xaml.Behaviors.Wpf (not served here): the attached Interaction.Triggers collection,
// an EventTrigger that fires on a named event of the element it is attached to, and InvokeCommandAction,
// which runs its bound command. Only what part 004's XAML needs.
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/xaml/behaviors", "Microsoft.Xaml.Behaviors")]

namespace Microsoft.Xaml.Behaviors
{
    public static class Interaction
    {
        static readonly DependencyProperty TriggersProperty = DependencyProperty.RegisterAttached(
            "ShadowTriggers", typeof(TriggerCollection), typeof(Interaction), new PropertyMetadata(null));

        /// <summary>The XAML reader adds to the collection this returns; it is created on first use.</summary>
        public static TriggerCollection GetTriggers(DependencyObject obj)
        {
            var triggers = (TriggerCollection)obj.GetValue(TriggersProperty);
            if (triggers == null)
            {
                triggers = new TriggerCollection(obj);
                obj.SetValue(TriggersProperty, triggers);
            }
            return triggers;
        }
    }

    public class TriggerCollection : FreezableCollection<TriggerBase>
    {
        internal TriggerCollection(DependencyObject owner)
        {
            Owner = owner;
            ((System.Collections.Specialized.INotifyCollectionChanged)this).CollectionChanged += (s, e) =>
            {
                if (e.NewItems != null)
                    foreach (TriggerBase trigger in e.NewItems)
                        trigger.Attach(Owner);
            };
        }

        internal DependencyObject Owner { get; }

        protected override Freezable CreateInstanceCore() => new TriggerCollection(Owner);
    }

    public abstract class TriggerBase : Freezable
    {
        // A dependency property, so the actions get this trigger's inheritance context and their bindings
        // find the element's DataContext.
        static readonly DependencyProperty ActionsProperty = DependencyProperty.Register(
            "ShadowActions", typeof(FreezableCollection<TriggerAction>), typeof(TriggerBase));

        public TriggerBase()
        {
            SetValue(ActionsProperty, new FreezableCollection<TriggerAction>());
        }

        public FreezableCollection<TriggerAction> Actions => (FreezableCollection<TriggerAction>)GetValue(ActionsProperty);

        internal abstract void Attach(DependencyObject owner);

        protected void InvokeActions(object parameter)
        {
            foreach (var action in Actions)
                action.Invoke(parameter);
        }
    }

    [ContentProperty("Actions")]
    public class EventTrigger : TriggerBase
    {
        public string EventName { get; set; }

        internal override void Attach(DependencyObject owner)
        {
            var eventInfo = owner.GetType().GetEvent(EventName ?? "Loaded");
            if (eventInfo == null)
                throw new ArgumentException("No event '" + EventName + "' on " + owner.GetType().Name);
            var handler = GetType().GetMethod(nameof(OnEvent), BindingFlags.NonPublic | BindingFlags.Instance);
            eventInfo.AddEventHandler(owner, Delegate.CreateDelegate(eventInfo.EventHandlerType, this, handler));
        }

        void OnEvent(object sender, EventArgs e) => InvokeActions(e);

        protected override Freezable CreateInstanceCore() => new EventTrigger();
    }

    public abstract class TriggerAction : Freezable
    {
        internal abstract void Invoke(object parameter);
    }

    public class InvokeCommandAction : TriggerAction
    {
        public static readonly DependencyProperty CommandProperty = DependencyProperty.Register(
            nameof(Command), typeof(ICommand), typeof(InvokeCommandAction));

        public static readonly DependencyProperty CommandParameterProperty = DependencyProperty.Register(
            nameof(CommandParameter), typeof(object), typeof(InvokeCommandAction));

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        public object CommandParameter
        {
            get => GetValue(CommandParameterProperty);
            set => SetValue(CommandParameterProperty, value);
        }

        protected override Freezable CreateInstanceCore() => new InvokeCommandAction();

        internal override void Invoke(object parameter)
        {
            var argument = CommandParameter ?? parameter;
            if (Command != null && Command.CanExecute(argument))
                Command.Execute(argument);
        }
    }
}
