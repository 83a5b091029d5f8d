namespace lanlaLor.Models
{
    /// <summary>
    /// One tag of a historical trend and the factory whose PI server holds it.
    /// </summary>
    public class QueryNodeRecord
    {
        public string Tag { get; set; }
        public string Factory { get; set; }
    }
}
