namespace Talrelor.ACQUITY
{
    /// <summary>
    /// Results of the auto optimize gain diagnostic.
    /// </summary>
    public class FLRAutoOptimizeGain
    {
        /// <summary>
        /// The results XML as text for print and the log; on failure the input unchanged.
        /// </summary>
        public static string XmlToText(string xmlIn)
        {
            return FLRResultsText.Format(xmlIn, "AutoOptimizeGain", "Gain", "Emission");
        }
    }
}
