// Stand-in for the wM-Bus receiver module: reads the options and the meters it hears, opens its
// end of the serial link and plays the module there (Module.cs) until it is killed.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading;
using Project_WMBus;

namespace WmBusModuleStub
{
    /// <summary>
    /// A meter the module hears by radio: its 8-byte identifier, the signal quality of its
    /// transmissions and the data blocks of the telegram it sends.
    /// </summary>
    internal class HeardMeter
    {
        public byte[] Identifier;
        public byte Quality;
        public byte[] Blocks;
    }

    internal static class Program
    {
        private const string Usage =
            "usage: mono WmBusModuleStub.exe [--port PATH] [--meters FILE] [--interval SECONDS]\n" +
            "                                [--list-size N] [--overflow N]\n" +
            "  --port      the module's end of the serial link (default /tmp/wmbus-module)\n" +
            "  --meters    the meters heard by radio (default meters.txt beside the program)\n" +
            "  --interval  seconds between two transmissions of each meter (default 5)\n" +
            "  --list-size how many meters the module's list holds (default 16)\n" +
            "  --overflow  how many unread telegrams the module keeps (default 8)";

        private static int Main(string[] args)
        {
            string port = "/tmp/wmbus-module";
            string meters = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "meters.txt");
            double interval = 5;
            int listSize = 16;
            int overflow = 8;
            try
            {
                for (int i = 0; i < args.Length; i++)
                {
                    string value = i + 1 < args.Length ? args[i + 1] : null;
                    if (value == null)
                    {
                        throw new ArgumentException("no value for " + args[i]);
                    }
                    switch (args[i])
                    {
                        case "--port": port = value; break;
                        case "--meters": meters = value; break;
                        case "--interval": interval = double.Parse(value, CultureInfo.InvariantCulture); break;
                        case "--list-size": listSize = int.Parse(value, CultureInfo.InvariantCulture); break;
                        case "--overflow": overflow = int.Parse(value, CultureInfo.InvariantCulture); break;
                        default: throw new ArgumentException("unknown option " + args[i]);
                    }
                    if (interval <= 0 || listSize < 1 || listSize > 0xFFFE || overflow < 0 || overflow > 250)
                    {
                        throw new ArgumentException("bad value for " + args[i]);
                    }
                    i++;
                }
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine(ex.Message + "\n" + Usage);
                return 2;
            }

            List<HeardMeter> heard;
            try
            {
                heard = ReadMeters(meters);
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine(meters + ": " + ex.Message);
                return 2;
            }

            Module module;
            try
            {
                module = new Module(port, heard, listSize, overflow);
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("cannot open " + port + ": " + ex.Message);
                return 1;
            }
            Console.WriteLine("ready on {0}: {1} meters heard from {2}, every {3} s, list of {4}, {5} unread telegrams at most",
                port, heard.Count, meters, interval.ToString(CultureInfo.InvariantCulture), listSize, overflow);

            while (true)
            {
                Thread.Sleep(TimeSpan.FromSeconds(interval));
                module.Transmit();
            }
        }

        /// <summary>
        /// One meter a line: identifier (8 bytes in hex), quality (decimal), then the data blocks
        /// in hex, which may be split into several words. '#' starts a comment.
        /// </summary>
        private static List<HeardMeter> ReadMeters(string path)
        {
            List<HeardMeter> meters = new List<HeardMeter>();
            string[] lines = File.ReadAllLines(path);
            for (int n = 0; n < lines.Length; n++)
            {
                string line = lines[n];
                int comment = line.IndexOf('#');
                if (comment >= 0)
                {
                    line = line.Substring(0, comment);
                }
                string[] words = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 0)
                {
                    continue;
                }
                try
                {
                    HeardMeter meter = new HeardMeter();
                    meter.Identifier = Utils.ConvertHexStringToByteArray(words[0]);
                    if (meter.Identifier.Length != 8 || words.Length < 2)
                    {
                        throw new FormatException("an identifier of 8 bytes and a quality are needed");
                    }
                    meter.Quality = byte.Parse(words[1], CultureInfo.InvariantCulture);
                    meter.Blocks = Utils.ConvertHexStringToByteArray(string.Join("", words, 2, words.Length - 2));
                    meters.Add(meter);
                }
                catch (Exception ex)
                {
                    throw new FormatException("line " + (n + 1) + ": " + ex.Message);
                }
            }
            return meters;
        }
    }
}
