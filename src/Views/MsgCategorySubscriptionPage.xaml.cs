/*
 * Takes its view model from the binding context set by InitializeComponent and hands it three
 * delegates, so the view model can detach or reattach the list's item source and re-filter the
 * list by keyword. Filtering stores the keyword, installs a predicate and refreshes the list's
 * data source.
 */
using Prism.Navigation;
using Syncfusion.DataSource;
using System;
using System.Linq;
using Xamarin.Forms;
using lanlaLor.Models;
using lanlaLor.ViewModels;
using lanlaLor.Converters;
namespace lanlaLor.Views
{
    public partial class MsgCategorySubscriptionPage : ContentPage
    {
        MsgCategorySubscriptionPageViewModel MsgCategorySubscriptionPageViewModel;
        private string _keyword;
        #region "構建PageView"
        public MsgCategorySubscriptionPage()
        {
            InitializeComponent();
            // The cast yields null if the binding context is another type, so the following lines
            // depend on the XAML setting this view model.
            MsgCategorySubscriptionPageViewModel = this.BindingContext as MsgCategorySubscriptionPageViewModel;
            MsgCategorySubscriptionPageViewModel.ListviewFilterDelegate = RefreshFilter;
            MsgCategorySubscriptionPageViewModel.DisconnectListviewDelegate = DisconnectListSource;
            MsgCategorySubscriptionPageViewModel.ConnectListviewDelegate = ConnectListSource;
        }
        public void DisconnectListSource()
        {
            listView.ItemsSource = null;
        }
        public void ConnectListSource()
        {
            listView.ItemsSource = MsgCategorySubscriptionPageViewModel.MsgSubscriptionNodes;
        }
        public void RefreshFilter(string keyword)
        {
            _keyword = keyword;
            // Without a data source the keyword is still stored, but nothing is refreshed now.
            if (listView.DataSource != null)
            {
                listView.DataSource.Filter = FilterRecorders;
                listView.DataSource.RefreshFilter();
            }
        }
        private bool FilterRecorders(object obj)
        {
            // An empty or null keyword lets every item through.
            if (string.IsNullOrEmpty(_keyword))
            {
                return true;
            }
            else
            {
                var record = obj as MsgSubscriptionNode;
                // Both sides are lowercased, so keyword "Alarm" matches a message name "fire
                // alarm".
                if (record.MsgName.ToLower().Contains(_keyword.ToLower())
                 || record.MsgCategoryName.ToLower().Contains(_keyword.ToLower()))
                {
                    return true;
                }
            }
            return false;
        }
        #endregion
    }
}
