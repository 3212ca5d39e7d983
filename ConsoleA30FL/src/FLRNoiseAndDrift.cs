namespace Talrelor.ACQUITY
{
    /// <summary>
    /// Results of the noise and drift test diagnostic.
    /// </summary>
    public class FLRNoiseAndDrift
    {
        /// <summary>
        /// The results XML as text for print and the log; on failure the input unchanged.
        /// </summary>
        public static string XmlToText(string xmlIn)
        {
            return FLRResultsText.Format(xmlIn, "NoiseAndDrift", "Noise", "Drift", "Passed");
        }
    }
}
