// Stand-in for the phone: typed touches on its screen (tap, type, pick, date, time, toggle, swipe, drag, the
// hardware back button, the side menu, answers to alerts, waiting) and the web view's browser.
using System;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Threading;
using Syncfusion.ListView.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Device
{
    public sealed partial class Phone
    {
        object tapTarget;
        int tapCount;

        // Runs one typed command on the main loop, lets the app settle and returns the screen.
        public string Do(string command)
        {
            command = (command ?? "").Trim();
            var words = command.Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
            var verb = words.Length > 0 ? words[0].ToLowerInvariant() : "";
            var rest = words.Length > 1 ? words[1].Trim() : "";
            lock (notes)
                notes.Clear();
            if (verb != "tap")
                tapTarget = null;
            try
            {
                switch (verb)
                {
                    case "":
                    case "screen":
                        break;
                    case "wait":
                        Thread.Sleep(TimeSpan.FromSeconds(double.Parse(rest, CultureInfo.InvariantCulture)));
                        break;
                    case "quit":
                        Dispose();
                        return "";
                    default:
                        var error = loop.Invoke(() => Act(verb, rest));
                        if (error != null)
                            Note("[" + error + "]");
                        break;
                }
            }
            catch (Exception e)
            {
                Note("[error] " + Describe(e));
            }
            Settle();
            return Screen();
        }

        // Runs on the loop; returns what went wrong for the user, or null.
        string Act(string verb, string rest)
        {
            var model = ScreenReader.Read(app, Enumerable.Empty<string>());
            var parts = rest.Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
            ScreenItem item = null;
            if (parts.Length > 0 && int.TryParse(parts[0], out var number))
                item = model.Get(number);
            var argument = parts.Length > 1 ? parts[1] : "";
            switch (verb)
            {
                case "back":
                    return Back();
                case "menu":
                    var main = app?.MainPage;
                    var masterDetail = main == null ? null
                        : ScreenReader.Chain(main.Navigation.ModalStack.LastOrDefault() ?? main).OfType<MasterDetailPage>().LastOrDefault();
                    if (masterDetail == null)
                        return "no side menu here";
                    masterDetail.IsPresented = true;
                    return null;
                case "ok":
                case "cancel":
                    return dialogs.AnswerOldest(verb == "ok") ? null : "no alert is open";
            }
            if (!new[] { "tap", "type", "pick", "date", "time", "toggle", "swipe", "drag", "scroll", "refresh" }.Contains(verb))
                return $"unknown command {verb} (tap N, type N text, pick N item, date N yyyy-MM-dd, time N HH:mm, toggle N, swipe N, drag N M, scroll N, refresh N, back, menu, ok, cancel, wait S, screen, quit)";
            if (item == null)
                return $"no element {(parts.Length > 0 ? parts[0] : "")} on the screen";
            switch (verb)
            {
                case "tap":
                    return Tap(item);
                case "type":
                    switch (item.Target)
                    {
                        case Entry entry:
                            entry.Text = argument;
                            entry.SendCompleted();
                            return null;
                        case Editor editor:
                            editor.Text = argument;
                            editor.SendCompleted();
                            return null;
                        case SearchBar search:
                            search.Text = argument;
                            search.OnSearchButtonPressed();
                            return null;
                    }
                    return $"{item.Number} takes no text";
                case "pick":
                    if (!(item.Target is Picker picker))
                        return $"{item.Number} is not a picker";
                    var index = picker.Items.IndexOf(argument);
                    if (index < 0)
                        index = picker.Items.ToList().FindIndex(i => i != null && i.Contains(argument));
                    if (index < 0)
                        return $"{item.Number} has no item {argument}";
                    picker.SelectedIndex = index;
                    return null;
                case "date":
                    if (!(item.Target is DatePicker datePicker))
                        return $"{item.Number} is not a date picker";
                    datePicker.Date = DateTime.ParseExact(argument, "yyyy-MM-dd", CultureInfo.InvariantCulture);
                    return null;
                case "time":
                    if (!(item.Target is TimePicker timePicker))
                        return $"{item.Number} is not a time picker";
                    timePicker.Time = DateTime.ParseExact(argument, new[] { "HH:mm", "HH:mm:ss" }, CultureInfo.InvariantCulture, DateTimeStyles.None).TimeOfDay;
                    return null;
                case "toggle":
                    return Toggle(item);
                case "swipe":
                    if (!(item.Target is View host && host.Parent?.Parent is SfListView swiped))
                        return $"{item.Number} is not a list item";
                    return swiped.SwipeItem(host.BindingContext) == null ? $"{item.Number} cannot be swiped" : null;
                case "scroll":
                    if (item.List == null)
                        return $"{item.Number} is not a list row";
                    ((IListViewController)item.List).SendCellAppearing((Cell)item.Target);
                    return null;
                case "refresh":
                    if (item.List == null || !item.List.IsPullToRefreshEnabled)
                        return $"{item.Number} is not a row of a list that refreshes";
                    ((IListViewController)item.List).SendRefreshing();
                    return null;
                case "drag":
                    var target = int.TryParse(argument, out var to) ? model.Get(to) : null;
                    if (!(item.Target is View dragged && dragged.Parent?.Parent is SfListView list && dragged.Parent is Layout<View> items))
                        return $"{item.Number} is not a list item";
                    if (!(target?.Target is View place && place.Parent == items))
                        return $"{argument} is not an item of the same list";
                    return list.DragItem(dragged.BindingContext, items.Children.IndexOf(place)) ? null : $"{item.Number} cannot be dragged";
            }
            return null;
        }

        string Tap(ScreenItem item)
        {
            switch (item.Target)
            {
                case ToolbarItem toolbarItem:
                    if (!toolbarItem.IsEnabled)
                        return $"{item.Number} is disabled";
                    ((IMenuItemController)toolbarItem).Activate();
                    return null;
                case Cell cell when item.List != null:
                    if (!item.List.IsEnabled || !cell.IsEnabled)
                        return $"{item.Number} is disabled";
                    item.List.NotifyRowTapped(item.Row, cell);
                    return null;
                case Button button:
                    if (!button.IsEnabled)
                        return $"{item.Number} is disabled";
                    button.SendClicked();
                    return null;
                case CheckBox _:
                case Switch _:
                    return Toggle(item);
                case View view when view.GestureRecognizers.OfType<TapGestureRecognizer>().Any():
                    if (!view.IsEnabled)
                        return $"{item.Number} is disabled";
                    // A gesture that needs several taps runs when the last of them comes.
                    tapCount = ReferenceEquals(tapTarget, view) ? tapCount + 1 : 1;
                    tapTarget = view;
                    var recognizers = view.GestureRecognizers.OfType<TapGestureRecognizer>().Where(r => r.NumberOfTapsRequired == tapCount).ToList();
                    if (tapCount >= view.GestureRecognizers.OfType<TapGestureRecognizer>().Max(r => r.NumberOfTapsRequired))
                        tapTarget = null;
                    foreach (var recognizer in recognizers)
                        recognizer.SendTapped(view);
                    return null;
            }
            return $"{item.Number} cannot be tapped";
        }

        string Toggle(ScreenItem item)
        {
            switch (item.Target)
            {
                case Switch toggle when toggle.IsEnabled:
                    toggle.IsToggled = !toggle.IsToggled;
                    return null;
                case CheckBox check when check.IsEnabled:
                    check.IsChecked = !check.IsChecked;
                    return null;
            }
            return $"{item.Number} cannot be toggled";
        }

        // The hardware back button, as the platform handles it: an open side menu closes; else the top modal page
        // (or the main page) is asked first; a modal page it leaves alone is popped; on the first page the app goes
        // to the background.
        string Back()
        {
            var main = app?.MainPage;
            if (main == null)
                return "nothing to go back from";
            var modal = main.Navigation.ModalStack.LastOrDefault();
            var presented = ScreenReader.Chain(modal ?? main).OfType<MasterDetailPage>().LastOrDefault(md => md.IsPresented);
            if (presented != null && !presented.Master.SendBackButtonPressed())
            {
                presented.IsPresented = false;
                return null;
            }
            if (modal != null)
            {
                if (!modal.SendBackButtonPressed())
                    main.Navigation.PopModalAsync();
                return null;
            }
            return main.SendBackButtonPressed() ? null : "back on the first page: the app went to the background";
        }

        // The web view's browser: loads the source through the network and reports it navigated.
        void Browse(WebView web)
        {
            void Load()
            {
                if (!(web.Source is UrlWebViewSource source) || string.IsNullOrEmpty(source.Url))
                    return;
                var url = source.Url;
                web.SendNavigating(new WebNavigatingEventArgs(WebNavigationEvent.NewPage, source, url));
                var thisLoop = loop;
                System.Threading.Tasks.Task.Run(async () =>
                {
                    WebNavigationResult result;
                    try
                    {
                        using (var client = new HttpClient())
                        using (var response = await client.GetAsync(url))
                            result = response.IsSuccessStatusCode ? WebNavigationResult.Success : WebNavigationResult.Failure;
                    }
                    catch (Exception)
                    {
                        result = WebNavigationResult.Failure;
                    }
                    thisLoop.Post(() => web.SendNavigated(new WebNavigatedEventArgs(WebNavigationEvent.NewPage, source, url, result)));
                });
            }
            if (web.GetValue(BrowsedProperty) != null)
                return;
            web.SetValue(BrowsedProperty, true);
            web.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == WebView.SourceProperty.PropertyName)
                    Load();
            };
            Load();
        }

        static readonly BindableProperty BrowsedProperty =
            BindableProperty.CreateAttached("Browsed", typeof(object), typeof(Phone), null);
    }
}
