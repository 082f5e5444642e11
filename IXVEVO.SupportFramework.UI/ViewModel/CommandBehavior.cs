using System;
using System.Reflection;
using System.Windows;
using System.Windows.Input;

namespace IXVEVO.SupportFramework.UI.ViewModel
{
    /// <summary>
    /// Attached properties that run a bound command when a named public event on the element fires.
    /// There are two independent slots (plain and "2"), so one element can map two events to two
    /// commands, each with its own parameter.
    /// </summary>
    public static class CommandBehavior
    {
        #region TheCommandToRun

        // Using a DependencyProperty as the backing store for TheCommandToRun.  This enables animation, styling, 
        // binding, etc...
        public static readonly DependencyProperty TheCommandToRunProperty =
            DependencyProperty.RegisterAttached("TheCommandToRun", typeof(ICommand),
                typeof(CommandBehavior),
                new FrameworkPropertyMetadata(null));

        public static ICommand GetTheCommandToRun(DependencyObject d)
        {
            return (ICommand)d.GetValue(TheCommandToRunProperty);
        }

        public static void SetTheCommandToRun(DependencyObject d, ICommand value)
        {
            d.SetValue(TheCommandToRunProperty, value);
        }
        #endregion

        #region TheCommandToRun2

        // Using a DependencyProperty as the backing store for TheCommandToRun2.  This enables animation, styling, 
        // binding, etc...
        public static readonly DependencyProperty TheCommandToRun2Property =
            DependencyProperty.RegisterAttached("TheCommandToRun2", typeof(ICommand),
                typeof(CommandBehavior),
                new FrameworkPropertyMetadata(null));

        public static ICommand GetTheCommandToRun2(DependencyObject d)
        {
            return (ICommand)d.GetValue(TheCommandToRun2Property);
        }

        public static void SetTheCommandToRun2(DependencyObject d, ICommand value)
        {
            d.SetValue(TheCommandToRun2Property, value);
        }
        #endregion

        #region TheCommandParameter

        // Using a DependencyProperty as the backing store for TheCommandParameter.  This enables animation, styling, 
        // binding, etc...
        public static readonly DependencyProperty TheCommandParameterProperty =
            DependencyProperty.RegisterAttached("TheCommandParameter", typeof(object),
                typeof(CommandBehavior),
                new FrameworkPropertyMetadata(null));

        public static object GetTheCommandParameter(DependencyObject d)
        {
            return d.GetValue(TheCommandParameterProperty);
        }

        public static void SetTheCommandParameter(DependencyObject d, object value)
        {
            d.SetValue(TheCommandParameterProperty, value);
        }
        #endregion


        #region TheCommandParameter2

        // Using a DependencyProperty as the backing store for TheCommandParameter2.  This enables animation, styling, 
        // binding, etc...
        public static readonly DependencyProperty TheCommandParameter2Property =
            DependencyProperty.RegisterAttached("TheCommandParameter2", typeof(object),
                typeof(CommandBehavior),
                new FrameworkPropertyMetadata(null));

        public static object GetTheCommandParameter2(DependencyObject d)
        {
            return d.GetValue(TheCommandParameter2Property);
        }

        public static void SetTheCommandParameter2(DependencyObject d, object value)
        {
            d.SetValue(TheCommandParameter2Property, value);
        }
        #endregion

        #region RoutedEventName

        // Using a DependencyProperty as the backing store for RoutedEventName.  This enables animation, styling, 
        // binding, etc...
        public static readonly DependencyProperty RoutedEventNameProperty =
            DependencyProperty.RegisterAttached("RoutedEventName", typeof(string),
                typeof(CommandBehavior),
                new FrameworkPropertyMetadata(string.Empty, OnRoutedEventNameChanged));


        public static string GetRoutedEventName(DependencyObject d)
        {
            return (string)d.GetValue(RoutedEventNameProperty);
        }

        public static void SetRoutedEventName(DependencyObject d, string value)
        {
            d.SetValue(RoutedEventNameProperty, value);
        }
        #endregion

        #region RoutedEventName2

        // Using a DependencyProperty as the backing store for RoutedEventName2.  This enables animation, styling, 
        // binding, etc...
        public static readonly DependencyProperty RoutedEventName2Property =
            DependencyProperty.RegisterAttached("RoutedEventName2", typeof(string),
                typeof(CommandBehavior),
                new FrameworkPropertyMetadata(string.Empty, OnRoutedEventName2Changed));


        public static string GetRoutedEventName2(DependencyObject d)
        {
            return (string)d.GetValue(RoutedEventName2Property);
        }

        public static void SetRoutedEventName2(DependencyObject d, string value)
        {
            d.SetValue(RoutedEventName2Property, value);
        }
        #endregion

