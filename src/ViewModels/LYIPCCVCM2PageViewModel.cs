/*
 * Fetches readings and daily counts for fourteen numbered points from an HTTP data service and
 * exposes them as bindable text, split into three groups that the view switches between. Each
 * group has a load method that wraps its reads in the IsRunning1/IsRunning2 busy pair, and a
 * refresh twin that leaves that pair alone. Both send every point through getAsyncValueData for
 * the reading and getAsyncCountData for the count. The IsPage flags, set by the three commands,
 * select the group that a 30-second timer refreshes. OnNavigatedTo creates that timer, so it must
 * run before OnNavigatedFrom.
 */
using Prism.Commands;
using Prism.Mvvm;
using Prism.Navigation;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Xamarin.Forms;
using Acr.UserDialogs;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using lanlaLor.Models;
using lanlaLor.Views;
using XFLib.Services;
using System.ComponentModel;
using System.Linq;
using lanlaLor.Helpers;

namespace lanlaLor.ViewModels
{
    /// <summary>
    /// Holds the bindable state for one view. Every setter below compares the new value with the
    /// old one before assigning, and raises PropertyChanged only when the value really changed.
    /// Because of this, a refresh that returns the same text as before causes no UI update. Prism
    /// calls the navigation methods, while the commands and the timer drive the load methods.
    /// </summary>
    public class LYIPCCVCM2PageViewModel : INotifyPropertyChanged, INavigationAware, INavigatedAware
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged for the given name; with no subscribers, the null-conditional
        /// call does nothing. Setters pass nameof(...), so renaming a property keeps the event name
        /// in step with it.
        /// </summary>
        protected void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Receives entries only from getAsyncValueData, when a point reports the Pt Created or Not
        /// Connect state. Nothing in this class removes or clears entries, so they stay for the
        /// life of the view model, even after the point reports a number again.
        /// </summary>
        private ObservableCollection<LinkValue4> _valueData = new ObservableCollection<LinkValue4>();
        public ObservableCollection<LinkValue4> valueData
        {
            get { return _valueData; }
            set
            {
                // ObservableCollection does not override Equals, so this is a reference check:
                // assigning a different collection with the same items still raises the change.
                if (Equals(_valueData, value)) return;
                _valueData = value;
                RaisePropertyChanged(nameof(valueData));
            }
        }
        private ObservableCollection<LinkValue2> _countData = new ObservableCollection<LinkValue2>();
        public ObservableCollection<LinkValue2> countData
        {
            get { return _countData; }
            set
            {
                if (Equals(_countData, value)) return;
                _countData = value;
                RaisePropertyChanged(nameof(countData));
            }
        }

        private string _aiTags;
        public string aiTags
        {
            get { return _aiTags; }
            set
            {
                if (string.Equals(_aiTags, value, StringComparison.Ordinal)) return;
                _aiTags = value;
                RaisePropertyChanged(nameof(aiTags));
            }
        }
        private string _diTags;
        public string diTags
        {
            get { return _diTags; }
            set
            {
                if (string.Equals(_diTags, value, StringComparison.Ordinal)) return;
                _diTags = value;
                RaisePropertyChanged(nameof(diTags));
            }
        } 

        /// <summary>
        /// Group 1 reading; this property and the next five, through 2555, belong to that group.
        /// setAsyncData1 and reSetAsyncData1 set each one to the text from getAsyncValueData
        /// followed by the ppm suffix. For example, 3.14159 gives "3.14 ppm", a Bad state gives
        /// "Bad ppm", and a state that matches no branch gives " ppm".
        /// </summary>
        private string _LYIPCCVCM22549HCLValue; 
        public string LYIPCCVCM22549HCLValue
        {
            get { return _LYIPCCVCM22549HCLValue; }
            set
            {
                // Ordinal comparison, so a change in letter case alone counts as a change, and
                // null and the empty string count as different values.
                if (string.Equals(_LYIPCCVCM22549HCLValue, value, StringComparison.Ordinal)) return;
                _LYIPCCVCM22549HCLValue = value;
                RaisePropertyChanged(nameof(LYIPCCVCM22549HCLValue));
            }
        }

        private string _LYIPCCVCM22550HCLValue;
        public string LYIPCCVCM22550HCLValue
        {
            get { return _LYIPCCVCM22550HCLValue; }
            set
            {
                if (string.Equals(_LYIPCCVCM22550HCLValue, value, StringComparison.Ordinal)) return;
                _LYIPCCVCM22550HCLValue = value;
                RaisePropertyChanged(nameof(LYIPCCVCM22550HCLValue));
            }
        }

        private string _LYIPCCVCM22551CL2Value;
        public string LYIPCCVCM22551CL2Value
        {
            get { return _LYIPCCVCM22551CL2Value; }
            set
            {
                if (string.Equals(_LYIPCCVCM22551CL2Value, value, StringComparison.Ordinal)) return;
                _LYIPCCVCM22551CL2Value = value;
                RaisePropertyChanged(nameof(LYIPCCVCM22551CL2Value));
            }
        }

        private string _LYIPCCVCM22552CL2Value;
        public string LYIPCCVCM22552CL2Value
        {
            get { return _LYIPCCVCM22552CL2Value; }
            set
            {
                if (string.Equals(_LYIPCCVCM22552CL2Value, value, StringComparison.Ordinal)) return;
                _LYIPCCVCM22552CL2Value = value;
                RaisePropertyChanged(nameof(LYIPCCVCM22552CL2Value));
            }
        }

        private string _LYIPCCVCM22554HCLValue;
        public string LYIPCCVCM22554HCLValue
        {
            get { return _LYIPCCVCM22554HCLValue; }
            set
            {
                if (string.Equals(_LYIPCCVCM22554HCLValue, value, StringComparison.Ordinal)) return;
                _LYIPCCVCM22554HCLValue = value;
                RaisePropertyChanged(nameof(LYIPCCVCM22554HCLValue));
            }
        }

        private string _LYIPCCVCM22555HCLValue;
        public string LYIPCCVCM22555HCLValue
        {
            get { return _LYIPCCVCM22555HCLValue; }
            set
            {
                if (string.Equals(_LYIPCCVCM22555HCLValue, value, StringComparison.Ordinal)) return;
                _LYIPCCVCM22555HCLValue = value;
                RaisePropertyChanged(nameof(LYIPCCVCM22555HCLValue));
            }
        }

        /// <summary>
        /// Group 2 readings start here and run through 2644; only setAsyncData2 and reSetAsyncData2
        /// write them.
        /// </summary>
        private string _LYIPCCVCM22556HCLValue;
        public string LYIPCCVCM22556HCLValue
        {
            get { return _LYIPCCVCM22556HCLValue; }
            set
            {
                if (string.Equals(_LYIPCCVCM22556HCLValue, value, StringComparison.Ordinal)) return;
                _LYIPCCVCM22556HCLValue = value;
                RaisePropertyChanged(nameof(LYIPCCVCM22556HCLValue));
            }
        }

