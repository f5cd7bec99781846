// Stands in for the user's touches and keys as the Android renderers pass them to Xamarin.Forms:
// button clicks, tap gestures, list row taps, typing into entries, picker choices, switches, tab
// selection, the back key, links in HTML text and dialog buttons. Each method runs on the UI
// thread and returns null when done, or what stopped it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;

namespace BrasaBex.Droid.Platform
{
    public class UserInput
    {
        private readonly Application application;
        private readonly Dialogs dialogs;

        public UserInput(Application application, Dialogs dialogs)
        {
            this.application = application;
            this.dialogs = dialogs;
        }

        /// <summary>
        /// Taps a view whose renderer handles taps itself; true when it did.
        /// </summary>
        public Func<Element, bool> RendererTap { get; set; }

        /// <summary>
        /// Back handled nowhere in the app: Android leaves the app (it goes to the background).
        /// </summary>
        public event Action LeftApp;

        private Screen Read() => Screen.Read(application, dialogs);

        public string Tap(string text)
        {
            if (dialogs.Top != null)
            {
                return "a dialog is open: answer it first";
            }

            var screen = Read();
            var target = FindText(screen, text);
            if (target == null)
            {
                return "nothing on screen reads \"" + text + "\"";
            }

            switch (target.Element)
            {
                case Button button:
                    if (!button.IsEnabled)
                    {
                        return "\"" + text + "\" is disabled";
                    }

                    ((IButtonController)button).SendPressed();
                    ((IButtonController)button).SendReleased();
                    ((IButtonController)button).SendClicked();
                    return null;
                case ImageButton imageButton:
                    if (!imageButton.IsEnabled)
                    {
                        return "\"" + text + "\" is disabled";
                    }

                    ((IButtonController)imageButton).SendPressed();
                    ((IButtonController)imageButton).SendReleased();
                    ((IButtonController)imageButton).SendClicked();
                    return null;
                case ToolbarItem toolbarItem:
                    ((IMenuItemController)toolbarItem).Activate();
                    return null;
            }

            if (target.Span != null)
            {
                foreach (var recognizer in target.Span.GestureRecognizers.OfType<TapGestureRecognizer>().ToList())
                {
                    recognizer.SendTapped((View)target.Element);
                }

                return null;
            }

            if (target.Kind == ItemKind.Row)
            {
                // The touch goes to the row's text under the finger; views in the row that handle
                // taps take it before the list does.
                var parts = screen.Items.Where(i => i.Order > target.Order && IsInside(i.Element, target.Cell)
                    && (i.Kind == ItemKind.Label || i.Kind == ItemKind.Button || i.Kind == ItemKind.Html)).ToList();
                var part = Find(parts, text, i => i.Text) ?? parts.FirstOrDefault();
                if (part == null)
                {
                    return TapRow(target.List, target.Cell, target.Group, target.Index);
                }

                target = part;
                if (target.Element is Button rowButton)
                {
                    ((IButtonController)rowButton).SendClicked();
                    return null;
                }
            }

            // A label or text inside something tappable: the tap reaches the nearest view with a
            // tap gesture, or the list row it sits in.
            for (var element = target.Element; element != null && !(element is Page); element = element.Parent)
            {
                if (element is View view && view.GestureRecognizers.OfType<TapGestureRecognizer>().Any())
                {
                    if (!view.IsEnabled)
                    {
                        return "\"" + text + "\" is disabled";
                    }

                    // Here and for spans and radio buttons, one tap fires every tap gesture
                    // recognizer whatever its NumberOfTapsRequired. On Android, Xamarin.Forms
                    // fires on a single tap only the recognizers that need one tap.
                    foreach (var recognizer in view.GestureRecognizers.OfType<TapGestureRecognizer>().ToList())
                    {
                        recognizer.SendTapped(view);
                    }

                    return null;
                }

                if (element is Button button)
                {
                    ((IButtonController)button).SendClicked();
                    return null;
                }

                if (RendererTap?.Invoke(element) == true)
                {
                    return null;
                }

                if (element is Cell cell && cell.Parent is ListView list)
                {
                    var row = screen.Items.FirstOrDefault(i => i.Kind == ItemKind.Row && i.Cell == cell);
                    if (row != null)
                    {
                        return TapRow(list, cell, row.Group, row.Index);
                    }
                }
            }

            return "\"" + text + "\" cannot be tapped";
        }

