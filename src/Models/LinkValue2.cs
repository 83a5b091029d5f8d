using PropertyChanged;

namespace lanlaLor.Models
{
    /// <summary>
    /// One charted point of a trend (TimeStamp, Value), or a count tile of the IPCC pages.
    /// </summary>
    [AddINotifyPropertyChangedInterface]
    public class LinkValue2
    {
        public string TimeStamp { get; set; }
        public double Value { get; set; }
        public double Count { get; set; } = 0;
        public double ColumnSpan { get; set; } = 1.0;
    }
}
