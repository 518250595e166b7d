// Stands in for IIS's case-insensitive file system. Mono looks files up with case, while the code reaches one page as
// ~/apps/forms/X.aspx, ~/Apps/Forms/X.aspx and so on. On BeginRequest, a request for a file that doesn't exist is
// rewritten to the path that exists when case is ignored (query string and PathInfo kept). Extensionless requests
// (routes such as /api/...) are left alone.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Text;
using System.Web;

namespace PolstWebApp.Stubs
{
    public class CaseInsensitivePathModule : IHttpModule
    {
        // Lower-cased requested virtual path -> the virtual path that exists with its real case.
        private static readonly ConcurrentDictionary<string, string> ResolvedPaths =
            new ConcurrentDictionary<string, string>(StringComparer.Ordinal);

        public void Init(HttpApplication context)
        {
            context.BeginRequest += OnBeginRequest;
        }

        public void Dispose()
        {
        }

        private static void OnBeginRequest(object sender, EventArgs e)
        {
            HttpContext context = ((HttpApplication)sender).Context;
            HttpRequest request = context.Request;
            string filePath = request.FilePath;
            if (string.IsNullOrEmpty(filePath) || string.IsNullOrEmpty(VirtualPathUtility.GetExtension(filePath)))
                return;

            string physicalPath = request.PhysicalPath;
            if (File.Exists(physicalPath) || Directory.Exists(physicalPath))
                return;

            string key = filePath.ToLowerInvariant();
            string resolved;
            if (!ResolvedPaths.TryGetValue(key, out resolved))
            {
                resolved = Resolve(request.ApplicationPath, filePath);
                if (resolved == null)
                    return;
                ResolvedPaths[key] = resolved;
            }

            string query = request.Url.Query;
            if (query.StartsWith("?"))
                query = query.Substring(1);
            // A null pathInfo keeps the request's PathInfo under Mono; passing it again would append it to
            // Request.Path and Request.Url a second time.
            context.RewritePath(resolved, null, query);
        }

        /// <summary>
        /// Walks the directories from the application root, matching each segment of filePath without regard to case
        /// (an exact match first). Returns the virtual path with the case found on disk, or null when there is none.
        /// </summary>
        private static string Resolve(string applicationPath, string filePath)
        {
            string appPath = string.IsNullOrEmpty(applicationPath) ? "/" : applicationPath;
            if (!appPath.EndsWith("/"))
                appPath += "/";
            string comparable = filePath.EndsWith("/") ? filePath : filePath + "/";
            if (!comparable.StartsWith(appPath, StringComparison.OrdinalIgnoreCase))
                return null;

            string[] segments = filePath.Substring(Math.Min(appPath.Length, filePath.Length))
                .Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            if (segments.Length == 0)
                return null;

            string directory = HttpRuntime.AppDomainAppPath;
            StringBuilder virtualPath = new StringBuilder(appPath);
            for (int i = 0; i < segments.Length; i++)
            {
                string segment = segments[i];
                if (segment == "." || segment == "..")
                    return null;
                bool last = i == segments.Length - 1;
                string[] entries = last ? Directory.GetFiles(directory) : Directory.GetDirectories(directory);
                string match = FindEntry(entries, segment);
                if (match == null)
                    return null;
                directory = Path.Combine(directory, match);
                virtualPath.Append(match);
                if (!last)
                    virtualPath.Append('/');
            }
            return virtualPath.ToString();
        }

        private static string FindEntry(string[] entries, string segment)
        {
            string found = null;
            foreach (string entry in entries)
            {
                string name = Path.GetFileName(entry);
                if (string.Equals(name, segment, StringComparison.Ordinal))
                    return name;
                if (found == null && string.Equals(name, segment, StringComparison.OrdinalIgnoreCase))
                    found = name;
            }
            return found;
        }
    }
}
