/*
 * Parses command-line switches into the model's connection, camera and playback settings. A parse
 * error, a missing host or user name, or a playback date without a camera sets ShowHelp instead of
 * throwing. Each switch is a letter followed directly by its value with no space, such as
 * "-shost:8080" or "-uadmin". Arguments are read in order, so a repeated switch overwrites the
 * earlier value, and unrecognised arguments are ignored.
 */
using System;

namespace FenneDex.Model
{
    public partial class CommandArgModel
    {
        public bool ShowHelp { get; set; }

        public int Preset { get; set; }

        public CommandArgModel(string[] args)
        {
            // With no arguments, everything keeps its default and ShowHelp stays false, even
            // though Host is empty.
            if (args.Length == 0)
            {
                return;
            }

            TimeSpan startOffset = new TimeSpan();
            TimeSpan stopOffset = new TimeSpan();
            AutoStart = false;

            // Only the first argument is checked for a help request: "help" anywhere in it, or
            // "-h" in any case.
            if (args[0].ToLower().Contains("help") || args[0].ToLower() == "-h")
            {  
                ShowHelp = true;
                return;
            }

            try
            {
                foreach (string arg in args)
                {
                    // The switch letter is matched in any case, and the value keeps its case.
                    if (arg.ToLower().StartsWith("-s"))
                    {
                        if (arg.Contains(":"))
                        {
                            string[] parts = arg.Remove(0, 2).Split(':');
                            Host = parts[0];
                            Port = Convert.ToInt32(parts[1]);
                        }
                        else
                        {
                            Host = arg.Remove(0, 2);
                        }
                    }
                    else if (arg.ToLower().StartsWith("-c"))
                    {
                        CameraId = Convert.ToInt32(arg.Remove(0, 2));
                    }
                    else if (arg.ToLower().StartsWith("-m"))
                    {
                        // "-mlive" in any case sets ViewLive; any other value clears it, and
                        // AutoStart is set either way.
                        ViewLive = arg.Remove(0, 2).ToLower() == "live";
                        AutoStart = true;
                    }
                    else if (arg.ToLower().StartsWith("-u"))
                    {
                        Username = arg.Remove(0, 2);
                    }
                    else if (arg.ToLower().StartsWith("-p"))
                    {
                        Password = arg.Remove(0, 2);
                    }
                    else if (arg.ToLower().StartsWith("-g"))
                    {
                        Preset = Convert.ToInt32(arg.Remove(0, 2));
                    }
                    else if (arg.ToLower().StartsWith("-d"))
                    {
                        // The value is read as MMDDYYYY: characters 2-3 are the month, 4-5 the day
                        // and 6-9 the year.
                        PlaybackTime = new DateTime(Convert.ToInt16(arg.Substring(6, 4)), Convert.ToInt16(arg.Substring(2, 2)), Convert.ToInt16(arg.Substring(4, 2)));
                    }
                    else if (arg.ToLower().StartsWith("-b"))
                    {
                        // The value is read as HHMMSS, so "-b013000" is an offset of 1 hour 30
                        // minutes.
                        startOffset = new TimeSpan(Convert.ToInt16(arg.Substring(2, 2)), Convert.ToInt16(arg.Substring(4,2)), Convert.ToInt16(arg.Substring(6, 2)));
                    }
                    else if (arg.ToLower().StartsWith("-o"))
                    {
                        PlaybackStopTime = new DateTime(Convert.ToInt16(arg.Substring(6, 4)), Convert.ToInt16(arg.Substring(2, 2)), Convert.ToInt16(arg.Substring(4,2)));
                    }
                    else if (arg.ToLower().StartsWith("-e"))
                    {
                        stopOffset = new TimeSpan(Convert.ToInt16(arg.Substring(2, 2)), Convert.ToInt16(arg.Substring(4,2)), Convert.ToInt16(arg.Substring(6, 2)));
                    }
                }
            }
            catch
            {
                // Any failure, such as a non-numeric value, a value too short for Substring, or an
                // invalid date, stops parsing at that argument. Values parsed before it are kept.
                ShowHelp = true;
            }

            if (string.IsNullOrEmpty(Host) || string.IsNullOrEmpty(Username))
            {
                ShowHelp = true;
            }

            // Offsets are applied only when not viewing live and at least one date was given. "-d"
            // with "-b013000" puts PlaybackTime at 01:30:00 on that day. If only "-o" was given,
            // PlaybackTime is DateTime.MinValue plus the start offset.
            if (!ViewLive && (PlaybackTime != DateTime.MinValue || PlaybackStopTime != DateTime.MinValue))
            {
                if (CameraId == 0)
                {
                    ShowHelp = true;
                }
                PlaybackTime = PlaybackTime.Add(startOffset);
                PlaybackStopTime = PlaybackStopTime.Add(stopOffset);
            }
        }
    }
}