        private string _LYIPCCVCM22557HCLValue;
        public string LYIPCCVCM22557HCLValue
        {
            get { return _LYIPCCVCM22557HCLValue; }
            set
            {
                if (string.Equals(_LYIPCCVCM22557HCLValue, value, StringComparison.Ordinal)) return;
                _LYIPCCVCM22557HCLValue = value;
                RaisePropertyChanged(nameof(LYIPCCVCM22557HCLValue));
            }
        }

        private string _LYIPCCVCM22641HCLValue;
        public string LYIPCCVCM22641HCLValue
        {
            get { return _LYIPCCVCM22641HCLValue; }
            set
            {
                if (string.Equals(_LYIPCCVCM22641HCLValue, value, StringComparison.Ordinal)) return;
                _LYIPCCVCM22641HCLValue = value;
                RaisePropertyChanged(nameof(LYIPCCVCM22641HCLValue));
            }
        }

        private string _LYIPCCVCM22642CL2Value;
        public string LYIPCCVCM22642CL2Value
        {
            get { return _LYIPCCVCM22642CL2Value; }
            set
            {
                if (string.Equals(_LYIPCCVCM22642CL2Value, value, StringComparison.Ordinal)) return;
                _LYIPCCVCM22642CL2Value = value;
                RaisePropertyChanged(nameof(LYIPCCVCM22642CL2Value));
            }
        }

        private string _LYIPCCVCM22643CL2Value;
        public string LYIPCCVCM22643CL2Value
        {
            get { return _LYIPCCVCM22643CL2Value; }
            set
            {
                if (string.Equals(_LYIPCCVCM22643CL2Value, value, StringComparison.Ordinal)) return;
                _LYIPCCVCM22643CL2Value = value;
                RaisePropertyChanged(nameof(LYIPCCVCM22643CL2Value));
            }
        }

        private string _LYIPCCVCM22644HCLValue;
        public string LYIPCCVCM22644HCLValue
        {
            get { return _LYIPCCVCM22644HCLValue; }
            set
            {
                if (string.Equals(_LYIPCCVCM22644HCLValue, value, StringComparison.Ordinal)) return;
                _LYIPCCVCM22644HCLValue = value;
                RaisePropertyChanged(nameof(LYIPCCVCM22644HCLValue));
            }
        }

        /// <summary>
        /// Group 3 readings, 2645 and 2646; only setAsyncData3 and reSetAsyncData3 write them.
        /// </summary>
        private string _LYIPCCVCM22645HCLValue;
        public string LYIPCCVCM22645HCLValue
        {
            get { return _LYIPCCVCM22645HCLValue; }
            set
            {
                if (string.Equals(_LYIPCCVCM22645HCLValue, value, StringComparison.Ordinal)) return;
                _LYIPCCVCM22645HCLValue = value;
                RaisePropertyChanged(nameof(LYIPCCVCM22645HCLValue));
            }
        }

        private string _LYIPCCVCM22646HCLValue;
        public string LYIPCCVCM22646HCLValue
        {
            get { return _LYIPCCVCM22646HCLValue; }
            set
            {
                if (string.Equals(_LYIPCCVCM22646HCLValue, value, StringComparison.Ordinal)) return;
                _LYIPCCVCM22646HCLValue = value;
                RaisePropertyChanged(nameof(LYIPCCVCM22646HCLValue));
            }
        }

        /// <summary>
        /// Group 1 counts: the decimal count from getAsyncCountData followed by the count suffix.
        /// Three matching entries give "3" plus the suffix, and none give "0" plus the suffix. They
        /// are written after all six readings of the group, so the readings on screen update before
        /// any count does.
        /// </summary>
        private string _LYIPCCVCM22549HCLCount;
        public string LYIPCCVCM22549HCLCount
        {
            get { return _LYIPCCVCM22549HCLCount; }
            set
            {
                if (string.Equals(_LYIPCCVCM22549HCLCount, value, StringComparison.Ordinal)) return;
                _LYIPCCVCM22549HCLCount = value;
                RaisePropertyChanged(nameof(LYIPCCVCM22549HCLCount));
            }
        }

        private string _LYIPCCVCM22550HCLCount;
        public string LYIPCCVCM22550HCLCount
        {
            get { return _LYIPCCVCM22550HCLCount; }
            set
            {
                if (string.Equals(_LYIPCCVCM22550HCLCount, value, StringComparison.Ordinal)) return;
                _LYIPCCVCM22550HCLCount = value;
                RaisePropertyChanged(nameof(LYIPCCVCM22550HCLCount));
            }
        }

        private string _LYIPCCVCM22551CL2Count;
        public string LYIPCCVCM22551CL2Count
        {
            get { return _LYIPCCVCM22551CL2Count; }
            set
            {
                if (string.Equals(_LYIPCCVCM22551CL2Count, value, StringComparison.Ordinal)) return;
                _LYIPCCVCM22551CL2Count = value;
                RaisePropertyChanged(nameof(LYIPCCVCM22551CL2Count));
            }
        }

        private string _LYIPCCVCM22552CL2Count;
        public string LYIPCCVCM22552CL2Count
        {
            get { return _LYIPCCVCM22552CL2Count; }
            set
            {
                if (string.Equals(_LYIPCCVCM22552CL2Count, value, StringComparison.Ordinal)) return;
                _LYIPCCVCM22552CL2Count = value;
                RaisePropertyChanged(nameof(LYIPCCVCM22552CL2Count));
            }
        }

        private string _LYIPCCVCM22554HCLCount;
        public string LYIPCCVCM22554HCLCount
        {
            get { return _LYIPCCVCM22554HCLCount; }
            set
            {
                if (string.Equals(_LYIPCCVCM22554HCLCount, value, StringComparison.Ordinal)) return;
                _LYIPCCVCM22554HCLCount = value;
                RaisePropertyChanged(nameof(LYIPCCVCM22554HCLCount));
            }
        }

        private string _LYIPCCVCM22555HCLCount;
        public string LYIPCCVCM22555HCLCount
        {
            get { return _LYIPCCVCM22555HCLCount; }
            set
            {
                if (string.Equals(_LYIPCCVCM22555HCLCount, value, StringComparison.Ordinal)) return;
                _LYIPCCVCM22555HCLCount = value;
                RaisePropertyChanged(nameof(LYIPCCVCM22555HCLCount));
            }
        }

        /// <summary>
        /// Group 2 counts, written by setAsyncData2 and reSetAsyncData2 after that group's six
        /// readings.
        /// </summary>
        private string _LYIPCCVCM22556HCLCount;
        public string LYIPCCVCM22556HCLCount
        {
            get { return _LYIPCCVCM22556HCLCount; }
            set
            {
                if (string.Equals(_LYIPCCVCM22556HCLCount, value, StringComparison.Ordinal)) return;
                _LYIPCCVCM22556HCLCount = value;
                RaisePropertyChanged(nameof(LYIPCCVCM22556HCLCount));
            }
        }

