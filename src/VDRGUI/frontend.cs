/*
 * The entry point copies command-line options into backend's static settings and parses EPG data
 * from a fixed file. It then fetches the recordings list over SVDRP from localhost port 2001,
 * passes it to the parser, and runs the HTTP server.
 */
using System;
using System.Net.Sockets;



namespace VDRGUI
{
	class frontend
	{
		static void usage()
		{
			System.Console.WriteLine ("Usage: httpd [-port port] [-docroot path] [-verbose] [/?]");
		}

		/// <summary>
		/// Returns 1 to stop the program on "/?" or an unknown option, otherwise 0. A value option
		/// given last prints usage but still returns 0 and keeps the default.
		/// </summary>
		public static int check_parameters (string[] parameter)
		{
			for (int i = 0; i < parameter.Length; i ++)
				switch (parameter[i])
				{
					case "/?":
						usage ();
						return 1;
					case "-port":
						// The check ensures a value follows, and ++i consumes it so the loop does
						// not read it as an option.
						if (i < parameter.Length - 1)
							backend.port = int.Parse (parameter[++i]);
						else
							usage ();
						break;
					case "-docroot":
						if (i < parameter.Length - 1)
							backend.docRoot = parameter[++i];
						else
							usage ();
						break;
					case "-verbose":
						backend.verbose = true;
						break;
					default:
						usage ();
						return 1;
				}
			return 0;
		}
		
		[STAThread]
		static void Main(string[] args)
		{	
			if (check_parameters (args) != 0)
				return;
			
			backend.epgDaten = new ParserAndData(@"c:\epg3.data");
			backend.epgDaten.parse_EPG();
			
			SVDRPClient client = new SVDRPClient ("localhost", 2001);
			string res = client.connect ();
			Console.WriteLine(res);
			
			res = client.LSTR ();
			Console.WriteLine(res);
			backend.epgDaten.parse_LSTR(res);
			
			// QUIT is sent before serve, which does not return until quit is set.
			res = client.QUIT ();
			Console.WriteLine(res);
			
			backend.serve ();
		}
	}
}
