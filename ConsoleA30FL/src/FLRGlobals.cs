/*
 * Caches two values read from a remote FLR interface for each configuration ID, and reads named
 * fields out of a status XML document. updateAdditionalRemotingCalls fills the availability and
 * role-name cache, and the static IsAvailable and RoleName lookups read it back. Those lookups
 * return false or "" when no matching instance exists. The other static readers take the status
 * root node, pick a child element by name and return its text, a bool or a Channel. Several branch
 * on the instrument type "A30-FL", which changes the element name or how the text is turned into a
 * bool.
 */
using System;
using System.Globalization;
using System.Xml;
using Talrelor.ACQUITY.Remote;

namespace Talrelor.ACQUITY
{
    /// <summary>
    /// Keeps cached copies of global data in a static app domain.
    /// </summary>
    public class FLRGlobals : InstrumentGlobals<IRemoteFLR>
    {
        //Cached variables are not subject to type correctness like strings that get formatted.
        private bool cachedIsAvailable = false;
        /// <summary>
        /// Stays "" until the first successful update, so RoleName returns "" both before any
        /// update and when no instance exists.
        /// </summary>
        private string cachedRoleName = "";

        public FLRGlobals(IRemoteFLR iRemoteFLR)
            : base(iRemoteFLR)
        {
        }

        /// <summary>
        /// Refreshes the cache for one configuration. If RemoteInterface gives null, the values
        /// from the previous update, or the defaults, are kept unchanged.
        /// </summary>
        protected override void updateAdditionalRemotingCalls(string configID)
        {
            IRemoteFLR iRemoteFLR = RemoteInterface(configID);
            if (iRemoteFLR != null)
            {
                cachedIsAvailable = iRemoteFLR.IsAvailable;
                cachedRoleName = iRemoteFLR.RoleName;
            }
        }

        /**************************/
        /*** Ad Hoc Static APIs ***/
        /**************************/

        public static bool IsAvailable(string configID)
        {
            // A null or empty ID returns false without looking up an instance.
            if (string.IsNullOrEmpty(configID))
                return false;
            // The as-cast yields null when there is no instance for the ID or it is not an
            // FLRGlobals, and that case also returns false.
            FLRGlobals globals = GetInstance(configID) as FLRGlobals;
            return globals != null ? globals.cachedIsAvailable : false;
        }
        
        public static string RoleName(string configID)
        {
            if (string.IsNullOrEmpty(configID))
                return "";
            // A null result here, like a null or empty ID above, falls back to "".
            FLRGlobals globals = GetInstance(configID) as FLRGlobals;
            return globals != null ? globals.cachedRoleName : "";
        }

        /*********************/
        /*** Status getter ***/
        /*********************/

        public static string Alarm(XmlNode statusXmlRootNode)
        {
            // XmlNode's name indexer returns null when the child is absent, so a status document
            // without LedAlarm or its Text child ends in a NullReferenceException rather than an
            // empty string.
            XmlNode ledAlarmNode = statusXmlRootNode[@"LedAlarm"];
            return ledAlarmNode["Text"].InnerText;
        }

        /// <summary>
        /// For A30-FL the state text must exactly equal the tSwitchState entry SwitchState_1 looked
        /// up under the instrument's FilenameRoot. Other instruments send boolean text, which
        /// Convert.ToBoolean accepts case-insensitively ("True", "false") and rejects with
        /// FormatException otherwise.
        /// </summary>
        public static bool AutoZeroInputOn(XmlNode statusXmlRootNode)
        {
            if (Identity.Info().InstrumentType == "A30-FL")
                return statusXmlRootNode["AutoZeroInputState"].InnerText == AcquityResources.GetICSEnumeration(Identity.Info().FilenameRoot, "tSwitchState", "SwitchState_1");
            else
                return Convert.ToBoolean(statusXmlRootNode["AutoZeroInputState"].InnerText);
        }

