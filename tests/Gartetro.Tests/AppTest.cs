using System;
using System.Linq;
using Android.Host;
using Example;

namespace Gartetro.Tests
{
    /// <summary>The app installed and launched as the example does it, on the tests' own web folder.</summary>
    public abstract class AppTest : IDisposable
    {
        protected AppTest(string link = null, string www = "www")
        {
            AppHost.Start(AppHost.Folder("tests", "Gartetro.Tests", www), link);
        }

        public void Dispose() => AppHost.Stop();

        /// <summary>One line of host input, as typed into the example.</summary>
        protected static string Do(string line) => AppHost.Handle(line);

        protected static bool Reported(string text) => Phone.Log.ToList().Any(line => line.Contains(text));
    }
}
