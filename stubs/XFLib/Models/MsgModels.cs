// Stand-in for the app maker's XFLib library, written from the app's callers in src/.
using System;
using System.Collections.Generic;

namespace XFLib.Models
{
    public class MsgRecordGetQueryString
    {
        public Searchinfo SearchInfo { get; set; }
        public string Token { get; set; }
    }

    public class Searchinfo
    {
        public DateTime BeginDate { get; set; }
        public DateTime EndDate { get; set; }
        public int StartIdx { get; set; }
        public int EndIdx { get; set; }
        public string Keyword { get; set; }
    }

    public class MsgRecordFirstTimeGetQueryString
    {
        public SearchinfoFirstTime SearchInfo { get; set; }
        public string Token { get; set; }
    }

    public class SearchinfoFirstTime
    {
        public int StartIdx { get; set; }
        public int EndIdx { get; set; }
        public string Keyword { get; set; }
    }

    /// <summary>A message record; TimeStamp is seconds since 1970-01-01.</summary>
    public class MsgRecordDatum
    {
        public long TimeStamp { get; set; }
        public bool IsRead { get; set; }
        public string MsgContent { get; set; }
        public string MsgId { get; set; }
        public string PITag { get; set; }
        public string Plant { get; set; }
    }

    public class MsgRecordReadBatchQueryString
    {
        public List<string> MsgIds { get; set; } = new List<string>();
        public string Token { get; set; }
    }

    public class MsgSubscriptionListQueryString
    {
        public string Token { get; set; }
    }

    public class MsgCategoryQueryString
    {
        public string Token { get; set; }
        public string PlantCode { get; set; }
    }

    /// <summary>A message category.</summary>
    public class Datum
    {
        public string MsgCategoryName { get; set; }
        public string MsgCategoryCode { get; set; }
    }

    public class MsgSubscriptionQueryString
    {
        public string Token { get; set; }
        public string PlantCode { get; set; }
        public string MsgCategoryCode { get; set; }
    }

    public class MsgSubscriptionDatum
    {
        public bool IsEnabled { get; set; }
        public string MsgCategoryName { get; set; }
        public string MsgCode { get; set; }
        public string MsgName { get; set; }
    }

    public class MsgUpdateSubBatchQueryString
    {
        public bool IsEnabled { get; set; }
        public string Token { get; set; }
        public List<string> msgCodes { get; set; } = new List<string>();
    }
}
