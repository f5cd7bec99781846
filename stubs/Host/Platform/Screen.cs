// Stands in for the Android renderers' drawing: walks the visual tree of what Android would show
// (top modal page, else MainPage; a TabbedPage's and NavigationPage's current page) and turns the
// visible elements into text lines, one item a line. The items also serve as the targets of the
// user's commands.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;
using Xamarin.Forms;

namespace BrasaBex.Droid.Platform
{
    public enum ItemKind
    {
        Tabs,
        Title,
        Label,
        Button,
        Entry,
        Picker,
        Switch,
        Row,
        Group,
        Html,
        Link,
        Toolbar,
        Media,
        Busy,
        Dialog
    }

    public class ScreenItem
    {
        public ItemKind Kind { get; set; }

        public string Text { get; set; }

        public string Line { get; set; }

        public int Depth { get; set; }

        public Element Element { get; set; }

        public Span Span { get; set; }

        public string Url { get; set; }

        public ListView List { get; set; }

        public Cell Cell { get; set; }

        public int Group { get; set; } = -1;

        public int Index { get; set; } = -1;

        /// <summary>
        /// Position of the item in the walk, to tell which of two items comes first.
        /// </summary>
        public int Order { get; set; }
    }

    public class Screen
    {
        private static readonly Regex LinkPattern = new Regex(
            "<a\\s[^>]*?href\\s*=\\s*[\"']([^\"']*)[\"'][^>]*>(.*?)</a>",
            RegexOptions.IgnoreCase | RegexOptions.Singleline);

        private static readonly ConditionalWeakTable<ListView, Dictionary<object, Cell>> RealisedCells =
            new ConditionalWeakTable<ListView, Dictionary<object, Cell>>();

        private readonly List<ScreenItem> items = new List<ScreenItem>();
        private readonly List<ScreenItem> hidden = new List<ScreenItem>();

        private Screen()
        {
        }

        public IReadOnlyList<ScreenItem> Items => items;

        /// <summary>
        /// The pages on screen, outermost first: the top modal page (or MainPage), then the current
        /// page of each container in it.
        /// </summary>
        public static IReadOnlyList<Page> VisiblePages(Application application)
        {
            var pages = new List<Page>();
            var main = application?.MainPage;
            if (main == null)
            {
                return pages;
            }

            var modals = main.Navigation.ModalStack;
            Page page = modals.Count > 0 ? modals[modals.Count - 1] : main;
            while (page != null && !pages.Contains(page))
            {
                pages.Add(page);
                page = (page as IPageContainer<Page>)?.CurrentPage;
            }

            return pages;
        }

        public static Screen Read(Application application, Dialogs dialogs)
        {
            var screen = new Screen();
            var pages = VisiblePages(application);
            foreach (var page in pages)
            {
                if (page is TabbedPage tabbed)
                {
                    screen.AddTabs(tabbed);
                }
            }

            var leaf = pages.LastOrDefault();
            if (leaf != null)
            {
                screen.AddPage(leaf);
            }

            var dialog = dialogs?.Top;
            if (dialog != null)
            {
                screen.Add(ItemKind.Dialog, dialog.Title, dialog.ToString(), 0, null);
            }

            return screen;
        }

        public override string ToString()
        {
            var text = new StringBuilder();
            foreach (var item in items.Where(i => i.Line != null))
            {
                text.Append(new string(' ', 2 * item.Depth)).AppendLine(item.Line);
            }

            return text.ToString();
        }

        public static string TabTitle(Page tab)
        {
            if (!string.IsNullOrWhiteSpace(tab.Title))
            {
                return tab.Title;
            }

            return (tab.IconImageSource as FileImageSource)?.File ?? tab.GetType().Name;
        }

        public static string Normalize(string text)
        {
            return Regex.Replace(text ?? string.Empty, "\\s+", " ").Trim();
        }

