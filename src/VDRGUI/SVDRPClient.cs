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

        private string oData;
        private int VDR_Server_Port;
        private string VDR_Server;
        private Byte[] szData;

        private System.InvalidOperationException last_errormessage;

        public bool connected;
        private bool error;
        private string CRLF = "\r\n";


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

            Server = new TcpClient(VDR_Server, VDR_Server_Port);

            try{
                DataStream = Server.GetStream();
                DataStreamReader = new StreamReader(Server.GetStream());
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

            
            oData = kommando + CRLF;

            szData = System.Text.Encoding.ASCII.GetBytes(oData.ToCharArray());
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

                while(lineresponse.StartsWith("250-")){

                    response = response + lineresponse + CRLF;
                    lineresponse = DataStreamReader.ReadLine();
                
                }

                response = response + lineresponse + CRLF;

            }else{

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
            
            if(response.StartsWith("5")) error = true;
            else error = false;
        }


        ////SVDRP-KOMMANDOS 

        //LSTT (LiSTTimers) an den VDR-Server schicken: Zeigt Timer an
        public string LSTT(int Nummer){

            string response="";

            //Kommando asn Vdr schicken
            kommando_schicken("LSTT " + Nummer.ToString());
            //Antwort einlesen
            response = read_multi_line_response();

            return response;
        }

        //LSTT An den VDR senden ohne Methodik
        public string LSTT(){

            string response="";

            //Kommando asn Vdr schicken
            kommando_schicken("LSTT");
            //Antwort einlesen
            response = read_multi_line_response();

            return response;
        }


        //LSTR übermitteln: Recordings (Aufzeichnungen) anzeigen (LiST Recordings)
        public string LSTR(int Nummer){

            string response="";

            //Kommando asn Vdr schicken
            kommando_schicken("LSTR " + Nummer.ToString());
            //Antwort einlesen
            response = read_multi_line_response();

            return response;
        }

        //LSTR An den VDR senden ohne Methodik
        public string LSTR(){

            string response="";

            //Kommando asn Vdr schicken
            kommando_schicken("LSTR");
            //Antwort einlesen
            response = read_multi_line_response();

            return response;
        }


        //STAT disk
        public string[] STAT_DISK(){

            string response="";

            //Kommando asn Vdr schicken
            kommando_schicken("STAT disk");
            //Antwort einlesen
            response = read_single_line_response();

            return response.Split(' ');
        }

        //Sitzung beim Server beenden
        public string QUIT(){

            string response="";

            kommando_schicken("QUIT");
            response = read_single_line_response();

            return response;

        }
    }

}
