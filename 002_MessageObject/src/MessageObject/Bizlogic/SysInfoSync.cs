/*
 * Posts the product's English name to a configured endpoint, reads one property of the JSON reply
 * and passes it to DetectionContext.UpdateIniByBQ. InitSys takes an object state, which fits a
 * timer or thread-pool callback. It logs any failure rather than rethrowing it, including network
 * errors, a non-200 status, bad JSON or a property that is not a JSON object.
 */
using System;
using log4net;
using Newtonsoft.Json;
using MessageObject.Helpers;
using Newtonsoft.Json.Linq;
using System.Windows.Forms;
using HttpRequests;

using Application = System.Windows.Forms.Application;

namespace MessageObject.Bizlogic
{
    public class SysInfoSync
    {
		public static void InitSys(object state)
		{
			try
			{
				string productNameEn = DetectionContext.Instance.PRODUCT_NAME_EN;
				HttpRequestClient client = new HttpRequestClient();
				client.SetUrl(StringLookup.StringTable.N5b4i3QKVl(5348));
				client.SetMethod(HttpVerbs.HttpMethod.POST);
				client.SetBody(StringLookup.StringTable.N5b4i3QKVl(5472) + productNameEn + StringLookup.StringTable.N5b4i3QKVl(5626));
				string json = client.Send();
				JObject response = JObject.Parse(json);
				JObject userArea = (JObject)response[StringLookup.StringTable.N5b4i3QKVl(5640)];
				DetectionContext.UpdateIniByBQ(userArea);
			}
			catch (Exception ex)
			{
				SysInfoSync.logger.Error(StringLookup.StringTable.N5b4i3QKVl(5660), ex);
			}
		}

		protected static readonly log4net.ILog logger = log4net.LogManager.GetLogger(StringLookup.StringTable.N5b4i3QKVl(5678));
    }
}
