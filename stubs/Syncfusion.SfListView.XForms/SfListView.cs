// Stand-in for Syncfusion's SfListView (Syncfusion packages are not served here), written from the app's callers
// HomeMenuPage.xaml(.cs), MsgCategorySubscriptionPage.xaml(.cs) and AddMenuItemPageViewModel. A plain
// Xamarin.Forms ContentView: its Content is a StackLayout with one item view per shown item, made from ItemTemplate
// with the item as BindingContext, remade when ItemsSource, its collection or the DataSource filter changes.
// A tap on an item view selects the item, raises ItemTapped and runs TapCommand. SwipeItem and DragItem do what a
// swipe and a drag of an item do on a phone, for a host that has no touch screen.
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;

namespace Syncfusion.ListView.XForms
{
    public enum SelectionMode
    {
        None,
        Single,
        Multiple
    }

    public enum AutoFitMode
    {
        None,
        Height
    }

    [Flags]
    public enum DragStartMode
    {
        None = 0,
        OnHold = 1,
        OnDragIndicator = 2
    }

    public enum DragAction
    {
        Start,
        Drop
    }

    public class ItemTappedEventArgs : EventArgs
    {
        public object ItemData { get; set; }
    }

    public class ItemDraggingEventArgs : EventArgs
    {
        public DragAction Action { get; set; }

        public object ItemData { get; set; }

        public int OldIndex { get; set; }

        public int NewIndex { get; set; }
    }

    public class AutoScroller
    {
        public bool AllowOutsideScroll { get; set; } = true;
    }

    public class SfListView : ContentView
    {
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(SfListView), null,
                propertyChanged: (b, o, n) => ((SfListView)b).OnItemsSourceChanged((IEnumerable)o, (IEnumerable)n));

