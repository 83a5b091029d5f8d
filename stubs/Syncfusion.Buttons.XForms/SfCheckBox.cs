// Stand-in for Syncfusion's SfCheckBox (Syncfusion packages are not served here), written from the app's caller
// MsgCategorySubscriptionPage.xaml(.cs) and its view model: a Xamarin.Forms CheckBox with CheckedColor,
// UncheckedColor and IsThreeState, raising StateChanged when IsChecked changes on a box that already shows its item
// (a touch, or a later change of the bound value). A value that only arrives with a new BindingContext (an item
// view being made for its item) raises nothing: the view model counts the checked items itself when it fills the
// list and counts each StateChanged as one item changed.
using System;
using Xamarin.Forms;

namespace Syncfusion.XForms.Buttons
{
    public class StateChangedEventArgs : EventArgs
    {
        public bool? IsChecked { get; set; }
    }

    public class SfCheckBox : CheckBox
    {
        public static readonly BindableProperty CheckedColorProperty =
            BindableProperty.Create(nameof(CheckedColor), typeof(Color), typeof(SfCheckBox), Color.Default);

        public static readonly BindableProperty UncheckedColorProperty =
            BindableProperty.Create(nameof(UncheckedColor), typeof(Color), typeof(SfCheckBox), Color.Default);

        public static readonly BindableProperty IsThreeStateProperty =
            BindableProperty.Create(nameof(IsThreeState), typeof(bool), typeof(SfCheckBox), false);

        // The BindingContext whose values the box shows; bindings apply a new context before OnBindingContextChanged.
        object shownContext;

        public SfCheckBox()
        {
            CheckedChanged += (sender, e) =>
            {
                if (BindingContext == shownContext)
                {
                    StateChanged?.Invoke(this, new StateChangedEventArgs { IsChecked = e.Value });
                }
            };
        }

        public event EventHandler<StateChangedEventArgs> StateChanged;

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            shownContext = BindingContext;
        }

        public Color CheckedColor
        {
            get => (Color)GetValue(CheckedColorProperty);
            set => SetValue(CheckedColorProperty, value);
        }

        public Color UncheckedColor
        {
            get => (Color)GetValue(UncheckedColorProperty);
            set => SetValue(UncheckedColorProperty, value);
        }

        public bool IsThreeState
        {
            get => (bool)GetValue(IsThreeStateProperty);
            set => SetValue(IsThreeStateProperty, value);
        }
    }
}
