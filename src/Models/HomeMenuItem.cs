using PropertyChanged;

namespace lanlaLor.Models
{
    /// <summary>
    /// One entry of the home menu, as the MItem file keeps it.
    /// </summary>
    [AddINotifyPropertyChangedInterface]
    public class HomeMenuItem
    {
        public string Name { get; set; }
        public string ImageName { get; set; }
        public bool HasBadge { get; set; }
        public string BadgeItem { get; set; }
        public string Link { get; set; }
        public bool IsShow { get; set; }
        public int Order { get; set; }
    }
}
