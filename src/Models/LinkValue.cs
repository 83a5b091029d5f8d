using PropertyChanged;

namespace lanlaLor.Models
{
    /// <summary>
    /// One PI point's current value on a list page; the page updates it in place on refresh.
    /// </summary>
    [AddINotifyPropertyChangedInterface]
    public class LinkValue
    {
        public string Value { get; set; }
        public string TimeStamp { get; set; }
        public string Name { get; set; }
        public string WebID { get; set; }

        public LinkValue Clone() => (LinkValue)MemberwiseClone();
    }
}
