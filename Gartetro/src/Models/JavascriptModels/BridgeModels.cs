/*
 * Plain data shapes exchanged with the page; only BarcodeScanResultModel fixes its own JSON names,
 * and the others take whatever naming the serializer is given.
 */
using System;
using System.Collections.Generic;
using Gartetro.Core;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Gartetro.Models.JavascriptModels
{
    public class AppResumeModel
    {
        public DateTimeOffset Date { get; set; }
        public string DeviceId { get; set; }
    }

    /// <summary>
    /// What the page sends with basic_appIsReady: the status bar colours to show, if any.
    /// </summary>
    public class AppReadyModel
    {
        public StatusBarColorsModel StatusBar { get; set; }
    }

    /// <summary>
    /// Hex colours, e.g. "#336699".
    /// </summary>
    public class StatusBarColorsModel
    {
        public string Background { get; set; }
        public string Text { get; set; }
    }

    public class AvailableMethodsModel
    {
        /// <summary>
        /// Pairs one method's JSMethod and JSDescription attributes with its list of JSParameter
        /// attributes.
        /// </summary>
        public JSMethodAttribute Method { get; set; }
        public JSDescriptionAttribute Description { get; set; }
        public List<JSParameterAttribute> Parameters { get; set; }
    }

    /// <summary>
    /// The attribute's camel-case strategy applies whatever contract resolver is used, so the keys
    /// are success, status and result.
    /// </summary>
    [JsonObject(NamingStrategyType = typeof(CamelCaseNamingStrategy))]
    public class BarcodeScanResultModel
    {
        /// <summary>
        /// Success has no setter; Newtonsoft writes it and, on reading, fills it through this
        /// constructor's success parameter.
        /// </summary>
        public BarcodeScanResultModel(bool success)
        {
            Success = success;
        }

        public bool Success { get; }
        /// <summary>
        /// scanned, cancelled, invalid_formats or failed.
        /// </summary>
        public string Status { get; set; }
        public string Result { get; set; }
    }

    public class FacebookShareModel
    {
        public string Url { get; set; }
        public string Quote { get; set; }
    }
}