        /// <summary>
        /// The element on screen showing the text (a row's, its text's), or null.
        /// </summary>
        public Element FindElement(string text)
        {
            var target = FindText(Read(), text);
            return target?.Kind == ItemKind.Row ? target.Cell : target?.Element;
        }

        /// <summary>
        /// Of the texts that match, a button's goes first: a title above it may read the same.
        /// </summary>
        private static ScreenItem FindText(Screen screen, string text)
        {
            var targets = screen.Items.Concat(screen.HiddenItems)
                .Where(i => i.Kind == ItemKind.Button || i.Kind == ItemKind.Label || i.Kind == ItemKind.Row
                    || i.Kind == ItemKind.Toolbar || i.Kind == ItemKind.Html)
                .OrderBy(i => i.Kind == ItemKind.Button || i.Kind == ItemKind.Toolbar ? 0 : 1)
                .ThenBy(i => i.Order)
                .ToList();
            return Find(targets, text, i => i.Text);
        }

        public string Type(string arguments)
        {
            if (dialogs.Top != null)
            {
                return "a dialog is open: answer it first";
            }

            var screen = Read();
            var (target, value) = FindField(screen, arguments, ItemKind.Entry);
            if (target == null)
            {
                return "no entry named as in \"" + arguments + "\"";
            }

            var input = (Entry)target.Element;
            if (input.IsReadOnly || !input.IsEnabled)
            {
                return "the entry is read-only";
            }

            if (input.MaxLength >= 0 && value.Length > input.MaxLength)
            {
                value = value.Substring(0, input.MaxLength);
            }

            SetFocus(input, true);
            ((IElementController)input).SetValueFromRenderer(InputView.TextProperty, value);
            // Here Completed is raised after every Type, with the whole text set in one step. On
            // Android, the Entry renderer raises Completed only when the keyboard's action key is
            // pressed, and typing changes the text one character at a time.
            input.SendCompleted();
            SetFocus(input, false);
            return null;
        }

        public string Pick(string arguments)
        {
            if (dialogs.Top != null)
            {
                return "a dialog is open: answer it first";
            }

            var screen = Read();
            var (target, value) = FindField(screen, arguments, ItemKind.Picker);
            if (!(target?.Element is Picker picker))
            {
                return "no picker named as in \"" + arguments + "\"";
            }

            if (!picker.IsEnabled)
            {
                return "the picker is disabled";
            }

            var index = IndexOf(picker.Items, value);
            if (index < 0)
            {
                return "the picker has no \"" + value + "\"";
            }

            SetFocus(picker, true);
            ((IElementController)picker).SetValueFromRenderer(Picker.SelectedIndexProperty, index);
            SetFocus(picker, false);
            return null;
        }

        public string Toggle(string field)
        {
            if (dialogs.Top != null)
            {
                return "a dialog is open: answer it first";
            }

            var screen = Read();
            var (target, _) = FindField(screen, field, ItemKind.Switch, wholeName: true);
            if (target == null)
            {
                return "no switch named as in \"" + field + "\"";
            }

            switch (target.Element)
            {
                case Switch toggle:
                    if (!toggle.IsEnabled)
                    {
                        return "the switch is disabled";
                    }

                    ((IElementController)toggle).SetValueFromRenderer(Switch.IsToggledProperty, !toggle.IsToggled);
                    return null;
                default:
                    // A radio button: its tap flips it.
                    var view = (View)target.Element;
                    foreach (var recognizer in view.GestureRecognizers.OfType<TapGestureRecognizer>().ToList())
                    {
                        recognizer.SendTapped(view);
                    }

                    return null;
            }
        }