        private void AddTabs(TabbedPage tabbed)
        {
            // As BottomNavTabbedPageRenderer: one badge, on the tab titled as the concierge desk,
            // shown while a tab root that has a badge makes it visible.
            var badge = tabbed.Children.OfType<NavigationPage>().Select(tab => tab.RootPage)
                .Any(root => GetProperty<bool>(root, "HasNotificationBadge") && GetProperty<bool>(root, "IsNotificationBadgeVisible"));
            var titles = tabbed.Children.Select(tab =>
            {
                var title = TabTitle(tab);
                if (badge && tab.Title == BrasaBex.Common.Strings.ConciergeDesk_Title)
                {
                    title += " (•)";
                }

                return tab == tabbed.CurrentPage ? "[" + title + "]" : title;
            });
            Add(ItemKind.Tabs, null, "tabs: " + string.Join(" | ", titles), 0, tabbed);
        }

        private void AddPage(Page page)
        {
            var title = page.Title;
            var subtitle = GetProperty<string>(page, "Subtitle");
            var line = "title: " + (string.IsNullOrWhiteSpace(title) ? "(none)" : Normalize(title));
            if (!string.IsNullOrWhiteSpace(subtitle))
            {
                line += " — " + Normalize(subtitle);
            }

            if (page.IsBusy)
            {
                line += " (busy)";
            }

            Add(ItemKind.Title, title, line, 0, page);

            foreach (var toolbarItem in page.ToolbarItems)
            {
                var text = string.IsNullOrWhiteSpace(toolbarItem.Text) ? (toolbarItem.IconImageSource as FileImageSource)?.File : toolbarItem.Text;
                Add(ItemKind.Toolbar, text, "toolbar: " + text + (toolbarItem.IsEnabled ? string.Empty : " (disabled)"), 0, toolbarItem);
            }

            Walk(page, 0);
        }

        private void Walk(Element element, int depth)
        {
            if (element is VisualElement visual && (!visual.IsVisible || IsSlidOut(visual)))
            {
                return;
            }

            if (element is Page page && depth > 0)
            {
                return;
            }

            switch (element)
            {
                case ListView list:
                    WalkList(list, depth);
                    return;
                case Button button:
                    Add(ItemKind.Button, button.Text, "button: " + Normalize(button.Text) + Disabled(button), depth, button);
                    return;
                case ImageButton imageButton:
                    var file = (imageButton.Source as FileImageSource)?.File ?? imageButton.AutomationId;
                    Add(ItemKind.Button, file, "button: (image " + file + ")" + Disabled(imageButton), depth, imageButton);
                    return;
                case Entry entry:
                    Add(ItemKind.Entry, entry.Placeholder, "entry: " + FieldName(entry.Placeholder) + " = \"" + entry.Text + "\"" + ReadOnly(entry), depth, entry);
                    return;
                case Picker picker:
                    var selected = picker.SelectedIndex >= 0 && picker.SelectedIndex < picker.Items.Count ? picker.Items[picker.SelectedIndex] : null;
                    Add(ItemKind.Picker, picker.Title, "picker: " + FieldName(picker.Title) + " = " + (selected ?? "(none)")
                        + " {" + string.Join(", ", picker.Items) + "}" + Disabled(picker), depth, picker);
                    return;
                case Switch toggle:
                    Add(ItemKind.Switch, null, "switch: " + (toggle.IsToggled ? "on" : "off") + Disabled(toggle), depth, toggle);
                    return;
                case ActivityIndicator indicator:
                    if (indicator.IsRunning)
                    {
                        Add(ItemKind.Busy, null, "busy", depth, indicator);
                    }

                    return;
                case WebView webView:
                    if (webView.Source is HtmlWebViewSource htmlSource)
                    {
                        AddHtml(htmlSource.Html, depth, webView);
                    }
                    else if (webView.Source is UrlWebViewSource urlSource)
                    {
                        Add(ItemKind.Html, urlSource.Url, "web: " + urlSource.Url, depth, webView);
                    }

                    return;
            }

            var html = GetProperty<string>(element, "HtmlText");
            if (html != null)
            {
                AddHtml(html, depth, element);
                return;
            }

            if (element is Label label)
            {
                AddLabel(label, depth);
                return;
            }

            if (element.GetType().Name == "MediaElement")
            {
                var source = element.GetType().GetProperty("Source")?.GetValue(element);
                var state = element.GetType().GetProperty("CurrentState")?.GetValue(element);
                Add(ItemKind.Media, null, "video: " + source + " (" + state + ")", depth, element);
                return;
            }

            if (element is MediaManager.Forms.VideoView videoView)
            {
                Add(ItemKind.Media, null, "video: " + videoView.Source + " (" + videoView.State + ")", depth, videoView);
                return;
            }

            var stateProperty = element.GetType().GetProperty("State");
            if (stateProperty?.PropertyType == typeof(bool))
            {
                Add(ItemKind.Switch, null, "radio: " + ((bool)stateProperty.GetValue(element) ? "on" : "off"), depth, element);
                return;
            }

            if (element is Image image && image.GestureRecognizers.OfType<TapGestureRecognizer>().Any())
            {
                var file = (image.Source as FileImageSource)?.File ?? image.AutomationId;
                Add(ItemKind.Button, file, "button: (image " + file + ")", depth, image);
                return;
            }

            foreach (var child in ((IElementController)element).LogicalChildren.ToList())
            {
                Walk(child, depth);
            }
        }

