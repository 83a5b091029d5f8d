// Stand-in for the app backend behind XFLib's managers: each manager POSTs its query object as JSON
// to https://<any host>/api/<manager name without "Manager"> and reads back its Items
// ({IsSuccessful, ErrMsg, ErrCode, Data}); both sides use XFLib.Models. Answers come from the
// users, menu, sites, categories, subscriptions and messages of the data file.
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using XFLib.Models;

namespace Server
{
    static class Backend
    {
        const string BadToken = "Token 無效或已過期，請重新登入";

        public static void Map(WebApplication app, DataStore store)
        {
            app.MapPost("/api/{route}", async (HttpContext c, string route) =>
            {
                JObject query;
                try
                {
                    using var reader = new StreamReader(c.Request.Body);
                    query = JObject.Parse(await reader.ReadToEndAsync());
                }
                catch (JsonException e)
                {
                    return Results.BadRequest(e.Message);
                }
                DateTime now = DateTime.UtcNow;
                switch (route.ToLowerInvariant())
                {
                    case "login": return store.Use(d => Login(d, query.ToObject<LoginQueryString>(), now));
                    case "loginstatus": return store.Use(d => LoginStatus(d, query.ToObject<LoginStatusQueryString>(), now));
                    case "logdata": return store.Use(d => LogData(d, query, now));
                    case "msgrecordget": return store.Use(d => MsgRecordGet(d, query, now));
                    case "msgrecordreadbatch": return store.Use(d => MsgRecordReadBatch(d, query.ToObject<MsgRecordReadBatchQueryString>(), now));
                    case "msgsubscriptionlist": return store.Use(d => Answer(d, (string)query["Token"], now, () => d.Sites));
                    case "msgcategory": return store.Use(d => MsgCategory(d, query.ToObject<MsgCategoryQueryString>(), now));
                    case "msgsubscription": return store.Use(d => MsgSubscription(d, query.ToObject<MsgSubscriptionQueryString>(), now));
                    case "msgupdatesubbatch": return store.Use(d => MsgUpdateSubBatch(d, query.ToObject<MsgUpdateSubBatchQueryString>(), now));
                    case "pitag": return store.Use(d => PITag(d, query.ToObject<PITagQueryString>()));
                    default: return Results.NotFound();
                }
            });
        }

        static IResult Reply<T>(bool ok, T data, string errMsg = null, string errCode = null) =>
            PiWebApi.Json(JToken.FromObject(new ApiResponse<T> { IsSuccessful = ok, ErrMsg = errMsg, ErrCode = errCode, Data = data }));

        static bool Expired(User user, DateTime now) =>
            string.IsNullOrEmpty(user.Token) || !PiTime.TryParse(user.TokenExpiry, now, out DateTime expiry) || expiry <= now;

        static User ByToken(Data data, string token, DateTime now) =>
            string.IsNullOrEmpty(token) ? null : data.Users.FirstOrDefault(u => u.Token == token && !Expired(u, now));

        /// <summary>Runs a request that needs a valid token; a wrong or expired token gets IsSuccessful=false.</summary>
        static IResult Answer<T>(Data data, string token, DateTime now, Func<T> work) =>
            ByToken(data, token, now) == null ? Reply<object>(false, null, BadToken, "401") : Reply(true, work());

        /// <summary>Id and password must match; a missing or expired token is renewed for 30 days (written back).</summary>
        static IResult Login(Data data, LoginQueryString q, DateTime now)
        {
            User user = data.Users.FirstOrDefault(u => string.Equals(u.Id, q.Uid, StringComparison.OrdinalIgnoreCase) && u.Password == q.Pwd);
            if (user == null)
            {
                return Reply<LoginData>(false, null, "帳號或密碼錯誤", "401");
            }
            if (Expired(user, now))
            {
                user.Token = Guid.NewGuid().ToString("N");
                user.TokenExpiry = PiTime.Format(now.AddDays(30));
                data.Dirty = true;
            }
            return Reply(true, new LoginData
            {
                UID = user.Id,
                Token = user.Token,
                UnreadMsgCount = data.Messages.Count(m => !m.Read),
                menu = data.Menu,
                MsgSettingList = data.Sites,
            });
        }

        /// <summary>An unknown token counts as expired.</summary>
        static IResult LoginStatus(Data data, LoginStatusQueryString q, DateTime now)
        {
            User user = data.Users.FirstOrDefault(u => u.Token == q.Token && string.Equals(u.Id, q.Uid, StringComparison.OrdinalIgnoreCase));
            return Reply(true, new LoginStatusData { IsTokenExpired = user == null || Expired(user, now) });
        }

        static IResult LogData(Data data, JObject q, DateTime now)
        {
            var record = new JObject { ["received"] = PiTime.Format(now) };
            foreach (JProperty p in q.Properties())
            {
                record[char.ToLowerInvariant(p.Name[0]) + p.Name.Substring(1)] = p.Value;
            }
            data.Logs.Add(record);
            data.Dirty = true;
            return Reply<object>(true, null);
        }

