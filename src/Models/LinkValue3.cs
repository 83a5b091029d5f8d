using PropertyChanged;

namespace lanlaLor.Models
{
    /// <summary>
    /// A PI point's current value with its descriptor, as the DorleDor list pages show it.
    /// </summary>
    [AddINotifyPropertyChangedInterface]
    public class LinkValue3
    {
        public string Value { get; set; }
        public string TimeStamp { get; set; }
        public string Descriptor { get; set; }
        public string Name { get; set; }
        public string WebID { get; set; }

        public LinkValue3 Clone() => (LinkValue3)MemberwiseClone();
    }
}
