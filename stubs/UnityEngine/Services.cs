// Stand-ins for Unity's services and platform bridges: WWW/WWWForm (real HTTP with HttpClient; the
// standard http_proxy variable is honoured), Analytics and Social (not signed in: they accept and
// report nothing), and the Android Java bridge (there is no Java VM here: every call fails as it
// does off a device).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        public void AddField(string fieldName, string value) => fields.Add(new KeyValuePair<string, string>(fieldName, value));
        public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString());
        public byte[] data => Encoding.UTF8.GetBytes(string.Join("&", fields.Select(f => Uri.EscapeDataString(f.Key) + "=" + Uri.EscapeDataString(f.Value ?? ""))));
    }

    /// <summary>A real request: POST when a form is given, else GET.</summary>
    public class WWW : IDisposable
    {
        static readonly HttpClient client = new HttpClient(new HttpClientHandler { UseProxy = true }) { Timeout = TimeSpan.FromSeconds(30) };
        readonly Task task;
        public string url { get; }
        public string text { get; private set; } = "";
        public byte[] bytes { get; private set; } = new byte[0];
        public string error { get; private set; }
        public Dictionary<string, string> responseHeaders { get; } = new Dictionary<string, string>();
        public bool isDone => task.IsCompleted;
        /// <summary>
        /// The value jumps from 0 to 1 when the request ends, while Unity's WWW reports the
        /// fraction downloaded in between.
        /// </summary>
        public float progress => isDone ? 1 : 0;

        public WWW(string url) : this(url, (WWWForm)null) { }
        public WWW(string url, WWWForm form)
        {
            this.url = url;
            task = Run(form == null ? client.GetAsync(url) : client.PostAsync(url, new FormUrlEncodedContent(form.fields)));
        }
        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            var content = new ByteArrayContent(postData ?? new byte[0]);
            var request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url) { Content = postData == null ? null : content };
            foreach (var h in headers ?? new Dictionary<string, string>())
                if (!request.Headers.TryAddWithoutValidation(h.Key, h.Value)) content.Headers.TryAddWithoutValidation(h.Key, h.Value);
            task = Run(client.SendAsync(request));
        }

        async Task Run(Task<HttpResponseMessage> send)
        {
            try
            {
                var response = await send.ConfigureAwait(false);
                bytes = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                text = Encoding.UTF8.GetString(bytes);
                foreach (var h in response.Headers.Concat(response.Content.Headers)) responseHeaders[h.Key.ToUpperInvariant()] = string.Join(",", h.Value);
                if (!response.IsSuccessStatusCode) error = $"{(int)response.StatusCode} {response.ReasonPhrase}";
            }
            catch (Exception e) { error = e.InnerException?.Message ?? e.Message; }
        }

        /// <summary>Blocks until the answer is in (the loop waits for it when a coroutine yields this WWW).</summary>
        internal void Wait() { try { task.Wait(TimeSpan.FromSeconds(30)); } catch (AggregateException) { } }
        public void Dispose() { }
    }

    public static class Social
    {
        public static void ReportProgress(string achievementID, double progress, Action<bool> callback) => callback?.Invoke(false);
        public static void ReportScore(long score, string board, Action<bool> callback) => callback?.Invoke(false);
        public static void ShowAchievementsUI() { }
        public static void ShowLeaderboardUI() { }
    }

    public class AndroidJavaObject : IDisposable
    {
        /// <summary>
        /// Every constructor and call throws NotSupportedException here, while on an Android device
        /// Unity makes the JNI call.
        /// </summary>
        public AndroidJavaObject(string className, params object[] args) => throw new NotSupportedException("No Java VM: " + className);
        protected AndroidJavaObject() { }
        public T Call<T>(string method, params object[] args) => throw new NotSupportedException("No Java VM");
        public void Call(string method, params object[] args) => throw new NotSupportedException("No Java VM");
        public T CallStatic<T>(string method, params object[] args) => throw new NotSupportedException("No Java VM");
        public void CallStatic(string method, params object[] args) => throw new NotSupportedException("No Java VM");
        public T Get<T>(string field) => throw new NotSupportedException("No Java VM");
        public T GetStatic<T>(string field) => throw new NotSupportedException("No Java VM");
        public void Dispose() { }
    }
    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) => throw new NotSupportedException("No Java VM: " + className);
    }
}

namespace UnityEngine.Analytics
{
    /// <summary>
    /// Only three results exist here, while Unity's AnalyticsResult has more, such as
    /// TooManyRequests and UnsupportedPlatform.
    /// </summary>
    public enum AnalyticsResult { Ok, NotInitialized, AnalyticsDisabled }
    /// <summary>Not signed in to any analytics service: events are accepted and go nowhere.</summary>
    public static class Analytics
    {
        public static AnalyticsResult CustomEvent(string name, IDictionary<string, object> data) => AnalyticsResult.NotInitialized;
        public static AnalyticsResult CustomEvent(string name) => AnalyticsResult.NotInitialized;
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser { bool authenticated { get; } string userName { get; } }
}