        /// <summary>
        /// A tab tapped in the bottom bar; tapping the selected one again is a reselection.
        /// </summary>
        public string SelectTab(string title, Action<TabbedPage> reselected)
        {
            if (dialogs.Top != null)
            {
                return "a dialog is open: answer it first";
            }

            var tabbed = Screen.VisiblePages(application).OfType<TabbedPage>().LastOrDefault();
            if (tabbed == null)
            {
                return "no tabs on screen";
            }

            var tab = Find(tabbed.Children.ToList(), title, Screen.TabTitle);
            if (tab == null)
            {
                return "no tab \"" + title + "\"";
            }

            if (tab == tabbed.CurrentPage)
            {
                reselected?.Invoke(tabbed);
            }
            else
            {
                tabbed.CurrentPage = tab;
            }

            return null;
        }

        /// <summary>
        /// Android's back key: it cancels an open dialog, else goes to the top page (the top modal
        /// page or MainPage) as the Forms activity does; unhandled, it leaves the app.
        /// </summary>
        public string Back()
        {
            if (dialogs.Cancel())
            {
                return null;
            }

            var root = Screen.VisiblePages(application).FirstOrDefault();
            if (root == null || !root.SendBackButtonPressed())
            {
                LeftApp?.Invoke();
            }

            return null;
        }

        public string Link(string url)
        {
            if (dialogs.Top != null)
            {
                return "a dialog is open: answer it first";
            }

            var links = Read().Items.Where(i => i.Kind == ItemKind.Link).ToList();
            var link = links.FirstOrDefault(l => string.Equals(l.Url, url.Trim(), StringComparison.OrdinalIgnoreCase));
            if (link == null)
            {
                return "no link \"" + url + "\" on screen";
            }

            var webView = link.Element as WebView ?? FindParent<WebView>(link.Element);
            if (webView != null)
            {
                // The web view asks its element before it navigates; the element may cancel.
                var arguments = new WebNavigatingEventArgs(WebNavigationEvent.NewPage, new UrlWebViewSource { Url = link.Url }, link.Url);
                ((IWebViewController)webView).SendNavigating(arguments);
                // Only Navigating is raised here. This stub never loads the page and never raises
                // Navigated, which Xamarin.Forms on Android raises once a navigation that was not
                // cancelled has loaded.
                if (!arguments.Cancel)
                {
                    DeviceOutput.Print("the web view opens " + link.Url);
                }

                return null;
            }

            var command = Screen.GetProperty<ICommand>(link.Element, "OpenInternalLinkCommand");
            if (command != null)
            {
                if (command.CanExecute(link.Url))
                {
                    command.Execute(link.Url);
                }

                return null;
            }

            // Links in HTML labels are opened by the system (the browser for web links).
            DeviceOutput.Print("opens " + link.Url);
            return null;
        }

        public string Answer(string button)
        {
            if (dialogs.Top == null)
            {
                return "no dialog is open";
            }

            return dialogs.Answer(button) ? null : "the dialog has no button \"" + button + "\"";
        }

        private string TapRow(ListView list, Cell cell, int group, int index)
        {
            if (!cell.IsEnabled || !list.IsEnabled)
            {
                return "the row is disabled";
            }

            if (group >= 0)
            {
                list.NotifyRowTapped(group, index, cell);
            }
            else
            {
                list.NotifyRowTapped(index, cell);
            }

            return null;
        }

