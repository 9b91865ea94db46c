/*
 * Attribute that names one parameter of a method, with its type text and a required flag; a method
 * may carry several of them, and all three properties are data members for serialization.
 */
using System;
using System.Runtime.Serialization;
using Gartetro.Utils;

namespace Gartetro.Core {
    [DataContract]
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public sealed class JSParameterAttribute : Attribute
    {
        [DataMember]
        public string Name { get; }
        [DataMember]
        public string Type { get; }
        [DataMember]
        public bool Required { get; }

        public JSParameterAttribute(string name, string type, bool required)
        {
            Name = name;
            Type = type;
            Required = required;
        }
    }
}
