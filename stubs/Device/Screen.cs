// Stand-in for the phone: its screen as text. The top page's title and toolbar items, then each visible element in
// visual-tree order, numbered (labels, entries, buttons, tappable elements, pickers, date/time pickers, switches and
// check boxes, list items through their templates, chart series and lines, busy indicators, web views), then the dialogs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Syncfusion.ListView.XForms;
using Syncfusion.SfBusyIndicator.XForms;
using Syncfusion.SfChart.XForms;
using Xamarin.Forms;

namespace Device
{
    // One numbered thing on the screen and what a touch on it reaches.
    sealed class ScreenItem
    {
        public int Number;
        public string Line;
        public object Target;          // the element (or toolbar item) that a command acts on
        public ListView List;          // for a ListView row: its list and cell
        public Cell Cell;
        public int Row;
        public ICommandKey Key;        // for tappable elements: what their tap runs
    }

    // What a tap gesture runs: elements whose taps run the same command with the same parameter do the same.
    sealed class ICommandKey
    {
        public System.Windows.Input.ICommand Command;
        public object Parameter;
        public bool Same(ICommandKey other) =>
            other != null && Command != null && ReferenceEquals(Command, other.Command) && Equals(Parameter, other.Parameter);
    }

    sealed class ScreenModel
    {
        public Page Page;
        public string Text;
        public List<ScreenItem> Items = new List<ScreenItem>();

        public ScreenItem Get(int number) => Items.FirstOrDefault(i => i.Number == number);
    }

    static class ScreenReader
    {
        // The page on show: the top modal page, else the main page; inside it the presented master or the detail,
        // a navigation page's current page, a tabbed or carousel page's current page.
        public static Page TopPage(Application app)
        {
            var main = app?.MainPage;
            if (main == null)
                return null;
            var page = main.Navigation.ModalStack.LastOrDefault() ?? main;
            return Chain(page).Last();
        }

        public static List<Page> Chain(Page root)
        {
            var chain = new List<Page>();
            for (var p = root; p != null;)
            {
                chain.Add(p);
                p = p is MasterDetailPage md ? (md.IsPresented ? md.Master : md.Detail)
                    : p is NavigationPage np ? np.CurrentPage
                    : p is TabbedPage tp ? tp.CurrentPage
                    : p is CarouselPage cp ? cp.CurrentPage
                    : null;
            }
            return chain;
        }

        public static ScreenModel Read(Application app, IEnumerable<string> dialogLines)
        {
            var model = new ScreenModel();
            var text = new StringBuilder();
            var main = app?.MainPage;
            if (main == null)
            {
                text.AppendLine("(nothing on the screen yet)");
            }
            else
            {
                var chain = Chain(main.Navigation.ModalStack.LastOrDefault() ?? main);
                var page = chain.Last();
                model.Page = page;
                text.AppendLine(TitleLine(chain));
                var walker = new Walker(model);
                foreach (var item in chain.SelectMany(p => p.ToolbarItems))
                    walker.Add($"[toolbar] {item.Text}{(item.IsEnabled ? "" : " (disabled)")}", item);
                walker.Walk(page, false);
                walker.DropRepeatedTaps();
                foreach (var item in model.Items)
                    text.AppendLine(item.Number + " " + item.Line);
            }
            foreach (var line in dialogLines)
                text.AppendLine(line);
            model.Text = text.ToString();
            return model;
        }

        // "≡" when a side menu can be opened, "<" when back goes to a page below, the title, the page's class.
        static string TitleLine(List<Page> chain)
        {
            var page = chain.Last();
            var marks = "";
            var masterDetail = chain.OfType<MasterDetailPage>().LastOrDefault();
            if (masterDetail != null && !masterDetail.IsPresented)
                marks += "≡ ";
            if (masterDetail != null && masterDetail.IsPresented)
                marks += "(menu) ";
            var navigation = chain.OfType<NavigationPage>().LastOrDefault();
            if (navigation != null && navigation.Navigation.NavigationStack.Count > 1 && (masterDetail == null || !masterDetail.IsPresented))
                marks += "< ";
            return $"== {marks}{page.Title} [{page.GetType().Name}] ==".Replace("  ", " ");
        }

        sealed class Walker
        {
            readonly ScreenModel model;
            public Walker(ScreenModel model) { this.model = model; }

