// Stand-in for Syncfusion's chart axes, title, behaviors, annotations and label styles (Syncfusion packages are not
// served here), written from the app's callers TagTrendPage.xaml and JWNaOHTrendPage.xaml: the properties those
// pages set, bindable where they bind them (ChartTitle.Text, NumericalAxis.Minimum/Maximum, HorizontalLineAnnotation.Y1).
using Xamarin.Forms;

namespace Syncfusion.SfChart.XForms
{
    public enum ChartLabelAlignment
    {
        Start,
        Center,
        End
    }

    public class ChartTitle : BindableObject
    {
        public static readonly BindableProperty TextProperty =
            BindableProperty.Create(nameof(Text), typeof(string), typeof(ChartTitle), null);

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public double FontSize { get; set; }

        public Thickness Margin { get; set; }

        public Color TextColor { get; set; } = Color.Default;

        public FontAttributes FontAttributes { get; set; }

        public string FontFamily { get; set; }
    }

    public class ChartAxisTitle : ChartTitle
    {
    }

    public class ChartLabelStyle : BindableObject
    {
        public Thickness Margin { get; set; }

        public Font Font { get; set; }

        public Color BorderColor { get; set; } = Color.Default;

        public double BorderThickness { get; set; }

        public Color BackgroundColor { get; set; } = Color.Default;

        public Color TextColor { get; set; } = Color.Default;
    }

    public class ChartTrackballLabelStyle : ChartLabelStyle
    {
    }

    public class ChartTrackballAxisLabelStyle : ChartLabelStyle
    {
        public ChartLabelAlignment AxisLabelAlignment { get; set; } = ChartLabelAlignment.Center;
    }

    public abstract class ChartAxis : BindableObject
    {
        ChartAxisTitle title;
        ChartTrackballAxisLabelStyle trackballLabelStyle;

        public ChartAxisTitle Title
        {
            get => title;
            set { title = value; ChartParts.Pass(BindingContext, value); }
        }

        public bool ShowTrackballInfo { get; set; }

        public ChartTrackballAxisLabelStyle TrackballLabelStyle
        {
            get => trackballLabelStyle;
            set { trackballLabelStyle = value; ChartParts.Pass(BindingContext, value); }
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            ChartParts.Pass(BindingContext, Title, TrackballLabelStyle);
        }
    }

    public class CategoryAxis : ChartAxis
    {
    }

    public class NumericalAxis : ChartAxis
    {
        // NaN: not set, the range follows the data.
        public static readonly BindableProperty MinimumProperty =
            BindableProperty.Create(nameof(Minimum), typeof(double), typeof(NumericalAxis), double.NaN);

        public static readonly BindableProperty MaximumProperty =
            BindableProperty.Create(nameof(Maximum), typeof(double), typeof(NumericalAxis), double.NaN);

        public double Minimum
        {
            get => (double)GetValue(MinimumProperty);
            set => SetValue(MinimumProperty, value);
        }

        public double Maximum
        {
            get => (double)GetValue(MaximumProperty);
            set => SetValue(MaximumProperty, value);
        }
    }

    public abstract class ChartBehavior : BindableObject
    {
    }

    public class ChartZoomPanBehavior : ChartBehavior
    {
        public bool EnableSelectionZooming { get; set; }
    }

    public class ChartTrackballBehavior : ChartBehavior
    {
        ChartTrackballLabelStyle labelStyle;

        public ChartTrackballLabelStyle LabelStyle
        {
            get => labelStyle;
            set { labelStyle = value; ChartParts.Pass(BindingContext, value); }
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            ChartParts.Pass(BindingContext, LabelStyle);
        }
    }

    public abstract class ChartAnnotation : BindableObject
    {
    }

    public class HorizontalLineAnnotation : ChartAnnotation
    {
        ChartLabelStyle axisLabelStyle;

        public static readonly BindableProperty Y1Property =
            BindableProperty.Create(nameof(Y1), typeof(double), typeof(HorizontalLineAnnotation), 0d);

        public double Y1
        {
            get => (double)GetValue(Y1Property);
            set => SetValue(Y1Property, value);
        }

        public bool ShowAxisLabel { get; set; }

        public double StrokeWidth { get; set; }

        public Color StrokeColor { get; set; } = Color.Default;

        public ChartLabelStyle AxisLabelStyle
        {
            get => axisLabelStyle;
            set { axisLabelStyle = value; ChartParts.Pass(BindingContext, value); }
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            ChartParts.Pass(BindingContext, AxisLabelStyle);
        }
    }
}
