/*
 * Runs a minimal HTTP/1.0 server. serve builds a WebApplication from the EPG data in epgDaten,
 * then accepts TCP connections on port and hands each one to its own task. Each request path goes
 * to the WebApplication first. If that returns an empty answer, the server sends the matching file
 * under docRoot, or 404 if there is none.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Data;
using System.Text;
using System.Threading.Tasks;


namespace VDRGUI
{
	class backend
	{
		public static bool verbose = false;
		public static int port = 100;
		public static string docRoot = @".";
		public static ParserAndData epgDaten=null;
		public static bool quit = false;
		public static DataTable Aufzeichnungen = new DataTable();
		static WebApplication anwendung;

		//HTTP-Anfragen auf port bedienen, bis quit gesetzt ist
		public static void serve ()
		{
			// epgDaten must be assigned before serve is called, or this dereference throws.
			anwendung = new WebApplication (epgDaten.GetherData ());
			TcpListener listener = TcpListener.Create (port);
			listener.Start ();
			// AcceptTcpClient blocks, so a change to quit is only seen after the next client
			// connects.
			while (!quit)
			{
				TcpClient client = listener.AcceptTcpClient ();
				// Each client runs on a pool task, so a slow request does not hold up accepting
				// the next one.
				Task.Run (() => anfrage_bearbeiten (client));
			}
			listener.Stop ();
		}

		//Anfragezeile "GET /pfad HTTP/1.x": Antwort der WebApplication, sonst die Datei unter docRoot, sonst 404
		static void anfrage_bearbeiten (TcpClient client)
		{
			using (client)
			{
				NetworkStream stream = client.GetStream ();
				StreamReader reader = new StreamReader (stream);
				string anfrage = reader.ReadLine ();
				if (anfrage == null)
					return;
				if (verbose)
					Console.WriteLine (anfrage);
				while (!string.IsNullOrEmpty (reader.ReadLine ()));

				// For "GET /index.html HTTP/1.1" the second space-separated token is
				// "/index.html".
				string pfad = anfrage.Split (' ')[1];
				string antwort = anwendung.process_request (pfad);
				// The trailing separator stops the prefix check below from accepting a sibling
				// folder, such as "./docs2" when the root is "./docs".
				string wurzel = Path.GetFullPath (docRoot + Path.DirectorySeparatorChar);
				// Trimming the leading slashes keeps Combine from treating the path as rooted, and
				// GetFullPath resolves "..", so a path that leaves the root fails the prefix
				// check.
				string datei = Path.GetFullPath (Path.Combine (wurzel, pfad.TrimStart ('/')));
				// An empty answer means the WebApplication did not handle this path.
				if (antwort != "")
					senden (stream, "200 OK", "Content-Type: text/html; charset=utf-8\r\n", Encoding.UTF8.GetBytes (antwort));
				else if (datei.StartsWith (wurzel, StringComparison.Ordinal) && File.Exists (datei))
					senden (stream, "200 OK", "", File.ReadAllBytes (datei));
				else
					senden (stream, "404 Not Found", "", Encoding.ASCII.GetBytes ("404 Not Found"));
			}
		}

		static void senden (NetworkStream stream, string status, string kopf, byte[] inhalt)
		{
			// Content-Length counts the bytes of the body, not its characters, and "Connection:
			// close" matches serving one request per connection.
			byte[] header = Encoding.ASCII.GetBytes ("HTTP/1.0 " + status + "\r\n" + kopf + "Content-Length: " + inhalt.Length + "\r\nConnection: close\r\n\r\n");
			stream.Write (header, 0, header.Length);
			stream.Write (inhalt, 0, inhalt.Length);
		}
	}
}
