/*
 * Plays the browser: a session holds one HttpClient with its own cookie jar and automatic
 * redirects, and remembers the final URL and HTML of the last response. Get and Post both end in
 * Send, which updates Url and Html. Post rebuilds the form from that Html with FormFields, so each
 * post submits the page last loaded. SignIn loads the login page and posts the credentials,
 * leaving the session wherever the server ends. GetResponse skips Send and leaves Url and Html on
 * the previous page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;

namespace PolstWebApp.Tests
{
    /// <summary>
    /// A browser's part in the tests: keeps the sign-in cookie, follows redirects, and posts a page
    /// back with its hidden fields and current control values, as WebForms expects.
    /// </summary>
    public class WebSession : IDisposable
    {
        /// <summary>
        /// Server port from POLST_PORT, 8080 when unset; the host is always loopback.
        /// </summary>
        public static readonly string BaseUrl = "http://127.0.0.1:" + (Environment.GetEnvironmentVariable("POLST_PORT") ?? "8080");

        /// <summary>
        /// One client per session, so the cookie jar and the sign-in cookie live until Dispose.
        /// </summary>
        private readonly HttpClient _client;

        public string Html { get; private set; }
        public Uri Url { get; private set; }

        public WebSession()
        {
            // Redirects are followed, so Url ends on the final page, and tests detect a redirect
            // by checking it.
            var handler = new HttpClientHandler { CookieContainer = new CookieContainer(), AllowAutoRedirect = true };
            _client = new HttpClient(handler) { BaseAddress = new Uri(BaseUrl), Timeout = TimeSpan.FromSeconds(120) };
            // as Chromium, so that pages render their client-side validators as a browser gets them
            _client.DefaultRequestHeaders.UserAgent.ParseAdd("Mozilla/5.0 (X11; Linux x86_64) AppleWebKit/537.36 (KHTML, like Gecko) Chrome/120.0 Safari/537.36");
        }

        public static WebSession SignIn(string userName, string password)
        {
            var session = new WebSession();
            // The login page is loaded first because Post needs its hidden fields and form action.
            session.Get("/Login.aspx");
            session.Post(new Dictionary<string, string>
            {
                { "Login1$UserName", userName }, { "Login1$Password", password }, { "Login1$LoginButton", "Log In" }
            });
            // A wrong password is no exception here; the session just stays on Login.aspx.
            return session;
        }

        public string Get(string url)
        {
            return Send(_client.GetAsync(url).Result);
        }

        /// <summary>GETs a URL and returns the response itself (for a file: its bytes and headers).</summary>
        public HttpResponseMessage GetResponse(string url)
        {
            // Skips Send, so Html and Url keep the page loaded before.
            return _client.GetAsync(url).Result;
        }

        /// <summary>Posts the current page's form back, with the given values over its own.</summary>
        public string Post(IDictionary<string, string> values, string eventTarget = null, string eventArgument = null)
        {
            // Starts from what the current page would post, so hidden fields such as view state
            // travel back; the given values then overwrite or add entries.
            var fields = FormFields(Html);
            foreach (var v in values)
                fields[v.Key] = v.Value;
            // Without a target, the page's own hidden __EVENTTARGET value is posted, and a clicked
            // button must be named in values.
            if (eventTarget != null)
            {
                fields["__EVENTTARGET"] = eventTarget;
                fields["__EVENTARGUMENT"] = eventArgument ?? "";
            }
            // First form's action, HTML-decoded and resolved against the current URL; with no form
            // it is empty and the post goes to the current URL.
            var action = Regex.Match(Html, "<form[^>]*action=\"([^\"]*)\"", RegexOptions.IgnoreCase).Groups[1].Value;
            var target = new Uri(Url, WebUtility.HtmlDecode(action));
            // Any key starting with file: switches the body to multipart.
            var files = values.Where(v => v.Key.StartsWith("file:")).ToList();
            HttpContent content;
            if (files.Count == 0)
                content = new FormUrlEncodedContent(fields);
            else
            {
                var multipart = new MultipartFormDataContent();
                // fields also took the file: keys from values, so they are skipped here and sent
                // as file parts below.
                foreach (var f in fields.Where(f => !f.Key.StartsWith("file:")))
                    multipart.Add(new StringContent(f.Value), f.Key);
                foreach (var f in files)
                {
                    // Split only at the first bar, so the body may contain bars; a value without a
                    // bar has no parts[1] and throws.
                    var parts = f.Value.Split(new[] { '|' }, 2); // file name | content
                    var body = new ByteArrayContent(System.Text.Encoding.UTF8.GetBytes(parts[1]));
                    body.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/pdf");
                    // Dropping the five-character file: prefix leaves the input name, e.g.
                    // file:RadUpload1$file0 posts as RadUpload1$file0.
                    multipart.Add(body, f.Key.Substring(5), parts[0]);
                }
                content = multipart;
            }
            return Send(_client.PostAsync(target, content).Result);
        }

        private string Send(HttpResponseMessage response)
        {
            // RequestMessage is the last request after redirects, so Url is the page actually
            // shown.
            Url = response.RequestMessage.RequestUri;
            Html = response.Content.ReadAsStringAsync().Result;
            return Html;
        }

        /// <summary>The values a browser would post for the page's form (file inputs and buttons left out).</summary>
        public static Dictionary<string, string> FormFields(string html)
        {
            var fields = new Dictionary<string, string>();
            foreach (Match m in Regex.Matches(html, "<input\\b[^>]*>", RegexOptions.IgnoreCase))
            {
                // An input without a type counts as text; the type is lower-cased for the checks
                // below.
                string name = Attr(m.Value, "name"), type = (Attr(m.Value, "type") ?? "text").ToLower();
                // Buttons and file inputs are left out; the clicked button comes from the caller's
                // values.
                if (name == null || type == "submit" || type == "button" || type == "image" || type == "file")
                    continue;
                // Unchecked boxes and radios are not posted; of several checked radios with one
                // name, the last wins.
                if ((type == "checkbox" || type == "radio") && !Regex.IsMatch(m.Value, "\\bchecked\\b", RegexOptions.IgnoreCase))
                    continue;
                // A checked checkbox without a value posts on.
                fields[name] = Attr(m.Value, "value") ?? (type == "checkbox" ? "on" : "");
            }
            foreach (Match m in Regex.Matches(html, "<select\\b([^>]*)>(.*?)</select>", RegexOptions.IgnoreCase | RegexOptions.Singleline))
            {
                string name = Attr(m.Groups[1].Value, "name");
                if (name == null) continue;
                var options = Regex.Matches(m.Groups[2].Value, "<option\\b[^>]*>", RegexOptions.IgnoreCase).Cast<Match>().ToList();
                // The selected option is posted, or the first when none is marked; a select with
                // no options is left out.
                var chosen = options.FirstOrDefault(o => Regex.IsMatch(o.Value, "\\bselected\\b", RegexOptions.IgnoreCase)) ?? options.FirstOrDefault();
                if (chosen != null) fields[name] = Attr(chosen.Value, "value") ?? "";
            }
            foreach (Match m in Regex.Matches(html, "<textarea\\b([^>]*)>(.*?)</textarea>", RegexOptions.IgnoreCase | RegexOptions.Singleline))
            {
                string name = Attr(m.Groups[1].Value, "name");
                // Drops the line break right after the opening tag, then HTML-decodes the text.
                if (name != null) fields[name] = WebUtility.HtmlDecode(m.Groups[2].Value.TrimStart('\r', '\n'));
            }
            return fields;
        }

        private static string Attr(string tag, string name)
        {
            // Only quoted values are found, so an unquoted attribute yields null; the first match
            // in the tag wins.
            var m = Regex.Match(tag, "\\b" + name + "\\s*=\\s*(\"([^\"]*)\"|'([^']*)')", RegexOptions.IgnoreCase);
            // Group 2 holds a double-quoted value, group 3 a single-quoted one.
            return m.Success ? WebUtility.HtmlDecode(m.Groups[2].Success ? m.Groups[2].Value : m.Groups[3].Value) : null;
        }

        public void Dispose()
        {
            // HttpClient disposes the handler it was given, and with it the cookie jar.
            _client.Dispose();
        }
    }
}
