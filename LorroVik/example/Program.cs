/*
 * Picks a setup step from the first argument; each known step exits with 0, while an absent or
 * unrecognized argument prints usage and exits with 1.
 */
using System;

namespace LorroVik
{
    /// <summary>
    /// Runs one step of the gateway's setup: odbc, open or close.
    /// </summary>
    public class Program
    {
        public static int Main(string[] args)
            {
                // With no arguments this becomes the empty string, which reaches the default
                // branch instead of throwing.
                switch (args.Length > 0 ? args[0] : string.Empty)
                {
                    case "odbc":
                        new ODBC().enable();
                        return 0;
                    case "open":
                        new Firewall().openFirewall();
                        return 0;
                    case "close":
                        new Firewall().closeFirewall();
                        return 0;
                    default:
                        Console.WriteLine("usage: LorroVikExample odbc|open|close");
                        return 1;
                }
            }
    }
}
