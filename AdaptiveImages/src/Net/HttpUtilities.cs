/*
 * Extension methods on ASP.NET Core requests that rebuild the host and scheme the client used,
 * preferring the X-Original-Host and X-Forwarded-Proto headers when present, and decide whether a
 * request comes from the local machine.
 */
using System;
using System.Net;
using AdaptiveImages.Core;
using Microsoft.AspNetCore.Http;

namespace AdaptiveImages.Net;

/// <summary>
/// Describes various Http utility functions used when fetching remote images
/// </summary>
internal static class HttpUtilities
{
	public static string GetDomainAndPort(this HttpRequest request)
	{
		if (request.Headers.TryGetValue("X-Original-Host", out var originalHost))
		{
			return originalHost;
		}

		// Default ports are dropped: host "site" on 443 yields "site", on 8080 yields "site:8080".
		if (!request.Host.Port.HasValue || request.Host.Port.Equals(80) || request.Host.Port.Equals(443))
		{
			return request.Host.Host;
		}

		return request.Host.Host + ":" + request.Host.Port;
	}

	public static string GetProtocol(this HttpRequest request)
	{
		if (request.Headers.TryGetValue("X-Forwarded-Proto", out var originalProto))
		{
			return originalProto;
		}

		return request.IsHttps ? "https" : "http";
	}

	public static bool IsLocal(this HttpRequest req)
	{
		var connection = req.HttpContext.Connection;
		if (connection == null)
		{
			throw new AdaptiveImagesException("Connection is null");
		}
        
		// A null or "::1" remote address makes the request local; otherwise it must match a set
		// local address, or be loopback when no local address is set.
		if (connection.RemoteIpAddress?.IsSet() == true)
		{
			return connection.LocalIpAddress?.IsSet() == true ? 
				connection.RemoteIpAddress.Equals(connection.LocalIpAddress)
				: IPAddress.IsLoopback(connection.RemoteIpAddress);
		}
        
		return true;
	}

	private static bool IsSet(this IPAddress address) => address != null && address.ToString() != "::1";
}
