/*
 * Second-level menu entry holding a name, image and link, with change notifications added by the
 * PropertyChanged weaver.
 */
using PropertyChanged;

namespace lanlaLor.Models
{
    [AddINotifyPropertyChangedInterface]
    public class MenuLevel2
    {
        public string Name { get; set; }
        public string ImageName { get; set; }
        public string Link { get; set; }
        public bool SeparationLine { get; set; } = false;
    }
}
