// Starts the meeting-service stand-in: MeetingService.exe [--port N] [--data FILE]; runs until stdin closes or Ctrl-C.
using System;
using System.IO;

namespace MeetingService
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            int port = 0;
            string dataFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data.json");
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--port") port = int.Parse(args[i + 1]);
                else if (args[i] == "--data") dataFile = args[i + 1];
            }
            var host = new ServiceHost(dataFile);
            Console.WriteLine(host.Start(port));
            while (Console.In.ReadLine() != null)
            {
            }
            host.Stop();
        }
    }
}
