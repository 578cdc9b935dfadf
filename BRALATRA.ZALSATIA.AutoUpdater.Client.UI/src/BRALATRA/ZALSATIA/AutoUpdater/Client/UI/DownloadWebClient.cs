/*
 * Downloads through WebClient with each request's timeout raised to 30 minutes (30 × 60000 ms).
 */
using System;
using System.Net;


namespace BRALATRA.ZALSATIA.AutoUpdater.Client.UI
{
	public class DownloadWebClient : WebClient
	{
		protected override WebRequest GetWebRequest(Uri uri)
		{
			WebRequest w = base.GetWebRequest(uri);
			w.Timeout = 30 * 60000; // timeout value in milliseconds
			return w;
		}
	}
}
