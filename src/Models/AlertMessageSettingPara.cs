using System;

namespace lanlaLor.Models
{
    /// <summary>
    /// The search window of the message list, handed to the filter page and back.
    /// </summary>
    public class AlertMessageSettingPara
    {
        public int PageSize { get; set; }
        public DateTime BeginDate { get; set; }
        public int BeginIndex { get; set; }
        public DateTime EndDate { get; set; }
        public int EndIndex { get; set; }
        public string Keyword { get; set; }
    }
}
