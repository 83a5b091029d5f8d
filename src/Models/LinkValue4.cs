/*
 * Name/value data holder; the PropertyChanged weaver makes each setter raise change notifications
 * for bindings.
 */
using PropertyChanged;

namespace lanlaLor.Models
{
    [AddINotifyPropertyChangedInterface]
    public class LinkValue4
    {
        public string Value { get; set; }
        public string Name { get; set; }
        public double Count { get; set; } = 0;
        public double ColumnSpan { get; set; } = 1.0;
        public string WebID { get; set; }

    }
}
