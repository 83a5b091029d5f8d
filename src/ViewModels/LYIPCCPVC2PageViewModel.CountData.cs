using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using lanlaLor.Models;

namespace lanlaLor.ViewModels
{
    public partial class LYIPCCPVC2PageViewModel
    {
        /// <summary>
        /// The count is read as on the PVC1 page: the number of values the point's Links.Data URL
        /// returns. A non-success HTTP status or a missing JSON member makes it throw.
        /// </summary>
        private async Task<string> getAsyncCountData(string valueTag)
        {
            List<PITag> tagList = JsonConvert.DeserializeObject<List<PITag>>(valueTag);
            PITag node = tagList[0];

            using (var client = new HttpClient())
            {
                var url1 = $"https://pivision.example/piwebapi/points?path=\\\\{node.server}\\{node.tag}";
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", "<BASE64_CREDENTIALS_PLACEHOLDER>");
                HttpResponseMessage response1 = await client.GetAsync(url1);
                response1.EnsureSuccessStatusCode(); // Throw if not a success code.
                var o1 = JObject.Parse(await response1.Content.ReadAsStringAsync());

                HttpResponseMessage response2 = await client.GetAsync(o1["Links"]["Data"].ToString());
                response2.EnsureSuccessStatusCode(); // Throw if not a success code.
                var o2 = JObject.Parse(await response2.Content.ReadAsStringAsync());

                return ((JArray)o2["Items"]).Count.ToString();
            }
        }
    }
}
