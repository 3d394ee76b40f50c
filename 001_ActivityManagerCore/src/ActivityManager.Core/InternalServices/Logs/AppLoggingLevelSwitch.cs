/*
 * Lazily creates one shared Serilog level switch that starts at Information, so every holder sees
 * the same minimum level when it changes.
 */
using Serilog.Core;
using Serilog.Events;

namespace ActivityManager.Core.InternalServices.Logs
{
    public class AppLoggingLevelSwitch : LoggingLevelSwitch
    {
        static AppLoggingLevelSwitch _switch = null;

        public static AppLoggingLevelSwitch GetCurrentSwitch()
        {
            // The first call creates the instance, and later calls return that same object.
            if (_switch == null)
                _switch = new AppLoggingLevelSwitch();
            return _switch;
        }

        public AppLoggingLevelSwitch() : base(LogEventLevel.Information)
        {

        }
    }
}
