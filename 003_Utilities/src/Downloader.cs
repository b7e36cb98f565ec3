/*
 * Fetches URLs with WebRequest and applies ProxyCredentials to the request's proxy when they are
 * set. DownloadFile writes into localPath plus ".part" and renames it only after the copy
 * finishes. A failed download therefore leaves the final path unchanged. MakeWebRequest returns
 * either the raw response stream or its full text.
 */
using System;
using System.IO;
using System.Net;

namespace Utilities
{
  public class Downloader
  {
    public ICredentials ProxyCredentials { get; set; }

    public void DownloadFile(string url, string localPath)
    {
      DownloadFile(url, localPath, null);
    }

    public void DownloadFile(string url, string localPath, Action<int, int, long> progress)
    {
      var req = WebRequest.Create(url);
      if (ProxyCredentials != null)
      {
        req.Proxy.Credentials = ProxyCredentials;
      }
      // Errors from the request propagate, and the response and file are closed on every
      // path.
      var resp = (HttpWebResponse)req.GetResponse();
      Stream responseStream = null;
      Stream file = null;
      try
      {
        responseStream = resp.GetResponseStream();

        string folder = Path.GetDirectoryName(localPath);
        if (!string.IsNullOrEmpty(folder))
        {
          Directory.CreateDirectory(folder);
        }
        try
        {
          // Failures are ignored because FileMode.Create truncates any leftover partial file
          // anyway.
          File.Delete(localPath + ".part");
        }
        catch { /* ignore */ }
        file = new FileStream(localPath + ".part", FileMode.Create, FileAccess.Write);

        // ContentLength is -1 when the server sends no length.
        responseStream.WriteStream(file, resp.ContentLength, progress);
      }
      finally
      {
        if (responseStream != null)
        {
          responseStream.Close();
        }
        if (file != null)
        {
          file.Close();
        }
        resp.Close();
      }

      try
      {
        // Removes the existing file because File.Move throws when the destination exists.
        File.Delete(localPath);
      }
      catch { /* ignore */ }
      File.Move(localPath + ".part", localPath);
    }

    public string MakeWebRequest(string url)
    {
      // Uses the stored ProxyCredentials and reads the whole body as text.
      var reader = new StreamReader(MakeWebRequest(url, ProxyCredentials));
      return reader.ReadToEnd();
    }

    public Stream MakeWebRequest(string url, ICredentials credentials)
    {
      var req = WebRequest.Create(url);
      if (credentials != null)
      {
        req.Proxy.Credentials = credentials;
      }
      var resp = (HttpWebResponse)req.GetResponse();

      // The caller must close the returned stream; the response is not closed here.
      return resp.GetResponseStream();
    }
  }
}
