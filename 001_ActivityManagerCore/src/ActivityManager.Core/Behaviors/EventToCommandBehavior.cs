/*
 * Lets XAML bind a view event to an ICommand. On attach it finds the event by name through
 * reflection, hooks a delegate built from OnEvent, and keeps its own binding context equal to the
 * view's so the Command binding resolves. Detaching unhooks the event and stops tracking the
 * context.
 */
using System;
using System.Reflection;
using System.Windows.Input;
using Xamarin.Forms;

namespace ActivityManager.Core.Behaviors
{
    /// <summary>Runs a command of the view's binding context when the named event of the view is raised.</summary>
    public class EventToCommandBehavior : Behavior<View>
    {
        public static readonly BindableProperty EventNameProperty =
            BindableProperty.Create(nameof(EventName), typeof(string), typeof(EventToCommandBehavior), null);

        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(EventToCommandBehavior), null);

        private View associatedObject;
        private Delegate handler;

        public string EventName
        {
            get => (string)GetValue(EventNameProperty);
            set => SetValue(EventNameProperty, value);
        }

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        protected override void OnAttachedTo(View bindable)
        {
            base.OnAttachedTo(bindable);
            associatedObject = bindable;
            // Behaviors do not inherit the view's binding context, so it is copied here and on
            // every later change; without this the Command binding has no source.
            BindingContext = bindable.BindingContext;
            bindable.BindingContextChanged += OnBindingContextChanged;

            // An unknown EventName fails at attach time with an ArgumentException naming the event
            // and the view type.
            var eventInfo = bindable.GetType().GetRuntimeEvent(EventName)
                ?? throw new ArgumentException($"EventToCommandBehavior: no event '{EventName}' on {bindable.GetType().Name}");
            // OnEvent takes (object, object), so the same method can be bound as a delegate of the
            // event's own handler type.
            handler = GetType().GetTypeInfo().GetDeclaredMethod(nameof(OnEvent)).CreateDelegate(eventInfo.EventHandlerType, this);
            eventInfo.AddEventHandler(bindable, handler);
        }

        protected override void OnDetachingFrom(View bindable)
        {
            // Removal needs the delegate instance stored at attach time.
            bindable.GetType().GetRuntimeEvent(EventName)?.RemoveEventHandler(bindable, handler);
            bindable.BindingContextChanged -= OnBindingContextChanged;
            associatedObject = null;
            base.OnDetachingFrom(bindable);
        }

        private void OnBindingContextChanged(object sender, EventArgs e) => BindingContext = associatedObject.BindingContext;

        /// <summary>
        /// The event args become the command parameter, and the command is skipped when CanExecute
        /// is false.
        /// </summary>
        private void OnEvent(object sender, object eventArgs)
        {
            if (Command != null && Command.CanExecute(eventArgs))
                Command.Execute(eventArgs);
        }
    }
}
