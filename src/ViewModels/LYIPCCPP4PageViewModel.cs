/*
 * Drives a three-tab monitoring page for a fixed set of named process points. For each point it
 * shows the latest reading with a " ppm" suffix and a seven-day event count with a " 次" suffix,
 * all fetched over HTTP from a tag server. Each tab owns one group of points: a tab command flags
 * which tab is active and loads that group, while a timer built on the first navigation reloads
 * whichever group is flagged. Every reading goes through getAsyncValueData or getAsyncCountData,
 * which resolve a point by its path and then make a second request. Results land in bindable
 * properties that raise PropertyChanged for the view, and the busy flags IsRunning1 and IsRunning2
 * are switched around tab loads but not around timer reloads.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Prism.Commands;
using Prism.Navigation;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using lanlaLor.Models;
using Xamarin.Essentials;
using Xamarin.Forms;
using XFLib.Services;
using lanlaLor.Helpers;
using System.Linq;

namespace lanlaLor.ViewModels
{
    /// <summary>
    /// Implements INavigationAware so Prism calls OnNavigatedTo and OnNavigatedFrom, which start
    /// and stop the refresh timer. INotifyPropertyChanged is implemented by hand, and every
    /// property setter below follows the same compare, store, notify pattern through
    /// OnPropertyChanged.
    /// </summary>
    public class LYIPCCPP4PageViewModel : INotifyPropertyChanged, INavigationAware
    {
        /// <summary>
        /// Supplied through the constructor by Prism's navigation container when the view model is
        /// created for the page.
        /// </summary>
        private readonly INavigationService navigationService;
        /// <summary>
        /// Collects points seen in the "Pt Created" or "Not Connect" state, filled from inside
        /// getAsyncValueData while pages load. The setter compares by reference, so assigning the
        /// same instance raises nothing. Items added later are announced by the collection's own
        /// change events, not by this property.
        /// </summary>
        private ObservableCollection<LinkValue4> _valueData = new ObservableCollection<LinkValue4>();
        public ObservableCollection<LinkValue4> valueData
        {
            get { return _valueData; }
            set
            {
                // Equals here is reference equality for collections, so a different collection
                // with identical items still counts as a change and notifies.
                if (Equals(_valueData, value)) return;
                _valueData = value;
                OnPropertyChanged();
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
                OnPropertyChanged();
            }
        }
        private string _aiTags;
        public string aiTags
        {
            get { return _aiTags; }
            set
            {
                if (_aiTags == value)
                    return;
                _aiTags = value;
                OnPropertyChanged();
            }
        }

        private string _diTags;
        public string diTags
        {
            get { return _diTags; }
            set
            {
                if (_diTags == value)
                    return;
                _diTags = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// First of seventeen reading properties, one per point. Each holds the formatted latest
        /// value plus " ppm", or a state name plus " ppm" such as "Bad ppm", or only " ppm" when
        /// getAsyncValueData matched no known state. Points 2001 to 2006 are written by the page 1
        /// loaders, 2007 to 2010 plus 3001 and 3002 by the page 2 loaders, and 3003 to 3007 by the
        /// page 3 loaders.
        /// </summary>
        private string _LYIPCCPP42001H2Value;
        public string LYIPCCPP42001H2Value
        {
            get { return _LYIPCCPP42001H2Value; }
            set
            {
                // String equality is by value, so writing the same text again on a refresh raises
                // no PropertyChanged and the bound label is left as it is.
                if (_LYIPCCPP42001H2Value == value) return;
                _LYIPCCPP42001H2Value = value;
                OnPropertyChanged();
            }
        }
        private string _LYIPCCPP42002C7H16Value;
        public string LYIPCCPP42002C7H16Value
        {
            get { return _LYIPCCPP42002C7H16Value; }
            set
            {
                if (_LYIPCCPP42002C7H16Value == value) return;
                _LYIPCCPP42002C7H16Value = value;
                OnPropertyChanged();
            }
        }
        private string _LYIPCCPP42003C7H16Value;
        public string LYIPCCPP42003C7H16Value
        {
            get { return _LYIPCCPP42003C7H16Value; }
            set
            {
                if (_LYIPCCPP42003C7H16Value == value) return;
                _LYIPCCPP42003C7H16Value = value;
                OnPropertyChanged();
            }
        }
        private string _LYIPCCPP42004C7H16Value;
        public string LYIPCCPP42004C7H16Value
        {
            get { return _LYIPCCPP42004C7H16Value; }
            set
            {
                if (_LYIPCCPP42004C7H16Value == value) return;
                _LYIPCCPP42004C7H16Value = value;
                OnPropertyChanged();
            }
        }
        private string _LYIPCCPP42005C7H16Value;
        public string LYIPCCPP42005C7H16Value
        {
            get { return _LYIPCCPP42005C7H16Value; }
            set
            {
                if (_LYIPCCPP42005C7H16Value == value) return;
                _LYIPCCPP42005C7H16Value = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// Points 2006 and 2007 use the C3H6 part in both their property names and their tag
        /// strings, while the others after 2001 use C7H16. Property names and tag text are paired
        /// by hand in each loader, so renaming one side means editing every loader that writes it.
        /// </summary>
        private string _LYIPCCPP42006C3H6Value;
        public string LYIPCCPP42006C3H6Value
        {
            get { return _LYIPCCPP42006C3H6Value; }
            set
            {
                if (_LYIPCCPP42006C3H6Value == value) return;
                _LYIPCCPP42006C3H6Value = value;
                OnPropertyChanged();
            }
        }
        private string _LYIPCCPP42007C3H6Value;
        public string LYIPCCPP42007C3H6Value
        {
            get { return _LYIPCCPP42007C3H6Value; }
            set
            {
                if (_LYIPCCPP42007C3H6Value == value) return;
                _LYIPCCPP42007C3H6Value = value;
                OnPropertyChanged();
            }
        }
        private string _LYIPCCPP42008C7H16Value;
        public string LYIPCCPP42008C7H16Value
        {
            get { return _LYIPCCPP42008C7H16Value; }
            set
            {
                if (_LYIPCCPP42008C7H16Value == value) return;
                _LYIPCCPP42008C7H16Value = value;
                OnPropertyChanged();
            }
        }
        private string _LYIPCCPP42009C7H16Value;
        public string LYIPCCPP42009C7H16Value
        {
            get { return _LYIPCCPP42009C7H16Value; }
            set
            {
                if (_LYIPCCPP42009C7H16Value == value) return;
                _LYIPCCPP42009C7H16Value = value;
                OnPropertyChanged();
            }
        }
        private string _LYIPCCPP42010C7H16Value;
        public string LYIPCCPP42010C7H16Value
        {
            get { return _LYIPCCPP42010C7H16Value; }
            set
            {
                if (_LYIPCCPP42010C7H16Value == value) return;
                _LYIPCCPP42010C7H16Value = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// Despite the 43 prefix, the 3001 and 3002 points belong to the second tab's group; the
        /// third tab's group starts at 3003.
        /// </summary>
        private string _LYIPCCPP43001C7H16Value;
        public string LYIPCCPP43001C7H16Value
        {
            get { return _LYIPCCPP43001C7H16Value; }
            set
            {
                if (_LYIPCCPP43001C7H16Value == value) return;
                _LYIPCCPP43001C7H16Value = value;
                OnPropertyChanged();
            }
        }
        private string _LYIPCCPP43002C7H16Value;
        public string LYIPCCPP43002C7H16Value
        {
            get { return _LYIPCCPP43002C7H16Value; }
            set
            {
                if (_LYIPCCPP43002C7H16Value == value) return;
                _LYIPCCPP43002C7H16Value = value;
                OnPropertyChanged();
            }
        }
        private string _LYIPCCPP43003C7H16Value;
        public string LYIPCCPP43003C7H16Value
        {
            get { return _LYIPCCPP43003C7H16Value; }
            set
            {
                if (_LYIPCCPP43003C7H16Value == value) return;
                _LYIPCCPP43003C7H16Value = value;
                OnPropertyChanged();
            }
        }
        private string _LYIPCCPP43004C7H16Value;
        public string LYIPCCPP43004C7H16Value
        {
            get { return _LYIPCCPP43004C7H16Value; }
            set
            {
                if (_LYIPCCPP43004C7H16Value == value) return;
                _LYIPCCPP43004C7H16Value = value;
                OnPropertyChanged();
            }
        }
        private string _LYIPCCPP43005C7H16Value;
        public string LYIPCCPP43005C7H16Value
        {
            get { return _LYIPCCPP43005C7H16Value; }
            set
            {
                if (_LYIPCCPP43005C7H16Value == value) return;
                _LYIPCCPP43005C7H16Value = value;
                OnPropertyChanged();
            }
        }
        private string _LYIPCCPP43006C7H16Value;
        public string LYIPCCPP43006C7H16Value
        {
            get { return _LYIPCCPP43006C7H16Value; }
            set
            {
                if (_LYIPCCPP43006C7H16Value == value) return;
                _LYIPCCPP43006C7H16Value = value;
                OnPropertyChanged();
            }
        }
        private string _LYIPCCPP43007C7H16Value;
        public string LYIPCCPP43007C7H16Value
        {
            get { return _LYIPCCPP43007C7H16Value; }
            set
            {
                if (_LYIPCCPP43007C7H16Value == value) return;
                _LYIPCCPP43007C7H16Value = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// First of seventeen count properties, mirroring the reading properties point for point.
        /// Each holds the integer text from getAsyncCountData plus " 次", so a summary count of 12
        /// shows as "12 次".
        /// </summary>
        private string _LYIPCCPP42001H2Count;
        public string LYIPCCPP42001H2Count
        {
            get { return _LYIPCCPP42001H2Count; }
            set
            {
                if (_LYIPCCPP42001H2Count == value) return;
                _LYIPCCPP42001H2Count = value;
                OnPropertyChanged();
            }
        }
        private string _LYIPCCPP42002C7H16Count;
        public string LYIPCCPP42002C7H16Count
        {
            get { return _LYIPCCPP42002C7H16Count; }
            set
            {
                if (_LYIPCCPP42002C7H16Count == value) return;
                _LYIPCCPP42002C7H16Count = value;
                OnPropertyChanged();
            }
        }
        private string _LYIPCCPP42003C7H16Count;
        public string LYIPCCPP42003C7H16Count
        {
            get { return _LYIPCCPP42003C7H16Count; }
            set
            {
                if (_LYIPCCPP42003C7H16Count == value) return;
                _LYIPCCPP42003C7H16Count = value;
                OnPropertyChanged();
            }
        }
        private string _LYIPCCPP42004C7H16Count;
        public string LYIPCCPP42004C7H16Count
        {
            get { return _LYIPCCPP42004C7H16Count; }
            set
            {
                if (_LYIPCCPP42004C7H16Count == value) return;
                _LYIPCCPP42004C7H16Count = value;
                OnPropertyChanged();
            }
        }
        private string _LYIPCCPP42005C7H16Count;
        public string LYIPCCPP42005C7H16Count
        {
            get { return _LYIPCCPP42005C7H16Count; }
            set
            {
                if (_LYIPCCPP42005C7H16Count == value) return;
                _LYIPCCPP42005C7H16Count = value;
                OnPropertyChanged();
            }
        }
        private string _LYIPCCPP42006C3H6Count;
        public string LYIPCCPP42006C3H6Count
        {
            get { return _LYIPCCPP42006C3H6Count; }
            set
            {
                if (_LYIPCCPP42006C3H6Count == value) return;
                _LYIPCCPP42006C3H6Count = value;
                OnPropertyChanged();
            }
        }
        private string _LYIPCCPP42007C3H6Count;
        public string LYIPCCPP42007C3H6Count
        {
            get { return _LYIPCCPP42007C3H6Count; }
            set
            {
                if (_LYIPCCPP42007C3H6Count == value) return;
                _LYIPCCPP42007C3H6Count = value;
                OnPropertyChanged();
            }
        }
        private string _LYIPCCPP42008C7H16Count;
        public string LYIPCCPP42008C7H16Count
        {
            get { return _LYIPCCPP42008C7H16Count; }
            set
            {
                if (_LYIPCCPP42008C7H16Count == value) return;
                _LYIPCCPP42008C7H16Count = value;
                OnPropertyChanged();
            }
        }
        private string _LYIPCCPP42009C7H16Count;
        public string LYIPCCPP42009C7H16Count
        {
            get { return _LYIPCCPP42009C7H16Count; }
            set
            {
                if (_LYIPCCPP42009C7H16Count == value) return;
                _LYIPCCPP42009C7H16Count = value;
                OnPropertyChanged();
            }
        }
        private string _LYIPCCPP42010C7H16Count;
        public string LYIPCCPP42010C7H16Count
        {
            get { return _LYIPCCPP42010C7H16Count; }
            set
            {
                if (_LYIPCCPP42010C7H16Count == value) return;
                _LYIPCCPP42010C7H16Count = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// Like the reading properties, the 3001 and 3002 counts are filled by the page 2 loaders
        /// and the 3003 to 3007 counts by the page 3 loaders.
        /// </summary>
        private string _LYIPCCPP43001C7H16Count;
        public string LYIPCCPP43001C7H16Count
        {
            get { return _LYIPCCPP43001C7H16Count; }
            set
            {
                if (_LYIPCCPP43001C7H16Count == value) return;
                _LYIPCCPP43001C7H16Count = value;
                OnPropertyChanged();
            }
        }
        private string _LYIPCCPP43002C7H16Count;
        public string LYIPCCPP43002C7H16Count
        {
            get { return _LYIPCCPP43002C7H16Count; }
            set
            {
                if (_LYIPCCPP43002C7H16Count == value) return;
                _LYIPCCPP43002C7H16Count = value;
                OnPropertyChanged();
            }
        }
        private string _LYIPCCPP43003C7H16Count;
        public string LYIPCCPP43003C7H16Count
        {
            get { return _LYIPCCPP43003C7H16Count; }
            set
            {
                if (_LYIPCCPP43003C7H16Count == value) return;
                _LYIPCCPP43003C7H16Count = value;
                OnPropertyChanged();
            }
        }
        private string _LYIPCCPP43004C7H16Count;
        public string LYIPCCPP43004C7H16Count
        {
            get { return _LYIPCCPP43004C7H16Count; }
            set
            {
                if (_LYIPCCPP43004C7H16Count == value) return;
                _LYIPCCPP43004C7H16Count = value;
                OnPropertyChanged();
            }
        }
        private string _LYIPCCPP43005C7H16Count;
        public string LYIPCCPP43005C7H16Count
        {
            get { return _LYIPCCPP43005C7H16Count; }
            set
            {
                if (_LYIPCCPP43005C7H16Count == value) return;
                _LYIPCCPP43005C7H16Count = value;
                OnPropertyChanged();
            }
        }
        private string _LYIPCCPP43006C7H16Count;
        public string LYIPCCPP43006C7H16Count
        {
            get { return _LYIPCCPP43006C7H16Count; }
            set
            {
                if (_LYIPCCPP43006C7H16Count == value) return;
                _LYIPCCPP43006C7H16Count = value;
                OnPropertyChanged();
            }
        }
        private string _LYIPCCPP43007C7H16Count;
        public string LYIPCCPP43007C7H16Count
        {
            get { return _LYIPCCPP43007C7H16Count; }
            set
            {
                if (_LYIPCCPP43007C7H16Count == value) return;
                _LYIPCCPP43007C7H16Count = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// The three tab commands are assigned once in the constructor. The setter's notification
        /// would only matter if a command were replaced afterwards.
        /// </summary>
        private DelegateCommand _page1OpenTapCommand;
        public DelegateCommand Page1OpenTapCommand
        {
            get { return _page1OpenTapCommand; }
            set
            {
                if (Equals(_page1OpenTapCommand, value)) return;
                _page1OpenTapCommand = value;
                OnPropertyChanged();
            }
        }

        private DelegateCommand _page2OpenTapCommand;
        public DelegateCommand Page2OpenTapCommand
        {
            get { return _page2OpenTapCommand; }
            set
            {
                if (Equals(_page2OpenTapCommand, value)) return;
                _page2OpenTapCommand = value;
                OnPropertyChanged();
            }
        }
        private DelegateCommand _page3OpenTapCommand;
        public DelegateCommand Page3OpenTapCommand
        {
            get { return _page3OpenTapCommand; }
            set
            {
                if (Equals(_page3OpenTapCommand, value)) return;
                _page3OpenTapCommand = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// After any tab command runs, exactly one of the three page flags is true. Page 1 starts
        /// true, so before any tab is tapped the timer refreshes the first group, the same group
        /// OnNavigatedTo loads.
        /// </summary>
        private bool _isPage1Running = true;
        public bool IsPage1Running
        {
            get { return _isPage1Running; }
            set
            {
                if (_isPage1Running == value) return;
                _isPage1Running = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// Starts false along with IsPage3Running, so the timer callback picks page 1 until a tab
        /// command changes the flags.
        /// </summary>
        private bool _isPage2Running;
        public bool IsPage2Running
        {
            get { return _isPage2Running; }
            set
            {
                if (_isPage2Running == value) return;
                _isPage2Running = value;
                OnPropertyChanged();
            }
        }

        private bool _isPage3Running;
        public bool IsPage3Running
        {
            get { return _isPage3Running; }
            set
            {
                if (_isPage3Running == value) return;
                _isPage3Running = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// Jarr1 and Jarr2 hold the numeric reading and the timestamp text of whichever point
        /// getAsyncValueData parsed most recently. After a page load they reflect the last point
        /// fetched, not any particular point. Jarr2 is also written in every named state branch,
        /// while Jarr1 then keeps the number from an earlier point.
        /// </summary>
        private double _jarr1;
        public double Jarr1
        {
            get { return _jarr1; }
            set
            {
                // Doubles are compared with ==, so an identical reading raises no notification. A
                // NaN never compares equal to itself and would notify on every set.
                if (_jarr1 == value) return;
                _jarr1 = value;
                OnPropertyChanged();
            }
        }
        private string _jarr2;
        public string Jarr2
        {
            get { return _jarr2; }
            set
            {
                if (_jarr2 == value) return;
                _jarr2 = value;
                OnPropertyChanged();
            }
        }
        private string _jarr3;
        public string Jarr3
        {
            get { return _jarr3; }
            set
            {
                if (_jarr3 == value) return;
                _jarr3 = value;
                OnPropertyChanged();
            }
        }
        private string _jarr4;
        public string Jarr4
        {
            get { return _jarr4; }
            set
            {
                if (_jarr4 == value) return;
                _jarr4 = value;
                OnPropertyChanged();
            }
        }
        private double _jarr5;
        public double Jarr5
        {
            get { return _jarr5; }
            set
            {
                if (_jarr5 == value) return;
                _jarr5 = value;
                OnPropertyChanged();
            }
        }
        private string _jarr6;
        public string Jarr6
        {
            get { return _jarr6; }
            set
            {
                if (_jarr6 == value) return;
                _jarr6 = value;
                OnPropertyChanged();
            }
        }
        private string _jarr7;
        public string Jarr7
        {
            get { return _jarr7; }
            set
            {
                if (_jarr7 == value) return;
                _jarr7 = value;
                OnPropertyChanged();
            }
        }
        private string _jarr8;
        public string Jarr8
        {
            get { return _jarr8; }
            set
            {
                if (_jarr8 == value) return;
                _jarr8 = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// IsRunning1 and IsRunning2 are always set as an opposite pair. They become true/false
        /// when setAsyncData1, 2 or 3 starts, and false/true when that load finishes or when the
        /// OnFailure callbacks in the constructor or OnNavigatedTo run.
        /// </summary>
        private bool _isRunning1;
        public bool IsRunning1
        {
            get { return _isRunning1; }
            set
            {
                if (_isRunning1 == value) return;
                _isRunning1 = value;
                OnPropertyChanged();
            }
        }
        private bool _isRunning2;
        public bool IsRunning2
        {
            get { return _isRunning2; }
            set
            {
                if (_isRunning2 == value) return;
                _isRunning2 = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// Created on the first OnNavigatedTo and kept for the life of the view model, so later
        /// arrivals restart the same timer instead of adding more.
        /// </summary>
        private StoppableTimer _timerScheduled;
        private StoppableTimer timerScheduled
        {
            get { return _timerScheduled; }
            set
            {
                if (Equals(_timerScheduled, value)) return;
                _timerScheduled = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// Builds the three tab commands. Each command sets its own page flag and clears the other
        /// two before loading, so a timer tick during or after the load refreshes the same group.
        /// The command does not await the load; the task runs on, and its failure path goes through
        /// the OnFailure callback.
        /// </summary>
        public LYIPCCPP4PageViewModel(INavigationService navigationService)
        {
            this.navigationService = navigationService;

            this.Page1OpenTapCommand = new DelegateCommand(() =>
            {
                IsPage1Running = true;
                IsPage2Running = false;
                IsPage3Running = false;
                // The OnFailure lambda sets the same busy-flag pair a finished load sets, so after
                // an exception the flags do not stay in their loading state.
                setAsyncData1().OnFailure(() => { IsRunning1 = false; IsRunning2 = true; });
            });
            this.Page2OpenTapCommand = new DelegateCommand(() =>
            {
                IsPage1Running = false;
                IsPage2Running = true;
                IsPage3Running = false;
                // Same shape as the page 1 command, but for the second group; only the flag that
                // is set true and the loader differ.
                setAsyncData2().OnFailure(() => { IsRunning1 = false; IsRunning2 = true; });
            });

            this.Page3OpenTapCommand = new DelegateCommand(() =>
            {
                IsPage1Running = false;
                IsPage2Running = false;
                IsPage3Running = true;
                // The third group has five points, so this load makes ten fetches where the other
                // two tabs make twelve.
                setAsyncData3().OnFailure(() => { IsRunning1 = false; IsRunning2 = true; });
            });
        }
        /// <summary>
        /// Stops the shared timer when the page is left, so no reloads run while another page is
        /// shown. OnNavigatedTo starts it again on return.
        /// </summary>
        public void OnNavigatedFrom(INavigationParameters parameters)
        {
            timerScheduled.Stop();
        }
        /// <summary>
        /// On every arrival this loads the first group with the busy flags on, whatever page flag
        /// is set, and then makes sure the timer is running.
        /// </summary>
        public void OnNavigatedTo(INavigationParameters parameters)
        {
            setAsyncData1().OnFailure(() => { IsRunning1 = false; IsRunning2 = true; });

            if (timerScheduled == null)
            {
                // The timer is given a 30-second span and a callback. The callback picks a group
                // by the first true flag in the order page 1, 2, 3 and dispatches that group's
                // reload to the main thread. The reload's awaits then resume on the UI context, so
                // its property setters raise PropertyChanged there.
                timerScheduled = new StoppableTimer(TimeSpan.FromSeconds(30), () =>
                {

                    if (IsPage1Running)
                    {
                        // The reload task returned here is not awaited by the dispatched lambda;
                        // the timer callback returns as soon as the work is queued.
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            reSetAsyncData1();
                        });

                    }
                    else if (IsPage2Running)
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            reSetAsyncData2();
                        });

                    }
                    else if (IsPage3Running)
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            reSetAsyncData3();
                        });

                    }

                });
                // Started only after the initial load has been kicked off; that load is not
                // awaited, so the two run side by side.
                timerScheduled.Start();

            }
            else
            {
                // On later arrivals the existing timer is stopped and started again. Its callback
                // reads the page flags on each tick, so it follows tab changes without being
                // rebuilt.
                timerScheduled.Stop();
                timerScheduled.Start();
            }
        }
        /// <summary>
        /// Left empty: all loading and timer work starts in OnNavigatedTo, after navigation
        /// completes.
        /// </summary>
        public void OnNavigatingTo(INavigationParameters parameters)
        {

        }
        /// <summary>
        /// Loads tab 1's six points. It fetches six readings from the PE2 tags first, then six
        /// counts from the PE tags, awaiting each in turn. The twelve fetches (two HTTP GETs each,
        /// twenty-four in all) run one after another, and each property updates as soon as its own
        /// fetch finishes. The busy flags are raised at the start and cleared only after the last
        /// count.
        /// </summary>
        private async Task setAsyncData1()
        {
            IsRunning1 = true;
            IsRunning2 = false;
            // Each tag string is a one-element JSON array naming a server and a tag. The fetch
            // helpers deserialize it into PITag items and use only the first. In every loader, the
            // PE tags feed counts and the PE2 tags feed readings.
            string LYIPCCPP42001H2PETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_PP4_2001_H2_PE\"} ]";
            string LYIPCCPP42002C7H16PETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_PP4_2002_C7H16_PE\"} ]";
            string LYIPCCPP42003C7H16PETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_PP4_2003_C7H16_PE\"} ]";
            string LYIPCCPP42004C7H16PETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_PP4_2004_C7H16_PE\"} ]";
            string LYIPCCPP42005C7H16PETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_PP4_2005_C7H16_PE\"} ]";
            string LYIPCCPP42006C3H6PETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_PP4_2006_C3H6_PE\"} ]";

            string LYIPCCPP42001H2PE2Tag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_PP4_2001_H2_PE2\"} ]";
            string LYIPCCPP42002C7H16PE2Tag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_PP4_2002_C7H16_PE2\"} ]";
            string LYIPCCPP42003C7H16PE2Tag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_PP4_2003_C7H16_PE2\"} ]";
            string LYIPCCPP42004C7H16PE2Tag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_PP4_2004_C7H16_PE2\"} ]";
            string LYIPCCPP42005C7H16PE2Tag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_PP4_2005_C7H16_PE2\"} ]";
            string LYIPCCPP42006C3H6PE2Tag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_PP4_2006_C3H6_PE2\"} ]";


            // The " ppm" suffix is appended to whatever text comes back, including state names, so
            // a "Bad" state is shown as "Bad ppm" and an unmatched state as " ppm".
            LYIPCCPP42001H2Value = await getAsyncValueData(LYIPCCPP42001H2PE2Tag) + " ppm";
            LYIPCCPP42002C7H16Value = await getAsyncValueData(LYIPCCPP42002C7H16PE2Tag) + " ppm";
            LYIPCCPP42003C7H16Value = await getAsyncValueData(LYIPCCPP42003C7H16PE2Tag) + " ppm";
            LYIPCCPP42004C7H16Value = await getAsyncValueData(LYIPCCPP42004C7H16PE2Tag) + " ppm";
            LYIPCCPP42005C7H16Value = await getAsyncValueData(LYIPCCPP42005C7H16PE2Tag) + " ppm";
            LYIPCCPP42006C3H6Value = await getAsyncValueData(LYIPCCPP42006C3H6PE2Tag) + " ppm";
            // Counts start only after all six readings are done. " 次" is appended to the integer
            // text, so a count of zero shows as "0 次".
            LYIPCCPP42001H2Count = await getAsyncCountData(LYIPCCPP42001H2PETag) + " 次";
            LYIPCCPP42002C7H16Count = await getAsyncCountData(LYIPCCPP42002C7H16PETag) + " 次";
            LYIPCCPP42003C7H16Count = await getAsyncCountData(LYIPCCPP42003C7H16PETag) + " 次";
            LYIPCCPP42004C7H16Count = await getAsyncCountData(LYIPCCPP42004C7H16PETag) + " 次";
            LYIPCCPP42005C7H16Count = await getAsyncCountData(LYIPCCPP42005C7H16PETag) + " 次";
            LYIPCCPP42006C3H6Count = await getAsyncCountData(LYIPCCPP42006C3H6PETag) + " 次";
            Task.WaitAll();
            // Reached only after all twelve fetches complete without throwing.
            IsRunning1 = false;
            IsRunning2 = true;
        }
        /// <summary>
        /// Same sequence as setAsyncData1 for tab 2's group: points 2007 to 2010 plus 3001 and
        /// 3002, six readings then six counts, all in series.
        /// </summary>
        private async Task setAsyncData2()
        {
            IsRunning1 = true;
            IsRunning2 = false;
            string LYIPCCPP42007C3H6PETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_PP4_2007_C3H6_PE\"} ]";
            string LYIPCCPP42008C7H16PETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_PP4_2008_C7H16_PE\"} ]";
            string LYIPCCPP42009C7H16PETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_PP4_2009_C7H16_PE\"} ]";
            string LYIPCCPP42010C7H16PETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_PP4_2010_C7H16_PE\"} ]";
            string LYIPCCPP43001C7H16PETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_PP4_3001_C7H16_PE\"} ]";
            string LYIPCCPP43002C7H16PETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_PP4_3002_C7H16_PE\"} ]";
            string LYIPCCPP42007C3H6PE2Tag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_PP4_2007_C3H6_PE2\"} ]";
            string LYIPCCPP42008C7H16PE2Tag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_PP4_2008_C7H16_PE2\"} ]";
            string LYIPCCPP42009C7H16PE2Tag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_PP4_2009_C7H16_PE2\"} ]";
            string LYIPCCPP42010C7H16PE2Tag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_PP4_2010_C7H16_PE2\"} ]";
            string LYIPCCPP43001C7H16PE2Tag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_PP4_3001_C7H16_PE2\"} ]";
            string LYIPCCPP43002C7H16PE2Tag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_PP4_3002_C7H16_PE2\"} ]";

            // Point 2007 uses a C3H6 tag like 2006, so its property and tag names differ in
            // pattern from its neighbours here.
            LYIPCCPP42007C3H6Value = await getAsyncValueData(LYIPCCPP42007C3H6PE2Tag) + " ppm";
            LYIPCCPP42008C7H16Value = await getAsyncValueData(LYIPCCPP42008C7H16PE2Tag) + " ppm";
            LYIPCCPP42009C7H16Value = await getAsyncValueData(LYIPCCPP42009C7H16PE2Tag) + " ppm";
            LYIPCCPP42010C7H16Value = await getAsyncValueData(LYIPCCPP42010C7H16PE2Tag) + " ppm";
            LYIPCCPP43001C7H16Value = await getAsyncValueData(LYIPCCPP43001C7H16PE2Tag) + " ppm";
            LYIPCCPP43002C7H16Value = await getAsyncValueData(LYIPCCPP43002C7H16PE2Tag) + " ppm";
            // Counts again follow all readings, so a failing count fetch never leaves a reading
            // unset.
            LYIPCCPP42007C3H6Count = await getAsyncCountData(LYIPCCPP42007C3H6PETag) + " 次";
            LYIPCCPP42008C7H16Count = await getAsyncCountData(LYIPCCPP42008C7H16PETag) + " 次";
            LYIPCCPP42009C7H16Count = await getAsyncCountData(LYIPCCPP42009C7H16PETag) + " 次";
            LYIPCCPP42010C7H16Count = await getAsyncCountData(LYIPCCPP42010C7H16PETag) + " 次";
            LYIPCCPP43001C7H16Count = await getAsyncCountData(LYIPCCPP43001C7H16PETag) + " 次";
            LYIPCCPP43002C7H16Count = await getAsyncCountData(LYIPCCPP43002C7H16PETag) + " 次";
            Task.WaitAll();
            IsRunning1 = false;
            IsRunning2 = true;
        }
        /// <summary>
        /// Same sequence for tab 3's five points, 3003 to 3007: five readings then five counts, ten
        /// fetches and twenty GETs in series.
        /// </summary>
        private async Task setAsyncData3()
        {
            IsRunning1 = true;
            IsRunning2 = false;
            string LYIPCCPP43003C7H16PETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_PP4_3003_C7H16_PE\"} ]";
            string LYIPCCPP43004C7H16PETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_PP4_3004_C7H16_PE\"} ]";
            string LYIPCCPP43005C7H16PETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_PP4_3005_C7H16_PE\"} ]";
            string LYIPCCPP43006C7H16PETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_PP4_3006_C7H16_PE\"} ]";
            string LYIPCCPP43007C7H16PETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_PP4_3007_C7H16_PE\"} ]";
            string LYIPCCPP43003C7H16PE2Tag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_PP4_3003_C7H16_PE2\"} ]";
            string LYIPCCPP43004C7H16PE2Tag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_PP4_3004_C7H16_PE2\"} ]";
            string LYIPCCPP43005C7H16PE2Tag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_PP4_3005_C7H16_PE2\"} ]";
            string LYIPCCPP43006C7H16PE2Tag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_PP4_3006_C7H16_PE2\"} ]";
            string LYIPCCPP43007C7H16PE2Tag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_PP4_3007_C7H16_PE2\"} ]";
            // Readings for the third group; each await finishes both GETs for one point before the
            // next starts.
            LYIPCCPP43003C7H16Value = await getAsyncValueData(LYIPCCPP43003C7H16PE2Tag) + " ppm";
            LYIPCCPP43004C7H16Value = await getAsyncValueData(LYIPCCPP43004C7H16PE2Tag) + " ppm";
            LYIPCCPP43005C7H16Value = await getAsyncValueData(LYIPCCPP43005C7H16PE2Tag) + " ppm";
            LYIPCCPP43006C7H16Value = await getAsyncValueData(LYIPCCPP43006C7H16PE2Tag) + " ppm";
            LYIPCCPP43007C7H16Value = await getAsyncValueData(LYIPCCPP43007C7H16PE2Tag) + " ppm";
            LYIPCCPP43003C7H16Count = await getAsyncCountData(LYIPCCPP43003C7H16PETag) + " 次";
            LYIPCCPP43004C7H16Count = await getAsyncCountData(LYIPCCPP43004C7H16PETag) + " 次";
            LYIPCCPP43005C7H16Count = await getAsyncCountData(LYIPCCPP43005C7H16PETag) + " 次";
            LYIPCCPP43006C7H16Count = await getAsyncCountData(LYIPCCPP43006C7H16PETag) + " 次";
            LYIPCCPP43007C7H16Count = await getAsyncCountData(LYIPCCPP43007C7H16PETag) + " 次";
            Task.WaitAll();
            IsRunning1 = false;
            IsRunning2 = true;
        }
        /// <summary>
        /// Timer-driven twin of setAsyncData1, with the same tags, the same order and the same
        /// property writes. It never touches IsRunning1 or IsRunning2, so a periodic refresh
        /// updates values in place without entering the loading state. Changing the tag list of a
        /// group means editing both twins the same way.
        /// </summary>
        private async Task reSetAsyncData1()
        {
            string LYIPCCPP42001H2PETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_PP4_2001_H2_PE\"} ]";
            string LYIPCCPP42002C7H16PETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_PP4_2002_C7H16_PE\"} ]";
            string LYIPCCPP42003C7H16PETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_PP4_2003_C7H16_PE\"} ]";
            string LYIPCCPP42004C7H16PETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_PP4_2004_C7H16_PE\"} ]";
            string LYIPCCPP42005C7H16PETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_PP4_2005_C7H16_PE\"} ]";
            string LYIPCCPP42006C3H6PETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_PP4_2006_C3H6_PE\"} ]";

            string LYIPCCPP42001H2PE2Tag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_PP4_2001_H2_PE2\"} ]";
            string LYIPCCPP42002C7H16PE2Tag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_PP4_2002_C7H16_PE2\"} ]";
            string LYIPCCPP42003C7H16PE2Tag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_PP4_2003_C7H16_PE2\"} ]";
            string LYIPCCPP42004C7H16PE2Tag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_PP4_2004_C7H16_PE2\"} ]";
            string LYIPCCPP42005C7H16PE2Tag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_PP4_2005_C7H16_PE2\"} ]";
            string LYIPCCPP42006C3H6PE2Tag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_PP4_2006_C3H6_PE2\"} ]";


            // Same property writes as the initial load, so unchanged text raises no notification
            // on a refresh.
            LYIPCCPP42001H2Value = await getAsyncValueData(LYIPCCPP42001H2PE2Tag) + " ppm";
            LYIPCCPP42002C7H16Value = await getAsyncValueData(LYIPCCPP42002C7H16PE2Tag) + " ppm";
            LYIPCCPP42003C7H16Value = await getAsyncValueData(LYIPCCPP42003C7H16PE2Tag) + " ppm";
            LYIPCCPP42004C7H16Value = await getAsyncValueData(LYIPCCPP42004C7H16PE2Tag) + " ppm";
            LYIPCCPP42005C7H16Value = await getAsyncValueData(LYIPCCPP42005C7H16PE2Tag) + " ppm";
            LYIPCCPP42006C3H6Value = await getAsyncValueData(LYIPCCPP42006C3H6PE2Tag) + " ppm";
            LYIPCCPP42001H2Count = await getAsyncCountData(LYIPCCPP42001H2PETag) + " 次";
            LYIPCCPP42002C7H16Count = await getAsyncCountData(LYIPCCPP42002C7H16PETag) + " 次";
            LYIPCCPP42003C7H16Count = await getAsyncCountData(LYIPCCPP42003C7H16PETag) + " 次";
            LYIPCCPP42004C7H16Count = await getAsyncCountData(LYIPCCPP42004C7H16PETag) + " 次";
            LYIPCCPP42005C7H16Count = await getAsyncCountData(LYIPCCPP42005C7H16PETag) + " 次";
            LYIPCCPP42006C3H6Count = await getAsyncCountData(LYIPCCPP42006C3H6PETag) + " 次";


            Task.WaitAll();
        }
        /// <summary>
        /// Timer twin of setAsyncData2, covering 2007 to 2010 plus 3001 and 3002 without switching
        /// the busy flags.
        /// </summary>
        private async Task reSetAsyncData2()
        {
            string LYIPCCPP42007C3H6PETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_PP4_2007_C3H6_PE\"} ]";
            string LYIPCCPP42008C7H16PETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_PP4_2008_C7H16_PE\"} ]";
            string LYIPCCPP42009C7H16PETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_PP4_2009_C7H16_PE\"} ]";
            string LYIPCCPP42010C7H16PETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_PP4_2010_C7H16_PE\"} ]";
            string LYIPCCPP43001C7H16PETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_PP4_3001_C7H16_PE\"} ]";
            string LYIPCCPP43002C7H16PETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_PP4_3002_C7H16_PE\"} ]";
            string LYIPCCPP42007C3H6PE2Tag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_PP4_2007_C3H6_PE2\"} ]";
            string LYIPCCPP42008C7H16PE2Tag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_PP4_2008_C7H16_PE2\"} ]";
            string LYIPCCPP42009C7H16PE2Tag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_PP4_2009_C7H16_PE2\"} ]";
            string LYIPCCPP42010C7H16PE2Tag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_PP4_2010_C7H16_PE2\"} ]";
            string LYIPCCPP43001C7H16PE2Tag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_PP4_3001_C7H16_PE2\"} ]";
            string LYIPCCPP43002C7H16PE2Tag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_PP4_3002_C7H16_PE2\"} ]";

            LYIPCCPP42007C3H6Value = await getAsyncValueData(LYIPCCPP42007C3H6PE2Tag) + " ppm";
            LYIPCCPP42008C7H16Value = await getAsyncValueData(LYIPCCPP42008C7H16PE2Tag) + " ppm";
            LYIPCCPP42009C7H16Value = await getAsyncValueData(LYIPCCPP42009C7H16PE2Tag) + " ppm";
            LYIPCCPP42010C7H16Value = await getAsyncValueData(LYIPCCPP42010C7H16PE2Tag) + " ppm";
            LYIPCCPP43001C7H16Value = await getAsyncValueData(LYIPCCPP43001C7H16PE2Tag) + " ppm";
            LYIPCCPP43002C7H16Value = await getAsyncValueData(LYIPCCPP43002C7H16PE2Tag) + " ppm";
            LYIPCCPP42007C3H6Count = await getAsyncCountData(LYIPCCPP42007C3H6PETag) + " 次";
            LYIPCCPP42008C7H16Count = await getAsyncCountData(LYIPCCPP42008C7H16PETag) + " 次";
            LYIPCCPP42009C7H16Count = await getAsyncCountData(LYIPCCPP42009C7H16PETag) + " 次";
            LYIPCCPP42010C7H16Count = await getAsyncCountData(LYIPCCPP42010C7H16PETag) + " 次";
            LYIPCCPP43001C7H16Count = await getAsyncCountData(LYIPCCPP43001C7H16PETag) + " 次";
            LYIPCCPP43002C7H16Count = await getAsyncCountData(LYIPCCPP43002C7H16PETag) + " 次";

            Task.WaitAll();

        }
        /// <summary>
        /// Timer twin of setAsyncData3, covering 3003 to 3007 without switching the busy flags.
        /// </summary>
        private async Task reSetAsyncData3()
        {
            string LYIPCCPP43003C7H16PETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_PP4_3003_C7H16_PE\"} ]";
            string LYIPCCPP43004C7H16PETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_PP4_3004_C7H16_PE\"} ]";
            string LYIPCCPP43005C7H16PETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_PP4_3005_C7H16_PE\"} ]";
            string LYIPCCPP43006C7H16PETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_PP4_3006_C7H16_PE\"} ]";
            string LYIPCCPP43007C7H16PETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_PP4_3007_C7H16_PE\"} ]";
            string LYIPCCPP43003C7H16PE2Tag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_PP4_3003_C7H16_PE2\"} ]";
            string LYIPCCPP43004C7H16PE2Tag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_PP4_3004_C7H16_PE2\"} ]";
            string LYIPCCPP43005C7H16PE2Tag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_PP4_3005_C7H16_PE2\"} ]";
            string LYIPCCPP43006C7H16PE2Tag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_PP4_3006_C7H16_PE2\"} ]";
            string LYIPCCPP43007C7H16PE2Tag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_PP4_3007_C7H16_PE2\"} ]";
            LYIPCCPP43003C7H16Value = await getAsyncValueData(LYIPCCPP43003C7H16PE2Tag) + " ppm";
            LYIPCCPP43004C7H16Value = await getAsyncValueData(LYIPCCPP43004C7H16PE2Tag) + " ppm";
            LYIPCCPP43005C7H16Value = await getAsyncValueData(LYIPCCPP43005C7H16PE2Tag) + " ppm";
            LYIPCCPP43006C7H16Value = await getAsyncValueData(LYIPCCPP43006C7H16PE2Tag) + " ppm";
            LYIPCCPP43007C7H16Value = await getAsyncValueData(LYIPCCPP43007C7H16PE2Tag) + " ppm";
            LYIPCCPP43003C7H16Count = await getAsyncCountData(LYIPCCPP43003C7H16PETag) + " 次";
            LYIPCCPP43004C7H16Count = await getAsyncCountData(LYIPCCPP43004C7H16PETag) + " 次";
            LYIPCCPP43005C7H16Count = await getAsyncCountData(LYIPCCPP43005C7H16PETag) + " 次";
            LYIPCCPP43006C7H16Count = await getAsyncCountData(LYIPCCPP43006C7H16PETag) + " 次";
            LYIPCCPP43007C7H16Count = await getAsyncCountData(LYIPCCPP43007C7H16PETag) + " 次";

            Task.WaitAll();

        }
        /// <summary>
        /// Turns one tag string into display text through two GETs. The first resolves the point by
        /// its server and tag path and yields the point's WebId and a Links.Value URL; the second
        /// follows that URL to the current value object. A numeric Value becomes text with two
        /// decimals. A non-numeric Value is treated as an object whose Name is matched against a
        /// fixed list of state names, and the matching name is returned as it is.
        /// </summary>
        private async Task<string> getAsyncValueData(string valueTag)
        {
            try
            {
                // Stays empty when Value is non-numeric and its Name matches none of the listed
                // states, so the caller then shows only " ppm".
                string value = "";

                // Only the first array element is read; an empty array fails on tag[0], and the
                // catch below rethrows it.
                List<PITag> tag = JsonConvert.DeserializeObject<List<PITag>>(valueTag);

                // A new HttpClient with its own Basic authorization header is created for each
                // call and disposed when the using block ends, so no default headers are shared
                // between fetches.
                using (var client = new HttpClient())
                {
                    // The escapes build a UNC-style path: "\\\\" yields two backslashes and "\\"
                    // one. For server LYRTPMS and tag LY_PP4_2001_H2_PE2, the query becomes
                    // path=\\LYRTPMS\LY_PP4_2001_H2_PE2.
                    string address = $"https://pivision.example/piwebapi/points?path=\\\\{tag[0].server}\\{tag[0].tag}";
                    client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", "BASIC_AUTH_CREDENTIALS_PLACEHOLDER");

                    HttpResponseMessage response = await client.GetAsync(address);
                    // Throws HttpRequestException on any non-success status, which the catch
                    // rethrows; the same holds for the second request.
                    response.EnsureSuccessStatusCode();
                    string responseBody = await response.Content.ReadAsStringAsync();
                    JObject o1 = JObject.Parse(responseBody);

                    // The point response must carry Links.Value. o1 is kept because its WebId is
                    // needed for the valueData entries further down.
                    string jsonValue = o1["Links"]["Value"].ToString();
                    // The second GET reuses the same client, so the Basic header set above also
                    // goes with this request.
                    HttpResponseMessage response2 = await client.GetAsync(jsonValue);
                    response2.EnsureSuccessStatusCode();
                    var jsonStr = await response2.Content.ReadAsStringAsync();
                    JObject o2 = JObject.Parse(jsonStr);
                    // Only receives the TryParse result; the stored number comes from the
                    // conversion inside the branch.
                    double readValue = 0;

                    // TryParse runs on the token's text first, and the token is converted to
                    // double only when that succeeds, so a numeric Value never reaches the Name
                    // checks below. For example, 3.14159 is stored in Jarr1 and formatted as
                    // "3.14", and 5 as "5.00", using the current culture's decimal separator.
                    if (double.TryParse(o2["Value"].ToString(), out readValue))
                    {

                        Jarr1 = Convert.ToDouble(o2["Value"].Value<JValue>());
                        Jarr2 = Convert.ToString(o2["Timestamp"].Value<JValue>());

                        value = Jarr1.ToString("0.00");



                    }
                    else if (Convert.ToString(o2["Value"]["Name"].Value<JValue>()) == "Bad")
                    {
                        // Each state branch copies the timestamp into Jarr2 and returns the state
                        // name unchanged; Jarr1 keeps the number from an earlier point.
                        Jarr2 = Convert.ToString(o2["Timestamp"].Value<JValue>());

                        value = "Bad";
                    }
                    else if (Convert.ToString(o2["Value"]["Name"].Value<JValue>()) == "Scan Off")
                    {
                        Jarr2 = Convert.ToString(o2["Timestamp"].Value<JValue>());

                        value = "Scan Off";
                    }
                    else if (Convert.ToString(o2["Value"]["Name"].Value<JValue>()) == "Configure")
                    {
                        Jarr2 = Convert.ToString(o2["Timestamp"].Value<JValue>());

                        value = "Configure";
                    }
                    else if (Convert.ToString(o2["Value"]["Name"].Value<JValue>()) == "No Data")
                    {
                        Jarr2 = Convert.ToString(o2["Timestamp"].Value<JValue>());

                        value = "No Data";
                    }
                    else if (Convert.ToString(o2["Value"]["Name"].Value<JValue>()) == "I/O Timeout")
                    {
                        Jarr2 = Convert.ToString(o2["Timestamp"].Value<JValue>());

                        value = "I/O Timeout";
                    }
                    else if (Convert.ToString(o2["Value"]["Name"].Value<JValue>()) == "Failed")
                    {
                        Jarr2 = Convert.ToString(o2["Timestamp"].Value<JValue>());

                        value = "Failed";
                    }
                    else if (Convert.ToString(o2["Value"]["Name"].Value<JValue>()) == "Error")
                    {
                        Jarr2 = Convert.ToString(o2["Timestamp"].Value<JValue>());

                        value = "Error";
                    }
                    else if (Convert.ToString(o2["Value"]["Name"].Value<JValue>()) == "Intf Shut")
                    {
                        Jarr2 = Convert.ToString(o2["Timestamp"].Value<JValue>());

                        value = "Intf Shut";
                    }
                    else if (Convert.ToString(o2["Value"]["Name"].Value<JValue>()) == "snapfix")
                    {
                        Jarr2 = Convert.ToString(o2["Timestamp"].Value<JValue>());

                        value = "snapfix";
                    }
                    else if (Convert.ToString(o2["Value"]["Name"].Value<JValue>()) == "Pt Created")
                    {
                        // Besides the timestamp, this branch records the point in valueData, keyed
                        // by the WebId from the first response.
                        Jarr2 = Convert.ToString(o2["Timestamp"].Value<JValue>());

                        // This state, and "Not Connect" below, also appends an entry to valueData
                        // carrying the point's WebId, once per point and state. Nothing shown
                        // removes entries.
                        if (!valueData.Any(v => v.Value == "Pt Created" && v.WebID == o1["WebId"].ToString()))
                        {
                            // Count and ColumnSpan start at 0; nothing in this class changes them
                            // afterwards.
                            valueData.Add(new LinkValue4
                            {
                                Value = "Pt Created",
                                Count = 0,
                                ColumnSpan = 0,
                                WebID = o1["WebId"].ToString()
                            });
                        }


                        // As in the other branches, the state text is what the caller shows, here
                        // "Pt Created ppm".
                        value = "Pt Created";
                    }
                    else if (Convert.ToString(o2["Value"]["Name"].Value<JValue>()) == "Not Connect")
                    {
                        Jarr2 = Convert.ToString(o2["Timestamp"].Value<JValue>());

                        // The same duplicate check as the "Pt Created" branch, but keyed on this
                        // state, so one point can hold one entry per state.
                        if (!valueData.Any(v => v.Value == "Not Connect" && v.WebID == o1["WebId"].ToString()))
                        {
                            valueData.Add(new LinkValue4
                            {
                                Value = "Not Connect",
                                Count = 0,
                                ColumnSpan = 0,
                                WebID = o1["WebId"].ToString()
                            });
                        }


                        value = "Not Connect";
                    }
                    else if (Convert.ToString(o2["Value"]["Name"].Value<JValue>()) == "Arc Off-line")
                    {
                        // The remaining branches only record the timestamp and return their state
                        // names; the order of checks does not matter because each name is
                        // distinct.
                        Jarr2 = Convert.ToString(o2["Timestamp"].Value<JValue>());

                        value = "Arc Off-line";
                    }
                    else if (Convert.ToString(o2["Value"]["Name"].Value<JValue>()) == "Comm Fail")
                    {
                        Jarr2 = Convert.ToString(o2["Timestamp"].Value<JValue>());

                        value = "Comm Fail";
                    }

                    else if (Convert.ToString(o2["Value"]["Name"].Value<JValue>()) == "Bad Input")
                    {
                        Jarr2 = Convert.ToString(o2["Timestamp"].Value<JValue>());

                        value = "Bad Input";
                    }
                    else if (Convert.ToString(o2["Value"]["Name"].Value<JValue>()) == "No Result")
                    {
                        Jarr2 = Convert.ToString(o2["Timestamp"].Value<JValue>());

                        value = "No Result";
                    }
                    else if (Convert.ToString(o2["Value"]["Name"].Value<JValue>()) == "Shutdown")
                    {
                        Jarr2 = Convert.ToString(o2["Timestamp"].Value<JValue>());

                        value = "Shutdown";
                    }
                    else if (Convert.ToString(o2["Value"]["Name"].Value<JValue>()) == "Calc Failed")
                    {
                        Jarr2 = Convert.ToString(o2["Timestamp"].Value<JValue>());

                        value = "Calc Failed";
                    }
                }
                // Single exit for the success path: a number with two decimals, a matched state
                // name, or empty text.
                return value;


            }

            catch (Exception ex)
            {
                ex.ToString();
                // Failures are rethrown rather than turned into text. In the page loaders this
                // stops at the failing await: later properties keep their old text, and the busy
                // flags are reset by the caller's OnFailure step.
                throw;

            }
        }
        /// <summary>
        /// Counts a point's recorded values over the last seven whole days. It resolves the point's
        /// WebId with the same path lookup as getAsyncValueData, then requests the stream summary
        /// for that window and returns the first item's count as integer text.
        /// </summary>
        private async Task<string> getAsyncCountData(string valueTag)
        {
            try
            {
                int value = 0;

                List<PITag> tag = JsonConvert.DeserializeObject<List<PITag>>(valueTag);
                // As in getAsyncValueData, each call builds and disposes its own client with a
                // Basic authorization header.
                using (var client = new HttpClient())
                {
                    string address = $"https://pivision.example/piwebapi/points?path=\\\\{tag[0].server}\\{tag[0].tag}";
                    client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", "BASIC_AUTH_CREDENTIALS_PLACEHOLDER");

                    // The window runs from local midnight seven days ago to local midnight today,
                    // so it always spans 7 × 24 = 168 hours and leaves out today's values. Both
                    // times are built from the device's local clock and sent without an offset.
                    var createTime = DateTime.Now.AddDays(-7).ToString("yyyy-MM-dd") + "T00:00:00";
                    var endTime = DateTime.Now.ToString("yyyy-MM-dd") + "T00:00:00";
                    // The same point lookup as in getAsyncValueData; here only WebId is read from
                    // its response.
                    var responseWebId = await client.GetAsync(address);

                    responseWebId.EnsureSuccessStatusCode();

                    var strWebId = await responseWebId.Content.ReadAsStringAsync();

                    JObject ojWebId = JObject.Parse(strWebId);
                    // The WebId from the first response goes into the streams path, and
                    // selectedFields trims the summary response down to Items.Value.Count.
                    var address2 = $"https://pivision.example/piwebapi/streams/{ojWebId["WebId"]}/summary?startTime={createTime}&endTime={endTime}&selectedFields=Items.Value.Count";

                    var responseValue = await client.GetAsync(address2);

                    responseValue.EnsureSuccessStatusCode();

                    var strValue = await responseValue.Content.ReadAsStringAsync();
                    JObject ojValue = JObject.Parse(strValue);
                    // Reads Items[0].Value.Value and converts it through the token's IConvertible
                    // support, so a whole count such as 12 comes back as "12".
                    value = Convert.ToInt32(ojValue["Items"][0]["Value"]["Value"]);

                }
                return value.ToString();


            }

            catch (Exception ex)
            {
                ex.ToString();
                throw;

            }
        }






        #region INotifyPropertyChanged
        /// <summary>
        /// Raised by every property setter in this class through the helpers below.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in the calling property's name, so setters pass nothing and a
        /// renamed property keeps notifying under its new name.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
        }

        protected void OnPropertyChanged(PropertyChangedEventArgs eventArgs)
        {
            // The handler is copied to a local first, so a subscriber removed between the null
            // check and the call cannot cause a null reference.
            var changed = PropertyChanged;
            if (changed != null)
                changed(this, eventArgs);
        }
        #endregion
    }
}
