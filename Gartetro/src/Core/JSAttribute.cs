/*
 * Defines two data-contract attributes that attach metadata to members. JSMethodAttribute carries
 * a method name and an area. JSDescriptionAttribute carries a description and an optional return
 * description, which defaults to null.
 */
using System;
using System.Runtime.Serialization;

namespace Gartetro.Core
{
    [DataContract]
    public class JSMethodAttribute : Attribute
    {
        [DataMember]
        public string MethodName { get; }
        [DataMember]
        public string Area { get; }

        public JSMethodAttribute(string methodName, string area)
        {
            MethodName = methodName;
            Area = area;
        }
    }

    [DataContract]
    public class JSDescriptionAttribute : Attribute
    {
        [DataMember]
        public string Description { get; }

        [DataMember]
        public string Returns { get; }

        public JSDescriptionAttribute(string description, string returns = null)
        {
            Description = description;
            Returns = returns;
        }
    }
}
