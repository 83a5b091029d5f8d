// Stand-in for Syncfusion's DataSource of a list (Syncfusion packages are not served here), written from the app's
// caller MsgCategorySubscriptionPage.xaml.cs: listView.DataSource.Filter = predicate; listView.DataSource.RefreshFilter().
using System;

namespace Syncfusion.DataSource
{
    public class DataSource
    {
        // Items for which it returns false are not shown; null shows every item.
        public Predicate<object> Filter { get; set; }

        internal event EventHandler FilterChanged;

        // Shows the items again through the current Filter.
        public void RefreshFilter()
        {
            FilterChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
