/*
 * Downloads a URL into a file and reports success as a bool. DownLoad rejects responses whose
 * lowercased content type starts with a lookup-table prefix and passes the rest to SaveResponse.
 * SaveResponse replaces any existing file and copies the body in 1 KB chunks. Every exception ends
 * as false, and the response is always closed.
 */
using System;
using System.Net;
using System.IO;

namespace MessageObject.Helpers
{
    public class WebDownload
    {
		public static bool DownLoad(string Url, string FileName)
		{
			bool result = false;
			WebResponse webResponse = null;
			try
			{
				HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(Url);
				webResponse = httpWebRequest.GetResponse();
				if (!webResponse.ContentType.ToLower().StartsWith(StringLookup.StringTable.N5b4i3QKVl(5728)))
				{
					result = WebDownload.SaveResponse(webResponse, FileName);
				}
				return result;
			}
			catch (Exception ex)
			{
			}
			finally
			{
				if (webResponse != null)
				{
					webResponse.Close();
				}
			}
			return false;
		}

		private static bool SaveResponse(WebResponse webResponse, string savefile)
		{
			DateTime start = DateTime.Now;
			bool result = true;
			byte[] buffer = new byte[1024];
			if (File.Exists(savefile))
			{
				File.Delete(savefile);
			}
			Stream stream = File.Create(savefile);
			Stream responseStream = webResponse.GetResponseStream();
			try
			{
				int count;
				do
				{
					count = responseStream.Read(buffer, 0, buffer.Length);
					if (count > 0)
					{
						stream.Write(buffer, 0, count);
					}
					// Elapsed time is checked after each chunk. Past 8 seconds the copy stops and
					// returns false, leaving a partial file on disk.
					if (Math.Round((DateTime.Now - start).TotalSeconds, 2) > 8.0)
					{
						result = false;
						break;
					}
				}
				while (count > 0);
			}
			catch
			{
				// Any read or write error also returns false, and the finally block still closes
				// both streams.
				result = false;
			}
			finally
			{
				stream.Close();
				responseStream.Close();
			}
			return result;
		}
    }
}
