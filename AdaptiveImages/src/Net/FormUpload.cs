/*
 * Builds a multipart/form-data request body in memory from a name-to-value dictionary and posts it
 * with HttpWebRequest. MultipartFormDataPost creates a random boundary, GetMultipartFormData
 * writes each entry as a file part when its value is a FileParameter and as a text field
 * otherwise, and PostForm sends the bytes with an optional proxy and Authorization header. The
 * caller receives the response and is responsible for disposing it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;

namespace AdaptiveImages.Net;

internal static class FormUpload
{
	/// <summary>
	/// A null FileName falls back to the field name and a null ContentType to
	/// application/octet-stream when the part header is written.
	/// </summary>
	public class FileParameter
	{
		public byte[] File { get; set; }

		public string FileName { get; set; }

		public string ContentType { get; set; }

		public FileParameter(byte[] file) : this(file, null)
		{
		}

		public FileParameter(byte[] file, string filename) : this(file, filename, null)
		{
		}

		public FileParameter(byte[] file, string filename, string contenttype)
		{
			File = file;
			FileName = filename;
			ContentType = contenttype;
		}
	}

	private static readonly Encoding encoding = Encoding.UTF8;

	public static HttpWebResponse MultipartFormDataPost(string postUrl, string userAgent, Dictionary<string, object> postParameters, string authorizationHeaderValue = null, IWebProxy proxy = null)
	{
		// The "N" format gives 32 hex digits, so the boundary is ten dashes plus 32 characters;
		// each delimiter line adds two more leading dashes.
		string boundary = $"----------{Guid.NewGuid():N}";
		string contentType = "multipart/form-data; boundary=" + boundary;
		byte[] formData = GetMultipartFormData(postParameters, boundary);
		return PostForm(postUrl, userAgent, contentType, formData, authorizationHeaderValue, proxy);
	}

	private static HttpWebResponse PostForm(string postUrl, string userAgent, string contentType, byte[] formData, string authorizationHeaderValue = null, IWebProxy proxy = null)
	{
		HttpWebRequest httpWebRequest = WebRequest.Create(postUrl) as HttpWebRequest;
		if (httpWebRequest == null)
		{
			throw new NullReferenceException("Not a valid HTTP request");
		}
		if (proxy != null)
		{
			httpWebRequest.Proxy = proxy;
		}
		httpWebRequest.Method = "POST";
		httpWebRequest.ContentType = contentType;
		httpWebRequest.UserAgent = userAgent;
		httpWebRequest.CookieContainer = new CookieContainer();
		// The length is set from the finished body, so the body must be fully built before the
		// request stream is opened.
		httpWebRequest.ContentLength = formData.Length;
		if (authorizationHeaderValue != null)
		{
			httpWebRequest.PreAuthenticate = true;
			httpWebRequest.AuthenticationLevel = System.Net.Security.AuthenticationLevel.MutualAuthRequested;
			// The header value is sent unchanged with the first request rather than waiting for an
			// authentication challenge.
			httpWebRequest.Headers.Add("Authorization", authorizationHeaderValue);
		}
		using (Stream stream = httpWebRequest.GetRequestStream())
		{
			stream.Write(formData, 0, formData.Length);
			stream.Close();
		}
		// HttpWebRequest throws WebException for error status codes, so only success responses
		// come back here.
		return httpWebRequest.GetResponse() as HttpWebResponse;
	}

	private static byte[] GetMultipartFormData(Dictionary<string, object> postParameters, string boundary)
	{
		Stream stream = new MemoryStream();
		// The CRLF goes before every part except the first, so each value ends just before the
		// CRLF of the next delimiter; for {a:"1", b:"2"} with boundary B the body is
		// "--B\r\n...name=\"a\"\r\n\r\n1\r\n--B\r\n...name=\"b\"\r\n\r\n2\r\n--B--\r\n".
		bool partWritten = false;
		foreach (KeyValuePair<string, object> postParameter in postParameters)
		{
			if (partWritten)
			{
				stream.Write(encoding.GetBytes("\r\n"), 0, encoding.GetByteCount("\r\n"));
			}
			partWritten = true;
			if (postParameter.Value is FileParameter fileParameter)
			{
				string fileHeader = string.Format("--{0}\r\nContent-Disposition: form-data; name=\"{1}\"; filename=\"{2}\"\r\nContent-Type: {3}\r\n\r\n", boundary, postParameter.Key, fileParameter.FileName ?? postParameter.Key, fileParameter.ContentType ?? "application/octet-stream");
				stream.Write(encoding.GetBytes(fileHeader), 0, encoding.GetByteCount(fileHeader));
				stream.Write(fileParameter.File, 0, fileParameter.File.Length);
			}
			else
			{
				// Non-file values are written through string interpolation, so a null value
				// becomes an empty field.
				string field = $"--{boundary}\r\nContent-Disposition: form-data; name=\"{postParameter.Key}\"\r\n\r\n{postParameter.Value}";
				stream.Write(encoding.GetBytes(field), 0, encoding.GetByteCount(field));
			}
		}
		// With an empty dictionary the body consists of this closing delimiter alone.
		string footer = "\r\n--" + boundary + "--\r\n";
		stream.Write(encoding.GetBytes(footer), 0, encoding.GetByteCount(footer));
		// The stream must be rewound after writing, or the read below would return no bytes.
		stream.Position = 0L;
		byte[] formData = new byte[stream.Length];
		stream.Read(formData, 0, formData.Length);
		stream.Close();
		return formData;
	}
}
