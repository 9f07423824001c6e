/*
 * Reads a text-based programme guide file into one shared static EPGData dataset, one line at a
 * time, and picks the action from each line's first character. It also parses listing text for
 * recordings into the same dataset. The dataset can then be read out as XML, printed to the
 * console, fetched or replaced. Because both fields are static, every instance shares the file
 * name and the parsed rows. In the guide file a C line must come before its E lines, and an E line
 * must come before the T, D, S, V and e lines that fill that event.
 */
using System;
using System.IO;
using System.Data;
using System.Text; //for dump of Epg data

namespace VDRGUI

{
	/// <summary>
	/// laedt Daten in die Klassen
	/// </summary>
	public class ParserAndData
	{
		//*-DatenHaltung----------------------------------------------------
			
		//Felder----------------------------------------------------------
		private static string pv_s_epgdata_filename;
		/// <summary>
		/// Rows from every parse call are added to this one dataset.
		/// </summary>
		private static EPGData geparsteDaten = new EPGData();
		//---private Methoden------------------------------------------
		private DateTime UnixTimeStamp2DateTime(double unixtimestamp)
		{
			// For example, 86400 seconds gives 2 January 1970 00:00.
			return new DateTime(1970, 1, 1, 0, 0, 0).AddSeconds(unixtimestamp);
		}

		private double DateTime2UnixTimeStamp(DateTime temp_datetime)
		{
			TimeSpan timespan= temp_datetime.ToUniversalTime() - new DateTime(1970, 1, 1);
			return timespan.TotalSeconds;
		}


		//Methoden----------------------------------------------------------

		//---public Methoden------------------------------------------
		public ParserAndData(string s_epg_data_filename)
		{
			// The field is static, so creating another instance changes the file for all
			// instances.
			pv_s_epgdata_filename = s_epg_data_filename;
		}

		public int parse_EPG()
		{
			// Returns 1 when the file is missing and 0 after a full read.
			if (!File.Exists(pv_s_epgdata_filename)) return 1;
			
			
			
			using (StreamReader epg_data = new StreamReader(pv_s_epgdata_filename, Encoding.Default))
			{
				// These are kept across loop iterations, so each later line fills the most recent
				// channel or event.
				EPGData.channelRow sendertab_line = null;
				EPGData.epgDataRow epgtab_line = null;
				while (epg_data.Peek() >= 0)
				{
					string s_line = epg_data.ReadLine();
					//new Element in EPG
					switch (s_line[0])
					{
					case 'C':
						sendertab_line = geparsteDaten.channel.NewchannelRow(); //new Line in Sendertabelle
						// Drops the code letter and its space, so "C abc My Channel" splits at the
						// first space into "abc" and "My Channel".
						s_line = s_line.Remove(0, 2);
						string[] channelparts = s_line.Split(' ', 2);
						sendertab_line.channel_string = channelparts[0];
						sendertab_line.channel_name = channelparts[1];
						geparsteDaten.channel.AddchannelRow(sendertab_line);
						break;
					case 'c':
						break;
					case 'E':
						s_line = s_line.Remove(0, 2);
						epgtab_line = geparsteDaten.epgData.NewepgDataRow();
						// The event takes the channel of the last C line read.
						epgtab_line.channel_string = sendertab_line.channel_string;
						epgtab_line.event_string = s_line;
						// For "E 7 86400 1800", part 1 gives a start of 2 January 1970 and part 2
						// gives a duration of 1800.
						string[] eventparts = s_line.Split(' ');
						epgtab_line.event_start = UnixTimeStamp2DateTime(Convert.ToInt64(eventparts[1]));
						epgtab_line.event_duration = Convert.ToInt64(eventparts[2]);
						// This title stays when no T line follows.
						epgtab_line.event_title = "n/a";
						break;

					case 'T':
						s_line = s_line.Remove(0, 2);
						epgtab_line.event_title = s_line;
						break;
					case 'D':
						s_line = s_line.Remove(0, 2);
						epgtab_line.event_long_description = s_line;
						break;
					case 'S':
						s_line = s_line.Remove(0, 2);
						epgtab_line.event_short_description = s_line;
						break;
					case 'V':
						s_line = s_line.Remove(0, 2);
						epgtab_line.event_vps = Convert.ToInt64(s_line, 10);
						break;
					case 'e':
						// The row is added only here, so an event with no closing e line is
						// dropped.
						geparsteDaten.epgData.AddepgDataRow(epgtab_line);
						break;
					case 'U':
						break;
					case 'd':
						break;
					}
				}
			}
			return 0;
		}

