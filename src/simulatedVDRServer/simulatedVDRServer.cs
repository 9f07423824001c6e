/*
 * Simulates a line-based TCP command server on the loopback interface, answering each recognized
 * command with the contents of a canned response file so a client can be tested offline. Main
 * serves one client at a time: it sends the welcome file, then reads commands byte by byte until
 * QUIT or disconnect, then waits for the next client. ReadResponseFile supplies every reply, and
 * Main's shared StringBuilder is cleared before each command.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
 
class simulatedVDRServer {
 
    /// <summary>
    /// Rebuilds the file line by line so every line, the last included, ends with CR LF; a missing
    /// file is reported on the console and yields an empty string, so the caller sends nothing.
    /// Relative names resolve against the working directory.
    /// </summary>
    public static String ReadResponseFile(String filename) {
        StringBuilder sb = new StringBuilder();
 
        if (System.IO.File.Exists(filename)) {
            using (System.IO.StreamReader objReader = new System.IO.StreamReader(filename, System.Text.Encoding.Default)) {

                while (objReader.Peek() >= 0) {
                    sb.Append(objReader.ReadLine());
                    sb.Append("\r\n");
                }
                objReader.Close();
            }
        } else {
            Console.WriteLine(filename + " File not found");
        }

        return sb.ToString();
    }
    
    public static void Main() {
        try {
            // Set the TcpListener on port 2001.
            Int32 port = 2001;
            IPAddress localAddr = IPAddress.Parse("127.0.0.1");
 
            TcpListener server = new TcpListener(localAddr, port);

            // Start listening for client requests.
            server.Start();
 
            // Buffer for reading data
            Byte[] bytes = new Byte[1];
            StringBuilder sb = new StringBuilder();

            Console.WriteLine("simulated VDR Server by Alex Sample");
            Console.WriteLine("This Server simulates an almost complete SVDRP VDR Server for offline testing\n");
            Console.WriteLine();
            Console.WriteLine("Server uses port " + port + " on " + localAddr);
            Console.WriteLine("ctrl+c exits server");
            Console.WriteLine();

            // Enter the listening loop.
            while (true) {
                Console.Write("Waiting for a connection... ");

                bool quit = false;

                // Perform a blocking call to accept requests.
                // You could also user server.AcceptSocket() here.
                TcpClient client = server.AcceptTcpClient();
                Console.WriteLine("Connected!");

                // Get a stream object for reading and writing
                NetworkStream stream = client.GetStream();

                /* Send welcome response */
                String response = ReadResponseFile("WELCOME.response");
                stream.Write(System.Text.Encoding.ASCII.GetBytes(response), 0, response.Length);

                while (!quit) {
                    sb.Remove(0, sb.Length);
                    int data;
                    bool endline = false;
                    // Read runs before the endline test, so after CR is appended one more byte
                    // (typically LF) is read and dropped; "LSTR\r\n" leaves "LSTR\r" in sb.
                    while (((data = stream.Read(bytes, 0, bytes.Length)) != 0) && endline == false) {
                        if (bytes[0] == 13) {
                            endline = true;
                        }
                        sb.Append(System.Text.Encoding.ASCII.GetString(bytes, 0, data));
                    }

                    // A zero-byte read means the client closed the connection, so the session ends
                    // without waiting for QUIT.
                    if (data == 0) {
                        break;
                    }

                    // Commands match by case-insensitive prefix, so "lstr 3" gets the LSTR reply;
                    // an unmatched line gets no reply and the loop waits for the next.
                    if (sb.ToString().ToUpper().StartsWith("LSTR")) {
                        response = ReadResponseFile("LSTR.response");
                        stream.Write(System.Text.Encoding.ASCII.GetBytes(response), 0, response.Length);
                    }

                    if (sb.ToString().ToUpper().StartsWith("LSTT")) {
                        response = ReadResponseFile("LSTT.response");
                        stream.Write(System.Text.Encoding.ASCII.GetBytes(response), 0, response.Length);
                    }

                    if (sb.ToString().ToUpper().StartsWith("STAT DISK")) {
                        response = ReadResponseFile("STAT DISK.response");
                        stream.Write(System.Text.Encoding.ASCII.GetBytes(response), 0, response.Length);
                    }

                    if (sb.ToString().ToUpper().StartsWith("QUIT")) {
                        response = ReadResponseFile("QUIT.response");
                        stream.Write(System.Text.Encoding.ASCII.GetBytes(response), 0, response.Length);
                        // Ends only this client's session; the outer loop then closes it and
                        // accepts another.
                        quit = true;
                    }
                }

                client.Close();
            }
        } catch (SocketException e) {
            // Only socket errors are caught, and they end Main and thus the server.
            Console.WriteLine("SocketException: {0}", e);
        }
    }
}
