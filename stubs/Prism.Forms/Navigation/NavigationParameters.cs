// Stand-in for Prism.Forms/Prism.Unity.Forms, written from the app's callers in src.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Prism.Navigation
{
    public interface INavigationParameters : IEnumerable<KeyValuePair<string, object>>
    {
        void Add(string key, object value);

        bool ContainsKey(string key);

        object this[string key] { get; }

        T GetValue<T>(string key);
    }

    /// <summary>Values handed to the pages of a navigation; also carries the navigation mode.</summary>
    public class NavigationParameters : INavigationParameters
    {
        readonly List<KeyValuePair<string, object>> entries = new List<KeyValuePair<string, object>>();

        public NavigationParameters()
        {
        }

        /// <summary>Reads a query such as "Page=AlertMessagePage&amp;x=1".</summary>
        internal NavigationParameters(string query)
        {
            foreach (var pair in (query ?? "").Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var i = pair.IndexOf('=');
                var key = i < 0 ? pair : pair.Substring(0, i);
                var value = i < 0 ? "" : pair.Substring(i + 1);
                Add(Uri.UnescapeDataString(key), Uri.UnescapeDataString(value));
            }
        }

        internal NavigationMode Mode { get; set; } = NavigationMode.New;

        public void Add(string key, object value) => entries.Add(new KeyValuePair<string, object>(key, value));

        public bool ContainsKey(string key) => entries.Exists(e => e.Key == key);

        public object this[string key] => entries.Find(e => e.Key == key).Value;

        public T GetValue<T>(string key)
        {
            var value = this[key];
            if (value == null)
                return default;
            if (value is T typed)
                return typed;
            return (T)Convert.ChangeType(value, Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T));
        }

        public IEnumerator<KeyValuePair<string, object>> GetEnumerator() => entries.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public static class NavigationParametersExtensions
    {
        /// <summary>New when the page was navigated to, Back when it was returned to.</summary>
        public static NavigationMode GetNavigationMode(this INavigationParameters parameters) =>
            (parameters as NavigationParameters)?.Mode ?? NavigationMode.New;
    }
}
