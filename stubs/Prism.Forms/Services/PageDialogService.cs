// Stand-in for Prism.Forms/Prism.Unity.Forms, written from the app's callers in src.
using System.Linq;
using System.Threading.Tasks;
using Prism.Navigation;

namespace Prism.Services
{
    public interface IPageDialogService
    {
        Task DisplayAlertAsync(string title, string message, string cancelButton);
    }

    /// <summary>Shows alerts through the DisplayAlert of the page on show.</summary>
    class PageDialogService : IPageDialogService
    {
        public Task DisplayAlertAsync(string title, string message, string cancelButton) =>
            PageChain.Visible(PageChain.TopRoot()).Last().DisplayAlert(title, message, cancelButton);
    }
}
