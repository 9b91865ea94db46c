using System;

namespace Example
{
    /// <summary>
    /// Starts the app as Android does, with the link on the command line when one is given, then
    /// reads one host event a line (see AppHost.Handle) and prints what the app does in answer.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            Android.Host.Phone.Output += Console.WriteLine;
            AppHost.Start(Environment.GetEnvironmentVariable("EXAMPLE_WWW") ?? AppHost.Folder("example", "www"), args.Length > 0 ? args[0] : null);
            AppHost.Server.Received += request => { if (request.Method == "POST") Console.WriteLine("server: " + request); };
            string line;
            while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
            {
                try
                {
                    var answer = AppHost.Handle(line);
                    if (answer != null)
                        Console.WriteLine("return: " + answer);
                }
                catch (Exception ex)
                {
                    Console.WriteLine("error: " + ex.Message);
                }
            }
            AppHost.Stop();
        }
    }
}
