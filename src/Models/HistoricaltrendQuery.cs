using System;
using System.Collections.Generic;
using PropertyChanged;

namespace lanlaLor.Models
{
    /// <summary>
    /// The window and tags of a historical trend: centred on QueryDate + QueryTime, TimeLength long,
    /// one value every Interval Unit. A change of a value that sets the window calls
    /// ComputeNumberOfNodeDelegate, so the page recomputes the bounds and the estimate.
    /// </summary>
    [AddINotifyPropertyChangedInterface]
    public class HistoricaltrendQuery
    {
        public DateTime QueryDate { get; set; }
        public TimeSpan QueryTime { get; set; }
        public TimeSpan TimeLength { get; set; }
        public int Interval { get; set; }
        public string Unit { get; set; }
        public DateTimeOffset QueryDatetimeBegin { get; set; }
        public DateTimeOffset QueryDatetimeEnd { get; set; }
        public List<QueryNodeRecord> QueryNodes { get; set; }

        public event Action ComputeNumberOfNodeDelegate;

        void OnQueryDateChanged() => ComputeNumberOfNodeDelegate?.Invoke();
        void OnQueryTimeChanged() => ComputeNumberOfNodeDelegate?.Invoke();
        void OnTimeLengthChanged() => ComputeNumberOfNodeDelegate?.Invoke();
        void OnIntervalChanged() => ComputeNumberOfNodeDelegate?.Invoke();
        void OnUnitChanged() => ComputeNumberOfNodeDelegate?.Invoke();
    }
}