            public ScreenItem Add(string line, object target)
            {
                var item = new ScreenItem { Number = model.Items.Count + 1, Line = line, Target = target };
                model.Items.Add(item);
                return item;
            }

            // textTaken: an enclosing tappable element or list item already shows the labels.
            public void Walk(Element element, bool textTaken)
            {
                if (element is VisualElement visual && !visual.IsVisible)
                    return;
                switch (element)
                {
                    case ListView list:
                        WalkList(list);
                        return;
                    case SfChart chart:
                        WalkChart(chart);
                        return;
                    case SfBusyIndicator busy:
                        if (busy.IsBusy)
                            Add("[busy] " + busy.Title, busy);
                        return;
                    case WebView web:
                        Add("[web] " + WebSource(web), web);
                        return;
                }
                if (element is View view && view.GestureRecognizers.OfType<TapGestureRecognizer>().Any())
                {
                    var tap = view.GestureRecognizers.OfType<TapGestureRecognizer>().First();
                    var kind = view.Parent?.Parent is SfListView ? "[item]" : tap.NumberOfTapsRequired > 1 ? $"[tap x{tap.NumberOfTapsRequired}]" : "[tap]";
                    var texts = Texts(view);
                    var line = texts.Count > 0 ? string.Join(" | ", texts) : Describe(view);
                    var item = Add(kind + " " + line, view);
                    item.Key = new ICommandKey { Command = tap.Command, Parameter = tap.CommandParameter };
                    textTaken = true;
                }
                else
                {
                    var line = Own(element, textTaken);
                    if (line != null)
                        Add(line, element);
                }
                foreach (var child in Children(element))
                    Walk(child, textTaken);
            }

            // The element's own line, or null when it shows nothing to read or touch.
            static string Own(Element element, bool textTaken)
            {
                switch (element)
                {
                    case Label label:
                        var text = LabelText(label);
                        return textTaken || string.IsNullOrWhiteSpace(text) ? null : text;
                    case Entry entry:
                        return $"[entry] {entry.Placeholder}: {Shown(entry.Text, entry.IsPassword)}";
                    case Editor editor:
                        return $"[editor] {editor.Placeholder}: {Flat(editor.Text)}";
                    case SearchBar search:
                        return $"[search] {search.Placeholder}: {search.Text}";
                    case Button button:
                        return $"[button] {button.Text}{(button.IsEnabled ? "" : " (disabled)")}";
                    case Picker picker:
                        var selected = picker.SelectedIndex >= 0 && picker.SelectedIndex < picker.Items.Count ? picker.Items[picker.SelectedIndex] : "";
                        return $"[picker] {picker.Title}: {selected} (items: {string.Join(" | ", picker.Items)})";
                    case DatePicker date:
                        return "[date] " + date.Date.ToString(Pattern(date.Format, "yyyy-MM-dd"), CultureInfo.InvariantCulture);
                    case TimePicker time:
                        return "[time] " + DateTime.Today.Add(time.Time).ToString(Pattern(time.Format, "HH:mm"), CultureInfo.InvariantCulture);
                    case Switch toggle:
                        return "[switch] " + (toggle.IsToggled ? "on" : "off");
                    case CheckBox check:
                        return check.IsChecked ? "[x]" : "[ ]";
                    default:
                        return null;
                }
            }

            void WalkList(ListView list)
            {
                var cells = list.TemplatedItems;
                for (var row = 0; row < cells.Count; row++)
                {
                    var cell = cells[row];
                    if (cell is ViewCell hidden && hidden.View != null && !hidden.View.IsVisible)
                        continue;
                    var texts = new List<string>();
                    if (cell is ViewCell viewCell && viewCell.View != null)
                        texts = Texts(viewCell.View);
                    else if (cell is TextCell textCell)
                        texts = new[] { textCell.Text, textCell.Detail }.Where(t => !string.IsNullOrEmpty(t)).ToList();
                    var item = Add("[row] " + string.Join(" | ", texts), cell);
                    item.List = list;
                    item.Cell = cell;
                    item.Row = row;
                    if (cell is ViewCell withView && withView.View != null)
                        foreach (var child in Children(withView.View))
                            Walk(child, true);
                }
            }

