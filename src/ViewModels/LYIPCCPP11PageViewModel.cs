using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Prism.Commands;
using Prism.Navigation;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Xamarin.Forms;
using lanlaLor.Models;
using XFLib.Services;
using lanlaLor.Helpers;

namespace lanlaLor.ViewModels
{
    /// <summary>
    /// Page 1 of PP1 (detectors 3301 to 3306); LYIPCCPP12Page is page 2. Readings are loaded on
    /// arrival, refreshed every 30 seconds while the page is shown, and the refresh stops when the
    /// page is left.
    /// </summary>
    public class LYIPCCPP11PageViewModel : INotifyPropertyChanged, INavigationAware
    {
        private readonly INavigationService navigationService;

        public event PropertyChangedEventHandler PropertyChanged;

        public string LYIPCCPP13301HCLValue { get; set; }
        public string LYIPCCPP13302CL2Value { get; set; }
        public string LYIPCCPP13303CL2Value { get; set; }
        public string LYIPCCPP13304HCLValue { get; set; }
        public string LYIPCCPP13305HCLValue { get; set; }
        public string LYIPCCPP13306NH3Value { get; set; }

        public string LYIPCCPP13301HCLCount { get; set; }
        public string LYIPCCPP13302CL2Count { get; set; }
        public string LYIPCCPP13303CL2Count { get; set; }
        public string LYIPCCPP13304HCLCount { get; set; }
        public string LYIPCCPP13305HCLCount { get; set; }
        public string LYIPCCPP13306NH3Count { get; set; }

        public DelegateCommand LYIPCCPP12Command { get; set; }
        public DelegateCommand JALNOVIAHomeCommand { get; set; }

        /// <summary>
        /// Set only by the first load: IsRunning1 while it runs, IsRunning2 once it is done.
        /// </summary>
        public bool IsRunning1 { get; set; }
        public bool IsRunning2 { get; set; }

        private StoppableTimer timerScheduled { get; set; }

        /// <summary>
        /// The PI system states shown by name when a point has no numeric reading.
        /// </summary>
        private static readonly string[] stateNames =
        {
            "Bad", "Scan Off", "Configure", "No Data", "I/O Timeout", "Failed", "Error", "Intf Shut", "snapfix",
            "Pt Created", "Not Connect", "Arc Off-line", "Comm Fail", "Bad Input", "No Result", "Shutdown", "Calc Failed"
        };

        public LYIPCCPP11PageViewModel(INavigationService navigationService)
        {
            this.navigationService = navigationService;

            LYIPCCPP12Command = new DelegateCommand(() =>
            {
                navigationService.NavigateAsync("LYIPCCPP12Page");
            });
            JALNOVIAHomeCommand = new DelegateCommand(() =>
            {
                navigationService.NavigateAsync("JALNOVIAHomePage");
            });
        }

        public void OnNavigatedFrom(INavigationParameters parameters)
        {
            timerScheduled.Stop();
        }

        public void OnNavigatedTo(INavigationParameters parameters)
        {
            setAsyncData().OnFailure(() => { IsRunning1 = false; IsRunning2 = true; });

            if (timerScheduled == null)
            {
                timerScheduled = new StoppableTimer(TimeSpan.FromSeconds(30), () =>
                {
                    // The refresh sets bound properties, so it runs on the UI thread.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        reSetAsyncData();
                    });
                });
                timerScheduled.Start();
            }
            else
            {
                timerScheduled.Stop();
                timerScheduled.Start();
            }
        }

        public void OnNavigatingTo(INavigationParameters parameters)
        {
        }

        private async Task setAsyncData()
        {
            IsRunning1 = true;
            IsRunning2 = false;

            await reSetAsyncData();

            IsRunning1 = false;
            IsRunning2 = true;
        }

        /// <summary>
        /// Readings come from the "_PE2" points, counts from the "_PE" points.
        /// </summary>
        private async Task reSetAsyncData()
        {
            LYIPCCPP13301HCLValue = await getAsyncValueData("[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_PP1_3301_HCL_PE2\"} ]");
            LYIPCCPP13302CL2Value = await getAsyncValueData("[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_PP1_3302_CL2_PE2\"} ]");
            LYIPCCPP13303CL2Value = await getAsyncValueData("[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_PP1_3303_CL2_PE2\"} ]");
            LYIPCCPP13304HCLValue = await getAsyncValueData("[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_PP1_3304_HCL_PE2\"} ]");
            LYIPCCPP13305HCLValue = await getAsyncValueData("[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_PP1_3305_HCL_PE2\"} ]");
            LYIPCCPP13306NH3Value = await getAsyncValueData("[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_PP1_3306_NH3_PE2\"} ]");

            LYIPCCPP13301HCLCount = await getAsyncCountData("[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_PP1_3301_HCL_PE\"} ]");
            LYIPCCPP13302CL2Count = await getAsyncCountData("[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_PP1_3302_CL2_PE\"} ]");
            LYIPCCPP13303CL2Count = await getAsyncCountData("[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_PP1_3303_CL2_PE\"} ]");
            LYIPCCPP13304HCLCount = await getAsyncCountData("[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_PP1_3304_HCL_PE\"} ]");
            LYIPCCPP13305HCLCount = await getAsyncCountData("[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_PP1_3305_HCL_PE\"} ]");
            LYIPCCPP13306NH3Count = await getAsyncCountData("[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_PP1_3306_NH3_PE\"} ]");
        }

        /// <summary>
        /// GETs the point by path, then its Links.Value, and returns that reply.
        /// </summary>
        private async Task<JObject> getAsyncCurrentValue(string valueTag)
        {
            var pitag = JsonConvert.DeserializeObject<List<PITag>>(valueTag)[0];
            using (var client = new HttpClient())
            {
                var uriStr = string.Format("https://pivision.plant.example/piwebapi/points?path=\\\\{0}\\{1}", pitag.server, pitag.tag);
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", "BASIC_CREDENTIALS_PLACEHOLDER");

                HttpResponseMessage response1 = await client.GetAsync(uriStr);
                response1.EnsureSuccessStatusCode();
                var Obj1 = JObject.Parse(await response1.Content.ReadAsStringAsync());

                HttpResponseMessage response2 = await client.GetAsync(Obj1["Links"]["Value"].ToString());
                response2.EnsureSuccessStatusCode();
                return JObject.Parse(await response2.Content.ReadAsStringAsync());
            }
        }

        /// <summary>
        /// The reading with two decimals, the name of a listed PI state, or "".
        /// </summary>
        private async Task<string> getAsyncValueData(string valueTag)
        {
            var value2 = await getAsyncCurrentValue(valueTag);

            double result0;
            if (Double.TryParse(value2["Value"].ToString(), out result0))
            {
                return Convert.ToDouble(value2["Value"]).ToString("0.00");
            }
            string strText = Convert.ToString(value2["Value"]["Name"]);
            return Array.IndexOf(stateNames, strText) >= 0 ? strText : "";
        }

        /// <summary>
        /// As on page 2, the count is Value.Name of the point, when it parses as a number; else "".
        /// </summary>
        private async Task<string> getAsyncCountData(string valueTag)
        {
            var value2 = await getAsyncCurrentValue(valueTag);

            double result0;
            return value2["Value"] is JObject && Double.TryParse(value2["Value"]["Name"].ToString(), out result0) ? value2["Value"]["Name"].ToString() : "";
        }
    }
}
