// Stand-in for Syncfusion's chart series (Syncfusion packages are not served here), written from the app's callers
// TagTrendPage.xaml and JWNaOHTrendPage.xaml (LineSeries with ItemsSource, XBindingPath, YBindingPath) and the
// trend view models (ChartDataPoint(x, y), YValue). Label, IsVisible and Color as a series shows them.
using System.Collections;
using Xamarin.Forms;

namespace Syncfusion.SfChart.XForms
{
    public abstract class ChartSeries : BindableObject
    {
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(ChartSeries), null);

        public static readonly BindableProperty XBindingPathProperty =
            BindableProperty.Create(nameof(XBindingPath), typeof(string), typeof(ChartSeries), null);

        public static readonly BindableProperty YBindingPathProperty =
            BindableProperty.Create(nameof(YBindingPath), typeof(string), typeof(ChartSeries), null);

        public static readonly BindableProperty LabelProperty =
            BindableProperty.Create(nameof(Label), typeof(string), typeof(ChartSeries), null);

        public static readonly BindableProperty IsVisibleProperty =
            BindableProperty.Create(nameof(IsVisible), typeof(bool), typeof(ChartSeries), true);

        public static readonly BindableProperty ColorProperty =
            BindableProperty.Create(nameof(Color), typeof(Color), typeof(ChartSeries), Color.Default);

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public string XBindingPath
        {
            get => (string)GetValue(XBindingPathProperty);
            set => SetValue(XBindingPathProperty, value);
        }

        public string YBindingPath
        {
            get => (string)GetValue(YBindingPathProperty);
            set => SetValue(YBindingPathProperty, value);
        }

        public string Label
        {
            get => (string)GetValue(LabelProperty);
            set => SetValue(LabelProperty, value);
        }

        public bool IsVisible
        {
            get => (bool)GetValue(IsVisibleProperty);
            set => SetValue(IsVisibleProperty, value);
        }

        public Color Color
        {
            get => (Color)GetValue(ColorProperty);
            set => SetValue(ColorProperty, value);
        }
    }

    public class LineSeries : ChartSeries
    {
    }

    // A point given directly as data; a series of these needs no X/YBindingPath (XValue and YValue are read).
    public class ChartDataPoint
    {
        public ChartDataPoint(object xValue, double yValue)
        {
            XValue = xValue;
            YValue = yValue;
        }

        public object XValue { get; set; }

        public double YValue { get; set; }
    }
}
