// Stand-in for Mono.Android's Java.Interop.ExportAttribute: exports a C# method to Java under a
// name, as the WebView's JavaScript interface calls it.
using System;

namespace Java.Interop
{
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Constructor, AllowMultiple = false)]
    public sealed class ExportAttribute : Attribute
    {

        public ExportAttribute(string name)
        {
            Name = name;
        }

        /// <summary>The Java name of the method.</summary>
        public string Name { get; set; }
    }
}
