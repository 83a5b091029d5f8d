/*
 * Message subscription entry with category, code and name; IsEnabled starts false and, like every
 * property here, notifies on change.
 */
using PropertyChanged;

namespace lanlaLor.Models
{
    [AddINotifyPropertyChangedInterface]
    public class MsgSubscriptionNode
    {
        public bool IsEnabled { get; set; } = false;
        public string MsgCategoryName { get; set; }
        public string MsgCode { get; set; }
        public string MsgName { get; set; }
    }
}
