using PropertyChanged;

namespace lanlaLor.Models
{
    /// <summary>
    /// One message of the message list. Fody notifies bindings when IsReaded changes, so the row
    /// shows it read after the message is marked read.
    /// </summary>
    [AddINotifyPropertyChangedInterface]
    public class AlertPickerItem
    {
        public string Datetime { get; set; }
        public bool IsReaded { get; set; }
        public string Message { get; set; }
        public string ID { get; set; }
        public string PITag { get; set; }
        public string Plant { get; set; }
    }
}
