/*
 * Holds server, tag and web ID strings as a plain class without change notifications.
 */
namespace lanlaLor.Models
{
    public class PITag
    {
        public string server { get; set; }
        public string tag { get; set; }
        public string piwebid { get; set; }
    }
}