        /// <summary>
        /// Finds the field of a kind named by the leading words of the arguments (its placeholder,
        /// title, or a label next to it); the remaining words are the value. "Quoted names" work
        /// too.
        /// </summary>
        private (ScreenItem target, string value) FindField(Screen screen, string arguments, ItemKind kind, bool wholeName = false)
        {
            arguments = arguments.Trim();
            var candidates = new List<(string name, string value)>();
            if (arguments.StartsWith("\"") && arguments.IndexOf('"', 1) > 0)
            {
                var end = arguments.IndexOf('"', 1);
                candidates.Add((arguments.Substring(1, end - 1), arguments.Substring(end + 1).Trim()));
            }
            else
            {
                var words = arguments.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                for (var count = words.Length; count >= 1; count--)
                {
                    if (wholeName && count != words.Length)
                    {
                        break;
                    }

                    candidates.Add((string.Join(" ", words.Take(count)), string.Join(" ", words.Skip(count))));
                }
            }

            var fields = screen.Items.Where(i => i.Kind == kind).ToList();
            foreach (var (name, value) in candidates)
            {
                var direct = fields.FirstOrDefault(f => Same(f.Text, name));
                if (direct != null)
                {
                    return (direct, value);
                }

                var labels = screen.Items.Where(i => i.Kind == ItemKind.Label || i.Kind == ItemKind.Html).ToList();
                var label = labels.FirstOrDefault(i => Same(i.Text, name));
                var near = label == null ? null : Near(label, fields);
                if (near != null)
                {
                    return (near, value);
                }
            }

            // Else a label that contains the whole arguments names the field (no value).
            var containing = screen.Items.FirstOrDefault(i => (i.Kind == ItemKind.Label || i.Kind == ItemKind.Html)
                && Screen.Normalize(i.Text).IndexOf(Screen.Normalize(arguments), StringComparison.OrdinalIgnoreCase) >= 0);
            var close = containing == null ? null : Near(containing, fields);
            if (close != null)
            {
                return (close, string.Empty);
            }

            return (null, null);
        }

        /// <summary>
        /// The field sharing the closest container with the label; of several there, the first
        /// after the label.
        /// </summary>
        private static ScreenItem Near(ScreenItem label, IList<ScreenItem> fields)
        {
            for (var container = label.Element?.Parent; container != null && !(container is Page); container = container.Parent)
            {
                var inside = fields.Where(f => IsInside(f.Element, container)).ToList();
                if (inside.Count > 0)
                {
                    return inside.FirstOrDefault(f => f.Order > label.Order) ?? inside.Last();
                }
            }

            return null;
        }

        private static bool IsInside(Element element, Element container)
        {
            for (var e = element; e != null; e = e.Parent)
            {
                if (e == container)
                {
                    return true;
                }
            }

            return false;
        }

        private static T FindParent<T>(Element element) where T : Element
        {
            for (var e = element?.Parent; e != null; e = e.Parent)
            {
                if (e is T found)
                {
                    return found;
                }
            }

            return null;
        }

        private static void SetFocus(VisualElement element, bool focused)
        {
            ((IVisualElementController)element).SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, focused);
        }

        private static bool Same(string a, string b)
        {
            return string.Equals(Screen.Normalize(a), Screen.Normalize(b), StringComparison.OrdinalIgnoreCase)
                && !string.IsNullOrWhiteSpace(a);
        }

        private static int IndexOf(IList<string> values, string value)
        {
            for (var i = 0; i < values.Count; i++)
            {
                if (Same(values[i], value))
                {
                    return i;
                }
            }

            for (var i = 0; i < values.Count; i++)
            {
                if (Screen.Normalize(values[i]).IndexOf(Screen.Normalize(value), StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// The first whose text equals the query, else the first whose text contains it.
        /// </summary>
        private static T Find<T>(IList<T> candidates, string query, Func<T, string> text) where T : class
        {
            var wanted = Screen.Normalize(query);
            if (wanted.Length == 0)
            {
                return null;
            }

            return candidates.FirstOrDefault(c => Same(text(c), wanted))
                ?? candidates.FirstOrDefault(c => Screen.Normalize(text(c)).IndexOf(wanted, StringComparison.OrdinalIgnoreCase) >= 0);
        }
    }
}