        /// <summary>
        /// ChannelA through ChannelD differ only in the element name read, so a change to the field
        /// mapping must be made in all four.
        /// </summary>
        public static Channel ChannelA(XmlNode statusXmlRootNode)
        {
            Channel channel = new Channel();
            XmlNode channelNode = statusXmlRootNode[@"ChannelA"];
            channel.emission = channelNode["Emission"].InnerText;
            // Wavelengths come back as whole-number text, e.g. "350.4" becomes "350", while
            // Emission and ReferenceEnergy are copied as raw text.
            channel.emissionWavelength = ConvertWavelength(channelNode["EmissionWavelength"].InnerText);
            channel.excitationWavelength = ConvertWavelength(channelNode["ExcitationWavelength"].InnerText);
            channel.referenceEnergy = channelNode["ReferenceEnergy"].InnerText;
            return channel;
        }

        public static Channel ChannelB(XmlNode statusXmlRootNode)
        {
            Channel channel = new Channel();
            XmlNode channelNode = statusXmlRootNode[@"ChannelB"];
            channel.emission = channelNode["Emission"].InnerText;
            channel.emissionWavelength = ConvertWavelength(channelNode["EmissionWavelength"].InnerText);
            channel.excitationWavelength = ConvertWavelength(channelNode["ExcitationWavelength"].InnerText);
            channel.referenceEnergy = channelNode["ReferenceEnergy"].InnerText;
            return channel;
        }

        public static Channel ChannelC(XmlNode statusXmlRootNode)
        {
            Channel channel = new Channel();
            XmlNode channelNode = statusXmlRootNode[@"ChannelC"];
            channel.emission = channelNode["Emission"].InnerText;
            channel.emissionWavelength = ConvertWavelength(channelNode["EmissionWavelength"].InnerText);
            channel.excitationWavelength = ConvertWavelength(channelNode["ExcitationWavelength"].InnerText);
            channel.referenceEnergy = channelNode["ReferenceEnergy"].InnerText;
            return channel;
        }

        public static Channel ChannelD(XmlNode statusXmlRootNode)
        {
            Channel channel = new Channel();
            XmlNode channelNode = statusXmlRootNode[@"ChannelD"];
            channel.emission = channelNode["Emission"].InnerText;
            channel.emissionWavelength = ConvertWavelength(channelNode["EmissionWavelength"].InnerText);
            channel.excitationWavelength = ConvertWavelength(channelNode["ExcitationWavelength"].InnerText);
            channel.referenceEnergy = channelNode["ReferenceEnergy"].InnerText;
            return channel;
        }

        /// <summary>
        /// Same A30-FL enumeration comparison versus boolean parsing as AutoZeroInputOn, on the
        /// ChartMarkInputState element.
        /// </summary>
        public static bool ChartMarkInputOn(XmlNode statusXmlRootNode)
        {
            if (Identity.Info().InstrumentType == "A30-FL")
                return statusXmlRootNode["ChartMarkInputState"].InnerText == AcquityResources.GetICSEnumeration(Identity.Info().FilenameRoot, "tSwitchState", "SwitchState_1");
            else
                return Convert.ToBoolean(statusXmlRootNode["ChartMarkInputState"].InnerText);
        }

        public static string DataMode(XmlNode statusXmlRootNode)
        {
            return statusXmlRootNode["DataMode"].InnerText;
        }

        public static string FilterPositionText(XmlNode statusXmlRootNode)
        {
            return statusXmlRootNode["FilterPosition"].InnerText;
        }

        public static string Function(XmlNode statusXmlRootNode)
        {
            return statusXmlRootNode["Function"].InnerText;
        }
        
        public static string FunctionText(XmlNode statusXmlRootNode)
        {
            return statusXmlRootNode["FunctionTextID"].InnerText;
        }

        /// <summary>
        /// A30-FL reports gain in a PmtGain element, other instrument types in Gain.
        /// </summary>
        public static string Gain(XmlNode statusXmlRootNode)
        {
            if (Identity.Info().InstrumentType == "A30-FL")
                return statusXmlRootNode["PmtGain"].InnerText;
            else
                return statusXmlRootNode["Gain"].InnerText;
        }

