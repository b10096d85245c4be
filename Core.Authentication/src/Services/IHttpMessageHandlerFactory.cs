/*
 * Builds an HttpMessageHandler from two callbacks: one returns a Token asynchronously, and one
 * removes it.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Core.Authentication.Model;

namespace Core.Authentication.Services {
	public interface IHttpMessageHandlerFactory
	{
		HttpMessageHandler GetHttpMessageHandler (Func<Task<Token>> getToken, Func<Task> removeToken);
	}
}
