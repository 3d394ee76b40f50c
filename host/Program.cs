/*
 * Drives the app from the console in place of a phone. The optional --server and --store-version
 * arguments are applied first, then Setup starts the app and the first settled screen is printed.
 * Each input line is split into a verb and the rest, and passed to a Screen action or to the
 * dialogs' answer queue. When the action finds its target, the loop waits for Screen.Settle and
 * prints Screen.Render again. End of input, quit or exit ends the run with code 0.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using ActivityManager.Core.InternalServices.Helpers;
using Acr.UserDialogs;

namespace ActivityManager.Host
{
    /// <summary>
    /// Plays the phone: starts the app as the Android head would and shows the current page as text.
    /// One action a line: tap TEXT | type FIELD = TEXT | pick FIELD = ITEM | toggle NAME | web DATA | menu | answer TEXT | back | quit.
    /// </summary>
    public static class Program
    {
        public static async Task<int> Main(string[] args)
        {
            // Takes the argument after --server; if the flag is absent or nothing follows it, this
            // gives null and ClientsUrl keeps its value. Trailing slashes are trimmed so the path
            // joins with exactly one slash.
            var server = args.SkipWhile(a => a != "--server").Skip(1).FirstOrDefault();
            if (server != null)
                ApplicationSettings.ClientsUrl = server.TrimEnd('/') + "/api/v3/client/getall";

            DeviceService.StoreVersion = args.SkipWhile(a => a != "--store-version").Skip(1).FirstOrDefault();

            var setup = new Setup();
            setup.Initialize();
            await setup.StartAsync();
            await Screen.Settle();
            Console.WriteLine(Screen.Render());

            string line;
            while ((line = Console.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0)
                    continue;
                var space = line.IndexOf(' ');
                var verb = (space < 0 ? line : line.Substring(0, space)).ToLowerInvariant();
                var rest = space < 0 ? string.Empty : line.Substring(space + 1).Trim();
                // Only the first '=' splits, so "type Note = a=b" gives field "Note" and text
                // "a=b". Without any '=' there is one element, and type or pick report nothing
                // done.
                var pair = rest.Split(new[] { '=' }, 2).Select(p => p.Trim()).ToArray();
                bool done;
                switch (verb)
                {
                    case "quit":
                    case "exit":
                        return 0;
                    case "tap":
                        done = Screen.Tap(rest);
                        break;
                    case "type":
                        done = pair.Length == 2 && Screen.Type(pair[0], pair[1]);
                        break;
                    case "pick":
                        done = pair.Length == 2 && Screen.Pick(pair[0], pair[1]);
                        break;
                    case "menu":
                        done = Screen.Menu();
                        break;
                    case "web":
                        done = Screen.Web(rest);
                        break;
                    case "toggle":
                        done = Screen.Toggle(rest);
                        break;
                    case "answer":
                        ((ConsoleUserDialogs)UserDialogs.Instance).QueueAnswer(rest);
                        done = true;
                        break;
                    case "back":
                        done = Xamarin.Forms.UiThread.Invoke(setup.Presenter.GoBack);
                        break;
                    default:
                        Console.WriteLine("Actions: tap TEXT | type FIELD = TEXT | pick FIELD = ITEM | toggle NAME | web DATA | menu | answer TEXT | back | quit");
                        continue;
                }
                // A miss prints a note and skips the settle and the re-render, because the screen
                // did not change.
                if (!done)
                {
                    Console.WriteLine($"(nothing to {verb}: {rest})");
                    continue;
                }
                await Screen.Settle();
                Console.WriteLine(Screen.Render());
            }
            return 0;
        }
    }
}
