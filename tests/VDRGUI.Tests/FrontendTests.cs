/*
 * Starts the built VDRGUI program as a separate web server process and checks over HTTP that it
 * shows the EPG as HTML, serves files from its document root and answers 404 otherwise, then
 * checks the SVDRP exchange it printed. A second test checks the command line options. The VDR
 * collection has the simulated VDR server running first.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading.Tasks;
using Xunit;

namespace VDRGUI.Tests
{
	[Collection("VDR")]
	public class FrontendTests
	{
		[Fact]
		public async Task frontend_reads_VDR_and_serves_whatsontv_and_docroot_files()
		{
			string ordner = Directory.CreateTempSubdirectory().FullName;
			// Path.Combine returns the second path alone when it is rooted, so on Windows this
			// writes c:\epg3.data itself; elsewhere it is a file of that name in the temp folder,
			// the server's working directory.
			File.WriteAllText(Path.Combine(ordner, @"c:\epg3.data"), ParserAndDataTests.EPG);
			string docroot = Directory.CreateDirectory(Path.Combine(ordner, "www")).FullName;
			File.WriteAllText(Path.Combine(docroot, "index.html"), "<h1>VDRGUI</h1>");
			// Binding to port 0 lets the system pick a free port, which is read and then released
			// for the server.
			TcpListener frei = new TcpListener(IPAddress.Loopback, 0);
			frei.Start();
			int port = ((IPEndPoint)frei.LocalEndpoint).Port;
			frei.Stop();

			Process httpd = Process.Start(new ProcessStartInfo("dotnet", new[] { Path.Combine(AppContext.BaseDirectory, "VDRGUI.dll"), "-port", port.ToString(), "-docroot", docroot }) { WorkingDirectory = ordner, RedirectStandardOutput = true });
			try
			{
				HttpClient http = new HttpClient { BaseAddress = new Uri("http://localhost:" + port) };
				HttpResponseMessage seite = null;
				// Retries up to 300 times, 100 ms apart, while the server still refuses
				// connections.
				for (int i = 0; seite == null && i < 300; i++)
					try { seite = await http.GetAsync("/whatsontv"); }
					catch (HttpRequestException) { await Task.Delay(100); }

				Assert.Equal(HttpStatusCode.OK, seite.StatusCode);
				Assert.Equal("text/html", seite.Content.Headers.ContentType.MediaType);
				string html = await seite.Content.ReadAsStringAsync();
				foreach (string text in new[] { "Sender: Das Erste HD", "Tagesschau", "Sender: arte", "Tom &amp; Jerry" })
					Assert.Contains(text, html);
				Assert.Equal("<h1>VDRGUI</h1>", await http.GetStringAsync("/index.html"));
				Assert.Equal(HttpStatusCode.NotFound, (await http.GetAsync("/nothing")).StatusCode);
				// A raw socket is used because HttpClient would collapse the /../ segment before
				// sending; a path leaving the docroot must get 404.
				using (TcpClient roh = new TcpClient("localhost", port))
				{
					roh.GetStream().Write(System.Text.Encoding.ASCII.GetBytes("GET /../c:\\epg3.data HTTP/1.0\r\n\r\n"));
					Assert.StartsWith("HTTP/1.0 404", new StreamReader(roh.GetStream()).ReadToEnd());
				}
			}
			finally
			{
				httpd.Kill();
			}
			// The output must show the VDR greeting, the whole LSTR answer and the closing reply.
			string ausgabe = httpd.StandardOutput.ReadToEnd();
			Assert.Contains("220 ", ausgabe);
			Assert.Contains(string.Concat(SimulatedVDR.Antwort("LSTR.response")), ausgabe);
			Assert.Contains("221 ", ausgabe);
		}

		[Fact]
		public void check_parameters_sets_the_options_and_refuses_others()
		{
			// check_parameters returns 0 and stores the options in static backend fields; "/?" and
			// unknown options give 1.
			Assert.Equal(0, frontend.check_parameters(new[] { "-port", "8081", "-docroot", "/srv/www", "-verbose" }));
			Assert.Equal(8081, backend.port);
			Assert.Equal("/srv/www", backend.docRoot);
			Assert.True(backend.verbose);
			Assert.Equal(1, frontend.check_parameters(new[] { "/?" }));
			Assert.Equal(1, frontend.check_parameters(new[] { "-unbekannt" }));
		}
	}
}
