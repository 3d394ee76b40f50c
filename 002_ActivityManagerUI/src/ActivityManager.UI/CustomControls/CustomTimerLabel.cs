/*
 * Counts down to a deadline kept as a UTC end time and writes the time left into the label once a
 * second. Setting TimerInit or TimerReset to true calls Start, which moves the end time and starts
 * a tick loop only if none is running. Tick keeps that loop going while time remains. At the end
 * it clears the text and pushes TimerCompleted out to its bound source.
 */
using System;
using Xamarin.Forms;

namespace ActivityManager.UI.CustomControls
{
    /// <summary>The autosave countdown: started by TimerInit, restarted by TimerReset; at zero it sets TimerCompleted.</summary>
    public class CustomTimerLabel : Label
    {
        /// <summary>
        /// OneWayToSource: the control only writes this flag, so the bound view model learns that
        /// the countdown is done, and a value set on the source is never read back.
        /// </summary>
        public static readonly BindableProperty TimerCompletedProperty =
            BindableProperty.Create(nameof(TimerCompleted), typeof(bool), typeof(CustomTimerLabel), false, BindingMode.OneWayToSource);

        public static readonly BindableProperty TimerInitProperty =
            BindableProperty.Create(nameof(TimerInit), typeof(bool), typeof(CustomTimerLabel), false, BindingMode.TwoWay,
                propertyChanged: (bindable, oldValue, newValue) => { if ((bool)newValue) ((CustomTimerLabel)bindable).Start(); });

        public static readonly BindableProperty TimerResetProperty =
            BindableProperty.Create(nameof(TimerReset), typeof(bool), typeof(CustomTimerLabel), false, BindingMode.TwoWay,
                propertyChanged: (bindable, oldValue, newValue) => { if ((bool)newValue) ((CustomTimerLabel)bindable).Start(); });

        private DateTime _end;
        private bool _running;

        public int CountDownMinutes { get; set; }
        public int CountDownSeconds { get; set; }

        public bool TimerCompleted { get => (bool)GetValue(TimerCompletedProperty); set => SetValue(TimerCompletedProperty, value); }
        public bool TimerInit { get => (bool)GetValue(TimerInitProperty); set => SetValue(TimerInitProperty, value); }
        public bool TimerReset { get => (bool)GetValue(TimerResetProperty); set => SetValue(TimerResetProperty, value); }

        private void Start()
        {
            // Recomputed on every Start, so a reset while the loop runs only moves the deadline;
            // for example, 2 minutes and 30 seconds put the end 150 seconds from now.
            _end = DateTime.UtcNow.Add(new TimeSpan(0, CountDownMinutes, CountDownSeconds));
            TimerCompleted = false;
            // Clearing the flag lets the next true count as a change; its handler ignores false,
            // so this does not call Start again.
            TimerReset = false;
            // A second loop would make the label tick twice a second, so a loop that is already
            // running just picks up the new _end.
            if (_running)
                return;
            _running = true;
            Device.StartTimer(TimeSpan.FromSeconds(1), Tick);
        }

        private bool Tick()
        {
            var left = _end - DateTime.UtcNow;
            if (left > TimeSpan.Zero)
            {
                // With 89 seconds left this shows 1:29; only the minutes and seconds parts of the
                // span are written.
                Text = left.ToString(@"m\:ss");
                // Returning true keeps Device.StartTimer calling Tick; returning false at zero
                // ends the loop, and setting _running to false lets the next Start begin a new
                // one.
                return true;
            }
            Text = string.Empty;
            _running = false;
            TimerCompleted = true;
            return false;
        }
    }
}