        /// <summary>
        /// Newest first, filtered by BeginDate/EndDate (when sent) and Keyword, then the StartIdx..EndIdx
        /// slice (EndIdx excluded). TimeStamp is the record's local time in seconds since 1970-01-01,
        /// which the app shows as it is.
        /// </summary>
        static IResult MsgRecordGet(Data data, JObject q, DateTime now)
        {
            var search = (q["SearchInfo"] as JObject) ?? new JObject();
            var info = search.ToObject<Searchinfo>();
            bool dated = search["BeginDate"] != null && search["EndDate"] != null;
            DateTime begin = Local(info.BeginDate), end = Local(info.EndDate);
            return Answer(data, (string)q["Token"], now, () => data.Messages
                .Select(m => (m, t: PiTime.TryParse(m.Time, now, out DateTime t) ? t.ToLocalTime() : DateTime.MinValue))
                .Where(x => x.t != DateTime.MinValue && (!dated || (x.t >= begin && x.t <= end)))
                .Where(x => string.IsNullOrEmpty(info.Keyword) || (x.m.Content ?? "").Contains(info.Keyword, StringComparison.OrdinalIgnoreCase))
                .OrderByDescending(x => x.t).ThenByDescending(x => x.m.Id)
                .Skip(Math.Max(info.StartIdx, 0)).Take(Math.Max(info.EndIdx - Math.Max(info.StartIdx, 0), 0))
                .Select(x => new MsgRecordDatum
                {
                    TimeStamp = (long)(x.t - DateTime.UnixEpoch).TotalSeconds,
                    IsRead = x.m.Read,
                    MsgContent = x.m.Content,
                    MsgId = x.m.Id,
                    PITag = x.m.PITag ?? "",
                    Plant = x.m.Plant ?? "",
                })
                .ToList());
        }

        static DateTime Local(DateTime t) => t.Kind == DateTimeKind.Utc ? t.ToLocalTime() : DateTime.SpecifyKind(t, DateTimeKind.Local);

        /// <summary>Marks the records read; an unknown id fails the whole batch.</summary>
        static IResult MsgRecordReadBatch(Data data, MsgRecordReadBatchQueryString q, DateTime now)
        {
            if (ByToken(data, q.Token, now) == null)
            {
                return Reply<object>(false, null, BadToken, "401");
            }
            var unknown = q.MsgIds.Where(id => !data.Messages.Any(m => m.Id == id)).ToList();
            if (unknown.Count > 0)
            {
                return Reply<object>(false, null, "查無訊息: " + string.Join(",", unknown), "404");
            }
            foreach (Message m in data.Messages.Where(m => q.MsgIds.Contains(m.Id)))
            {
                m.Read = true;
            }
            data.Dirty = true;
            return Reply<object>(true, null);
        }

        static IResult MsgCategory(Data data, MsgCategoryQueryString q, DateTime now) =>
            Answer(data, q.Token, now, () => data.Categories
                .Where(k => string.Equals(k.Plant, q.PlantCode, StringComparison.OrdinalIgnoreCase))
                .Select(k => new Datum { MsgCategoryCode = k.Code, MsgCategoryName = k.Name })
                .ToList());

        /// <summary>The plant's subscriptions in the category; an empty category code means all of the plant's.</summary>
        static IResult MsgSubscription(Data data, MsgSubscriptionQueryString q, DateTime now) =>
            Answer(data, q.Token, now, () => data.Subscriptions
                .Where(s => string.Equals(s.Plant, q.PlantCode, StringComparison.OrdinalIgnoreCase)
                         && (string.IsNullOrEmpty(q.MsgCategoryCode) || string.Equals(s.Category, q.MsgCategoryCode, StringComparison.OrdinalIgnoreCase)))
                .Select(s => new MsgSubscriptionDatum
                {
                    IsEnabled = s.Enabled,
                    MsgCategoryName = data.Categories.FirstOrDefault(k => k.Code == s.Category && string.Equals(k.Plant, s.Plant, StringComparison.OrdinalIgnoreCase))?.Name ?? "",
                    MsgCode = s.Code,
                    MsgName = s.Name,
                })
                .ToList());

        /// <summary>Sets IsEnabled for every code; an unknown code fails the whole batch.</summary>
        static IResult MsgUpdateSubBatch(Data data, MsgUpdateSubBatchQueryString q, DateTime now)
        {
            if (ByToken(data, q.Token, now) == null)
            {
                return Reply<object>(false, null, BadToken, "401");
            }
            var unknown = q.msgCodes.Where(code => !data.Subscriptions.Any(s => s.Code == code)).ToList();
            if (unknown.Count > 0)
            {
                return Reply<object>(false, null, "查無訊息代碼: " + string.Join(",", unknown), "404");
            }
            foreach (Subscription s in data.Subscriptions.Where(s => q.msgCodes.Contains(s.Code)))
            {
                s.Enabled = q.IsEnabled;
            }
            data.Dirty = true;
            return Reply<object>(true, null);
        }

        /// <summary>The PI point of FactoryCode (the PI server) + TagName, its links on the PI Web API host.</summary>
        static IResult PITag(Data data, PITagQueryString q)
        {
            Tag tag = PiWebApi.Find(data, q.FactoryCode ?? "", q.TagName?.Trim() ?? "");
            return tag == null
                ? Results.Content(new JObject { ["Errors"] = new JArray($"PI Point not found '\\\\{q.FactoryCode}\\{q.TagName}'.") }.ToString(Formatting.None), "application/json; charset=utf-8", null, 404)
                : PiWebApi.Json(PiWebApi.Point(tag, "https://pivision.example"));
        }
    }
}
