/*
 * Holds the program guide in memory as a DataSet with three tables: channels, their EPG events and
 * recordings. Each table class builds its columns in its constructor and overrides
 * NewRowFromBuilder, so NewRow hands out the matching row class, whose properties read and write
 * the columns by name. The constructor adds the three tables and then links channel rows to event
 * rows through their shared channel_string column, which GetChildRows("channelepgData") follows.
 */
using System;
using System.Data;

namespace VDRGUI

{
	/// <summary>
	/// typisiertes DataSet: Sender, EPG-Eintraege und Aufnahmen
	/// </summary>
	public class EPGData : DataSet
	{
		//Tabellen----------------------------------------------------------
		public channelDataTable channel { get; } = new channelDataTable();
		public epgDataDataTable epgData { get; } = new epgDataDataTable();
		public recordingsDataTable recordings { get; } = new recordingsDataTable();

		public EPGData()
		{
			DataSetName = "EPGData";
			// All three tables are added before the relation is created, because Relations.Add
			// rejects columns of tables that are not in this DataSet. The relation passes false
			// for createConstraints, so channel_string need not be unique in channel and an event
			// may name a channel with no row; GetChildRows just matches equal values.
			Tables.Add(channel);
			Tables.Add(epgData);
			Tables.Add(recordings);
			//Sender -> seine EPG-Eintraege
			Relations.Add(new DataRelation("channelepgData", channel.Columns["channel_string"], epgData.Columns["channel_string"], false));
		}

		//---Sender------------------------------------------
		public class channelDataTable : DataTable
		{
			public channelDataTable() : base("channel")
			{
				// channel_string holds the value that every event row repeats to find its channel
				// through the relation.
				Columns.Add("channel_string", typeof(string));
				Columns.Add("channel_name", typeof(string));
			}

			/// <summary>
			/// NewRow goes through NewRowFromBuilder below, so this cast holds; the new row stays
			/// detached, with every column DBNull, until AddchannelRow adds it.
			/// </summary>
			public channelRow NewchannelRow() { return (channelRow)NewRow(); }
			public void AddchannelRow(channelRow row) { Rows.Add(row); }
			protected override DataRow NewRowFromBuilder(DataRowBuilder builder) { return new channelRow(builder); }
		}

		public class channelRow : DataRow
		{
			internal channelRow(DataRowBuilder builder) : base(builder) { }

			/// <summary>
			/// The getters cast the stored object directly, so reading a column that was never set
			/// throws InvalidCastException on its DBNull value.
			/// </summary>
			public string channel_string { get { return (string)this["channel_string"]; } set { this["channel_string"] = value; } }
			public string channel_name { get { return (string)this["channel_name"]; } set { this["channel_name"] = value; } }
		}

		//---EPG-Eintraege------------------------------------------
		public class epgDataDataTable : DataTable
		{
			public epgDataDataTable() : base("epgData")
			{
				Columns.Add("channel_string", typeof(string));
				Columns.Add("event_string", typeof(string));
				Columns.Add("event_title", typeof(string));
				Columns.Add("event_long_description", typeof(string));
				Columns.Add("event_short_description", typeof(string));
				// event_start is kept as a DateTime, while event_duration and event_vps keep their
				// numbers as long values.
				Columns.Add("event_start", typeof(DateTime));
				Columns.Add("event_duration", typeof(long));
				Columns.Add("event_vps", typeof(long));
			}

			public epgDataRow NewepgDataRow() { return (epgDataRow)NewRow(); }
			public void AddepgDataRow(epgDataRow row) { Rows.Add(row); }
			protected override DataRow NewRowFromBuilder(DataRowBuilder builder) { return new epgDataRow(builder); }
		}

		public class epgDataRow : DataRow
		{
			internal epgDataRow(DataRowBuilder builder) : base(builder) { }

			public string channel_string { get { return (string)this["channel_string"]; } set { this["channel_string"] = value; } }
			public string event_string { get { return (string)this["event_string"]; } set { this["event_string"] = value; } }
			public string event_title { get { return (string)this["event_title"]; } set { this["event_title"] = value; } }
			public string event_long_description { get { return (string)this["event_long_description"]; } set { this["event_long_description"] = value; } }
			public string event_short_description { get { return (string)this["event_short_description"]; } set { this["event_short_description"] = value; } }
			public DateTime event_start { get { return (DateTime)this["event_start"]; } set { this["event_start"] = value; } }
			public long event_duration { get { return (long)this["event_duration"]; } set { this["event_duration"] = value; } }
			public long event_vps { get { return (long)this["event_vps"]; } set { this["event_vps"] = value; } }
		}

		//---Aufnahmen------------------------------------------
		public class recordingsDataTable : DataTable
		{
			public recordingsDataTable() : base("recordings")
			{
				// recording_identifier is the number that starts an LSTR line, and seen is false
				// for a recording whose time carries a trailing asterisk.
				Columns.Add("recording_identifier", typeof(long));
				Columns.Add("recording_name", typeof(string));
				Columns.Add("seen", typeof(bool));
				Columns.Add("recording_time", typeof(DateTime));
			}

			public recordingsRow NewrecordingsRow() { return (recordingsRow)NewRow(); }
			public void AddrecordingsRow(recordingsRow row) { Rows.Add(row); }
			/// <summary>
			/// Without this override NewRow would return a plain DataRow and the cast in
			/// NewrecordingsRow would throw InvalidCastException.
			/// </summary>
			protected override DataRow NewRowFromBuilder(DataRowBuilder builder) { return new recordingsRow(builder); }
		}

		public class recordingsRow : DataRow
		{
			internal recordingsRow(DataRowBuilder builder) : base(builder) { }

			public long recording_identifier { get { return (long)this["recording_identifier"]; } set { this["recording_identifier"] = value; } }
			public string recording_name { get { return (string)this["recording_name"]; } set { this["recording_name"] = value; } }
			public bool seen { get { return (bool)this["seen"]; } set { this["seen"] = value; } }
			public DateTime recording_time { get { return (DateTime)this["recording_time"]; } set { this["recording_time"] = value; } }
		}
	}
}
