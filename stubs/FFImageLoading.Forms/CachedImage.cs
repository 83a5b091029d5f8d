// Stand-in for FFImageLoading.Forms.CachedImage (Xamarin.FFImageLoading.Forms is not served here), written from
// the app's caller HomeMenuPage.xaml: a plain Xamarin.Forms Image that also takes DownsampleToViewSize.
using Xamarin.Forms;

namespace FFImageLoading.Forms
{
    public class CachedImage : Image
    {
        public static readonly BindableProperty DownsampleToViewSizeProperty =
            BindableProperty.Create(nameof(DownsampleToViewSize), typeof(bool), typeof(CachedImage), false);

        public bool DownsampleToViewSize
        {
            get => (bool)GetValue(DownsampleToViewSizeProperty);
            set => SetValue(DownsampleToViewSizeProperty, value);
        }
    }
}
