using Prism.Events;

namespace lanlaLor.Events
{
    /// <summary>
    /// Published with the new unread message count whenever it changes.
    /// </summary>
    public class UnreadMsgCountEvent : PubSubEvent<int>
    {
    }
}
