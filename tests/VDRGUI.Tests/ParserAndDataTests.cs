/*
 * Tests the parser on a small EPG file and on LSTR reply text, checking the rows it puts into
 * EPGData, its console and XML output, and how it handles a missing file and short lines. The
 * assembly attribute also keeps the frontend and client tests from running at the same time.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

// ParserAndData keeps its data in a static field
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace VDRGUI.Tests
{
	public class ParserAndDataTests
	{
		/// <summary>
		/// Two channels in the line format parse_EPG reads: C opens a channel and E an event, whose
		/// second and third numbers become event_start and event_duration; T gives the title, V
		/// gives event_vps, and e and c close event and channel. The ampersand checks escaping in
		/// the XML output.
		/// </summary>
		internal const string EPG = "C S19.2E-1-1101-28106 Das Erste HD\nE 1001 1765461600 900 4E 10\nT Tagesschau\nS Nachrichten\nD Die Nachrichten des Tages.\nX 2 03 deu 16:9\nV 1765461500\ne\nc\n"
			+ "C S19.2E-1-1079-28006 arte\nE 2001 1765465200 5400 4E 10\nT Tom & Jerry\ne\nc\n";

		[Fact]
		public void parse_EPG_fills_channels_and_their_events()
		{
			string datei = Path.GetTempFileName();
			File.WriteAllText(datei, EPG);
			ParserAndData parser = new ParserAndData(datei);
			parser.SetherData(new EPGData());
			Assert.Equal(0, parser.parse_EPG());

			EPGData daten = parser.GetherData();
			Assert.Equal(new[] { "Das Erste HD", "arte" }, daten.channel.Rows.Cast<EPGData.channelRow>().Select(c => c.channel_name));
			EPGData.epgDataRow tagesschau = (EPGData.epgDataRow)daten.channel.Rows[0].GetChildRows("channelepgData").Single();
			Assert.Equal("Tagesschau", tagesschau.event_title);
			// The start seconds must give exactly this DateTime, with no local time zone offset
			// added.
			Assert.Equal(new DateTime(2025, 12, 11, 14, 0, 0), tagesschau.event_start);
			Assert.Equal(900, tagesschau.event_duration);
			Assert.Equal(1765461500, tagesschau.event_vps);
			Assert.Equal("Tom & Jerry", ((EPGData.epgDataRow)daten.channel.Rows[1].GetChildRows("channelepgData").Single()).event_title);

			StringWriter ausgabe = new StringWriter();
			Console.SetOut(ausgabe);
			parser.DEMO_OutputData();
			Assert.Contains("Sender: Das Erste HD", ausgabe.ToString());
			Assert.Contains("\t\tTom & Jerry", ausgabe.ToString());
			Assert.Contains("<event_title>Tom &amp; Jerry</event_title>", parser.getXMLEPG());

			// A file that cannot be read gives 1 instead of throwing.
			Assert.Equal(1, new ParserAndData(datei + ".fehlt").parse_EPG());
		}

		[Fact]
		public void parse_LSTR_reads_recordings_and_rejects_short_lines()
		{
			ParserAndData parser = new ParserAndData("");
			parser.SetherData(new EPGData());
			// The asterisk after the time marks the first recording unseen; the second line has
			// none, so its seen is true.
			parser.parse_LSTR("250-1 05.12.26 20:15* Tatort\r\n250 12 06.11.26 09:05 Die Sendung mit der Maus\r\n");

			EPGData.recordingsRow[] aufnahmen = parser.GetherData().recordings.Rows.Cast<EPGData.recordingsRow>().ToArray();
			Assert.Equal(new long[] { 1, 12 }, aufnahmen.Select(a => a.recording_identifier));
			Assert.Equal("Die Sendung mit der Maus", aufnahmen[1].recording_name);
			Assert.False(aufnahmen[0].seen);
			Assert.True(aufnahmen[1].seen);
			// The year comes from DateTime.Now, not from the two-digit year in the line.
			Assert.Equal(new DateTime(DateTime.Now.Year, 12, 5, 20, 15, 0), aufnahmen[0].recording_time);

			// Lines missing the name or the time throw a plain Exception; Assert.Throws requires
			// that exact type.
			Assert.Throws<Exception>(() => parser.parse_LSTR("250 kurz"));
			Assert.Throws<Exception>(() => parser.parse_LSTR("250-1 05.12.26"));
		}
	}
}
