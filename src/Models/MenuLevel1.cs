/*
 * Describes a top-level menu entry with display flags, badge text, colours and a nested list of
 * second-level items, all raising change notifications.
 */
using PropertyChanged;
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace lanlaLor.Models
{
    [AddINotifyPropertyChangedInterface]
    public class MenuLevel1
    {
        /// <summary>
        /// Starts empty and non-null, so items can be added without a null check; adds and removes
        /// raise collection events, while replacing the whole collection raises PropertyChanged.
        /// </summary>
        public ObservableCollection<MenuLevel2> Level2Items { get; set; } = new ObservableCollection<MenuLevel2>();
        public MenuLevel1Type Type { get; set; }
        public MenuLevel1Status Status { get; set; }
        public bool IsExpand { get; set; }
        public bool HasImage { get; set; }
        public bool HasBadge { get; set; }
        public bool HasExpand { get; set; }
        public bool HasLevel2Menu { get; set; }

        public string BadgeItem { get; set; } = "";
        public string Name { get; set; }
        public Color TextColor { get; set; } = Color.FromHex("#919191");
        public string ImageName { get; set; }
        public string ExpandImage { get; set; }

    }
}
