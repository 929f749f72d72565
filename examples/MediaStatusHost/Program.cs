/*
 * Example: does the part of Windows Media Center's status service for the status sink. It creates
 * SessionAggregator, calls Initialize and CreateSession, sends one MediaStatusChange with the tags
 * given on the command line and closes the session when a line is read from standard input.
 *
 *   MediaStatusHost StreamingContentAudio Play ArtistName=Band TrackName=Intro TrackTime=42 TrackDuration=190
 *
 * Each argument is a tag name without MSPROPTAG_, with an optional value: a whole number is sent as
 * an int, true/false as a bool, anything else as a string, and a tag without a value as true.
 */
using System;
using LcdWriter;
using LcdWriter.SDK;

internal static class Program
{
    private static void Main(string[] args)
    {
        MEDIASTATUSPROPERTYTAG[] tags = new MEDIASTATUSPROPERTYTAG[args.Length];
        object[] values = new object[args.Length];
        for (int i = 0; i < args.Length; i++)
        {
            string[] tagValue = args[i].Split(new char[] { '=' }, 2);
            tags[i] = (MEDIASTATUSPROPERTYTAG)Enum.Parse(typeof(MEDIASTATUSPROPERTYTAG), "MSPROPTAG_" + tagValue[0], true);
            int number;
            bool flag;
            if (tagValue.Length == 1)
                values[i] = true;
            else if (int.TryParse(tagValue[1], out number))
                values[i] = number;
            else if (bool.TryParse(tagValue[1], out flag))
                values[i] = flag;
            else
                values[i] = tagValue[1];
        }

        SessionAggregator sink = new SessionAggregator();
        sink.Initialize();
        IMediaStatusSession session = sink.CreateSession();
        session.MediaStatusChange(tags, values);
        Console.WriteLine("Session sent; press Enter to close it.");
        Console.ReadLine();
        session.Close();
    }
}
