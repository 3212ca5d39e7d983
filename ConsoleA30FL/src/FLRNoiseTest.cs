namespace Talrelor.ACQUITY
{
    /// <summary>
    /// Results of the Raman noise test diagnostic.
    /// </summary>
    public class FLRNoiseTest
    {
        /// <summary>
        /// The results XML as text for print and the log; on failure the input unchanged.
        /// </summary>
        public static string XmlToText(string xmlIn)
        {
            return FLRResultsText.Format(xmlIn, "NoiseTest", "RamanSignal", "Noise", "SignalToNoise");
        }
    }
}
