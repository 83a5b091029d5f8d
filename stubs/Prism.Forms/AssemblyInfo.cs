// Stand-in for Prism.Forms/Prism.Unity.Forms, written from the app's callers in src.
// The XAML reaches ViewModelLocator through xmlns "http://prismlibrary.com".
using Xamarin.Forms;

[assembly: XmlnsDefinition("http://prismlibrary.com", "Prism.Mvvm")]
