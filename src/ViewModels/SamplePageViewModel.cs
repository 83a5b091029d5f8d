/*
 * Bindable view model for the sample page, holding only an empty constructor.
 */
namespace lanlaLor.ViewModels
{
    using Prism.Mvvm;

    public class SamplePageViewModel : BindableBase
    {
        public SamplePageViewModel()
        {
        }
    }
}
