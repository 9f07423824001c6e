using System;
using System.Net.Sockets;
using System.IO;
using System.Text;


namespace VDRGUI{

    //Klasse mit der Auf einem VDR-Server zugegriffen werden kann. Dieser besitzt ein SVDRP-Interface-Plugin (Simple Video Disk Recorder Protocol)
    //Verbindung wird mittels TCP realisiert
    public class SVDRPClient{

        private TcpClient Server;
        private NetworkStream DataStream;
        private StreamReader DataStreamReader;

        private int VDR_Server_Port;
        private string VDR_Server;

        private System.InvalidOperationException last_errormessage;

        public bool connected;
        private bool error;
        private string CRLF = "\r\n";


        /// <summary>
        /// Leaves server and port unset; use connect(server, port) with this one.
        /// </summary>
        public SVDRPClient(){

        }

        public SVDRPClient(string vdr_server, int port){

            VDR_Server = vdr_server;
            VDR_Server_Port = port;
        }


        public System.InvalidOperationException getLastErrorMessage(){

            return last_errormessage;
        }


        public string connect(string vdr_server, int port){

            VDR_Server = vdr_server;
            VDR_Server_Port = port;
            return connect();
        }


        public string connect(){

            // The constructor connects at once; a refused or unresolvable host throws
            // SocketException, which the catch below does not handle.
            Server = new TcpClient(VDR_Server, VDR_Server_Port);

            try{
                DataStream = Server.GetStream();
                // Commands go out through DataStream, replies come in through this reader; both
                // use the same socket stream.
                DataStreamReader = new StreamReader(Server.GetStream());
                // The first line is the server greeting, e.g. a 220 reply.
                string response = DataStreamReader.ReadLine();
                connected = true;

                return response;

            }catch(System.InvalidOperationException error){
                connected = false;
                last_errormessage = error;
                return null;
            }
        }


        private bool disconnect(){
            

            if(connected){

                DataStream.Close();
                DataStreamReader.Close();
                connected = false;
            }else return false;

            return true;
        }

        
        //Kommando auf den Server schreiben
        //muss von public method implementiert werden (read_multi_line[single]_response())
        private void kommando_schicken(string kommando){

            
            // ASCII encoding turns non-ASCII characters into '?'; every command ends with CRLF.
            Byte[] szData = System.Text.Encoding.ASCII.GetBytes(kommando + CRLF);
            DataStream.Write(szData, 0, szData.Length);

        }

        //Antwort des Vdr einlesen, Protokoll: error + Code 250 oder da vorstehendes '-' ist mehr als einzeilige Antworten vorhanden
        private string read_single_line_response(){

            try{
            string response = DataStreamReader.ReadLine();
            check_response(response);

            return response;

            }catch(System.InvalidOperationException error){
                last_errormessage = error;
                return null;
            }
                
        }

        private string read_multi_line_response(){

            string response = "";

            try{
            string lineresponse = DataStreamReader.ReadLine();

            check_response(lineresponse);

            if(!error){

                // Only lines starting with "250-" continue the reply; the first line without it
                // ends it. Lines keep their code and are joined with CRLF, so the result ends with
                // CRLF.
                while(lineresponse.StartsWith("250-")){

                    response = response + lineresponse + CRLF;
                    lineresponse = DataStreamReader.ReadLine();
                
                }

                response = response + lineresponse + CRLF;

            }else{

                // An error reply is returned as its single line, without CRLF.
                response = lineresponse;
            }

            return response;


            }catch(System.InvalidOperationException error){
                last_errormessage = error;
                return null;
            }

        }

        //Testen der Antwort auf Fehler
        private void check_response(string response){
            
            // Any reply starting with 5 counts as an error; the flag is overwritten by every read.
            if(response.StartsWith("5")) error = true;
            else error = false;
        }


        ////SVDRP-KOMMANDOS 

        //LSTT (LiSTTimers) an den VDR-Server schicken: Zeigt Timer an
        public string LSTT(int Nummer){

            //Kommando asn Vdr schicken
            kommando_schicken("LSTT " + Nummer.ToString());
            //Antwort einlesen
            return read_multi_line_response();
        }

        //LSTT An den VDR senden ohne Methodik
        public string LSTT(){

            //Kommando asn Vdr schicken
            kommando_schicken("LSTT");
            //Antwort einlesen
            return read_multi_line_response();
        }


        //LSTR übermitteln: Recordings (Aufzeichnungen) anzeigen (LiST Recordings)
        public string LSTR(int Nummer){

            //Kommando asn Vdr schicken
            kommando_schicken("LSTR " + Nummer.ToString());
            //Antwort einlesen
            return read_multi_line_response();
        }

        //LSTR An den VDR senden ohne Methodik
        public string LSTR(){

            //Kommando asn Vdr schicken
            kommando_schicken("LSTR");
            //Antwort einlesen
            return read_multi_line_response();
        }


        //STAT disk
        public string[] STAT_DISK(){

            //Kommando asn Vdr schicken
            kommando_schicken("STAT disk");
            //Antwort einlesen
            return read_single_line_response().Split(' ');
        }

        //Sitzung beim Server beenden
        public string QUIT(){

            // QUIT is answered with one line, e.g. a 221 reply.
            kommando_schicken("QUIT");
            return read_single_line_response();

        }
    }

}
