using System;
using System.IO;
using System.Data;

namespace VDRGUI
{  

	public class parseEPG
	{	
		/// <summary>
		/// Static, like the data below: a new parseEPG changes the file for every instance, and
		/// every parse appends to the same tables, kept apart from those of ParserAndData.
		/// </summary>
		static private string pv_s_epgdata_filename;
  		
		public parseEPG(string s_epg_data_filename)
		{
			pv_s_epgdata_filename=s_epg_data_filename;
		}

		static private EPGData geparsteDaten=new EPGData();

		public int parse_EPG () {
		     if (!File.Exists(pv_s_epgdata_filename))  {return 1;}
                                        

               // File.OpenText reads UTF-8, while ParserAndData uses Encoding.Default.
               using (TextReader itParser = File.OpenText(pv_s_epgdata_filename)) {
                         EPGData.channelRow myChannelrow=null;
						EPGData.epgDataRow myEpgRow=null;
						while(itParser.Peek()>=0) {
							
							string sZeile_epg_data=itParser.ReadLine();
							switch (sZeile_epg_data[0]) {
								case 'C':
								myChannelrow = geparsteDaten.channel.NewchannelRow();
								sZeile_epg_data=sZeile_epg_data.Remove(0,2);
								// Only the first space separates the channel id from its name.
								string[] sPar_channel=sZeile_epg_data.Split(' ', 2);		
								myChannelrow.channel_string=sPar_channel[0];
								myChannelrow.channel_name=sPar_channel[1];
								geparsteDaten.channel.AddchannelRow(myChannelrow);
								break;
								
								case 'c':
								
								break;
								
								case 'E':
								sZeile_epg_data=sZeile_epg_data.Remove(0,2);
								myEpgRow =geparsteDaten.epgData.NewepgDataRow();
								// Events take the channel of the most recent C line.
								myEpgRow.channel_string=myChannelrow.channel_string;								
								myEpgRow.event_string=sZeile_epg_data;
								string[] sPar_event=sZeile_epg_data.Split(' ');	
								// The start is 1970-01-01 plus the timestamp in seconds, with no
								// time-zone conversion.
								myEpgRow.event_start=new DateTime(1970, 1, 1).AddSeconds(Convert.ToInt64(sPar_event[1]));
								myEpgRow.event_duration=Convert.ToInt64(sPar_event[2]);
								myEpgRow.event_title="n/a";
								break;
								
								case 'T':
								sZeile_epg_data=sZeile_epg_data.Remove(0,2);
								myEpgRow.event_title=sZeile_epg_data;
								break;
								case 'D':
								sZeile_epg_data=sZeile_epg_data.Remove(0,2);
								myEpgRow.event_long_description=sZeile_epg_data;
								
								break;
								case 'S':
								sZeile_epg_data=sZeile_epg_data.Remove(0,2);
								myEpgRow.event_short_description=sZeile_epg_data;
								
								break;		
								case 'V':
								sZeile_epg_data=sZeile_epg_data.Remove(0,2);
								myEpgRow.event_vps=Convert.ToInt64(sZeile_epg_data,10);
								break;
								
								case 'e':
								// Rows are added only on e, so an unfinished event is dropped.
								geparsteDaten.epgData.AddepgDataRow(myEpgRow);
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

		public string getXMLEPG()
		{
		                return geparsteDaten.GetXml();
                

		}

		/// <summary>
		/// Titles are written with Write, so a channel's titles run on one line, followed by the
		/// next channel name.
		/// </summary>
		public  void DEMO_OutputData()
		{
			foreach (DataRow cRow in geparsteDaten.channel.Rows)
				{
				Console.WriteLine(cRow["channel_name"].ToString());			
				foreach (DataRow rEpg in cRow.GetChildRows("channelepgData"))
					Console.Write("\t\t" + rEpg["event_title"].ToString());
			}
		}
	}
}