        private string _LYIPCCVCM22557HCLCount;
        public string LYIPCCVCM22557HCLCount
        {
            get { return _LYIPCCVCM22557HCLCount; }
            set
            {
                if (string.Equals(_LYIPCCVCM22557HCLCount, value, StringComparison.Ordinal)) return;
                _LYIPCCVCM22557HCLCount = value;
                RaisePropertyChanged(nameof(LYIPCCVCM22557HCLCount));
            }
        }

        private string _LYIPCCVCM22641HCLCount;
        public string LYIPCCVCM22641HCLCount
        {
            get { return _LYIPCCVCM22641HCLCount; }
            set
            {
                if (string.Equals(_LYIPCCVCM22641HCLCount, value, StringComparison.Ordinal)) return;
                _LYIPCCVCM22641HCLCount = value;
                RaisePropertyChanged(nameof(LYIPCCVCM22641HCLCount));
            }
        }

        private string _LYIPCCVCM22642CL2Count;
        public string LYIPCCVCM22642CL2Count
        {
            get { return _LYIPCCVCM22642CL2Count; }
            set
            {
                if (string.Equals(_LYIPCCVCM22642CL2Count, value, StringComparison.Ordinal)) return;
                _LYIPCCVCM22642CL2Count = value;
                RaisePropertyChanged(nameof(LYIPCCVCM22642CL2Count));
            }
        }

        private string _LYIPCCVCM22643CL2Count;
        public string LYIPCCVCM22643CL2Count
        {
            get { return _LYIPCCVCM22643CL2Count; }
            set
            {
                if (string.Equals(_LYIPCCVCM22643CL2Count, value, StringComparison.Ordinal)) return;
                _LYIPCCVCM22643CL2Count = value;
                RaisePropertyChanged(nameof(LYIPCCVCM22643CL2Count));
            }
        }

        private string _LYIPCCVCM22644HCLCount;
        public string LYIPCCVCM22644HCLCount
        {
            get { return _LYIPCCVCM22644HCLCount; }
            set
            {
                if (string.Equals(_LYIPCCVCM22644HCLCount, value, StringComparison.Ordinal)) return;
                _LYIPCCVCM22644HCLCount = value;
                RaisePropertyChanged(nameof(LYIPCCVCM22644HCLCount));
            }
        }

        /// <summary>
        /// Group 3 counts, written by setAsyncData3 and reSetAsyncData3 after that group's two
        /// readings.
        /// </summary>
        private string _LYIPCCVCM22645HCLCount;
        public string LYIPCCVCM22645HCLCount
        {
            get { return _LYIPCCVCM22645HCLCount; }
            set
            {
                if (string.Equals(_LYIPCCVCM22645HCLCount, value, StringComparison.Ordinal)) return;
                _LYIPCCVCM22645HCLCount = value;
                RaisePropertyChanged(nameof(LYIPCCVCM22645HCLCount));
            }
        }

        private string _LYIPCCVCM22646HCLCount;
        public string LYIPCCVCM22646HCLCount
        {
            get { return _LYIPCCVCM22646HCLCount; }
            set
            {
                if (string.Equals(_LYIPCCVCM22646HCLCount, value, StringComparison.Ordinal)) return;
                _LYIPCCVCM22646HCLCount = value;
                RaisePropertyChanged(nameof(LYIPCCVCM22646HCLCount));
            }
        }

        /// <summary>
        /// The constructor assigns each of the three commands once; the equality check means that
        /// assigning the same instance again raises nothing.
        /// </summary>
        private DelegateCommand _Page1OpenTapCommand;
        public DelegateCommand Page1OpenTapCommand
        {
            get { return _Page1OpenTapCommand; }
            set
            {
                if (Equals(_Page1OpenTapCommand, value)) return;
                _Page1OpenTapCommand = value;
                RaisePropertyChanged(nameof(Page1OpenTapCommand));
            }
        }

        private DelegateCommand _Page2OpenTapCommand;
        public DelegateCommand Page2OpenTapCommand
        {
            get { return _Page2OpenTapCommand; }
            set
            {
                if (Equals(_Page2OpenTapCommand, value)) return;
                _Page2OpenTapCommand = value;
                RaisePropertyChanged(nameof(Page2OpenTapCommand));
            }
        }

        private DelegateCommand _Page3OpenTapCommand;
        public DelegateCommand Page3OpenTapCommand
        {
            get { return _Page3OpenTapCommand; }
            set
            {
                if (Equals(_Page3OpenTapCommand, value)) return;
                _Page3OpenTapCommand = value;
                RaisePropertyChanged(nameof(Page3OpenTapCommand));
            }
        }
        /// <summary>
        /// These flags select the group the timer refreshes. Each command sets exactly one of the
        /// three to true. Page 1 starts true, so before any command runs the timer refreshes group
        /// 1. The timer checks the flags in the order 1, 2, 3, so if code elsewhere sets several of
        /// them true, the lowest-numbered one wins.
        /// </summary>
        private bool _IsPage1Running = true;
        public bool IsPage1Running
        {
            get { return _IsPage1Running; }
            set
            {
                if (_IsPage1Running == value) return;
                _IsPage1Running = value;
                RaisePropertyChanged(nameof(IsPage1Running));
            }
        }

        private bool _IsPage2Running = false;
        public bool IsPage2Running
        {
            get { return _IsPage2Running; }
            set
            {
                if (_IsPage2Running == value) return;
                _IsPage2Running = value;
                RaisePropertyChanged(nameof(IsPage2Running));
            }
        }

        private bool _IsPage3Running = false;
        public bool IsPage3Running
        {
            get { return _IsPage3Running; }
            set
            {
                if (_IsPage3Running == value) return;
                _IsPage3Running = value;
                RaisePropertyChanged(nameof(IsPage3Running));
            }
        }

