// Stands in for a Seq server, which can't be had here: it takes the events that
// Serilog.Sinks.Seq posts to /api/events/raw and writes each one to stdout. Nothing else of Seq
// is served: no queries, no UI, no API keys.
using System;
using System.IO;
using System.Net;

namespace SeqStub
{
    public static class Program
    {
        private const string Address = "http://localhost:5341/";

        public static void Main()
        {
            var listener = new HttpListener();
            listener.Prefixes.Add(Address);
            listener.Start();
            Console.WriteLine($"Seq stand-in listening on {Address}");

            while (true)
            {
                var context = listener.GetContext();
                var request = context.Request;
                context.Response.StatusCode = 404;

                // The body holds one compact JSON event (CLEF) a line.
                if (request.HttpMethod == "POST" && request.Url.AbsolutePath == "/api/events/raw")
                {
                    using (var reader = new StreamReader(request.InputStream))
                    {
                        string line;
                        while ((line = reader.ReadLine()) != null)
                        {
                            if (line.Length > 0)
                            {
                                Console.WriteLine(line);
                            }
                        }
                    }
                    context.Response.StatusCode = 201;
                }

                context.Response.Close();
            }
        }
    }
}
