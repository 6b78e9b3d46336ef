using System;
using System.Net.Http;
using System.Text;

namespace BelroLix.Core
{
	/// <summary>
	/// Makes HTTP requests and calls back with the response body and whether it succeeded (a 2xx
	/// answer). The callback runs on the thread the answer arrives on.
	/// </summary>
	public class RequestManager
	{
		public enum EResponseStatus
		{
			SUCCESS,
			FAILURE,
		}

		public delegate void OnResponseDel(string response, EResponseStatus status);

		private static readonly HttpClient s_Client = new HttpClient();

		public void MakeGetRequestAsync(string url, OnResponseDel callback)
		{
			Send(() => new HttpRequestMessage(HttpMethod.Get, url), callback);
		}

		public void MakePostRequestAsync(string url, OnResponseDel callback, string content, EContentType contentType)
		{
			Send(() =>
			{
				HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, url);
				request.Content = new StringContent(content, Encoding.UTF8, "application/x-www-form-urlencoded");
				return request;
			}, callback);
		}

		/// <summary>
		/// A request that cannot be made or gets no answer fails with the error's message as response.
		/// </summary>
		private async void Send(Func<HttpRequestMessage> makeRequest, OnResponseDel callback)
		{
			string response;
			EResponseStatus status = EResponseStatus.FAILURE;
			try
			{
				using (HttpResponseMessage answer = await s_Client.SendAsync(makeRequest()).ConfigureAwait(false))
				{
					response = await answer.Content.ReadAsStringAsync().ConfigureAwait(false);
					if (answer.IsSuccessStatusCode)
					{
						status = EResponseStatus.SUCCESS;
					}
				}
			}
			catch (Exception e)
			{
				response = e.Message;
			}
			callback(response, status);
		}
	}
}