        /// <summary>
        /// Numeric reading from the latest getAsyncValueData call that parsed a number. Every point
        /// shares it, so after a group load it holds the last numeric point read, not any
        /// particular point's value. State results such as Bad leave it unchanged.
        /// </summary>
        double _Jarr1;
        public double Jarr1
        {
            get { return _Jarr1; }
            set
            {
                if (_Jarr1 == value) return;
                _Jarr1 = value;
                RaisePropertyChanged(nameof(Jarr1));
            }
        }
        /// <summary>
        /// Timestamp text from the latest value read, whether numeric or a recognized state; a
        /// state name that matches no branch leaves it as it was. Like Jarr1, it reflects only the
        /// last point read. The local JArray in getAsyncCountData has the same name but never
        /// touches this property.
        /// </summary>
        private string _Jarr2 = "";
        public string Jarr2
        {
            get { return _Jarr2; }
            set
            {
                if (string.Equals(_Jarr2, value, StringComparison.Ordinal)) return;
                _Jarr2 = value;
                RaisePropertyChanged(nameof(Jarr2));
            }
        }
        private string _Jarr3 = "";
        public string Jarr3
        {
            get { return _Jarr3; }
            set
            {
                if (string.Equals(_Jarr3, value, StringComparison.Ordinal)) return;
                _Jarr3 = value;
                RaisePropertyChanged(nameof(Jarr3));
            }
        }
        private string _Jarr4 = "";
        public string Jarr4
        {
            get { return _Jarr4; }
            set
            {
                if (string.Equals(_Jarr4, value, StringComparison.Ordinal)) return;
                _Jarr4 = value;
                RaisePropertyChanged(nameof(Jarr4));
            }
        }
        double _Jarr5;
        public double Jarr5
        {
            get { return _Jarr5; }
            set
            {
                if (_Jarr5 == value) return;
                _Jarr5 = value;
                RaisePropertyChanged(nameof(Jarr5));
            }
        }
        private string _Jarr6 = "";
        public string Jarr6
        {
            get { return _Jarr6; }
            set
            {
                if (string.Equals(_Jarr6, value, StringComparison.Ordinal)) return;
                _Jarr6 = value;
                RaisePropertyChanged(nameof(Jarr6));
            }
        }
        private string _Jarr7 = "";
        public string Jarr7
        {
            get { return _Jarr7; }
            set
            {
                if (string.Equals(_Jarr7, value, StringComparison.Ordinal)) return;
                _Jarr7 = value;
                RaisePropertyChanged(nameof(Jarr7));
            }
        }
        private string _Jarr8 = "";
        public string Jarr8
        {
            get { return _Jarr8; }
            set
            {
                if (string.Equals(_Jarr8, value, StringComparison.Ordinal)) return;
                _Jarr8 = value;
                RaisePropertyChanged(nameof(Jarr8));
            }
        }
        /// <summary>
        /// Busy pair. setAsyncData1-3 set IsRunning1 true and IsRunning2 false before their reads
        /// and swap them back afterwards. The failure callbacks in the commands and in
        /// OnNavigatedTo also restore the idle pair. The refresh methods leave both flags alone.
        /// </summary>
        private bool _IsRunning1 = false;
        public bool IsRunning1
        {
            get { return _IsRunning1; }
            set
            {
                if (_IsRunning1 == value) return;
                _IsRunning1 = value;
                RaisePropertyChanged(nameof(IsRunning1));
            }
        }
        private bool _IsRunning2 = false;
        public bool IsRunning2
        {
            get { return _IsRunning2; }
            set
            {
                if (_IsRunning2 == value) return;
                _IsRunning2 = value;
                RaisePropertyChanged(nameof(IsRunning2));
            }
        }

        /// <summary>
        /// Created on the first navigation to the view and kept afterwards. Later navigations
        /// restart this timer instead of building another, so each view model has at most one.
        /// </summary>
        private StoppableTimer _timerScheduled;
        private StoppableTimer timerScheduled
        {
            get { return _timerScheduled; }
            set
            {
                if (Equals(_timerScheduled, value)) return;
                _timerScheduled = value;
                RaisePropertyChanged(nameof(timerScheduled));
            }
        }
        private readonly INavigationService navigationService;
        /// <summary>
        /// Builds the three page commands. Each one first marks its page as current in the IsPage
        /// flags, which moves the timer to that group, and then starts that group's load.
        /// </summary>
        public LYIPCCVCM2PageViewModel(INavigationService navigationService)
        {
            this.navigationService = navigationService;

            Page1OpenTapCommand = new DelegateCommand(() =>
            {
                IsPage1Running = true;
                IsPage2Running = false;
                IsPage3Running = false;
                // The load task is not awaited, so the command returns at the first await inside
                // setAsyncData1. OnFailure receives a callback that puts the busy pair back to
                // idle, because an exception inside the load skips the reset at the end of that
                // method.
                setAsyncData1().OnFailure(() => { IsRunning1 = false; IsRunning2 = true; });
            });
            Page2OpenTapCommand = new DelegateCommand(() =>
            {
                IsPage1Running = false;
                IsPage2Running = true;
                IsPage3Running = false;
                setAsyncData2().OnFailure(() => { IsRunning1 = false; IsRunning2 = true; });
            });
            Page3OpenTapCommand = new DelegateCommand(() =>
            {
                IsPage1Running = false;
                IsPage2Running = false;
                IsPage3Running = true;
                setAsyncData3().OnFailure(() => { IsRunning1 = false; IsRunning2 = true; });
            });
        }

