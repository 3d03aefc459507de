// The start's plain stand-in for the phone's renderer and touch screen: prints the current page as
// text and carries out typed commands on it (see README).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Esri.ArcGISRuntime.Geometry;
using Esri.ArcGISRuntime.Mapping;
using Esri.ArcGISRuntime.Toolkit.Xamarin.Forms;
using Esri.ArcGISRuntime.Xamarin.Forms;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace BorePlannerLite.Host
{
    /// <summary>
    /// Numbers shown in a render are valid only until the next Render, which clears and rebuilds
    /// both lists. Find therefore resolves "#n" against the last render, and Session.Run renders
    /// again just before calling it.
    /// </summary>
    public sealed class Screen
    {
        /// <summary>
        /// This list runs parallel to shownAs: entry i is the element printed as #(i+1).
        /// </summary>
        readonly List<Element> numbered = new List<Element>();
        /// <summary>
        /// Each entry is the text the element was shown with, or null for elements such as editors
        /// and switches, which can be found only by number or AutomationId.
        /// </summary>
        readonly List<string> shownAs = new List<string>();
        /// <summary>
        /// Only the latest dialog of each kind is held. Answer clears it once it has given the
        /// result.
        /// </summary>
        AlertArguments alert;
        ActionSheetArguments sheet;
        PromptArguments prompt;

        public Screen()
        {
            // Pages raise these signals when they display an alert, action sheet or prompt.
            // Keeping the arguments lets Answer complete the task the page awaits.
            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (_, a) => alert = a);
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName, (_, a) => sheet = a);
            MessagingCenter.Subscribe<Page, PromptArguments>(this, Page.PromptSignalName, (_, a) => prompt = a);
        }

        /// The shown pages, from the window's (the top modal page, else the main page) down to the current one.
        public static List<Page> Chain()
        {
            var main = Application.Current?.MainPage;
            var chain = new List<Page>();
            // The walk starts at the top modal page, else the main page. It follows a
            // NavigationPage to its current page and a master-detail page to Master when
            // presented, else Detail; any other page ends the chain. For example, a master-detail
            // main page that is not presented, whose Detail is a NavigationPage showing X, gives
            // [master-detail, navigation page, X].
            for (var page = main?.Navigation.ModalStack.LastOrDefault() ?? main; page != null; page = page switch { NavigationPage n => n.CurrentPage, MasterDetailPage md => md.IsPresented ? md.Master : md.Detail, _ => null })
                chain.Add(page);
            return chain;
        }

        /// <summary>
        /// This is null when there is no application or main page.
        /// </summary>
        public static Page CurrentPage() => Chain().LastOrDefault();

        public string Render()
        {
            // Numbering restarts from #1 on every render.
            numbered.Clear();
            shownAs.Clear();
            var text = new StringBuilder();
            var page = CurrentPage();
            // TrimEnd drops the trailing space left when the page has no title.
            text.AppendLine($"=== {page?.GetType().Name} {page?.Title}".TrimEnd());
            if (page != null) Walk(page, text, 1);
            // Null buttons are left out, so an alert with no accept button lists only its cancel
            // text.
            if (alert != null) text.AppendLine($"[alert] {alert.Title}: {alert.Message} ({string.Join(" / ", new[] { alert.Accept, alert.Cancel }.Where(s => s != null))})");
            if (prompt != null) text.AppendLine($"[prompt] {prompt.Title}: {prompt.Message} (answer text, or {prompt.Cancel})");
            if (sheet != null) text.AppendLine($"[choose] {sheet.Title}: {string.Join(" / ", sheet.Buttons.Concat(new[] { sheet.Destruction, sheet.Cancel }).Where(s => s != null))}");
            return text.ToString();
        }

        /// <summary>
        /// The number is the count after adding, so the first element is #1, matching Find's n-1.
        /// </summary>
        string Number(Element element, string shown = null) { numbered.Add(element); shownAs.Add(shown); return "#" + numbered.Count; }

        void Walk(Element element, StringBuilder text, int depth)
        {
            // An invisible element is skipped together with its whole subtree, so nothing inside
            // it gets a number.
            if (element is VisualElement visual && !visual.IsVisible) return;
            string pad = new string(' ', depth * 2), line = Describe(element);
            if (line != null) text.Append(pad).AppendLine(line);
            // Lists print their items as rows instead of walking logical children, and a picker's
            // choices are already on its own line.
            if (element is ListView list) { Rows(list.ItemsSource, list.ItemTemplate, text, pad); return; }
            if (element is ItemsView items) { Rows(items.ItemsSource, items.ItemTemplate, text, pad); return; }
            if (element is Picker) return;
            foreach (var child in ((IElementController)element).LogicalChildren.ToList()) Walk(child, text, depth + 1);
        }

        void Rows(IEnumerable source, DataTemplate template, StringBuilder text, string pad)
        {
            int index = 0;
            // A null items source prints no rows.
            foreach (var item in source ?? new object[0])
            {
                string row = item?.ToString();
                if (template != null)
                {
                    var content = (template is DataTemplateSelector selector ? selector.SelectTemplate(item, null) : template).CreateContent();
                    var view = content is ViewCell cell ? cell.View : content as View;
                    // A TextCell row shows its text and detail. Any other template's view is
                    // walked at depth 0 into its own buffer, and the trimmed, non-empty lines are
                    // joined with " | ". These views are created anew on each render, so a control
                    // numbered inside a row is that new copy, bound to the same item.
                    if (content is TextCell textCell) { textCell.BindingContext = item; row = textCell.Text + " " + textCell.Detail; }
                    else if (view != null) { view.BindingContext = item; var sub = new StringBuilder(); Walk(view, sub, 0); row = string.Join(" | ", sub.ToString().Split('\n').Select(s => s.Trim()).Where(s => s.Length > 0)); }
                }
                // Rows count from 0, the same index the row command passes to Select.
                text.Append(pad).AppendLine($"  row {index++}: {row}");
            }
        }

        string Describe(Element element)
        {
            string id = string.IsNullOrEmpty(element.AutomationId) ? "" : $" ({element.AutomationId})";
            switch (element)
            {
                case Label label:
                    string text = label.FormattedText != null ? string.Concat(label.FormattedText.Spans.Select(s => s.Text)) : label.Text;
                    if (string.IsNullOrWhiteSpace(text)) return null;
                    // Only the first line is shown, cut at 100 characters: a 130-character line
                    // prints its first 100 followed by "...".
                    text = text.Trim().Split('\n')[0];
                    if (text.Length > 100) text = text.Substring(0, 100) + "...";
                    // A label with its own gestures is numbered as a whole. Otherwise, each span
                    // with gestures below gets its own number.
                    if (label.GestureRecognizers.Count > 0) return $"{Number(label, text)} [{text}]";
                    var links = label.FormattedText?.Spans.Where(span => span.GestureRecognizers.Count > 0).Select(span => $"{Number(span, span.Text.Trim())} [{span.Text.Trim()}]");
                    return links != null && links.Any() ? text + " " + string.Join(" ", links) : text;
                case Button button: return $"{Number(button, button.Text)} [{button.Text}]{id}" + (button.IsEnabled ? "" : " (disabled)");
                // The file name is shown only for a FileImageSource; any other source leaves it
                // empty.
                case ImageButton image: return $"{Number(image, (image.Source as FileImageSource)?.File)} [image {(image.Source as FileImageSource)?.File}]{id}";
                case Entry entry: return $"{Number(entry, entry.Placeholder)} {entry.Placeholder}: \"{entry.Text}\"{id}";
                case Editor editor: return $"{Number(editor)} {editor.Placeholder}: \"{editor.Text}\"{id}";
                case Picker picker:
                    var choices = picker.ItemsSource != null ? picker.ItemsSource.Cast<object>().Select(o => Display(picker, o)) : picker.Items;
                    // The selection is taken from SelectedItem through Display. Failing that,
                    // Items[SelectedIndex] is used when the index is in range; otherwise it is
                    // empty.
                    return $"{Number(picker)} {picker.Title}: <{(picker.SelectedItem != null ? Display(picker, picker.SelectedItem) : picker.SelectedIndex >= 0 && picker.Items.Count > picker.SelectedIndex ? picker.Items[picker.SelectedIndex] : "")}> of {string.Join(", ", choices)}{id}";
                case Switch sw: return $"{Number(sw)} switch {(sw.IsToggled ? "on" : "off")}{id}";
                case CheckBox box: return $"{Number(box)} check {(box.IsChecked ? "on" : "off")}{id}";
                case MapView map:
                    var viewpoint = map.GetCurrentViewpoint(ViewpointType.CenterAndScale);
                    var centre = viewpoint?.TargetGeometry as MapPoint;
                    // The centre, scale and rotation appear only when a centre-and-scale viewpoint
                    // exists. Each visible graphic with a Name attribute is then listed at its
                    // screen position, and a non-point geometry uses the centre of its extent.
                    return $"{Number(map)} <MapView>{id} {map.GraphicsOverlays.Sum(o => o.Graphics.Count)} graphics in {map.GraphicsOverlays.Count} overlays"
                        + (centre == null ? "" : FormattableString.Invariant($", centre {centre.X:F1},{centre.Y:F1} scale {viewpoint.TargetScale:F0} rotation {viewpoint.Rotation:F0}"))
                        + (centre == null ? "" : string.Concat(map.GraphicsOverlays.SelectMany(o => o.Graphics).Where(g => g.IsVisible && g.Geometry != null && g.Attributes.ContainsKey("Name"))
                            .Select(g => (g.Attributes["Name"], map.LocationToScreen(g.Geometry as MapPoint ?? g.Geometry.Extent.GetCenter())))
                            .Select(g => FormattableString.Invariant($"\n      {g.Item1} at {g.Item2.X:F0},{g.Item2.Y:F0}"))));
                case Compass compass: return $"{Number(compass)} <Compass>{id} heading {compass.Heading:F0}";
                case ListView _:
                case ItemsView _: return $"{Number(element)} list{id}";
                // This matches any view with gestures, or one whose type lies outside
                // Xamarin.Forms. A type with no namespace gives null == false, which is false, so
                // it does not match.
                case View view when view.GestureRecognizers.Count > 0 || view.GetType().Namespace?.StartsWith("Xamarin.Forms") == false:
                    return $"{Number(view)} <{view.GetType().Name}>{id}";
            }
            // Layouts and other containers print no line, but Walk still visits their children.
            return null;
        }

        static string Display(Picker picker, object item) =>
            picker.ItemDisplayBinding is Binding binding && item != null ? item.GetType().GetProperty(binding.Path)?.GetValue(item)?.ToString() : item?.ToString();

        public Element Find(string target)
        {
            // "#n" is used only when n is between 1 and the count. "#0" or a number past the end
            // falls through to the text lookup.
            if (target.StartsWith("#") && int.TryParse(target.Substring(1), out int n) && n >= 1 && n <= numbered.Count) return numbered[n - 1];
            int index = shownAs.IndexOf(target);
            // An AutomationId match wins. Otherwise the first element shown with exactly this text
            // is returned.
            return numbered.FirstOrDefault(e => e.AutomationId == target) ?? (index >= 0 ? numbered[index] : null);
        }

        public string Answer(string answer)
        {
            // Only one dialog is answered per call, checking alert, then sheet, then prompt. The
            // alert result is true when the answer equals Accept (or "OK" when there is none),
            // ignoring case. Each field is cleared before SetResult, so a new dialog raised in
            // response is not wiped.
            if (alert != null) { var a = alert; alert = null; a.SetResult(answer.Equals(a.Accept ?? "OK", StringComparison.OrdinalIgnoreCase)); return null; }
            if (sheet != null) { var s = sheet; sheet = null; s.SetResult(answer); return null; }
            // An answer equal to the Cancel text (case-sensitive) gives null, as cancelling does.
            if (prompt != null) { var p = prompt; prompt = null; p.SetResult(answer == p.Cancel ? null : answer); return null; }
            return "no alert is open";
        }

        public static void Tap(Element element)
        {
            // A disabled view takes no tap, as on a device.
            if (element is VisualElement visual && !visual.IsEnabled) return;
            switch (element)
            {
                case Button button: ((IButtonController)button).SendClicked(); return;
                case ImageButton image: ((IButtonController)image).SendClicked(); return;
                case CheckBox box: box.IsChecked = !box.IsChecked; return;
                case Switch sw: sw.IsToggled = !sw.IsToggled; return;
            }
            // A span's tap commands are executed directly; its Tapped event is not raised.
            if (element is Span span)
                foreach (var tap in span.GestureRecognizers.OfType<TapGestureRecognizer>()) tap.Command?.Execute(tap.CommandParameter);
            else
                foreach (var tap in ((View)element).GestureRecognizers.OfType<TapGestureRecognizer>().ToList()) tap.SendTapped((View)element);
        }

        /// Types as a phone's keyboard does: only into an enabled entry that is not read-only.
        public static string Type(Element element, string text)
        {
            // If the element is not an input view, the first input view below it is used. When
            // there is none, First throws.
            var view = element as InputView ?? Descendants(element).OfType<InputView>().First();
            // Both the input view and the element found must be enabled, so an entry inside a
            // disabled container also refuses text.
            if (view.IsReadOnly || !view.IsEnabled || element is VisualElement { IsEnabled: false }) return "read-only: nothing typed\n";
            // Focus is set before the text and cleared after it, so focus and unfocus handlers run
            // around the change as with a keyboard. Completed is not raised.
            view.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, true);
            view.Text = text;
            view.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, false);
            return "";
        }

        public static IEnumerable<Element> Descendants(Element element) =>
            ((IElementController)element).LogicalChildren.SelectMany(child => new[] { child }.Concat(Descendants(child)));

        public static string Pick(Element element, string choice)
        {
            var picker = (Picker)element;
            if (!picker.IsEnabled) return "disabled: nothing picked\n";
            var items = picker.ItemsSource != null ? picker.ItemsSource.Cast<object>().Select(o => Display(picker, o)).ToList() : picker.Items.ToList();
            int index = items.FindIndex(s => string.Equals(s, choice, StringComparison.OrdinalIgnoreCase));
            // A choice is matched by its shown text, ignoring case; failing that, it is read as an
            // index. For example, "2" matching no choice selects index 2, and a word matching
            // nothing throws FormatException.
            picker.SelectedIndex = index >= 0 ? index : int.Parse(choice);
            return "";
        }

        public static void Select(Element element, int row)
        {
            if (element is ListView list)
            {
                // Row numbers are 0-based, as Rows printed them. A row past the end throws.
                list.SelectedItem = list.ItemsSource.Cast<object>().ElementAt(row);
            }
            else if (element is SelectableItemsView items) items.SelectedItem = items.ItemsSource.Cast<object>().ElementAt(row);
        }

        /// <summary>
        /// This is static, so it is shared by every canvas and every session. It holds the touch
        /// ids whose press no handler took.
        /// </summary>
        static readonly HashSet<long> unhandled = new HashSet<long>();

        /// A touch on a gesture layout or canvas: "down 10,20", "move 30,20 60,40", "up 30,20".
        public static void Touch(Element element, string touch)
        {
            var words = touch.Split(' ');
            // After the action word, each "x,y" is parsed with invariant culture, and point i is
            // touch id i. For example, "move 30,20 60,40" moves touch 0 and touch 1.
            var points = words.Skip(1).Select(p => p.Split(',')).Select(p => new Point(double.Parse(p[0], CultureInfo.InvariantCulture), double.Parse(p[1], CultureInfo.InvariantCulture))).ToArray();
            if (element is MR.Gestures.AbsoluteLayout layout)
            {
                // Any action word other than down or move counts as up.
                if (words[0] == "down") layout.RaiseDown(points); else if (words[0] == "move") layout.RaiseMove(points); else layout.RaiseUp(points);
            }
            else
            {
                // Likewise, any word other than down or move is a release.
                var action = words[0] == "down" ? SKTouchAction.Pressed : words[0] == "move" ? SKTouchAction.Moved : SKTouchAction.Released;
                for (int id = 0; id < points.Length; id++)
                {
                    // As on a device, a touch whose press went unhandled gets no move or release.
                    if (action != SKTouchAction.Pressed && unhandled.Contains(id)) continue;
                    bool handled = ((SKCanvasView)element).RaiseTouch(id, action, new SKPoint((float)points[id].X, (float)points[id].Y));
                    // A new press resets the record for its id, so a later handled press lets that
                    // id's moves through again.
                    if (action == SKTouchAction.Pressed) { if (handled) unhandled.Remove(id); else unhandled.Add(id); }
                }
            }
        }

        public static void Back()
        {
            var main = Application.Current.MainPage;
            // A modal page is popped before any navigation stack. The pop is not awaited, so the
            // page changes when Settle pumps the loop.
            if (main.Navigation.ModalStack.Count > 0) { main.Navigation.PopModalAsync(); return; }
            // The deepest navigation page with more than one page is popped. With none, back does
            // nothing.
            Chain().OfType<NavigationPage>().LastOrDefault(nav => nav.StackDepth > 1)?.PopAsync();
        }
    }
}
