/*
 * Fetches a web resource as text, decoding it with the charset the response declares.
 * HttpGetString stores the result code in the public Status field: it starts at BadGetStatusCode
 * and takes the server's code once a response or protocol error comes back. GetEncoding picks the
 * decoder. When ShouldReturnErrorMessage is true, failures return exception text or the status
 * description instead of content.
 */
using System;
using System.Net;
using System.IO;
using System.Text;

namespace Symenex.Common {
  public class WebHelper {
    /// <summary>The user agent string to use when doing web reqests</summary>
    private string _userAgent = "Mozilla/4.0 (compatible; MSIE 6.0; Windows NT 5.2; .NET CLR 1.0.3705;)";

    /// <summary>The user agent string sent with each request (never null)</summary>
    public string UserAgent {
      get { return _userAgent; }
      set { _userAgent = (value ?? string.Empty); }
    }

    /// <summary>
    /// Status left in place when no response comes back at all, such as for a malformed URI or a
    /// network failure.
    /// </summary>
    public HttpStatusCode BadGetStatusCode = HttpStatusCode.BadRequest;

    public bool ShouldReturnErrorMessage = true;

    public HttpStatusCode Status = HttpStatusCode.OK;

    public Encoding GetEncodingOrUtf8(HttpWebResponse response)
    {
      // A null default lets a missing or unknown charset fall through to UTF-8.
      var encoding = GetEncoding(response, null);
      if (encoding == null) {
        encoding = Encoding.GetEncoding("utf-8");
      }
      return encoding;
    }

    public Encoding GetEncoding(HttpWebResponse response, Encoding defaultEncoding = null)
    {
      var encoding = defaultEncoding;
      if (response != null) {
        var charSet = response.CharacterSet;
        if (!string.IsNullOrWhiteSpace(charSet)) {
          // An unknown charset name throws here, and the catch keeps defaultEncoding.
          try {
            encoding = Encoding.GetEncoding(charSet);
          }
          catch (Exception) {
          }
        }
      }
      return encoding;
    }

    public string HttpGetString(string uri)
    {
      string ret = null;

      // Preset so that any exception before a response arrives leaves the failure code.
      Status = BadGetStatusCode;

      try {
        var request = WebRequest.Create(uri) as HttpWebRequest;
        if (request != null) {
          request.UserAgent = UserAgent;
          using (var webResponse = request.GetResponse()) {
            var response = webResponse as HttpWebResponse;
            if (response != null) {
              Status = response.StatusCode;
              using (var tmpStrm = response.GetResponseStream()) {
                if (tmpStrm != null) {
                  var encoding = GetEncoding(response);
                  // With no charset, StreamReader's default applies: UTF-8 with byte order mark
                  // detection.
                  using (var reader = (encoding == null) ? new StreamReader(tmpStrm) : new StreamReader(tmpStrm, encoding)) {
                    ret = reader.ReadToEnd();
                  }
                }
                else if (ShouldReturnErrorMessage) {
                  ret = response.StatusDescription;
                }
              }
            }
          }
        }
      }
      catch (WebException webEx) {
        if (ShouldReturnErrorMessage) {
          ret = webEx.ToString();
        }
        // Only protocol errors, such as a 404, carry a server response, so only these give a real
        // status code and a description like "Not Found".
        if (webEx.Status == WebExceptionStatus.ProtocolError) {
          var response = webEx.Response as HttpWebResponse;
          if (response != null) {
            Status = response.StatusCode;
            if (ShouldReturnErrorMessage && !string.IsNullOrWhiteSpace(response.StatusDescription)) {
              ret = response.StatusDescription;
            }
            response.Close();
          }
        }
      }
      catch (Exception ex) {
        if (ShouldReturnErrorMessage) {
          ret = ex.ToString();
        }
      }

      // Callers never get null, only an empty string when nothing was read.
      return ret ?? string.Empty;
    }
  }
}
