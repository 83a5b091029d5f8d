// Stand-in for the app maker's XFLib library, written from the app's callers in src/.
namespace XFLib.Models
{
    /// <summary>Outcome of the transport of a manager's GetAsync (the answer's own flag is Items.IsSuccessful).</summary>
    public class ManagerResult
    {
        public bool Success { get; set; }
        public string Message { get; set; }
    }

    /// <summary>Answer of the backend: the JSON of every backend manager's Items.</summary>
    public class ApiResponse<TData>
    {
        public bool IsSuccessful { get; set; }
        public string ErrMsg { get; set; }
        public string ErrCode { get; set; }
        public TData Data { get; set; }
    }
}
