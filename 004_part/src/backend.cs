using System.Net.Sockets;
using System.Data;


namespace VDRGUI
{
	class backend
	{
		public static bool verbose = false;
		public static int port = 100;
		public static string docRoot = @".";
		public static ParserAndData epgDaten=null;
		public static bool quit = false;
		public static DataTable Aufzeichungen = new DataTable();
	}
}