        /// <summary>
        /// Reads the same State element that StatusState returns, and is true only when it matches
        /// the tSystemState entry SystemStateInitializing_0.
        /// </summary>
        public static bool IsInitializing(XmlNode statusXmlRootNode)
        {
            return statusXmlRootNode["State"].InnerText == AcquityResources.GetICSEnumeration(Identity.Info().FilenameRoot, "tSystemState", "SystemStateInitializing_0");
        }

        public static string LampHours(XmlNode statusXmlRootNode)
        {
            return statusXmlRootNode["LampHours"].InnerText;
        }

        public static string LampHoursThreshold(XmlNode statusXmlRootNode)
        {
            return statusXmlRootNode["LampHoursThreshold"].InnerText;
        }

        /// <summary>
        /// Same pattern again, on the LampInputState element.
        /// </summary>
        public static bool LampInputOn(XmlNode statusXmlRootNode)
        {
            if (Identity.Info().InstrumentType == "A30-FL")
                return statusXmlRootNode["LampInputState"].InnerText == AcquityResources.GetICSEnumeration(Identity.Info().FilenameRoot, "tSwitchState", "SwitchState_1");
            else
                return Convert.ToBoolean(statusXmlRootNode["LampInputState"].InnerText);
        }

        public static string LampSerialNumber(XmlNode statusXmlRootNode)
        {
            return statusXmlRootNode["LampSerialNumber"].InnerText;
        }

        public static string LampState(XmlNode statusXmlRootNode)
        {
            return statusXmlRootNode["Lamp"].InnerText;
        }

        /// <summary>
        /// Same pattern again, on the RemoteInputState element.
        /// </summary>
        public static bool RemoteInputOn(XmlNode statusXmlRootNode)
        {
            if (Identity.Info().InstrumentType == "A30-FL")
                return statusXmlRootNode["RemoteInputState"].InnerText == AcquityResources.GetICSEnumeration(Identity.Info().FilenameRoot, "tSwitchState", "SwitchState_1");
            else
                return Convert.ToBoolean(statusXmlRootNode["RemoteInputState"].InnerText);
        }

        public static string SignalUnits(XmlNode statusXmlRootNode)
        {
            return statusXmlRootNode["SignalUnits"].InnerText;
        }
        
        public static string StatusState(XmlNode statusXmlRootNode)
        {
            return statusXmlRootNode["State"].InnerText;
        }

        /// <summary>
        /// Unlike the input readers, both branches compare against an enumeration value and pass
        /// null instead of FilenameRoot. Non-A30-FL types match SwitchStateOn_1 rather than parsing
        /// a boolean.
        /// </summary>
        public static bool Switch1On(XmlNode statusXmlRootNode)
        {
            if (Identity.Info().InstrumentType == "A30-FL")
                return statusXmlRootNode["SwitchState1"].InnerText == AcquityResources.GetICSEnumeration(null, "tSwitchState", "SwitchState_1");
            else
                return statusXmlRootNode["SwitchState1"].InnerText == AcquityResources.GetICSEnumeration(null, "tSwitchState", "SwitchStateOn_1");
        }

        /// <summary>
        /// Mirrors Switch1On for the SwitchState2 element.
        /// </summary>
        public static bool Switch2On(XmlNode statusXmlRootNode)
        {
            if (Identity.Info().InstrumentType == "A30-FL")
                return statusXmlRootNode["SwitchState2"].InnerText == AcquityResources.GetICSEnumeration(null, "tSwitchState", "SwitchState_1");
            else
                return statusXmlRootNode["SwitchState2"].InnerText == AcquityResources.GetICSEnumeration(null, "tSwitchState", "SwitchStateOn_1");
        }

        // Converts the wavelength value to have max precision of 0 decimal digits.
        private static string ConvertWavelength(string wavelength)
        {
            // Parsing with the invariant culture makes "." the decimal separator on any locale.
            // Non-numeric text throws FormatException.
            double newWavelength = Convert.ToDouble(wavelength, NumberFormatInfo.InvariantInfo);
            // The "0" custom format rounds to a whole number with no decimal separator, e.g. 349.6
            // gives "350".
            return String.Format("{0:0}", newWavelength);
        }

    }
}
