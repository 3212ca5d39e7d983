using System;
using System.Text;
using System.Xml;

namespace Talrelor.ACQUITY
{
    /// <summary>
    /// Formats a diagnostic's results XML for print and the log the way FLRCalibratePmt.XmlToText
    /// does: the "prefix_ResultsTitle" text, then one "prefix_Results" + element line per element.
    /// </summary>
    internal static class FLRResultsText
    {
        /// <summary>
        /// Any parse or lookup failure is logged and the input is returned unchanged.
        /// </summary>
        public static string Format(string xmlIn, string prefix, params string[] elements)
        {
            try
            {
                XmlDocument xmlDocument = new XmlDocument();
                xmlDocument.XmlResolver = null;
                xmlDocument.LoadXml(xmlIn);
                XmlNode itemRoot = xmlDocument.DocumentElement;

                StringBuilder sb = new StringBuilder();
                sb.Append(Resources.GetString(prefix + "_ResultsTitle"));
                foreach (string element in elements)
                    sb.AppendFormat(Resources.GetString(prefix + "_Results" + element), itemRoot[element].InnerText);
                return sb.ToString();
            }
            catch (Exception exception)
            {
                TraceLog.WriteException(exception);
                return xmlIn;
            }
        }
    }
}
