// This program stands in for the remote content server, which cannot be had here.
// It is a plain stand-in used by the tray program's local backend and by tests: it serves
// a local folder as /content/dam/..., with a form login, a token cookie, uploads by PUT
// and a feed of changes, and nothing more. It listens on localhost only.

using System;
using System.Collections.Generic;

namespace ContentServerStub
{
    /// <summary>
    /// Reads the command line and runs the content server until the process is killed.
    /// </summary>
    internal static class Program
    {
        private const string Usage =
            "usage: ContentServer.exe <port> <folder> <user>:<password> [<user>:<password> ...]";

        /// <summary>
        /// Entry point: ContentServer.exe &lt;port&gt; &lt;folder&gt; &lt;user&gt;:&lt;password&gt; ...
        /// </summary>
        private static int Main(string[] args)
        {
            int port;
            if (args.Length < 3 || !int.TryParse(args[0], out port))
            {
                Console.Error.WriteLine(Usage);
                return 1;
            }

            var users = new Dictionary<string, string>(StringComparer.Ordinal);
            for (int i = 2; i < args.Length; i++)
            {
                int colon = args[i].IndexOf(':');
                if (colon <= 0)
                {
                    Console.Error.WriteLine(Usage);
                    return 1;
                }
                users[args[i].Substring(0, colon)] = args[i].Substring(colon + 1);
            }

            var server = new ContentServer(port, args[1], users);
            server.Start();
            Console.WriteLine("listening on http://localhost:" + port + "/");
            Console.Out.Flush();
            server.Run();
            return 0;
        }
    }
}
