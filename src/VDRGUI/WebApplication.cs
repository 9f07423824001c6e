/*
 * Turns a request path into an HTML fragment listing every channel name with its events' start
 * times and titles. process_request drops one leading slash, splits on spaces and switches on the
 * first word; only "whatsontv" builds output, and any other request returns an empty string.
 */
using System;
using System.Data;
using System.Net;
using System.Text;

namespace VDRGUI {
  public class WebApplication  {
    private EPGData VDR_Daten;

    // ****************************************
    // * Konstruktor                          *
    // ****************************************
    public WebApplication(EPGData Data)
    {
      VDR_Daten = Data;
    }

    // ****************************************
    // * Verarbeitet die Clientanfragen in    *
    // * die entsprechenden Funktionsaufrufe  *
    // ****************************************
    public string process_request(String UserRequest) {
      string result = "";

      if (UserRequest.StartsWith("/")) UserRequest = UserRequest.Remove(0,1);
      string[] Commands = UserRequest.Split(' ');
      if (Commands.Length > 0) {
        // Later words are ignored, so "/whatsontv now" still matches "whatsontv".
        switch (Commands[0])
        {
          case "whatsontv":
            Console.WriteLine("Web-Application: Whats-On-Tv\n");
            result = WhatsOnTvNow();
            break;
        }
      }

      return result;
    }

    public string WhatsOnTvNow() {
      StringBuilder answer = new StringBuilder();

      
      foreach(DataRow Channel in VDR_Daten.channel.Rows) {        
        answer.Append("Sender: " + WebUtility.HtmlEncode(Channel["channel_name"].ToString()) + "<br>"); 
        // The "channelepgData" relation yields only this channel's event rows.
        foreach(DataRow Event in Channel.GetChildRows("channelepgData")) {
          // Only the start time is appended without HTML encoding.
          answer.Append(Event["event_start"].ToString() + "<p>");
          answer.Append(WebUtility.HtmlEncode(Event["event_title"].ToString()) + "<p>");
        }
      }
      return answer.ToString();
    }
  }
}