        /// <summary>
        /// Stops the timer so that no refresh runs while the view is away. The timer must already
        /// exist, and OnNavigatedTo is the only place that creates it.
        /// </summary>
        public void OnNavigatedFrom(INavigationParameters parameters)
        {
            timerScheduled.Stop();
        }
        /// <summary>
        /// Loads group 1 on every arrival, whatever the IsPage flags say, while the timer keeps
        /// refreshing the group those flags select. For example, after returning to a view that was
        /// left on page 2, the first load is group 1 but the 30-second refreshes are group 2.
        /// </summary>
        public void OnNavigatedTo(INavigationParameters parameters)
        {
            setAsyncData1().OnFailure(() => { IsRunning1 = false; IsRunning2 = true; });
            // Only the first arrival creates the timer; later arrivals fall through to the restart
            // below.
            if (timerScheduled == null)
            {
                // The callback reads the IsPage flags each time it runs, not when it is created,
                // so a command that switches pages changes what the next run refreshes. Each
                // refresh is queued with Device.BeginInvokeOnMainThread, so the property setters,
                // and the PropertyChanged events that bound controls react to, start on the UI
                // thread.
                timerScheduled = new StoppableTimer(TimeSpan.FromSeconds(30), () =>
                {
                    if (IsPage1Running)
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            reSetAsyncData1();
                        });
                    else if (IsPage2Running)
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            reSetAsyncData2();
                        });
                    else if (IsPage3Running)
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            reSetAsyncData3();
                        });
                });
                timerScheduled.Start();
                // Returns here so that a freshly started timer is not stopped and started again by
                // the lines below.
                return;
            }
            // Restarts the existing timer, which OnNavigatedFrom stopped when the view was left.
            timerScheduled.Stop();
            timerScheduled.Start();
        }
        public void OnNavigatingTo(INavigationParameters parameters)
        {
        }

        /// <summary>
        /// Loads group 1 inside the busy pair. The reads run one after another: six readings at two
        /// HTTP requests each, then six counts at two requests each, for 24 sequential requests.
        /// Each property updates as soon as its own reads finish.
        /// </summary>
        async Task setAsyncData1()
        {
            // Marks the view busy before the first request, so the change is visible before any
            // await yields.
            IsRunning1 = true;
            IsRunning2 = false;
            //上六項PE Tag
            string LYIPCCVCM22549HCLPETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_VCM2_2549_HCL_PE\"} ]";
            // Each tag string is a one-element JSON array holding a server and a tag name; the
            // reader methods deserialize it into PITag and use element 0 only. The PE tags feed
            // the counts below, and the PE2 tags feed the readings.
            string LYIPCCVCM22550HCLPETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_VCM2_2550_HCL_PE\"} ]";
            string LYIPCCVCM22551CL2PETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_VCM2_2551_CL2_PE\"} ]";
            string LYIPCCVCM22552CL2PETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_VCM2_2552_CL2_PE\"} ]";
            string LYIPCCVCM22554HCLPETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_VCM2_2554_HCL_PE\"} ]";
            string LYIPCCVCM22555HCLPETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_VCM2_2555_HCL_PE\"} ]";
            //上六項PV/APH5 Tag
            string LYIPCCVCM22549HCLPE2Tag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_VCM2_2549_HCL_PE2\"} ]";
            string LYIPCCVCM22550HCLPE2Tag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_VCM2_2550_HCL_PE2\"} ]";
            string LYIPCCVCM22551CL2PE2Tag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_VCM2_2551_CL2_PE2\"} ]";
            string LYIPCCVCM22552CL2PE2Tag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_VCM2_2552_CL2_PE2\"} ]";
            string LYIPCCVCM22554HCLPE2Tag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_VCM2_2554_HCL_PE2\"} ]";
            string LYIPCCVCM22555HCLPE2Tag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_VCM2_2555_HCL_PE2\"} ]";

            // Each await finishes before the next read starts, so one slow point delays every
            // later one. If any read throws, the method stops at that point: later properties keep
            // their previous text, and the closing busy reset is skipped, which leaves the reset
            // to the caller's OnFailure callback.
            LYIPCCVCM22549HCLValue = await getAsyncValueData(LYIPCCVCM22549HCLPE2Tag) + " ppm";
            LYIPCCVCM22550HCLValue = await getAsyncValueData(LYIPCCVCM22550HCLPE2Tag) + " ppm";
            LYIPCCVCM22551CL2Value = await getAsyncValueData(LYIPCCVCM22551CL2PE2Tag) + " ppm";
            LYIPCCVCM22552CL2Value = await getAsyncValueData(LYIPCCVCM22552CL2PE2Tag) + " ppm";
            LYIPCCVCM22554HCLValue = await getAsyncValueData(LYIPCCVCM22554HCLPE2Tag) + " ppm";
            LYIPCCVCM22555HCLValue = await getAsyncValueData(LYIPCCVCM22555HCLPE2Tag) + " ppm";

            // Counts come after all six readings, each making its own lookup request and range
            // query.
            LYIPCCVCM22549HCLCount = await getAsyncCountData(LYIPCCVCM22549HCLPETag) + " 次";
            LYIPCCVCM22550HCLCount = await getAsyncCountData(LYIPCCVCM22550HCLPETag) + " 次";
            LYIPCCVCM22551CL2Count = await getAsyncCountData(LYIPCCVCM22551CL2PETag) + " 次";
            LYIPCCVCM22552CL2Count = await getAsyncCountData(LYIPCCVCM22552CL2PETag) + " 次";
            LYIPCCVCM22554HCLCount = await getAsyncCountData(LYIPCCVCM22554HCLPETag) + " 次";
            LYIPCCVCM22555HCLCount = await getAsyncCountData(LYIPCCVCM22555HCLPETag) + " 次";

            Task.WaitAll();
            // Returns to idle only after all twelve reads have completed.
            IsRunning1 = false;
            IsRunning2 = true;
        }

        /// <summary>
        /// Same shape as setAsyncData1 for the six group 2 points, also 24 sequential requests
        /// inside the busy pair.
        /// </summary>
        async Task setAsyncData2()
        {
            IsRunning1 = true;
            IsRunning2 = false;
            //六項PE Tag
            string LYIPCCVCM22556HCLPETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_VCM2_2556_HCL_PE\"} ]";
            string LYIPCCVCM22557HCLPETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_VCM2_2557_HCL_PE\"} ]";
            string LYIPCCVCM22641HCLPETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_VCM2_2641_HCL_PE\"} ]";
            string LYIPCCVCM22642CL2PETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_VCM2_2642_CL2_PE\"} ]";
            string LYIPCCVCM22643CL2PETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_VCM2_2643_CL2_PE\"} ]";
            string LYIPCCVCM22644HCLPETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_VCM2_2644_HCL_PE\"} ]";
            //六項PV/APH5 Tag
            string LYIPCCVCM22556HCLPE2Tag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_VCM2_2556_HCL_PE2\"} ]";
            string LYIPCCVCM22557HCLPE2Tag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_VCM2_2557_HCL_PE2\"} ]";
            string LYIPCCVCM22641HCLPE2Tag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_VCM2_2641_HCL_PE2\"} ]";
            string LYIPCCVCM22642CL2PE2Tag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_VCM2_2642_CL2_PE2\"} ]";
            string LYIPCCVCM22643CL2PE2Tag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_VCM2_2643_CL2_PE2\"} ]";
            string LYIPCCVCM22644HCLPE2Tag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_VCM2_2644_HCL_PE2\"} ]";

            LYIPCCVCM22556HCLValue = await getAsyncValueData(LYIPCCVCM22556HCLPE2Tag) + " ppm";
            LYIPCCVCM22557HCLValue = await getAsyncValueData(LYIPCCVCM22557HCLPE2Tag) + " ppm";
            LYIPCCVCM22641HCLValue = await getAsyncValueData(LYIPCCVCM22641HCLPE2Tag) + " ppm";
            LYIPCCVCM22642CL2Value = await getAsyncValueData(LYIPCCVCM22642CL2PE2Tag) + " ppm";
            LYIPCCVCM22643CL2Value = await getAsyncValueData(LYIPCCVCM22643CL2PE2Tag) + " ppm";
            LYIPCCVCM22644HCLValue = await getAsyncValueData(LYIPCCVCM22644HCLPE2Tag) + " ppm";

            LYIPCCVCM22556HCLCount = await getAsyncCountData(LYIPCCVCM22556HCLPETag) + " 次";
            LYIPCCVCM22557HCLCount = await getAsyncCountData(LYIPCCVCM22557HCLPETag) + " 次";
            LYIPCCVCM22641HCLCount = await getAsyncCountData(LYIPCCVCM22641HCLPETag) + " 次";
            LYIPCCVCM22642CL2Count = await getAsyncCountData(LYIPCCVCM22642CL2PETag) + " 次";
            LYIPCCVCM22643CL2Count = await getAsyncCountData(LYIPCCVCM22643CL2PETag) + " 次";
            LYIPCCVCM22644HCLCount = await getAsyncCountData(LYIPCCVCM22644HCLPETag) + " 次";

            Task.WaitAll();
            IsRunning1 = false;
            IsRunning2 = true;
        }

        /// <summary>
        /// Group 3 version with two points: two readings and two counts, making 8 sequential
        /// requests inside the busy pair.
        /// </summary>
        async Task setAsyncData3()
        {
            IsRunning1 = true;
            IsRunning2 = false;
            //兩項PE Tag
            string LYIPCCVCM22645HCLPETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_VCM2_2645_HCL_PE\"} ]";
            string LYIPCCVCM22646HCLPETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_VCM2_2646_HCL_PE\"} ]";
            //兩項PV/APH5 Tag
            string LYIPCCVCM22645HCLPE2Tag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_VCM2_2645_HCL_PE2\"} ]";
            string LYIPCCVCM22646HCLPE2Tag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_VCM2_2646_HCL_PE2\"} ]";

            LYIPCCVCM22645HCLValue = await getAsyncValueData(LYIPCCVCM22645HCLPE2Tag) + " ppm";
            LYIPCCVCM22646HCLValue = await getAsyncValueData(LYIPCCVCM22646HCLPE2Tag) + " ppm";

            LYIPCCVCM22645HCLCount = await getAsyncCountData(LYIPCCVCM22645HCLPETag) + " 次";
            LYIPCCVCM22646HCLCount = await getAsyncCountData(LYIPCCVCM22646HCLPETag) + " 次";

            Task.WaitAll();
            IsRunning1 = false;
            IsRunning2 = true;
        }

        /// <summary>
        /// Timer refresh for group 1. It makes the same twelve reads as setAsyncData1 but leaves
        /// the busy pair alone, so the periodic refresh never marks the view busy. An exception
        /// stops it partway, and the properties after that point keep their previous text.
        /// </summary>
        async Task reSetAsyncData1()
        {
            //上六項PE Tag
            string LYIPCCVCM22549HCLPETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_VCM2_2549_HCL_PE\"} ]";
            string LYIPCCVCM22550HCLPETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_VCM2_2550_HCL_PE\"} ]";
            string LYIPCCVCM22551CL2PETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_VCM2_2551_CL2_PE\"} ]";
            string LYIPCCVCM22552CL2PETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_VCM2_2552_CL2_PE\"} ]";
            string LYIPCCVCM22554HCLPETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_VCM2_2554_HCL_PE\"} ]";
            string LYIPCCVCM22555HCLPETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_VCM2_2555_HCL_PE\"} ]";
            //上六項PV/APH5 Tag
            string LYIPCCVCM22549HCLPE2Tag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_VCM2_2549_HCL_PE2\"} ]";
            string LYIPCCVCM22550HCLPE2Tag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_VCM2_2550_HCL_PE2\"} ]";
            string LYIPCCVCM22551CL2PE2Tag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_VCM2_2551_CL2_PE2\"} ]";
            string LYIPCCVCM22552CL2PE2Tag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_VCM2_2552_CL2_PE2\"} ]";
            string LYIPCCVCM22554HCLPE2Tag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_VCM2_2554_HCL_PE2\"} ]";
            string LYIPCCVCM22555HCLPE2Tag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_VCM2_2555_HCL_PE2\"} ]";

            LYIPCCVCM22549HCLValue = await getAsyncValueData(LYIPCCVCM22549HCLPE2Tag) + " ppm";
            LYIPCCVCM22550HCLValue = await getAsyncValueData(LYIPCCVCM22550HCLPE2Tag) + " ppm";
            LYIPCCVCM22551CL2Value = await getAsyncValueData(LYIPCCVCM22551CL2PE2Tag) + " ppm";
            LYIPCCVCM22552CL2Value = await getAsyncValueData(LYIPCCVCM22552CL2PE2Tag) + " ppm";
            LYIPCCVCM22554HCLValue = await getAsyncValueData(LYIPCCVCM22554HCLPE2Tag) + " ppm";
            LYIPCCVCM22555HCLValue = await getAsyncValueData(LYIPCCVCM22555HCLPE2Tag) + " ppm";

            LYIPCCVCM22549HCLCount = await getAsyncCountData(LYIPCCVCM22549HCLPETag) + " 次";
            LYIPCCVCM22550HCLCount = await getAsyncCountData(LYIPCCVCM22550HCLPETag) + " 次";
            LYIPCCVCM22551CL2Count = await getAsyncCountData(LYIPCCVCM22551CL2PETag) + " 次";
            LYIPCCVCM22552CL2Count = await getAsyncCountData(LYIPCCVCM22552CL2PETag) + " 次";
            LYIPCCVCM22554HCLCount = await getAsyncCountData(LYIPCCVCM22554HCLPETag) + " 次";
            LYIPCCVCM22555HCLCount = await getAsyncCountData(LYIPCCVCM22555HCLPETag) + " 次";

            Task.WaitAll();
        }

        /// <summary>
        /// Timer refresh for group 2: the same twelve reads as setAsyncData2, without the busy
        /// pair.
        /// </summary>
        async Task reSetAsyncData2()
        {
            //六項PE Tag
            string LYIPCCVCM22556HCLPETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_VCM2_2556_HCL_PE\"} ]";
            string LYIPCCVCM22557HCLPETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_VCM2_2557_HCL_PE\"} ]";
            string LYIPCCVCM22641HCLPETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_VCM2_2641_HCL_PE\"} ]";
            string LYIPCCVCM22642CL2PETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_VCM2_2642_CL2_PE\"} ]";
            string LYIPCCVCM22643CL2PETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_VCM2_2643_CL2_PE\"} ]";
            string LYIPCCVCM22644HCLPETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_VCM2_2644_HCL_PE\"} ]";
            //六項PV/APH5 Tag
            string LYIPCCVCM22556HCLPE2Tag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_VCM2_2556_HCL_PE2\"} ]";
            string LYIPCCVCM22557HCLPE2Tag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_VCM2_2557_HCL_PE2\"} ]";
            string LYIPCCVCM22641HCLPE2Tag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_VCM2_2641_HCL_PE2\"} ]";
            string LYIPCCVCM22642CL2PE2Tag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_VCM2_2642_CL2_PE2\"} ]";
            string LYIPCCVCM22643CL2PE2Tag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_VCM2_2643_CL2_PE2\"} ]";
            string LYIPCCVCM22644HCLPE2Tag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_VCM2_2644_HCL_PE2\"} ]";

            LYIPCCVCM22556HCLValue = await getAsyncValueData(LYIPCCVCM22556HCLPE2Tag) + " ppm";
            LYIPCCVCM22557HCLValue = await getAsyncValueData(LYIPCCVCM22557HCLPE2Tag) + " ppm";
            LYIPCCVCM22641HCLValue = await getAsyncValueData(LYIPCCVCM22641HCLPE2Tag) + " ppm";
            LYIPCCVCM22642CL2Value = await getAsyncValueData(LYIPCCVCM22642CL2PE2Tag) + " ppm";
            LYIPCCVCM22643CL2Value = await getAsyncValueData(LYIPCCVCM22643CL2PE2Tag) + " ppm";
            LYIPCCVCM22644HCLValue = await getAsyncValueData(LYIPCCVCM22644HCLPE2Tag) + " ppm";

            LYIPCCVCM22556HCLCount = await getAsyncCountData(LYIPCCVCM22556HCLPETag) + " 次";
            LYIPCCVCM22557HCLCount = await getAsyncCountData(LYIPCCVCM22557HCLPETag) + " 次";
            LYIPCCVCM22641HCLCount = await getAsyncCountData(LYIPCCVCM22641HCLPETag) + " 次";
            LYIPCCVCM22642CL2Count = await getAsyncCountData(LYIPCCVCM22642CL2PETag) + " 次";
            LYIPCCVCM22643CL2Count = await getAsyncCountData(LYIPCCVCM22643CL2PETag) + " 次";
            LYIPCCVCM22644HCLCount = await getAsyncCountData(LYIPCCVCM22644HCLPETag) + " 次";

            Task.WaitAll();
        }

        /// <summary>
        /// Timer refresh for group 3: four reads and 8 requests, without the busy pair.
        /// </summary>
        async Task reSetAsyncData3()
        {
            //兩項PE Tag
            string LYIPCCVCM22645HCLPETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_VCM2_2645_HCL_PE\"} ]";
            string LYIPCCVCM22646HCLPETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_VCM2_2646_HCL_PE\"} ]";
            //兩項PV/APH5 Tag
            string LYIPCCVCM22645HCLPE2Tag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_VCM2_2645_HCL_PE2\"} ]";
            string LYIPCCVCM22646HCLPE2Tag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_VCM2_2646_HCL_PE2\"} ]";

            LYIPCCVCM22645HCLValue = await getAsyncValueData(LYIPCCVCM22645HCLPE2Tag) + " ppm";
            LYIPCCVCM22646HCLValue = await getAsyncValueData(LYIPCCVCM22646HCLPE2Tag) + " ppm";

            LYIPCCVCM22645HCLCount = await getAsyncCountData(LYIPCCVCM22645HCLPETag) + " 次";
            LYIPCCVCM22646HCLCount = await getAsyncCountData(LYIPCCVCM22646HCLPETag) + " 次";

            Task.WaitAll();
        }

        /// <summary>
        /// Returns one point's current reading as text: the number to two decimals, a recognized
        /// state name, or an empty string when the state name matches no branch. It makes two
        /// requests on one client: a lookup of the point by path, then a request to the value link
        /// that the lookup returns. Along the way it updates the shared Jarr1 and Jarr2, and it may
        /// add an entry to valueData.
        /// </summary>
        async Task<String> getAsyncValueData(string valueTag)
        {
            try
            {
                string value = "";

                // Only element 0 of the tag array is used; an empty array throws here, and the
                // catch below rethrows the exception.
                var webid = JsonConvert.DeserializeObject<List<PITag>>(valueTag)[0];
                using (var client = new HttpClient())
                {
                    // The format string builds path=\\server\tag from the two fields; for example,
                    // server A and tag B give \\A\B.
                    string url = string.Format("https://pivision.example/piwebapi/points?path=\\\\{0}\\{1}", webid.server, webid.tag);
                    // Set before the first request, so both requests on this client carry the
                    // Basic authorization header.
                    client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Basic", "<BASIC_AUTH_CREDENTIALS>");
                    HttpResponseMessage response = await client.GetAsync(url);
                    // A non-success status throws HttpRequestException here, before the body is
                    // read.
                    response.EnsureSuccessStatusCode();

                    string result = await response.Content.ReadAsStringAsync();
                    JObject Obj1 = JObject.Parse(result);

                    // Links.Value in the lookup response holds the full URL of the current value.
                    // If the Links or Value key is missing, the indexer yields null and this line
                    // throws.
                    string url2 = Obj1["Links"]["Value"].ToString();
                    HttpResponseMessage response2 = await client.GetAsync(url2);
                    response2.EnsureSuccessStatusCode();
                    string result2 = await response2.Content.ReadAsStringAsync();
                    JObject Obj2 = JObject.Parse(result2);
                    double num;
                    // A Value whose text parses as a double takes this branch. Both the parse and
                    // the two-decimal format below use the current culture.
                    if (double.TryParse(Obj2["Value"].ToString(), out num))
                    {
                        Jarr1 = Convert.ToDouble(Obj2["Value"].Value<JValue>().ToString());
                        Jarr2 = Convert.ToString(Obj2["Timestamp"].Value<JValue>().ToString());
                        // Fixed two-decimal format: 3.14159 becomes "3.14" and 7 becomes "7.00".
                        value = Jarr1.ToString("0.00");
                    }
                    else if (Convert.ToString(Obj2["Value"]["Name"].Value<JValue>().ToString()) == "Bad")
                    {
                        Jarr2 = Convert.ToString(Obj2["Timestamp"].Value<JValue>().ToString());
                        value = "Bad";
                    }
                    else if (Convert.ToString(Obj2["Value"]["Name"].Value<JValue>().ToString()) == "Scan Off")
                    {
                        Jarr2 = Convert.ToString(Obj2["Timestamp"].Value<JValue>().ToString());
                        value = "Scan Off";
                    }
                    else if (Convert.ToString(Obj2["Value"]["Name"].Value<JValue>().ToString()) == "Configure")
                    {
                        Jarr2 = Convert.ToString(Obj2["Timestamp"].Value<JValue>().ToString());
                        value = "Configure";
                    }
                    else if (Convert.ToString(Obj2["Value"]["Name"].Value<JValue>().ToString()) == "No Data")
                    {
                        Jarr2 = Convert.ToString(Obj2["Timestamp"].Value<JValue>().ToString());
                        value = "No Data";
                    }
                    else if (Convert.ToString(Obj2["Value"]["Name"].Value<JValue>().ToString()) == "I/O Timeout")
                    {
                        Jarr2 = Convert.ToString(Obj2["Timestamp"].Value<JValue>().ToString());
                        value = "I/O Timeout";
                    }
                    else if (Convert.ToString(Obj2["Value"]["Name"].Value<JValue>().ToString()) == "Failed")
                    {
                        Jarr2 = Convert.ToString(Obj2["Timestamp"].Value<JValue>().ToString());
                        value = "Failed";
                    }
                    else if (Convert.ToString(Obj2["Value"]["Name"].Value<JValue>().ToString()) == "Error")
                    {
                        Jarr2 = Convert.ToString(Obj2["Timestamp"].Value<JValue>().ToString());
                        value = "Error";
                    }
                    else if (Convert.ToString(Obj2["Value"]["Name"].Value<JValue>().ToString()) == "Intf Shut")
                    {
                        Jarr2 = Convert.ToString(Obj2["Timestamp"].Value<JValue>().ToString());
                        value = "Intf Shut";
                    }
                    else if (Convert.ToString(Obj2["Value"]["Name"].Value<JValue>().ToString()) == "snapfix")
                    {
                        Jarr2 = Convert.ToString(Obj2["Timestamp"].Value<JValue>().ToString());
                        value = "snapfix";
                    }
                    else if (Convert.ToString(Obj2["Value"]["Name"].Value<JValue>().ToString()) == "Pt Created")
                    {
                        // Only this state and "Not Connect" also add an entry to valueData, keyed
                        // by the point's WebId from the first response, once per point and state.
                        Jarr2 = Convert.ToString(Obj2["Timestamp"].Value<JValue>().ToString());
                        if (!valueData.Any(v => v.Value == "Pt Created" && v.WebID == Obj1["WebId"].ToString()))
                        {
                            // Count and ColumnSpan start at zero, and nothing in this class
                            // changes them later.
                            valueData.Add(new LinkValue4() { Value = "Pt Created", Count = 0, ColumnSpan = 0, WebID = Obj1["WebId"].ToString() });
                        }
                        value = "Pt Created";
                    }
                    else if (Convert.ToString(Obj2["Value"]["Name"].Value<JValue>().ToString()) == "Not Connect")
                    {
                        Jarr2 = Convert.ToString(Obj2["Timestamp"].Value<JValue>().ToString());
                        if (!valueData.Any(v => v.Value == "Not Connect" && v.WebID == Obj1["WebId"].ToString()))
                        {
                            valueData.Add(new LinkValue4() { Value = "Not Connect", Count = 0, ColumnSpan = 0, WebID = Obj1["WebId"].ToString() });
                        }
                        value = "Not Connect";
                    }
                    else if (Convert.ToString(Obj2["Value"]["Name"].Value<JValue>().ToString()) == "Arc Off-line")
                    {
                        Jarr2 = Convert.ToString(Obj2["Timestamp"].Value<JValue>().ToString());
                        value = "Arc Off-line";
                    }
                    else if (Convert.ToString(Obj2["Value"]["Name"].Value<JValue>().ToString()) == "Comm Fail")
                    {
                        Jarr2 = Convert.ToString(Obj2["Timestamp"].Value<JValue>().ToString());
                        value = "Comm Fail";
                    }
                    else if (Convert.ToString(Obj2["Value"]["Name"].Value<JValue>().ToString()) == "Bad Input")
                    {
                        Jarr2 = Convert.ToString(Obj2["Timestamp"].Value<JValue>().ToString());
                        value = "Bad Input";
                    }
                    else if (Convert.ToString(Obj2["Value"]["Name"].Value<JValue>().ToString()) == "No Result")
                    {
                        Jarr2 = Convert.ToString(Obj2["Timestamp"].Value<JValue>().ToString());
                        value = "No Result";
                    }
                    else if (Convert.ToString(Obj2["Value"]["Name"].Value<JValue>().ToString()) == "Shutdown")
                    {
                        Jarr2 = Convert.ToString(Obj2["Timestamp"].Value<JValue>().ToString());
                        value = "Shutdown";
                    }
                    else if (Convert.ToString(Obj2["Value"]["Name"].Value<JValue>().ToString()) == "Calc Failed")
                    {
                        Jarr2 = Convert.ToString(Obj2["Timestamp"].Value<JValue>().ToString());
                        value = "Calc Failed";
                    }
                }
                // Empty when no branch matched; the callers then turn it into " ppm".
                return value;
            }
            catch (Exception ex)
            {
                ex.ToString();
                // throw; rethrows the original exception with its stack trace, so the exception
                // reaches the awaiting load method and, from there, its caller.
                throw;
            }


        }
        /// <summary>
        /// Counts how many values a point recorded in a window on the previous UTC day equal the
        /// word yes in one of three spellings, and returns that number as text. The method has no
        /// catch, so any request or parse failure propagates to the load method that called it.
        /// </summary>
        async Task<String> getAsyncCountData(string valueTag)
        {
            int value = 0;
            // Start of the window: the UTC moment 24 hours ago cut back to midnight, as text in
            // the current culture's default date format. If it is 15:30 UTC now, the start is
            // 00:00 of the previous UTC day.
            var start = DateTime.SpecifyKind(DateTime.UtcNow.AddDays(-1), DateTimeKind.Utc).Date.ToString();

            // End of the window: the same moment 24 hours ago without truncation. In the same
            // example, the window runs from 00:00 to 15:30 of the previous UTC day.
            var end = DateTime.SpecifyKind(DateTime.UtcNow.AddDays(-1), DateTimeKind.Utc).ToString();
            var starty = String.Format("{0:yyyy-MM-ddT00:00:00.000+08:00}", start);
            var endy = String.Format("{0:yyyy-MM-ddTHH:mm:ss.000+08:00}", end);
            
            // As in getAsyncValueData, only element 0 of the tag array is used.
            var webid = JsonConvert.DeserializeObject<List<PITag>>(valueTag)[0];
            using (var client = new HttpClient())
            {
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", "<BASIC_AUTH_CREDENTIALS>");
                // The first request resolves the tag path to the point's WebId and stores it on
                // the PITag. GetStringAsync throws on a non-success status. If the WebId key is
                // missing, the indexer yields null, which Convert.ToString turns into an empty
                // string.
                webid.piwebid = Convert.ToString(JObject.Parse(await client.GetStringAsync(string.Format("https://pivision.example/piwebapi/points?path=\\\\{0}\\{1}", webid.server, webid.tag)))["WebId"]);
                // Recorded values for that WebId between start and end; the query passes
                // boundaryType Inside and asks only for each item's Timestamp and Value.
                string url = string.Format("https://pivision.example/piwebapi/streamsets/{0}/recorded?startTime={1}&endTime={2}&boundaryType=Inside&selectedFields=Items.Timestamp;Items.Value", webid.piwebid, starty, endy);
                HttpResponseMessage response = await client.GetAsync(url);
                response.EnsureSuccessStatusCode();

                string result = await response.Content.ReadAsStringAsync();
                JObject Obj = JObject.Parse(result);

                // Only the first entry of the outer Items array is read, so an empty outer array
                // throws here. This local JArray hides the Jarr2 property, which this method never
                // touches.
                JArray Jarr2 = JArray.Parse(Obj["Items"][0]["Items"].ToString());

                int x = 0;

                // The loop bound comes from the parsed JArray, but each value is read back through
                // Obj. Both come from the same array, so the indices line up.
                for (int j = 0; j < Jarr2.Count; j++)
                {
                    // Matches three spellings exactly. Values Yes, No, yes and YES give 3. A value
                    // like yEs does not match, and neither does an object-valued item, whose
                    // ToString gives JSON text.
                    if (Convert.ToString(Obj["Items"][0]["Items"][j]["Value"].ToString()) == "Yes" ||
                        Convert.ToString(Obj["Items"][0]["Items"][j]["Value"].ToString()) == "YES" ||
                        Convert.ToString(Obj["Items"][0]["Items"][j]["Value"].ToString()) == "yes")
                    {
                        x++;
                    }
                }
                value = x;
            }
            // Decimal text of the count; it is "0" when nothing matched or the window held no
            // values.
            return Convert.ToString(value);



        }
    }
}