		public int parse_LSTR(string returned_LSTR)
		{
			using (StringReader  lstrReader = new StringReader (returned_LSTR))
			{
				EPGData.recordingsRow  geparste_Aufnahme = null;
				while (lstrReader.Peek() >= 0)
				{
					// A new row is made on every line but is added only at the end of a valid
					// line.
					geparste_Aufnahme = geparsteDaten.recordings.NewrecordingsRow();
					string s_line = lstrReader.ReadLine();
					if (s_line.Length > 10)
					{
						// "250-1 01.02 20:15* Title" becomes the parts "1", "01.02", "20:15*" and
						// "Title".
						s_line = s_line.Remove(0, 4);
						string[] lstr_parts = s_line.Split(' ');
						if (lstr_parts.Length < 3) throw new Exception("parse_LSTR Fehler beim parsen der LSTR() Ausgabe; Zeile zu kurz");
						geparste_Aufnahme.recording_identifier = Convert.ToInt64(lstr_parts[0], 10);
						string recname = "";
						// Joins the words from part 3 onward with single spaces, and the next line
						// cuts the trailing space.
						for (int i = 3; i < lstr_parts.Length; i++) recname = recname + lstr_parts[i] + " ";
						recname = recname.Remove(recname.Length - 1, 1);
						geparste_Aufnahme.recording_name = recname;
						string[] recording_date = lstr_parts[1].Split('.');
						// A trailing asterisk marks the recording as not seen and is removed
						// before the time is split.
						if (lstr_parts[2].EndsWith("*"))
						{
							geparste_Aufnahme.seen = false;
							lstr_parts[2] = lstr_parts[2].Remove(lstr_parts[2].Length - 1, 1);
						}
						else geparste_Aufnahme.seen = true;
						string[] recording_time = lstr_parts[2].Split(':');
						// The date is day.month, and the year is the current one, so "01.02" means
						// 1 February.
						geparste_Aufnahme.recording_time = new DateTime(DateTime.Now.Year, Convert.ToInt32(recording_date[1]), Convert.ToInt32(recording_date[0]), Convert.ToInt32(recording_time[0]), Convert.ToInt32(recording_time[1]), 0, 0);
						geparsteDaten.recordings.AddrecordingsRow(geparste_Aufnahme);
					}
					else throw new Exception("parse_LSTR Fehler beim parsen der LSTR() Ausgabe");
				}
			}
			return 0;
		}

		public string getXMLEPG()
		{
			return geparsteDaten.GetXml();
		}

		public void DEMO_OutputData()
		{
			foreach (DataRow dr_sender in geparsteDaten.channel.Rows)
			{
				Console.WriteLine("Sender: " + dr_sender["channel_name"].ToString());
				// Follows the channelepgData relation to each channel's events.
				foreach (DataRow dr_sendung in dr_sender.GetChildRows("channelepgData"))
				{
					Console.WriteLine("\t" + dr_sendung["event_start"].ToString());
					Console.WriteLine("\t\t" + dr_sendung["event_title"].ToString());
				}
			}
		}

		public EPGData GetherData()
		{
			return geparsteDaten;
		}

		public void SetherData(EPGData Daten)
		{
			// Replaces the shared dataset for all instances.
			geparsteDaten = Daten;
		}
	}

}