        private void AddLabel(Label label, int depth)
        {
            var spans = label.FormattedText?.Spans;
            var text = spans != null && spans.Count > 0 ? string.Concat(spans.Select(s => s.Text)) : label.Text;
            if (string.IsNullOrWhiteSpace(text))
            {
                return;
            }

            var line = "label: " + Normalize(text);
            if (label.GestureRecognizers.OfType<TapGestureRecognizer>().Any())
            {
                line += " [tap]";
            }

            var item = Add(ItemKind.Label, text, line, depth, label);
            if (spans == null)
            {
                return;
            }

            foreach (var span in spans.Where(s => s.GestureRecognizers.OfType<TapGestureRecognizer>().Any()))
            {
                item.Line += " [tap: " + Normalize(span.Text) + "]";
                hidden.Add(new ScreenItem { Kind = ItemKind.Label, Text = span.Text, Element = label, Span = span, Order = item.Order });
            }
        }

        private void AddHtml(string html, int depth, Element element)
        {
            if (string.IsNullOrWhiteSpace(html))
            {
                return;
            }

            var text = HtmlToText(html);
            if (!string.IsNullOrWhiteSpace(text))
            {
                foreach (var line in text.Split('\n').Where(l => l.Length > 0))
                {
                    Add(ItemKind.Html, line, "html: " + line, depth, element);
                }
            }

            foreach (Match match in LinkPattern.Matches(html))
            {
                var url = WebUtility.HtmlDecode(match.Groups[1].Value);
                var linkText = Normalize(WebUtility.HtmlDecode(Regex.Replace(match.Groups[2].Value, "<[^>]+>", string.Empty)));
                var item = Add(ItemKind.Link, linkText, "link: " + linkText + " -> " + url, depth, element);
                item.Url = url;
            }
        }

        public static string HtmlToText(string html)
        {
            var text = Regex.Replace(html, "<(script|style)[^>]*>.*?</\\1>", string.Empty, RegexOptions.IgnoreCase | RegexOptions.Singleline);
            text = Regex.Replace(text, "<br\\s*/?>|</(p|div|h[1-6]|li|tr)>", "\n", RegexOptions.IgnoreCase);
            text = Regex.Replace(text, "<li[^>]*>", "• ", RegexOptions.IgnoreCase);
            text = Regex.Replace(text, "<[^>]+>", string.Empty);
            text = WebUtility.HtmlDecode(text);
            return string.Join("\n", text.Split('\n').Select(Normalize).Where(l => l.Length > 0));
        }

        private void WalkList(ListView list, int depth)
        {
            if (list.HeaderElement != null)
            {
                Walk(list.HeaderElement, depth);
            }

            // Every row is realised and read here, unlike the Android ListView renderer, whose
            // adapter builds cells only for the rows that fit on screen, so a long list here
            // creates a cell for each of its items.
            var templated = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
            var previous = RealisedCells.GetOrCreateValue(list);
            var current = new Dictionary<object, Cell>(ReferenceEqualityComparer.Instance);
            if (list.IsGroupingEnabled)
            {
                for (var g = 0; g < templated.Count; g++)
                {
                    var group = templated.GetGroup(g);
                    var header = group.HeaderContent;
                    AddSummary(ItemKind.Group, "group", header, depth, () => WalkCell(header, depth + 1));
                    for (var i = 0; i < group.Count; i++)
                    {
                        AddRow(list, Realise(group, i, previous, current), g, i, depth);
                    }
                }
            }
            else
            {
                for (var i = 0; i < templated.Count; i++)
                {
                    AddRow(list, Realise(templated, i, previous, current), -1, i, depth);
                }
            }

            RealisedCells.AddOrUpdate(list, current);

            if (list.FooterElement != null)
            {
                Walk(list.FooterElement, depth);
            }
        }

