/*
 * Name and ID pair whose setters raise no change notifications.
 */
using PropertyChanged;

namespace lanlaLor.Models
{
    public class MsgSubscriptionItem
    {
        public string Name { get; set; }
        public string ID { get; set; }
    }
}
