// Stand-in for Syncfusion's SfChart (Syncfusion packages are not served here), written from the app's callers
// TagTrendPage.xaml, JWNaOHTrendPage.xaml and HistoricaltrendPageViewModel: a plain Xamarin.Forms View holding its
// title, axes, behaviors, annotations and series. Draws nothing; its parts take the chart's BindingContext, so the
// XAML bindings on them work, and a host reads Series (ItemsSource with X/YBindingPath) to show the points.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using Xamarin.Forms;

namespace Syncfusion.SfChart.XForms
{
    [ContentProperty(nameof(Series))]
    public class SfChart : View
    {
        public static readonly BindableProperty TitleProperty =
            BindableProperty.Create(nameof(Title), typeof(ChartTitle), typeof(SfChart), null, propertyChanged: OnPartChanged);

        public static readonly BindableProperty PrimaryAxisProperty =
            BindableProperty.Create(nameof(PrimaryAxis), typeof(ChartAxis), typeof(SfChart), null, propertyChanged: OnPartChanged);

        public static readonly BindableProperty SecondaryAxisProperty =
            BindableProperty.Create(nameof(SecondaryAxis), typeof(ChartAxis), typeof(SfChart), null, propertyChanged: OnPartChanged);

        public SfChart()
        {
            Series = new ChartSeriesCollection();
            ChartBehaviors = new ChartBehaviorCollection();
            ChartAnnotations = new ChartAnnotationCollection();
            Series.CollectionChanged += OnPartsAdded;
            ChartBehaviors.CollectionChanged += OnPartsAdded;
            ChartAnnotations.CollectionChanged += OnPartsAdded;
        }

        public ChartTitle Title
        {
            get => (ChartTitle)GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }

        public ChartAxis PrimaryAxis
        {
            get => (ChartAxis)GetValue(PrimaryAxisProperty);
            set => SetValue(PrimaryAxisProperty, value);
        }

        public ChartAxis SecondaryAxis
        {
            get => (ChartAxis)GetValue(SecondaryAxisProperty);
            set => SetValue(SecondaryAxisProperty, value);
        }

        public ChartSeriesCollection Series { get; }

        public ChartBehaviorCollection ChartBehaviors { get; }

        public ChartAnnotationCollection ChartAnnotations { get; }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            ChartParts.Pass(BindingContext, Title, PrimaryAxis, SecondaryAxis);
            ChartParts.Pass(BindingContext, Series);
            ChartParts.Pass(BindingContext, ChartBehaviors);
            ChartParts.Pass(BindingContext, ChartAnnotations);
        }

        static void OnPartChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ChartParts.Pass(bindable.BindingContext, (BindableObject)newValue);
        }

        void OnPartsAdded(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
            {
                foreach (BindableObject part in e.NewItems)
                {
                    ChartParts.Pass(BindingContext, part);
                }
            }
        }
    }

    // Hands a chart's BindingContext on to its parts, as a layout does for its children.
    static class ChartParts
    {
        public static void Pass(object bindingContext, params BindableObject[] parts)
        {
            Pass(bindingContext, (IEnumerable<BindableObject>)parts);
        }

        public static void Pass(object bindingContext, IEnumerable<BindableObject> parts)
        {
            foreach (var part in parts)
            {
                if (part != null)
                {
                    BindableObject.SetInheritedBindingContext(part, bindingContext);
                }
            }
        }
    }

    public class ChartSeriesCollection : ObservableCollection<ChartSeries>
    {
    }

    public class ChartBehaviorCollection : ObservableCollection<ChartBehavior>
    {
    }

    public class ChartAnnotationCollection : ObservableCollection<ChartAnnotation>
    {
    }
}
