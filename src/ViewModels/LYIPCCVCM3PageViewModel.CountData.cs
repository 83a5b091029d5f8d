using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using lanlaLor.Models;

namespace lanlaLor.ViewModels
{
    public partial class LYIPCCVCM3PageViewModel
    {
        /// <summary>
        /// The count is read as on the UT3 stack page: the value of the newest record of the last
        /// day that the point's Links.Recorded URL returns. An empty Items array throws here.
        /// </summary>
        async Task<string> getAsyncCountData(string valueTag)
        {
            List<PITag> _tag = JsonConvert.DeserializeObject<List<PITag>>(valueTag);

            using (HttpClient client = new HttpClient())
            {
                var url = string.Format("https://historian.example/piwebapi/points?path=\\\\{0}\\{1}", _tag[0].server, _tag[0].tag);
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", "<BASIC_AUTH_CREDENTIALS>");

                HttpResponseMessage response = await client.GetAsync(url);
                response.EnsureSuccessStatusCode();     //200
                JObject Obj1 = JObject.Parse(await response.Content.ReadAsStringAsync());

                HttpResponseMessage response1 = await client.GetAsync(Obj1["Links"]["Recorded"] + "?startTime=*&endTime=*-1d&maxCount=1");
                response1.EnsureSuccessStatusCode();     //200
                JObject Obj = JObject.Parse(await response1.Content.ReadAsStringAsync());

                return Convert.ToString(Obj["Items"][0]["Value"].Value<JValue>());
            }
        }
    }
}
