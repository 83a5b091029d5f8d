namespace lanlaLor.Models
{
    /// <summary>
    /// One recorded value of a PI stream; Value is a number or a digital state object.
    /// </summary>
    public class Item
    {
        public string Timestamp { get; set; }
        public object Value { get; set; }
    }

    /// <summary>
    /// A digital state as PI writes it in a recorded value.
    /// </summary>
    public class ItemValue
    {
        public string Name { get; set; }
        public object Value { get; set; }
    }
}