        /// <summary>
        /// The row's cell: the one already shown for the same item, as the platform list keeps it
        /// while the item stays in the list, else a new one from the list's template.
        /// </summary>
        private static Cell Realise(ITemplatedItemsList<Cell> templated, int index, Dictionary<object, Cell> previous, Dictionary<object, Cell> current)
        {
            var item = templated.ListProxy[index];
            if (item == null)
            {
                return templated[index];
            }

            if (!previous.TryGetValue(item, out var cell))
            {
                cell = templated[index];
            }

            current[item] = cell;
            return cell;
        }

        private void AddRow(ListView list, Cell cell, int group, int index, int depth)
        {
            var row = AddSummary(ItemKind.Row, "row", cell, depth, () => WalkCell(cell, depth + 1));
            row.List = list;
            row.Cell = cell;
            row.Group = group;
            row.Index = index;
        }

        /// <summary>
        /// One line for a list row or group header with its texts; its parts get lines of their
        /// own only when some can be acted on (buttons, fields, links).
        /// </summary>
        private ScreenItem AddSummary(ItemKind kind, string name, Element element, int depth, Action walk)
        {
            var summary = Add(kind, null, name + ":", depth, element);
            var before = items.Count;
            walk();
            var parts = items.Skip(before).ToList();
            var texts = parts.Where(i => i.Kind == ItemKind.Label || i.Kind == ItemKind.Html || i.Kind == ItemKind.Button)
                .Select(i => Normalize(i.Text)).Where(t => t.Length > 0).ToList();
            summary.Text = string.Join(" ", texts);
            summary.Line = name + ": " + (texts.Count == 0 ? "(empty)" : string.Join(" | ", texts));
            if (parts.All(i => i.Kind == ItemKind.Label || i.Kind == ItemKind.Html))
            {
                foreach (var part in parts)
                {
                    part.Line = null;
                }
            }

            return summary;
        }

        private void WalkCell(Cell cell, int depth)
        {
            if (cell is ViewCell viewCell && viewCell.View != null)
            {
                Walk(viewCell.View, depth);
            }
        }

        private ScreenItem Add(ItemKind kind, string text, string line, int depth, Element element)
        {
            var item = new ScreenItem
            {
                Kind = kind,
                Text = text,
                Line = line,
                Depth = depth,
                Element = element,
                Order = items.Count
            };
            items.Add(item);
            return item;
        }

        /// <summary>
        /// Items that are command targets without a line of their own (tappable spans).
        /// </summary>
        public IReadOnlyList<ScreenItem> HiddenItems => hidden;

        /// <summary>
        /// Moved by its translation by at least its own size: out of its place, out of view.
        /// </summary>
        private static bool IsSlidOut(VisualElement element)
        {
            // Android keeps drawing a translated element, only shifted; here one moved by at least
            // its requested height or width is left out with all its children as if hidden, and
            // one without a size request (HeightRequest and WidthRequest default to -1) never
            // counts as slid out.
            return (element.HeightRequest > 0 && Math.Abs(element.TranslationY) >= element.HeightRequest)
                || (element.WidthRequest > 0 && Math.Abs(element.TranslationX) >= element.WidthRequest);
        }

        private static string FieldName(string name) => string.IsNullOrWhiteSpace(name) ? "(unnamed)" : "<" + Normalize(name) + ">";

        private static string Disabled(VisualElement element) => element.IsEnabled ? string.Empty : " (disabled)";

        private static string ReadOnly(InputView input) => input.IsReadOnly || !input.IsEnabled ? " (read-only)" : string.Empty;

        public static T GetProperty<T>(object target, string name)
        {
            var property = target?.GetType().GetProperty(name, BindingFlags.Public | BindingFlags.Instance);
            if (property == null || !typeof(T).IsAssignableFrom(property.PropertyType))
            {
                return default;
            }

            return (T)property.GetValue(target);
        }
    }
}
