/*
 * Runs the built simulatedVDRServer once for all tests in the VDR collection and checks
 * SVDRPClient against it: connect, LSTR, STAT DISK, LSTT and QUIT. Expected answers come from the
 * response files beside the tests, each line ended by CRLF as the server sends it.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

namespace VDRGUI.Tests
{
	// the built simulatedVDRServer on port 2001, started once for the tests that need VDR
	public class SimulatedVDR : IDisposable
	{
		private Process server = Process.Start(new ProcessStartInfo("dotnet", "simulatedVDRServer.dll") { WorkingDirectory = AppContext.BaseDirectory, RedirectStandardOutput = true });

		public SimulatedVDR()
		{
			string zeile;
			// Blocks until the server prints its ready line; null means its output closed before
			// that.
			while ((zeile = server.StandardOutput.ReadLine()) != "ctrl+c exits server")
				if (zeile == null) throw new Exception("simulatedVDRServer did not start");
		}

		// the lines of a response file, as the server sends them
		public static string[] Antwort(string datei)
		{
			return File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, datei)).Select(z => z + "\r\n").ToArray();
		}

		public void Dispose()
		{
			// Kill(true) also ends any child processes of the server.
			server.Kill(true);
		}
	}

	[CollectionDefinition("VDR")]
	public class VDRCollection : ICollectionFixture<SimulatedVDR> { }

	[Collection("VDR")]
	public class SVDRPClientTests
	{
		[Fact]
		public void client_gets_each_answer_from_the_simulated_VDR()
		{
			SVDRPClient client = new SVDRPClient("localhost", 2001);
			Assert.StartsWith("220 ", client.connect());

			string lstr = client.LSTR();
			Assert.Equal(string.Concat(SimulatedVDR.Antwort("LSTR.response")), lstr);
			ParserAndData parser = new ParserAndData("");
			parser.SetherData(new EPGData());
			parser.parse_LSTR(lstr);
			Assert.Equal(SimulatedVDR.Antwort("LSTR.response").Length, parser.GetherData().recordings.Rows.Count);

			// STAT_DISK returns the reply as separate fields, the reply code first.
			Assert.Equal(new[] { "250", "476940MB", "249180MB", "47%" }, client.STAT_DISK());
			Assert.Equal(string.Concat(SimulatedVDR.Antwort("LSTT.response")), client.LSTT());
			Assert.StartsWith("221 ", client.QUIT());
		}
	}
}
