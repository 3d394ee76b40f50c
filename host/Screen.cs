/*
 * Shows the app's pages as indented text and carries out the user's actions on them.
 * Application.PageChanged bumps a shared change counter, and Settle waits until that counter and
 * the busy flags of MvvmCross, the UI thread and the dialogs' loading overlay stay quiet. Render
 * and every action run on the UI thread through UiThread.Invoke. Each action takes the visible
 * elements from All, picks a target by text, StyleId or type name, and raises its event, returning
 * false when nothing matches.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Calendar = ActivityManager.UI.CustomControls.Calendar;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using ActivityManager.UI.CustomControls;
using Xamarin.Forms;

namespace ActivityManager.Host
{
    /// <summary>The phone's screen as text, and the user's actions on it.</summary>
    public static class Screen
    {
        static int _changes;

        static Screen()
        {
            Application.PageChanged += (s, e) => Interlocked.Increment(ref _changes);
        }

        /// <summary>Waits until the screen has stopped changing (the app's async work has settled and its loading overlay is down).</summary>
        public static async Task Settle(int quietMilliseconds = 400, int maxMilliseconds = 20000)
        {
            // Polls every quietMilliseconds and returns once two polls in a row see the same
            // change count with nothing busy; last starts at -1 so the first poll never counts as
            // quiet. With the defaults that is at most 50 polls, after which it returns without
            // error even if the app is still busy.
            var waited = 0;
            var last = -1;
            while (waited < maxMilliseconds)
            {
                var now = Volatile.Read(ref _changes);
                if (now == last && !MvvmCross.Base.MvxBusy.IsBusy && !UiThread.IsBusy && !((Acr.UserDialogs.ConsoleUserDialogs)Acr.UserDialogs.UserDialogs.Instance).IsLoading)
                    return;
                last = now;
                await Task.Delay(quietMilliseconds);
                waited += quietMilliseconds;
            }
        }

        public static Page CurrentPage
        {
            get
            {
                var page = Application.Current?.MainPage;
                // Gives the open menu, else the detail, and the shell itself when the chosen page
                // is null. A main page that is not a shell is returned as is.
                return page is MasterDetailPage md ? (md.IsPresented ? md.Master : md.Detail) ?? md : page;
            }
        }

        public static string Render() => UiThread.Invoke(RenderCore);

        static string RenderCore()
        {
            var page = Application.Current?.MainPage;
            var text = new StringBuilder();
            if (page == null)
                return "(no page)";
            // A shell prints its own type name, then the menu under the heading Menu only while it
            // is open, then the detail.
            if (page is MasterDetailPage md)
            {
                text.AppendLine($"== {md.GetType().Name} ==");
                if (md.IsPresented && md.Master != null)
                    RenderPage(md.Master, text, "Menu");
                if (md.Detail != null)
                    RenderPage(md.Detail, text, null);
            }
            else
                RenderPage(page, text, null);
            return text.ToString();
        }

        static void RenderPage(Page page, StringBuilder text, string title)
        {
            text.AppendLine($"== {title ?? page.GetType().Name} ==");
            foreach (var line in Lines(page, "  "))
                text.AppendLine(line);
        }

        /// <summary>
        /// Walks the logical tree depth-first. A hidden VisualElement hides its whole subtree, and
        /// each recognised control yields one line and stops the walk below it. Any other element
        /// passes its indent unchanged to its children, so the output stays flat under the page
        /// heading.
        /// </summary>
        static IEnumerable<string> Lines(Element element, string indent)
        {
            if (element is VisualElement visual && !visual.IsVisible)
                yield break;
            switch (element)
            {
                case Button button:
                    // A button without text shows its icon name, else its StyleId, else a space.
                    // The space gives "[ ]", the form that Tap's "[ ] TEXT" action targets.
                    yield return $"{indent}[{(string.IsNullOrEmpty(button.Text) ? (button as FontAwesomeButton)?.FontAIcon.ToString() ?? button.StyleId ?? " " : button.Text)}]";
                    yield break;
                // This case comes before Label so that a label whose text is exactly its icon's
                // glyph (the enum value taken as a character) prints as the icon's name in
                // parentheses. A label with other text falls to the Label case.
                case FontAwesomeLabel icon when icon.Icon != ActivityManager.Core.Models.FontAwesomeIcon.None && icon.Text == ((char)(int)icon.Icon).ToString():
                    yield return $"{indent}({icon.Icon})";
                    yield break;
                case Label label when !string.IsNullOrEmpty(label.Text ?? label.FormattedText?.ToString()):
                    yield return indent + (label.Text ?? label.FormattedText.ToString());
                    yield break;
                case Entry entry:
                    // A filled password entry shows one asterisk per character. The caption is the
                    // placeholder, else the StyleId, else "entry".
                    yield return $"{indent}{entry.Placeholder ?? entry.StyleId ?? "entry"}: [{(entry.IsPassword && !string.IsNullOrEmpty(entry.Text) ? new string('*', entry.Text.Length) : entry.Text)}]";
                    yield break;
                case Editor editor:
                    yield return $"{indent}{editor.Placeholder ?? editor.StyleId}: [{editor.Text}]";
                    yield break;
                case Picker picker:
                    // The selected item goes in angle brackets, empty when the index is out of
                    // range, followed by every item for pick to choose from.
                    yield return $"{indent}{picker.Title ?? picker.StyleId}: <{(picker.SelectedIndex >= 0 && picker.SelectedIndex < picker.DisplayedItems.Count ? picker.DisplayedItems[picker.SelectedIndex] : "")}> ({string.Join(" | ", picker.DisplayedItems)})";
                    yield break;
                case Switch toggle:
                    yield return $"{indent}{toggle.StyleId ?? "switch"}: {(toggle.IsToggled ? "on" : "off")}";
                    yield break;
                case Calendar calendar:
                    yield return $"{indent}calendar: [{calendar.SelectedDate:yyyy-MM-dd}]";
                    yield break;
                case TimePicker time:
                    // The colon is escaped because custom TimeSpan formats require it; nine hours
                    // five minutes prints as 09:05.
                    yield return $"{indent}time: [{time.Time:hh\\:mm}]";
                    yield break;
                case WebView web:
                    yield return $"{indent}(web page: {web.Source})";
                    yield break;
                // Each cell is rendered flat, its non-empty trimmed lines joined with " | ". A
                // cell with no text falls back to the ItemsSource item at the same index, so cells
                // and items are taken to line up.
                case ListView list:
                    var index = 0;
                    foreach (var cell in list.Cells)
                    {
                        var cellText = string.Join(" | ", Lines(cell, "").Select(l => l.Trim()).Where(l => l.Length > 0));
                        yield return $"{indent}- {(cellText.Length > 0 ? cellText : list.ItemsSource.Cast<object>().ElementAt(index)?.ToString())}";
                        index++;
                    }
                    yield break;
                case TextCell textCell:
                    yield return indent + textCell.Text;
                    yield break;
            }
            foreach (var child in element.LogicalChildren)
                foreach (var line in Lines(child, indent))
                    yield return line;
        }

        /// <summary>
        /// A pre-order walk of every element that is not hidden. Unlike Lines, it goes on below
        /// recognised controls, so actions can reach what those controls contain.
        /// </summary>
        static IEnumerable<Element> Visible(Element root)
        {
            if (root is VisualElement visual && !visual.IsVisible)
                yield break;
            yield return root;
            foreach (var child in root.LogicalChildren)
                foreach (var element in Visible(child))
                    yield return element;
        }

        /// <summary>
        /// Open menu elements come first, so the FirstOrDefault lookups in the actions prefer the
        /// menu over the detail behind it.
        /// </summary>
        static IEnumerable<Element> All => Application.Current?.MainPage is MasterDetailPage md
            ? (md.IsPresented && md.Master != null ? Visible(md.Master) : Enumerable.Empty<Element>()).Concat(md.Detail == null ? Enumerable.Empty<Element>() : Visible(md.Detail))
            : Visible(Application.Current.MainPage);

        static bool Named(Element element, string name) =>
            string.Equals(element.StyleId, name, StringComparison.OrdinalIgnoreCase) || string.Equals(element.GetType().Name, name, StringComparison.OrdinalIgnoreCase);

        /// <summary>Taps a button, a list item or a tappable element by its text (or name).</summary>
        public static bool Tap(string text) => UiThread.Invoke(() => TapCore(text));

        /// <summary>
        /// Tries in order: a button by text, name or icon name; the "[ ] TEXT" row button; a list
        /// row with a line equal to the text; a tappable view or label with that name or text; the
        /// nearest tappable ancestor of such a label; and last, a row whose line contains the text.
        /// Exact rows are tried before partial ones, so they win.
        /// </summary>
        static bool TapCore(string text)
        {
            var elements = All.ToList();
            var button = elements.OfType<Button>().FirstOrDefault(b => string.Equals(b.Text, text, StringComparison.OrdinalIgnoreCase) || Named(b, text)
                || (b as FontAwesomeButton)?.FontAIcon.ToString() == text);
            if (button != null)
            {
                button.SendClicked();
                return true;
            }
            // "[ ] TEXT": the blank button in the list row that shows TEXT
            if (text.StartsWith("[ ] "))
            {
                // Finds the first row of any list whose rendered lines contain the text after "[ ]
                // ", ignoring case; "[ ] Call back" looks for "Call back".
                var row = elements.OfType<ListView>().SelectMany(l => l.Cells).FirstOrDefault(c => Lines(c, "").Any(l => l.Contains(text.Substring(4), StringComparison.OrdinalIgnoreCase)));
                // the topmost blank button that does something (later children lie on top)
                var blank = row == null ? null : Visible(row).OfType<Button>().LastOrDefault(b => string.IsNullOrEmpty(b.Text) && b.Command != null)
                    ?? Visible(row).OfType<Button>().FirstOrDefault(b => string.IsNullOrEmpty(b.Text));
                blank?.SendClicked();
                return blank != null;
            }
            if (TapRow(elements, l => string.Equals(l.Trim(), text, StringComparison.OrdinalIgnoreCase)))
                return true;
            var target = elements.OfType<View>().FirstOrDefault(v => v.GestureRecognizers.OfType<TapGestureRecognizer>().Any()
                && (Named(v, text) || v is Label l && string.Equals(l.Text, text, StringComparison.OrdinalIgnoreCase)
                    || v is FontAwesomeLabel fa && string.Equals(fa.Icon.ToString(), text, StringComparison.OrdinalIgnoreCase)));
            // Ancestors starts at the label itself, so a tappable label with this text would
            // already have matched above. This step finds the nearest tappable container around
            // the label.
            if (target == null)
                target = elements.OfType<Label>().Where(l => string.Equals(l.Text, text, StringComparison.OrdinalIgnoreCase))
                    .Select(l => Ancestors(l).OfType<View>().FirstOrDefault(v => v.GestureRecognizers.OfType<TapGestureRecognizer>().Any())).FirstOrDefault(v => v != null);
            if (target == null)
                return TapRow(elements, l => l.Contains(text, StringComparison.OrdinalIgnoreCase));
            // Enumerates a copy, so a handler that adds or removes recognisers does not break the
            // loop. Every tap recogniser on the view fires.
            foreach (var recognizer in target.GestureRecognizers.OfType<TapGestureRecognizer>().ToList())
                recognizer.SendTapped(target);
            return true;
        }

        /// <summary>Taps the first list row with a line that matches.</summary>
        static bool TapRow(List<Element> elements, Func<string, bool> matches)
        {
            // Lists are searched in tree order and rows by index; the first row with a matching
            // line is tapped by its index.
            foreach (var list in elements.OfType<ListView>())
                for (int i = 0; i < list.Cells.Count; i++)
                    if (Lines(list.Cells[i], "").Any(matches))
                    {
                        list.SendItemTapped(i);
                        return true;
                    }
            return false;
        }

        static IEnumerable<Element> Ancestors(Element element)
        {
            for (var e = element; e != null; e = e.Parent)
                yield return e;
        }

        /// <summary>Types into an entry or editor found by its placeholder (or name).</summary>
        public static bool Type(string field, string text) => UiThread.Invoke(() => TypeCore(field, text));

        /// <summary>
        /// Finds an entry or editor by placeholder or name. Failing that, it takes the first input
        /// after a label with exactly that text in tree order, so the caption must come before its
        /// field. Only an entry gets Completed sent after its text is set.
        /// </summary>
        static bool TypeCore(string field, string text)
        {
            var elements = All.ToList();
            var input = elements.OfType<InputView>().FirstOrDefault(i => string.Equals(i.Placeholder, field, StringComparison.OrdinalIgnoreCase) || Named(i, field));
            if (input == null)
            {
                // An entry whose caption is the label before it
                var label = elements.OfType<Label>().FirstOrDefault(l => string.Equals(l.Text, field, StringComparison.OrdinalIgnoreCase));
                input = label == null ? null : elements.Skip(elements.IndexOf(label) + 1).OfType<InputView>().FirstOrDefault();
            }
            if (input == null)
                return false;
            input.Text = text;
            (input as Entry)?.SendCompleted();
            return true;
        }

        /// <summary>Picks an item of a picker found by its title (or name).</summary>
        public static bool Pick(string field, string item) => UiThread.Invoke(() => PickCore(field, item));

        /// <summary>
        /// Looks for a picker, calendar, time picker or slider by name, then the first one after a
        /// label with that text, then a picker by title. A value that does not parse, or no target,
        /// gives false.
        /// </summary>
        static bool PickCore(string field, string item)
        {
            var elements = All.ToList();
            var label = elements.OfType<Label>().FirstOrDefault(l => string.Equals(l.Text, field, StringComparison.OrdinalIgnoreCase));
            var target = elements.FirstOrDefault(e => (e is Picker || e is Calendar || e is TimePicker || e is Slider) && Named(e, field))
                ?? (label == null ? null : elements.Skip(elements.IndexOf(label) + 1).FirstOrDefault(e => e is Picker || e is Calendar || e is TimePicker || e is Slider))
                ?? elements.OfType<Picker>().FirstOrDefault(p => string.Equals(p.Title, field, StringComparison.OrdinalIgnoreCase));
            switch (target)
            {
                case Picker picker:
                    var index = picker.DisplayedItems.ToList().FindIndex(i => string.Equals(i, item, StringComparison.OrdinalIgnoreCase));
                    if (index < 0)
                        return false;
                    picker.SelectedIndex = index;
                    return true;
                // The text is parsed with the invariant culture and taken as UTC, so a date
                // without a time becomes midnight with Kind Utc.
                case Calendar calendar when DateTime.TryParse(item, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out var date):
                    calendar.SelectedDate = date;
                    return true;
                case TimePicker time when TimeSpan.TryParse(item, CultureInfo.InvariantCulture, out var span):
                    time.Time = span;
                    return true;
                case Slider slider when double.TryParse(item, NumberStyles.Float, CultureInfo.InvariantCulture, out var value):
                    slider.Value = value;
                    return true;
            }
            return false;
        }

        /// <summary>The web page's script calls back into the app with the data (the user name on sign-in, the confirmation on sign-out).</summary>
        public static bool Web(string data) => UiThread.Invoke(() =>
        {
            var web = All.OfType<CustomWebView>().FirstOrDefault();
            web?.InvokeAction(data);
            return web != null;
        });

        /// <summary>The swipe from the screen's edge that opens or closes the menu of the shell.</summary>
        public static bool Menu() => UiThread.Invoke(() =>
        {
            if (!(Application.Current.MainPage is MasterDetailPage shell))
                return false;
            shell.IsPresented = !shell.IsPresented;
            return true;
        });

        public static bool Toggle(string field) => UiThread.Invoke(() => ToggleCore(field));

        static bool ToggleCore(string field)
        {
            // The switch is found by StyleId or type name only, not by a caption label; each call
            // flips it.
            var toggle = All.OfType<Switch>().FirstOrDefault(s => Named(s, field));
            if (toggle == null)
                return false;
            toggle.IsToggled = !toggle.IsToggled;
            return true;
        }
    }
}
