using Prism.Events;

namespace lanlaLor.Events
{
    /// <summary>
    /// Published when the menu entries change, so the home menu reloads them.
    /// </summary>
    public class RefreshMenuItemsEvent : PubSubEvent<RefreshMenuItemsPayload>
    {
    }

    public class RefreshMenuItemsPayload
    {
        public bool IsRefresh { get; set; }
    }
}