        /// <summary>
        /// Event handler attached to a routedEventName
        /// Search for the command
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        private static void OnRoutedEventNameChanged(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            // The handler is added whenever the name changes to a non-empty value. Nothing here
            // removes a handler added for an earlier name, so each such assignment adds one more.
            string eventName = (string)e.NewValue;

            // The default is the empty string, so an unset or cleared name hooks nothing. The
            // lookup covers only public instance events on the element's runtime type, and a name
            // that matches none is ignored without error.
            if (!string.IsNullOrEmpty(eventName))
            {
                // Each hook gets its own hooker. The command and parameter are read from the
                // sender when the event fires, so they may be set before or after the event name.
                EventHooker hooker = new EventHooker();
                // The handlers read from the sender, not from this property.
                hooker.ObjectWithAttachedCommand = d;

                //Hook an event with or without paramater
                //A method is raised by .net framework for the hook the evnet raised.

                //Get the target UI element, search for the target event, which might be user enter.

                EventInfo eventInfo = d.GetType().GetEvent(eventName, BindingFlags.Instance | BindingFlags.Public);

                //if eventNeme is not nulll, should return a element with the event

                if (eventInfo != null)
                {
                    //Register Event, TargetUIElmenet, EventHookTarget it will be called when event raised.

                    eventInfo.AddEventHandler(d, hooker.GetNewEventHandlerToRunCommand(eventInfo,1));
                }
            }
        }

        /// <summary>
        /// The same as the first slot, but the handler reads TheCommandToRun2 and
        /// TheCommandParameter2. The two slots never share a handler.
        /// </summary>
        private static void OnRoutedEventName2Changed(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            string eventName = (string)e.NewValue;

            if (!string.IsNullOrEmpty(eventName))
            {
                EventHooker hooker = new EventHooker();
                hooker.ObjectWithAttachedCommand = d;

                //Hook an event with or without paramater
                //A method is raised by .net framework for the hook the evnet raised.

                //Get the target UI element, search for the target event, which might be user enter.

                EventInfo eventInfo = d.GetType().GetEvent(eventName, BindingFlags.Instance | BindingFlags.Public);

                //if eventNeme is not nulll, should return a element with the event

                if (eventInfo != null)
                {
                    //Register Event, TargetUIElmenet, EventHookTarget it will be called when event raised.

                    eventInfo.AddEventHandler(d, hooker.GetNewEventHandlerToRunCommand(eventInfo,2));


                }
            }
        }
    }

    /// <summary>
    /// Dynamically create and attach the method.
    /// </summary>
    internal sealed class EventHooker
    {
        /// <summary>
        /// The element the handler was created for.
        /// </summary>
        public System.Windows.DependencyObject ObjectWithAttachedCommand { get; set; }


        /// <summary>
        /// Gets an event handler to run this command.
        /// </summary>
        /// <param name="eventInfo">The event to attach the handler to.</param>
        /// <returns>A new event handler method.</returns>
        public Delegate GetNewEventHandlerToRunCommand(EventInfo eventInfo, int eventIndex)
        {
            // Both the event and its handler type are required, because the delegate is built for
            // that exact handler type.
            if (eventInfo == null)
            {
                throw new ArgumentNullException("eventInfo is null");
            }

            if (eventInfo.EventHandlerType == null)
            {
                throw new ArgumentException("EventHandlerType is null");
            }

            Delegate eventHandler = null;

            // Index 1 binds OnEventRaised (the first slot) and index 2 binds OnEvent2Raised (the
            // second slot). Any other index returns null.
            if(eventIndex == 1)
            {
                // Binding an (object, EventArgs) method works for any handler type shaped (object,
                // T) where T is a reference type derived from EventArgs, by parameter
                // contravariance. Other handler shapes make CreateDelegate throw
                // ArgumentException.
                eventHandler = Delegate.CreateDelegate(
                                eventInfo.EventHandlerType,
                                this,
                    typeof(EventHooker).GetMethod("OnEventRaised", BindingFlags.NonPublic | BindingFlags.Instance));
            }

            if (eventIndex == 2)
            {

                eventHandler = Delegate.CreateDelegate(
                eventInfo.EventHandlerType,
                this,
    typeof(EventHooker).GetMethod("OnEvent2Raised", BindingFlags.NonPublic | BindingFlags.Instance));
            }

            return eventHandler;
        }

        /// <summary>
        /// Runs the attached command's Execute function.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The event args, these are dicarded.</param>
        private void OnEventRaised(object sender, EventArgs e)
        {
            // The values are read at the time the event is raised, so rebinding the command after
            // hooking takes effect. A null command makes the event do nothing, and the parameter
            // may be null.
            ICommand command = (ICommand)(sender as DependencyObject).GetValue(CommandBehavior.TheCommandToRunProperty);

            //Pass paramete for a method
            object commandParameter = (sender as DependencyObject).GetValue(CommandBehavior.TheCommandParameterProperty);

            if (command != null)
            {
                command.Execute(commandParameter);
            }
        }

        /// <summary>
        /// The second-slot counterpart of OnEventRaised, using the "2" command and parameter.
        /// </summary>
        private void OnEvent2Raised(object sender, EventArgs e)
        {
            ICommand command = (ICommand)(sender as DependencyObject).GetValue(CommandBehavior.TheCommandToRun2Property);

            //Pass paramete for a method
            object commandParameter = (sender as DependencyObject).GetValue(CommandBehavior.TheCommandParameter2Property);

            if (command != null)
            {
                command.Execute(commandParameter);
            }
        }
    }
}