        public static readonly BindableProperty ItemTemplateProperty =
            BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(SfListView), null,
                propertyChanged: (b, o, n) => ((SfListView)b).Refresh());

        public static readonly BindableProperty RightSwipeTemplateProperty =
            BindableProperty.Create(nameof(RightSwipeTemplate), typeof(DataTemplate), typeof(SfListView), null);

        public static readonly BindableProperty TapCommandProperty =
            BindableProperty.Create(nameof(TapCommand), typeof(ICommand), typeof(SfListView), null);

        public static readonly BindableProperty SelectedItemProperty =
            BindableProperty.Create(nameof(SelectedItem), typeof(object), typeof(SfListView), null, BindingMode.TwoWay);

        public static readonly BindableProperty SelectionModeProperty =
            BindableProperty.Create(nameof(SelectionMode), typeof(SelectionMode), typeof(SfListView), SelectionMode.Single);

        public static readonly BindableProperty AutoFitModeProperty =
            BindableProperty.Create(nameof(AutoFitMode), typeof(AutoFitMode), typeof(SfListView), AutoFitMode.None);

        public static readonly BindableProperty ItemSpacingProperty =
            BindableProperty.Create(nameof(ItemSpacing), typeof(Thickness), typeof(SfListView), default(Thickness),
                propertyChanged: (b, o, n) => ((SfListView)b).Refresh());

        public static readonly BindableProperty AllowSwipingProperty =
            BindableProperty.Create(nameof(AllowSwiping), typeof(bool), typeof(SfListView), false);

        public static readonly BindableProperty SwipeOffsetProperty =
            BindableProperty.Create(nameof(SwipeOffset), typeof(double), typeof(SfListView), 100d);

        public static readonly BindableProperty DragStartModeProperty =
            BindableProperty.Create(nameof(DragStartMode), typeof(DragStartMode), typeof(SfListView), DragStartMode.None);

        readonly StackLayout itemsLayout = new StackLayout { Spacing = 0 };
        View swipeView;

        public SfListView()
        {
            DataSource = new Syncfusion.DataSource.DataSource();
            DataSource.FilterChanged += (sender, e) => Refresh();
            AutoScroller = new AutoScroller();
            Content = itemsLayout;
        }

        public event EventHandler<ItemTappedEventArgs> ItemTapped;

        public event EventHandler<ItemDraggingEventArgs> ItemDragging;

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        // A DataTemplate or a DataTemplateSelector.
        public DataTemplate ItemTemplate
        {
            get => (DataTemplate)GetValue(ItemTemplateProperty);
            set => SetValue(ItemTemplateProperty, value);
        }

        public DataTemplate RightSwipeTemplate
        {
            get => (DataTemplate)GetValue(RightSwipeTemplateProperty);
            set => SetValue(RightSwipeTemplateProperty, value);
        }

        public ICommand TapCommand
        {
            get => (ICommand)GetValue(TapCommandProperty);
            set => SetValue(TapCommandProperty, value);
        }

        public object SelectedItem
        {
            get => GetValue(SelectedItemProperty);
            set => SetValue(SelectedItemProperty, value);
        }

        public SelectionMode SelectionMode
        {
            get => (SelectionMode)GetValue(SelectionModeProperty);
            set => SetValue(SelectionModeProperty, value);
        }

        public AutoFitMode AutoFitMode
        {
            get => (AutoFitMode)GetValue(AutoFitModeProperty);
            set => SetValue(AutoFitModeProperty, value);
        }

        // Space around each item view.
        public Thickness ItemSpacing
        {
            get => (Thickness)GetValue(ItemSpacingProperty);
            set => SetValue(ItemSpacingProperty, value);
        }

        public bool AllowSwiping
        {
            get => (bool)GetValue(AllowSwipingProperty);
            set => SetValue(AllowSwipingProperty, value);
        }

        // Width of the swipe view that a swipe uncovers.
        public double SwipeOffset
        {
            get => (double)GetValue(SwipeOffsetProperty);
            set => SetValue(SwipeOffsetProperty, value);
        }

        public DragStartMode DragStartMode
        {
            get => (DragStartMode)GetValue(DragStartModeProperty);
            set => SetValue(DragStartModeProperty, value);
        }

        public AutoScroller AutoScroller { get; }

        // Its Filter limits the items shown; RefreshFilter applies it.
        public Syncfusion.DataSource.DataSource DataSource { get; }

        // Shows the item's RightSwipeTemplate beside its item view, bound to the item, as a right swipe does; any
        // other open swipe closes. Returns the swipe view, or null when swiping is off, there is no template or the
        // item is not shown.
        public View SwipeItem(object item)
        {
            ResetSwipe();
            var host = FindHost(item);
            if (!AllowSwiping || RightSwipeTemplate == null || host == null)
            {
                return null;
            }
            swipeView = CreateView(RightSwipeTemplate, item);
            swipeView.WidthRequest = SwipeOffset;
            host.Children.Insert(0, swipeView);
            return swipeView;
        }

        // Closes an open swipe view.
        public void ResetSwipe()
        {
            if (swipeView?.Parent is StackLayout host)
            {
                host.Children.Remove(swipeView);
            }
            swipeView = null;
        }

        // Drags a shown item to newIndex (an index among the shown items), as a drag does: raises ItemDragging with
        // Start, then with Drop, and shows the item at its new place unless a handler has already remade the list.
        // Returns false when dragging is off or the item is not shown.
        public bool DragItem(object item, int newIndex)
        {
            var host = FindHost(item);
            if (DragStartMode == DragStartMode.None || host == null)
            {
                return false;
            }
            ResetSwipe();
            int oldIndex = itemsLayout.Children.IndexOf(host);
            newIndex = Math.Max(0, Math.Min(newIndex, itemsLayout.Children.Count - 1));
            ItemDragging?.Invoke(this, new ItemDraggingEventArgs { Action = DragAction.Start, ItemData = item, OldIndex = oldIndex, NewIndex = oldIndex });
            ItemDragging?.Invoke(this, new ItemDraggingEventArgs { Action = DragAction.Drop, ItemData = item, OldIndex = oldIndex, NewIndex = newIndex });
            if (host.Parent == itemsLayout)
            {
                itemsLayout.Children.Remove(host);
                itemsLayout.Children.Insert(newIndex, host);
            }
            return true;
        }

        void OnItemsSourceChanged(IEnumerable oldValue, IEnumerable newValue)
        {
            if (oldValue is INotifyCollectionChanged oldCollection)
            {
                oldCollection.CollectionChanged -= OnCollectionChanged;
            }
            if (newValue is INotifyCollectionChanged newCollection)
            {
                newCollection.CollectionChanged += OnCollectionChanged;
            }
            Refresh();
        }

        void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            Refresh();
        }

        // Makes one item view per item that passes the filter, in the order of ItemsSource.
        void Refresh()
        {
            swipeView = null;
            // Old rows are unbound, so they no longer follow (and answer) their items.
            foreach (var old in itemsLayout.Children.OfType<StackLayout>())
            {
                old.BindingContext = null;
                foreach (var view in old.Children)
                {
                    view.BindingContext = null;
                }
            }
            itemsLayout.Children.Clear();
            if (ItemsSource == null || ItemTemplate == null)
            {
                return;
            }
            var filter = DataSource.Filter;
            foreach (var item in ItemsSource.Cast<object>().ToList())
            {
                if (filter != null && !filter(item))
                {
                    continue;
                }
                var host = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Spacing = 0,
                    Margin = ItemSpacing,
                    BindingContext = item
                };
                var view = CreateView(ItemTemplate, item);
                host.Children.Add(view);
                host.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => OnItemTapped(item)) });
                itemsLayout.Children.Add(host);
            }
        }

        View CreateView(DataTemplate template, object item)
        {
            if (template is DataTemplateSelector selector)
            {
                template = selector.SelectTemplate(item, this);
            }
            var content = template.CreateContent();
            if (content is ViewCell cell)
            {
                cell.BindingContext = item;
                return cell.View;
            }
            var view = (View)content;
            view.BindingContext = item;
            return view;
        }

        StackLayout FindHost(object item)
        {
            return itemsLayout.Children.OfType<StackLayout>().FirstOrDefault(h => Equals(h.BindingContext, item));
        }

        void OnItemTapped(object item)
        {
            ResetSwipe();
            if (SelectionMode != SelectionMode.None)
            {
                SelectedItem = item;
            }
            var args = new ItemTappedEventArgs { ItemData = item };
            ItemTapped?.Invoke(this, args);
            var command = TapCommand;
            if (command != null && command.CanExecute(args))
            {
                command.Execute(args);
            }
        }
    }

    // The handle of an item view that starts a drag (DragStartMode OnDragIndicator) of its list's item.
    public class DragIndicatorView : ContentView
    {
        public static readonly BindableProperty ListViewProperty =
            BindableProperty.Create(nameof(ListView), typeof(SfListView), typeof(DragIndicatorView), null);

        public SfListView ListView
        {
            get => (SfListView)GetValue(ListViewProperty);
            set => SetValue(ListViewProperty, value);
        }
    }
}
