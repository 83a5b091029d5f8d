// Stand-in for Acr.UserDialogs (not served here), written from the app's callers: the view models call
// UserDialogs.Instance.Loading(title, null, null, true, MaskType.Black) and dispose what it returns, and
// UserDialogs.Instance.Alert(message). The host (the Device stand-in) sets Instance to its own implementation.
using System;

namespace Acr.UserDialogs
{
    public enum MaskType
    {
        Black
    }

    // Ends the loading message when disposed.
    public interface IProgressDialog : IDisposable
    {
    }

    public interface IUserDialogs
    {
        IProgressDialog Loading(string title = null, Action onCancel = null, string cancelText = null, bool show = true, MaskType? maskType = null);

        IDisposable Alert(string message, string title = null, string okText = null);
    }

    public static class UserDialogs
    {
        public static IUserDialogs Instance { get; set; }
    }
}
