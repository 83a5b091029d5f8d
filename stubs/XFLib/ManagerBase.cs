// Stand-in for the app maker's XFLib library, written from the app's callers in src/.
using System;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using XFLib.Helpers.Constants;
using XFLib.Models;

namespace XFLib
{
    /// <summary>
    /// Keeps Items as JSON in one file per manager under XFLibGlobal.DataFolder.
    /// Items is null until the first read (or get).
    /// </summary>
    public abstract class FileManager<TItems> where TItems : class, new()
    {
        static readonly object fileGate = new object();

        public TItems Items { get; set; }

        string FilePath => Path.Combine(XFLibGlobal.DataFolder, GetType().Name + ".json");

        // The callers pass false at times; what it meant is not visible from them, so it changes nothing.
        public Task ReadFromFileAsync(bool x = true)
        {
            lock (fileGate)
            {
                Items = File.Exists(FilePath) ? JsonConvert.DeserializeObject<TItems>(File.ReadAllText(FilePath)) : null;
                if (Items == null)
                {
                    Items = new TItems();
                }
            }
            return Task.CompletedTask;
        }

        public Task WriteToFileAsync(bool x = true)
        {
            lock (fileGate)
            {
                Directory.CreateDirectory(XFLibGlobal.DataFolder);
                File.WriteAllText(FilePath, JsonConvert.SerializeObject(Items));
            }
            return Task.CompletedTask;
        }
    }

    /// <summary>
    /// A manager that asks a server: GetAsync sends the query and keeps the answer in Items.
    /// By default it POSTs the query as JSON to XFLibGlobal.ApiBaseAddress + its name without "Manager".
    /// </summary>
    public abstract class ManagerBase<TQuery, TItems> : FileManager<TItems> where TItems : class, new()
    {
        /// <summary>True for managers whose answer the next page or the next start reads back from the file.</summary>
        protected virtual bool SavesAnswer => false;

        protected virtual HttpRequestMessage CreateRequest(TQuery query)
        {
            string route = GetType().Name.Substring(0, GetType().Name.Length - "Manager".Length);
            string json = JsonConvert.SerializeObject(query);
            XFLibGlobal.HTTPRequestPayload = json;
            return new HttpRequestMessage(HttpMethod.Post, XFLibGlobal.ApiBaseAddress + route)
            {
                Content = new StringContent(json, Encoding.UTF8, "application/json")
            };
        }

        public async Task<ManagerResult> GetAsync(TQuery query)
        {
            try
            {
                using (var client = new HttpClient())
                using (var request = CreateRequest(query))
                using (var response = await client.SendAsync(request))
                {
                    string body = await response.Content.ReadAsStringAsync();
                    if (!response.IsSuccessStatusCode)
                    {
                        return new ManagerResult { Success = false, Message = $"{(int)response.StatusCode} {response.ReasonPhrase} {body}".Trim() };
                    }
                    Items = JsonConvert.DeserializeObject<TItems>(body);
                }
            }
            catch (Exception e)
            {
                return new ManagerResult { Success = false, Message = e.Message };
            }
            if (SavesAnswer)
            {
                await WriteToFileAsync();
            }
            return new ManagerResult { Success = true, Message = "" };
        }
    }

    /// <summary>
    /// PI Web API interpolated values: GET of the point's InterpolatedData link (ParseLink) with
    /// startTime, endTime and interval.
    /// </summary>
    public abstract class PIInterpolatedManagerBase<TItems> : ManagerBase<PIInterpolatedDataQueryString, TItems> where TItems : class, new()
    {
        string link;

        public void ParseLink(string link)
        {
            this.link = link;
        }

        protected override HttpRequestMessage CreateRequest(PIInterpolatedDataQueryString query)
        {
            string uri = link + (link.Contains("?") ? "&" : "?")
                + "startTime=" + Uri.EscapeDataString(query.starttime ?? "")
                + "&endTime=" + Uri.EscapeDataString(query.endtime ?? "")
                + "&interval=" + Uri.EscapeDataString(query.interval ?? "");
            var request = new HttpRequestMessage(HttpMethod.Get, uri);
            request.Headers.Authorization = new AuthenticationHeaderValue("Basic", "<BASIC_AUTH_CREDENTIALS>");
            return request;
        }
    }
}
