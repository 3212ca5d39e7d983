namespace Talrelor.ACQUITY
{
    /// <summary>
    /// Results of the sample scan diagnostic.
    /// </summary>
    public class FLRScanWavelengths
    {
        /// <summary>
        /// The results XML as text for print and the log; on failure the input unchanged.
        /// </summary>
        public static string XmlToText(string xmlIn)
        {
            return FLRResultsText.Format(xmlIn, "ScanWavelengths", "StartWavelength", "EndWavelength", "PeakWavelength", "PeakIntensity");
        }
    }
}
