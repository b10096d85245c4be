/*
 * Supplies the authenticated HTTP handler, passing on the delegates it uses to get the current
 * token and to remove it.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Core.Authentication.Model;
using Core.Authentication.Services;
using Newtonsoft.Json.Linq;

namespace SharedCode.Utility.Services
{
	public class HttpMessageHandlerFactory : IHttpMessageHandlerFactory
	{
		public HttpMessageHandler GetHttpMessageHandler(Func<Task<Token>> getToken, Func<Task> removeToken)
		{
			return new AuthenticatedHttpClientHandler(getToken, removeToken);
		}
	}
}