            void WalkChart(SfChart chart)
            {
                if (!string.IsNullOrEmpty(chart.Title?.Text))
                    Add("[chart] " + chart.Title.Text, chart);
                foreach (var series in chart.Series.Where(s => s.IsVisible))
                {
                    var points = series.ItemsSource?.Cast<object>().ToList() ?? new List<object>();
                    var line = $"[series] {series.Label ?? series.GetType().Name}: {points.Count} points";
                    if (points.Count > 0)
                    {
                        var last = points.Last();
                        var x = last is ChartDataPoint p ? p.XValue : Read(last, series.XBindingPath);
                        var y = last is ChartDataPoint q ? q.YValue : Read(last, series.YBindingPath);
                        line += $", last {Format(x)} = {Format(y)}";
                    }
                    Add(line, series);
                }
                // A horizontal line is drawn where its value lies within the value axis.
                var axis = chart.SecondaryAxis as NumericalAxis;
                foreach (var annotation in chart.ChartAnnotations.OfType<HorizontalLineAnnotation>())
                    if (axis == null || !(annotation.Y1 < axis.Minimum || annotation.Y1 > axis.Maximum))
                        Add("[line] " + Format(annotation.Y1), annotation);
            }

            // Where taps on elements without text run the same command as a tap on an element with text (a box or
            // an image behind a label), only the one with text stays; else the first.
            public void DropRepeatedTaps()
            {
                var keep = new List<ScreenItem>();
                foreach (var item in model.Items)
                {
                    if (item.Key?.Command != null)
                    {
                        var same = model.Items.Where(o => o.Key != null && item.Key.Same(o.Key)).ToList();
                        var best = same.FirstOrDefault(o => o.Target is View v && Texts(v).Count > 0)
                            ?? same.FirstOrDefault(o => !(o.Target is BoxView)) ?? same.First();
                        if (best != item)
                            continue;
                    }
                    keep.Add(item);
                }
                model.Items.Clear();
                foreach (var item in keep)
                {
                    item.Number = model.Items.Count + 1;
                    model.Items.Add(item);
                }
            }
        }

        // The visible labels inside a view that are not inside a further tappable element.
        static List<string> Texts(View view)
        {
            var texts = new List<string>();
            void Collect(Element e, bool top)
            {
                if (e is VisualElement v && !v.IsVisible)
                    return;
                if (!top && e is View inner && inner.GestureRecognizers.OfType<TapGestureRecognizer>().Any())
                    return;
                if (e is Label label && !string.IsNullOrWhiteSpace(LabelText(label)))
                    texts.Add(LabelText(label));
                foreach (var child in Children(e))
                    Collect(child, false);
            }
            Collect(view, true);
            return texts;
        }

        public static IEnumerable<Element> Children(Element element) =>
            element is ListView || element is SfChart ? Enumerable.Empty<Element>() : ((IElementController)element).LogicalChildren.ToList();

        static string Describe(View view)
        {
            switch (view)
            {
                case Image image:
                    return "image " + Source(image.Source);
                case BoxView _:
                    return "box";
                default:
                    var source = view.GetType().GetProperty("Source")?.GetValue(view) as ImageSource;
                    return source != null ? "image " + Source(source) : view.GetType().Name;
            }
        }

        static string Source(ImageSource source) =>
            source is FileImageSource file ? file.File : source is UriImageSource uri ? uri.Uri?.ToString() : source?.GetType().Name ?? "";

        public static string WebSource(WebView web) =>
            web.Source is UrlWebViewSource url ? url.Url : web.Source is HtmlWebViewSource html ? "(html) " + Flat(html.Html) : "";

        static string LabelText(Label label) =>
            Flat(label.FormattedText != null ? string.Concat(label.FormattedText.Spans.Select(s => s.Text)) : label.Text);

        // The picker's own format, or the plain one where it keeps the culture's standard one.
        static string Pattern(string format, string plain) =>
            string.IsNullOrEmpty(format) || format.Length == 1 ? plain : format;

        static string Flat(string text) => (text ?? "").Replace("\r", "").Replace("\n", " ").Trim();

        static string Shown(string text, bool password) => password ? new string('•', (text ?? "").Length) : text;

        static object Read(object item, string path)
        {
            if (item == null || string.IsNullOrEmpty(path))
                return item;
            foreach (var name in path.Split('.'))
            {
                if (item == null)
                    return null;
                item = item.GetType().GetProperty(name)?.GetValue(item);
            }
            return item;
        }

        static string Format(object value) =>
            value is DateTime time ? time.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture)
            : value is IFormattable formattable ? formattable.ToString(null, CultureInfo.InvariantCulture)
            : value?.ToString() ?? "";
    }
}
