/*
 * Runs the web site for the tests and plays a user against it. Site builds the project, copies it
 * into a fresh temporary root, starts it through start.sh on free ports and waits until
 * default.aspx answers. xunit shares this one instance among all classes in the "site" collection
 * and disposes it at the end. Browser keeps its own cookies and the last page, and rebuilds that
 * page's form from its hidden fields to post clicks and uploads.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

namespace testEditor.Tests
{
	// Builds the site, copies its root to a temporary folder and serves it there with start.sh.
	public sealed class Site : IDisposable
	{
		public readonly string Root;
		public readonly string BaseUrl;
		/// <summary>
		/// The bash process running start.sh; Dispose signals its id.
		/// </summary>
		readonly Process host;

		[DllImport("libc")]
		static extern int kill(int pid, int sig);

		public Site()
		{
			// Walks up from the test binaries to the first folder that holds start.sh.
			string repo = AppContext.BaseDirectory;
			while (!File.Exists(Path.Combine(repo, "start.sh")))
				repo = Path.GetDirectoryName(repo);
			Run("dotnet", "build \"" + Path.Combine(repo, "src", "testEditor.csproj") + "\" -nologo -v q");
			Root = Path.Combine(Path.GetTempPath(), "loroot-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(Path.Combine(Root, "UserFiles"));
			Directory.CreateDirectory(Path.Combine(Root, "bin"));
			string src = Path.Combine(repo, "src");
			// Copies only the files directly in src and src/bin, not deeper folders.
			foreach (string file in Directory.GetFiles(src).Concat(Directory.GetFiles(Path.Combine(src, "bin"))))
				File.Copy(file, Path.Combine(Root, Path.GetRelativePath(src, file)));
			// Each port is found by binding a listener to port 0 and reading the port the system
			// picked.
			int port = FreePort(), fcgiPort = FreePort();
			BaseUrl = "http://127.0.0.1:" + port + "/";
			var start = new ProcessStartInfo("bash", "\"" + Path.Combine(repo, "start.sh") + "\"");
			start.Environment["ROOT"] = Root;
			start.Environment["PORT"] = port.ToString();
			start.Environment["FCGI_PORT"] = fcgiPort.ToString();
			start.RedirectStandardOutput = true;
			host = Process.Start(start);
			// Reading the redirected output keeps the host from stalling on a full pipe.
			host.OutputDataReceived += (s, e) => { };
			host.BeginOutputReadLine();
			var http = new HttpClient();
			// Polls default.aspx once a second. Failed connections surface as AggregateException
			// from .Result, and non-200 answers simply retry; it gives up after 121 tries or when
			// the host exits.
			for (int i = 0; ; i++)
			{
				try
				{
					if (http.GetAsync(BaseUrl + "default.aspx").Result.StatusCode == HttpStatusCode.OK)
						break;
				}
				catch (AggregateException) { }
				if (i == 120 || host.HasExited)
					throw new Exception("the site did not start");
				Thread.Sleep(1000);
			}
		}

		static int FreePort()
		{
			var l = new TcpListener(IPAddress.Loopback, 0);
			l.Start();
			int port = ((IPEndPoint)l.LocalEndpoint).Port;
			l.Stop();
			return port;
		}

		static void Run(string cmd, string args)
		{
			var p = Process.Start(cmd, args);
			p.WaitForExit();
			if (p.ExitCode != 0)
				throw new Exception(cmd + " " + args + " failed");
		}


		public Browser NewBrowser() => new Browser(BaseUrl);

		public static byte[] Zip(params (string name, string content)[] entries)
		{
			var ms = new MemoryStream();
			// leaveOpen keeps ms usable after the archive is disposed. Disposing writes the zip's
			// central directory, so ToArray must come after the using block.
			using (var zip = new ZipArchive(ms, ZipArchiveMode.Create, true))
				foreach (var (name, content) in entries)
					using (var w = new StreamWriter(zip.CreateEntry(name).Open()))
						w.Write(content);
			return ms.ToArray();
		}

		public void Dispose()
		{
			// Sends SIGTERM to the host, waits up to 20 seconds, then deletes the temporary root.
			kill(host.Id, 15);
			host.WaitForExit(20000);
			Directory.Delete(Root, true);
		}
	}

	[CollectionDefinition("site")]
	public class SiteCollection : ICollectionFixture<Site> { }

	// A user's browser: keeps the session cookie and the last page, and posts its form back.
	public sealed class Browser
	{
		readonly HttpClient http;
		public string Url;
		public string Html;
		public HttpResponseMessage Response;

		public Browser(string baseUrl)
		{
			// Redirects are not followed, so tests see the 302 status and the Location header; the
			// cookie container keeps the session.
			http = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false, CookieContainer = new CookieContainer() })
				{ BaseAddress = new Uri(baseUrl) };
		}

		public string Location => Response.Headers.Location?.ToString();

		public HttpResponseMessage Get(string url)
		{
			Url = url;
			return Send(new HttpRequestMessage(HttpMethod.Get, url));
		}

		// posts the last page's form: its hidden fields, the given fields and the clicked button
		public HttpResponseMessage Click(string button, params (string name, string value)[] fields)
		{
			var form = Hidden().Concat(fields).Append((button, "1")).Select(f => new KeyValuePair<string, string>(f.Item1, f.Item2));
			return Send(new HttpRequestMessage(HttpMethod.Post, Url) { Content = new FormUrlEncodedContent(form) });
		}

		public HttpResponseMessage Upload(string button, string fileField, string fileName, byte[] file, params (string name, string value)[] fields)
		{
			var form = new MultipartFormDataContent();
			foreach (var (name, value) in Hidden().Concat(fields).Append((button, "1")))
				form.Add(new StringContent(value), name);
			form.Add(new ByteArrayContent(file), fileField, fileName);
			return Send(new HttpRequestMessage(HttpMethod.Post, Url) { Content = form });
		}

		/// <summary>
		/// Picks up only hidden inputs whose names start with two underscores and whose attributes
		/// come in exactly this order. Their values are decoded before they are posted again.
		/// </summary>
		IEnumerable<(string name, string value)> Hidden() =>
			Regex.Matches(Html, "<input type=\"hidden\" name=\"(__\\w+)\" id=\"\\w+\" value=\"([^\"]*)\"")
				.Select(m => (m.Groups[1].Value, WebUtility.HtmlDecode(m.Groups[2].Value)));

		HttpResponseMessage Send(HttpRequestMessage request)
		{
			// Every request replaces Response and Html, so the next Click posts the form of this
			// answer.
			Response = http.SendAsync(request).Result;
			Html = Response.Content.ReadAsStringAsync().Result;
			return Response;
		}

		// imports a zipped LO through importPage.aspx
		public HttpResponseMessage Import(string title, string fileName, byte[] zip)
		{
			// Loads the import page first, so that Url and the hidden fields belong to it.
			Get("importPage.aspx");
			return Upload("BtnImport", "FileUpload", fileName, zip, ("TextBoxTitle", title));
		}
	}
}
