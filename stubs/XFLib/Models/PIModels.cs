// Stand-in for the app maker's XFLib library, written from the app's callers in src/.
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace XFLib.Models
{
    public class PITagQueryString
    {
        public string FactoryCode { get; set; }
        public string TagName { get; set; }
    }

    /// <summary>A PI point, as PI Web API describes it.</summary>
    public class PIPoint
    {
        public string PointType { get; set; }
        public PIPointLinks Links { get; set; }
    }

    public class PIPointLinks
    {
        public string InterpolatedData { get; set; }
    }

    /// <summary>Query of interpolated values (PI time strings and an interval such as "10m").</summary>
    public class PIInterpolatedDataQueryString
    {
        public string starttime { get; set; }
        public string endtime { get; set; }
        public string interval { get; set; }
    }

    /// <summary>PI Web API answer of a numeric point's interpolated values.</summary>
    public class PIInterpolatedData
    {
        public List<PIInterpolatedDataItem> Items { get; set; }
    }

    public class PIInterpolatedDataItem
    {
        public DateTime Timestamp { get; set; }
        public bool Good { get; set; }
        /// <summary>A number when Good; PI sends a state object otherwise.</summary>
        public JToken Value { get; set; }
    }

    /// <summary>PI Web API answer of a digital point's interpolated values.</summary>
    public class PIInterpolatedDataDigital
    {
        public List<PIInterpolatedDataDigitalItem> Items { get; set; }
    }

    public class PIInterpolatedDataDigitalItem
    {
        public DateTime Timestamp { get; set; }
        public bool Good { get; set; }
        public PIDigitalValue Value { get; set; }
    }

    /// <summary>A digital state; PI names its number "Value".</summary>
    public class PIDigitalValue
    {
        [JsonProperty("Value")]
        public int DataValue { get; set; }
    }
}
