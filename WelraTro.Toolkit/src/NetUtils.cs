/*
 * Helpers for URLs and HTTP downloads. Every web request here goes through GetProxy, which returns
 * the system proxy carrying the current user's default credentials. DownloadFile copies a response
 * to disk in 4096-byte chunks while reporting progress.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Linq;

namespace WelraTro.Toolkit {
  public static class NetUtils {
    public static string UriCombine(string path, string file) {
      // appends a trailing slash.
      // without it the last segment would be dropped, e.g. http://server/path1/path2 -> http://server/path1/
      if (!path.EndsWith("/")) path += "/";
      var uri = new Uri(new Uri(path), file);
      return uri.AbsoluteUri;
    }

    public static IWebProxy GetProxy() {
      var proxy = WebRequest.GetSystemWebProxy();
      proxy.Credentials = CredentialCache.DefaultCredentials;
      return proxy;
    }

    public static string ParseError(string xml) {
      if (!String.IsNullOrEmpty(xml) && xml.Contains("<Error>")) {
        // The greedy group spans from the first <Error> to the last </Error> on one line. When the
        // pattern doesn't match, the group value is an empty string and that is what gets
        // returned.
        var regex = new Regex(@"\<Error\>(.*)\</Error\>");
        var match = regex.Match(xml);
        if (match.Groups.Count >= 1) return match.Groups[1].Value;
      }
      return null;
    }

    public static Stream GetFileOrWebStream(string fileOrUrl) {
      Uri url;
      // Only absolute URIs are handled; relative paths and missing files give null.
      if (Uri.TryCreate(fileOrUrl, UriKind.Absolute, out url)) {
        if (url.IsFile) {
          if (File.Exists(fileOrUrl)) return File.OpenRead(fileOrUrl);
        } else return GetStream(url);
      }
      return null;
    }

    public static Stream GetStream(Uri url) {
      var wr = WebRequest.Create(url);
      wr.Proxy = GetProxy();
      var resp = wr.GetResponse();
      return resp.GetResponseStream();
    }

    public static string DownloadString(Uri url) {
      return new WebClient() {
        Proxy = GetProxy(),
        Encoding = Encoding.UTF8,
      }.DownloadString(url).Trim();
    }

    public static void DownloadFile(Uri url, string fileName) {
      DownloadFile(url, fileName, null);
    }

    public static void DownloadFile(Uri url, string fileName, IProgressListener progress) {
      WebResponse r = null;
      Stream s = null;
      FileStream f = null;
      try {
        var req = WebRequest.Create(url);
        req.Proxy = GetProxy();
        r = req.GetResponse();
        // ContentLength is -1 when the length is unknown, so Reset is given at least 1.
        var len = (int)r.ContentLength;
        if (progress != null) {
          progress.Reset(Math.Max(1, len));
        }
        var data = new byte[4096];
        int count = 0;
        int c = 0;
        f = File.Create(fileName);
        s = r.GetResponseStream();
        while ((count = s.Read(data, 0, data.Length)) > 0) {
          f.Write(data, 0, count);
          c += count;
          if (progress == null) continue;
          // Progress is capped at len, so for len 10000 it reports 4096, 8192, then 10000.
          progress.SetValue(Math.Min(c, len));
        }
      } finally {
        if (f != null) f.Close();
        if (s != null) s.Close();
        if (r != null) r.Close();
      }
    }
  }
}
