// Stand-in for the tag-list API (https://<any host>/appapi/api/RTPMSTag/GetAll<Area><AI|DI>Tags):
// each list of {server, tag} comes from the data file's tagLists.
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;

namespace Server
{
    static class TagListApi
    {
        public static void Map(WebApplication app, DataStore store)
        {
            app.MapGet("/appapi/api/RTPMSTag/{list}", (string list) => store.Use(data =>
            {
                var found = data.TagLists.FirstOrDefault(l => string.Equals(l.Key, list, StringComparison.OrdinalIgnoreCase));
                return found.Value == null
                    ? Results.Content(JsonConvert.SerializeObject(new { Message = $"No tag list named '{list}'." }), "application/json; charset=utf-8", null, 404)
                    : Results.Content(JsonConvert.SerializeObject(found.Value), "application/json; charset=utf-8");
            }));
        }
    }
}
