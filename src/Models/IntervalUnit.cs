namespace lanlaLor.Models
{
    /// <summary>
    /// A unit of the trend interval: its code as sent to the server ("m") and its name ("分").
    /// </summary>
    public class IntervalUnit
    {
        public string Unit { get; set; }
        public string UnitDescription { get; set; }
    }
}
