// Stand-in for Prism.Forms/Prism.Unity.Forms, written from the app's callers in src.
using System;
using System.Globalization;
using System.Reflection;
using System.Windows.Input;
using Xamarin.Forms;

namespace Prism.Behaviors
{
    /// <summary>
    /// Runs Command when the attached element raises the event named EventName. The command gets
    /// CommandParameter, else the event args passed through EventArgsConverter, else the event args.
    /// Its BindingContext follows the element's.
    /// </summary>
    public class EventToCommandBehavior : Behavior<VisualElement>
    {
        public static readonly BindableProperty EventNameProperty =
            BindableProperty.Create(nameof(EventName), typeof(string), typeof(EventToCommandBehavior), null,
                propertyChanged: (b, o, n) => ((EventToCommandBehavior)b).Hook());

        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(EventToCommandBehavior));

        public static readonly BindableProperty CommandParameterProperty =
            BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(EventToCommandBehavior));

        public static readonly BindableProperty EventArgsConverterProperty =
            BindableProperty.Create(nameof(EventArgsConverter), typeof(IValueConverter), typeof(EventToCommandBehavior));

        VisualElement associatedObject;
        EventInfo hookedEvent;
        Delegate handler;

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

        public object CommandParameter
        {
            get => GetValue(CommandParameterProperty);
            set => SetValue(CommandParameterProperty, value);
        }

        public IValueConverter EventArgsConverter
        {
            get => (IValueConverter)GetValue(EventArgsConverterProperty);
            set => SetValue(EventArgsConverterProperty, value);
        }

        protected override void OnAttachedTo(VisualElement bindable)
        {
            base.OnAttachedTo(bindable);
            associatedObject = bindable;
            BindingContext = bindable.BindingContext;
            bindable.BindingContextChanged += OnElementBindingContextChanged;
            Hook();
        }

        protected override void OnDetachingFrom(VisualElement bindable)
        {
            Unhook();
            bindable.BindingContextChanged -= OnElementBindingContextChanged;
            associatedObject = null;
            BindingContext = null;
            base.OnDetachingFrom(bindable);
        }

        void OnElementBindingContextChanged(object sender, EventArgs e) => BindingContext = associatedObject.BindingContext;

        void Hook()
        {
            Unhook();
            if (associatedObject == null || string.IsNullOrEmpty(EventName))
                return;
            hookedEvent = associatedObject.GetType().GetRuntimeEvent(EventName)
                ?? throw new ArgumentException($"{associatedObject.GetType().Name} has no event '{EventName}'.");
            var method = typeof(EventToCommandBehavior).GetTypeInfo().GetDeclaredMethod(nameof(OnEventRaised));
            handler = method.CreateDelegate(hookedEvent.EventHandlerType, this);
            hookedEvent.AddEventHandler(associatedObject, handler);
        }

        void Unhook()
        {
            if (hookedEvent != null)
                hookedEvent.RemoveEventHandler(associatedObject, handler);
            hookedEvent = null;
            handler = null;
        }

        void OnEventRaised(object sender, object eventArgs)
        {
            var command = Command;
            if (command == null)
                return;
            var parameter = CommandParameter;
            if (parameter == null)
                parameter = EventArgsConverter != null
                    ? EventArgsConverter.Convert(eventArgs, typeof(object), null, CultureInfo.CurrentUICulture)
                    : eventArgs;
            if (command.CanExecute(parameter))
                command.Execute(parameter);
        }
    }
}
