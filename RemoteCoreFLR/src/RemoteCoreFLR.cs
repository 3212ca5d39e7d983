/*
 * Wraps one detector instrument for remote callers. Initialize gets the instrument and diagnostic
 * interfaces from serverLib, identifies the detector, subscribes to its status channel in
 * StatusCollator, and caches the decoded configuration XML. Status records then arrive through
 * OnStatusDetail, which replaces the cached status text and the parsed root that most status
 * properties read, so those properties return defaults until the first record arrives. Commands
 * and diagnostic routines pass straight through to serverLib.IDiag, and most of them catch
 * exceptions and report failure by logging, a false return or an empty result string. Role
 * properties build an identifier such as FL or FL-3 lazily from the role index, and the leak
 * detector members map status text to enum values using resource strings loaded during Initialize.
 */
using System;
using System.Text;

using INSTRUMENTIFCLib;

using Talrelor.ACQUITY.Remote;

using System.Xml;
using Talrelor.Console.Common.Forms;

namespace Talrelor.ACQUITY
{
	/// <summary>
	/// A derived class must assign serverLib before calling Initialize, because Initialize and
	/// nearly every command read interfaces from it. Deriving from MarshalByRefObject lets callers
	/// in another application domain reach one shared instance by reference rather than getting a
	/// copy.
	/// </summary>
	abstract public class RemoteCoreFLR : MarshalByRefObject, IRemoteFLR, IEditorManager, ILeakDetector
	{

        // Resource strings
        private string productName;

        /// <summary>
        /// These six resource strings are filled in Initialize only when the identity info is valid
        /// and reports a leak detector. Otherwise they stay null, so State and Config match nothing
        /// and fall back to their defaults.
        /// </summary>
        private string leakDetectorLeak;
        private string leakDetectorNoLeak;
        private string leakDetectorNotPresent;
        private string leakDetectorHWNotSupported;
        private string leakDetectorDisabled;
        private string leakDetectorEnabled;


		/// <summary>
		/// Supplied by the derived class. Initialize takes the instrument and detector interfaces
		/// from it, and each diagnostic command calls through its IDiag member.
		/// </summary>
		protected IServerLib serverLib;
        /// <summary>
        /// Set true only at the end of a fully successful Initialize. While it is false, each call
        /// to Initialize repeats every step.
        /// </summary>
        private bool isInitialized = false;
        /// <summary>
        /// Starts true, so the detector counts as online until the first status callback says
        /// otherwise.
        /// </summary>
        private bool isOnLine = true;
        /// <summary>
        /// Only stored and returned by Rank; nothing else here reads it.
        /// </summary>
        private int rank = 0;
        // General informaion about this type of detector.
        protected IdentityInfo identityInfo = Identity.Info();
        // This is the name of the detector as found in the status records table in the configuration service.
        private string detectorId = "";
        // This is the root name for roles.
        private string roleRoot = "";
        // The current role of this object (FL, or FL-2, etc.).
        private string roleID = "";
        // The "role" name is the way the detector appears to the users in selection lists.
        private string _roleName = "";
        // This is just the index of an 0-based array manifested as a 1-based collection in the instrument pane.
        private int roleIndex = 0;
        // This is the count parsed from the "-2" or "-27" suffix from the role (or 1 for the initial role).
        private int roleCount = 0;
        // The configuration XML is cached after initialization to provide configuration information (e.g. serial number.)
		private System.Xml.XmlDocument configXmlDocument = new System.Xml.XmlDocument();
        // This is the root element of the configuration record.  This object is created once in the Initialize after retrieving the configuration records.
        private System.Xml.XmlNode configRoot = null;
        // The status XML is cached after subscribing for statuses, so the GetStatusXML can provide a current status snapshot.
		private System.Xml.XmlDocument statusXmlDocument = new System.Xml.XmlDocument();
        // This is the root element of the status record, updated by StatusCollator callbacks on OnStatusDetail.
        private System.Xml.XmlNode statusRoot = null;
        /// <summary>
        /// Holds the decoded text from the latest configuration read in Initialize or
        /// ConfigurationXml.
        /// </summary>
        private string configXml = string.Empty;       // Configuration XML  
        /// <summary>
        /// Raw text of the latest status record. It is stored even when the record fails to parse,
        /// and the leak detector members reparse this text instead of using statusRoot.
        /// </summary>
        private string statusXml = string.Empty;       // Status XML     
        /// <summary>
        /// Both stay null until Initialize runs. iFlrInstr serves Identify, GetConfiguration, the
        /// exclusive-access calls and the two interface casts near the end.
        /// </summary>
        private INSTRUMENTIFCLib.IInstrument iFlrInstr = null;
        private INSTRUMENTIFCLib.IDetector iFlrDetector = null;

		/// <summary>
		/// Does no work. The object becomes usable only after the derived class sets serverLib and
		/// calls Initialize.
		/// </summary>
		public RemoteCoreFLR()
		{
		}

        /// <summary>
        /// Runs once per object: isInitialized is set only after every step succeeds, so any
        /// exception is logged and the next call starts over, including a second status
        /// subscription.
        /// </summary>
        protected void Initialize(object temp, string id)
        {
            // The whole sequence sits in one try, so a failure at any step is logged and leaves
            // isInitialized false. Steps already done, such as the status subscription, stay in
            // effect.
            try
            {
                // Assigned before the guard, so even a call on an initialized object replaces the
                // id that Name and InstrumentType report. A null id skips all other work.
                detectorId = id;
                if (detectorId != null && !isInitialized)
                {
                    // Both interfaces come from serverLib. If serverLib is null, this line throws
                    // and the catch below logs the error.
                    iFlrInstr = serverLib.IInstr;
                    iFlrDetector = serverLib.IDetector;
                    iFlrInstr.Identify(detectorId, -1);

                    // Subscribe in the collator for status change events. 
                    // The status subscription is made before the configuration is read, so status
                    // callbacks may update statusRoot while configRoot is still null.
                    ChannelBuffer buffer = StatusCollator.TheCollator.AddInstrument(detectorId);
                    buffer.DetailedStatusArrived += new ChannelBuffer.DetailedStatusEventHandler(OnStatusDetail);

                    // The configuration arrives packed two characters per UTF-16 code unit.
                    // Decompress unpacks it before parsing, and the parsed root is what
                    // SerialNumber and the version properties read.
                    iFlrInstr.GetConfiguration(out configXml);
                    configXml = Decompress(configXml);
                    configXmlDocument.LoadXml(configXml);
                    configRoot = configXmlDocument.DocumentElement;

                    string baseName;
                    // The six leak detector strings are looked up under the identity's file name
                    // root. If the identity is invalid or has no leak detector, this step is
                    // skipped and initialization still succeeds.
                    if (identityInfo != null && identityInfo.IsValid)
                    {
                        baseName = identityInfo.FilenameRoot;
                        if (identityInfo.HasLeakDetector)
                        {
                            leakDetectorLeak       = AcquityResources.GetICSEnumeration( baseName, "tLeakDetectorState", "LeakDetectorState_1" );    // LeakDetectorState_1
                            leakDetectorNoLeak     = AcquityResources.GetICSEnumeration( baseName, "tLeakDetectorState", "LeakDetectorState_2" );    // LeakDetectorState_2
                            leakDetectorNotPresent = AcquityResources.GetICSEnumeration( baseName, "tLeakDetectorState", "LeakDetectorState_3" );    // LeakDetectorState_3
                            leakDetectorHWNotSupported = AcquityResources.GetICSEnumeration( baseName, "tLeakDetectorState", "LeakDetectorState_4" ); // LeakDetectorState_4
                            leakDetectorDisabled   = AcquityResources.GetICSEnumeration( baseName, "tLeakDetectorConfig", "LeakDetectorConfig_1" );     // LeakDetectorConfig_1
                            leakDetectorEnabled    = AcquityResources.GetICSEnumeration( baseName, "tLeakDetectorConfig", "LeakDetectorConfig_2" );     // LeakDetectorConfig_2
                        }
                    }
                    
                    
                    isInitialized = true;
                }
            }
            catch (System.Exception e)
            {
                TraceLog.WriteException(e, "Error in RemoteFLR.Initialize");
            }
        }

		#region Instrument interface implementation

        #region Properties
        /// <summary>
        /// Reads the SerialNumber element of the cached configuration. If Initialize has not loaded
        /// it, or the element is absent, the null dereference is caught and an empty string comes
        /// back; DefaultRoleName checks for that empty string.
        /// </summary>
        public string SerialNumber
        {
            get
            {
                string serialNumber = "";
                try
                {
                    serialNumber = configRoot["SerialNumber"].InnerText;
                }
                catch (System.Exception)
                {
                }
                return serialNumber;
            }
        }

        /// <summary>
        /// Returns the FirmwareVersion text, or the fixed fallback 0.00.0000 when the configuration
        /// is not loaded or lacks the element.
        /// </summary>
        public string SoftwareVersion
        {
            get
            {
                string result = "0.00.0000";
                try
                {
                    result = configRoot["FirmwareVersion"].InnerText;
                }
                catch (System.Exception)
                {
                }
                return result;
            }
        }

        /// <summary>
        /// Same pattern as SoftwareVersion, reading the IcsVersion element instead.
        /// </summary>
        public string IcsSoftwareVersion
        {
            get
            {
                string result = "0.00.0000";
                try
                {
                    result = configRoot["IcsVersion"].InnerText;
                }
                catch (System.Exception)
                {
                }
                return result;
            }
        }

        /// <summary>
        /// Returns the Checksum element text, or the fixed fallback string when the configuration
        /// is missing or lacks the element.
        /// </summary>
        public string Checksum
        {
            get
            {
                string result = "0x1234ABCD";
                try
                {
                    result = configRoot["Checksum"].InnerText;
                }
                catch (System.Exception)
                {
                }
                return result;
            }
        }

        /// <summary>
        /// True only when the State element equals the resource string for the initializing system
        /// state under this identity's file name root. With no status yet, the null root is caught
        /// and false is returned.
        /// </summary>
        public bool IsInitializing
        {
            get
            {
                bool result = false;
                try
                {
                    result = (statusRoot["State"].InnerText == AcquityResources.GetICSEnumeration(this.identityInfo.FilenameRoot, "tSystemState", "SystemStateInitializing_0"));
                }
                catch (System.Exception)
                {
                }
                return result;
            }
        }
        /// <summary>
        /// Unlike IsInitializing, this getter and most of the status getters below guard only
        /// against a null root. A record that lacks the named element makes them throw
        /// NullReferenceException to the caller.
        /// </summary>
        public string StatusState
        {
            get
            {
                string result = string.Empty;
                if (statusRoot != null)
                    result = statusRoot["State"].InnerText;
                return result;
            }
        }
        
		#endregion
        #region Status Variables
        /// <summary>
        /// Returns the Function element text as is, or an empty string before any status arrives.
        /// </summary>
        public string Function
        {
            get
            {
                string result = string.Empty;
                if (statusRoot != null)
                    result = statusRoot["Function"].InnerText;
                return result;
            }
        }
        /// <summary>
        /// Returns the FunctionTextID element unchanged; it is empty until status arrives.
        /// </summary>
        public string FunctionText
        {
            get
            {
                string result = string.Empty;
                if (statusRoot != null)
                    result = statusRoot["FunctionTextID"].InnerText;
                return result;
            }
        }
        /// <summary>
        /// The getter reports the PmtGain element text. The setter parses the given text and sends
        /// it through IDiag.SetGain as a float.
        /// </summary>
        public string Gain
        {
            get
            {
                string result = string.Empty;
                if (statusRoot != null)
                    result = statusRoot["PmtGain"].InnerText;
                return result;
            }
            set
            {
                try
                {
                    float gainValue = -1;
                    // TryParse uses the current culture. Text it cannot read, such as an empty
                    // string, sends a gain of 0.0 instead of failing.
                    if (!float.TryParse(value, out gainValue))
                        gainValue = 0.0f;
                    serverLib.IDiag.SetGain(gainValue);
		        }
		        catch ( System.Exception e )
		        {
			        TraceLog.WriteException( e, "Error in RemoteFLR.SetGain" );	
		        }
            }
        }
        /// <summary>
        /// The alarm text sits one level down, in the Text child of LedAlarm. A record missing
        /// either element throws.
        /// </summary>
        public string Alarm
        {
            get
            {
                string result = string.Empty;
                if (statusRoot != null)
                {
                    System.Xml.XmlNode node = statusRoot["LedAlarm"];
                    result = node["Text"].InnerText;
                }
                return result;
            }
        }
        /// <summary>
        /// Before the first status record this returns the literal Off, not an empty string.
        /// </summary>
        public string LedState
        {
            get
            {
                string result = "Off";
                if (statusRoot != null)
                    result = statusRoot["LedState"].InnerText;
                return result;
            }
        }
        /// <summary>
        /// Returns the DataMode element text, or an empty string before any status arrives.
        /// </summary>
        public string DataMode
        {
            get
            {
                string result = string.Empty;
                if (statusRoot != null)
                    result = statusRoot["DataMode"].InnerText;
                return result;
            }
        }
        /// <summary>
        /// Builds a new Channel on every read; with no status, its fields keep their defaults. Both
        /// wavelengths are rounded to whole numbers by ConvertWavelength, which throws on
        /// non-numeric text, and that exception reaches the caller.
        /// </summary>
        public Remote.Channel ChannelA
        {
            get
            {
                Remote.Channel channel = new Remote.Channel();
                if (statusRoot != null)
                {
                    System.Xml.XmlNode node = statusRoot["ChannelA"];
                    channel.emission = node["Emission"].InnerText;
                    channel.emissionWavelength = ConvertWavelength(node["EmissionWavelength"].InnerText);
                    channel.excitationWavelength = ConvertWavelength(node["ExcitationWavelength"].InnerText);
                    channel.referenceEnergy = node["ReferenceEnergy"].InnerText;
                }
                return channel;
            }
        }
        /// <summary>
        /// Built the same way as ChannelA, but from the ChannelB element.
        /// </summary>
        public Remote.Channel ChannelB
        {
            get
            {
                Remote.Channel channel = new Remote.Channel();
                if (statusRoot != null)
                {
                    System.Xml.XmlNode node = statusRoot["ChannelB"];
                    channel.emission = node["Emission"].InnerText;
                    channel.emissionWavelength = ConvertWavelength(node["EmissionWavelength"].InnerText);
                    channel.excitationWavelength = ConvertWavelength(node["ExcitationWavelength"].InnerText);
                    channel.referenceEnergy = node["ReferenceEnergy"].InnerText;
                }
                return channel;
            }
        }
        /// <summary>
        /// Built the same way as ChannelA, but from the ChannelC element.
        /// </summary>
        public Remote.Channel ChannelC
        {
            get
            {
                Remote.Channel channel = new Remote.Channel();
                if (statusRoot != null)
                {
                    System.Xml.XmlNode node = statusRoot["ChannelC"];
                    channel.emission = node["Emission"].InnerText;
                    channel.emissionWavelength = ConvertWavelength(node["EmissionWavelength"].InnerText);
                    channel.excitationWavelength = ConvertWavelength(node["ExcitationWavelength"].InnerText);
                    channel.referenceEnergy = node["ReferenceEnergy"].InnerText;
                }
                return channel;
            }
        }
        /// <summary>
        /// Built the same way as ChannelA, but from the ChannelD element.
        /// </summary>
        public Remote.Channel ChannelD
        {
            get
            {
                Remote.Channel channel = new Remote.Channel();
                if (statusRoot != null)
                {
                    System.Xml.XmlNode node = statusRoot["ChannelD"];
                    channel.emission = node["Emission"].InnerText;
                    channel.emissionWavelength = ConvertWavelength(node["EmissionWavelength"].InnerText);
                    channel.excitationWavelength = ConvertWavelength(node["ExcitationWavelength"].InnerText);
                    channel.referenceEnergy = node["ReferenceEnergy"].InnerText;
                }
                return channel;
            }
        }

        /// <summary>
        /// Converts a wavelength string from the firmware's format to an 
        /// integer-rounded ACQUITY string. The firmware provides wavelength strings with
        /// decimal points even if no decimal precision is available. For example, a 
        /// wavelength setting of 260nm will be specified by the firmware as "260.00", even 
        /// though the precision of the firmware spec is 1nm. 
        /// </summary>
        /// <param name="wavelength"></param>
        /// <returns></returns>
        private string ConvertWavelength( string wavelength )
        {
            // Parsing with the invariant culture keeps the decimal point valid on machines whose
            // locale uses a comma. The {0:0} format then rounds to a whole number, so 259.7
            // becomes 260 and 260.00 becomes 260. Empty or non-numeric text throws
            // FormatException.
            double wl = System.Convert.ToDouble(wavelength, 
                System.Globalization.NumberFormatInfo.InvariantInfo);
            return string.Format( "{0:0}", wl );
        }

        /// <summary>
        /// The lamp state and the lamp counters below return the raw element text. Nothing is
        /// converted to numbers here, so callers parse LampHours and the ignition counts
        /// themselves.
        /// </summary>
        public string LampState
        {
            get
            {
                string result = string.Empty;
                if (statusRoot != null)
                    result = statusRoot["Lamp"].InnerText;
                return result;
            }
        }
        public string LampHours
        {
            get
            {
                string result = string.Empty;
                if (statusRoot != null)
                    result = statusRoot["LampHours"].InnerText;
                return result;
            }
        }
        /// <summary>
        /// The threshold shown here comes from the status record, not from the value last passed to
        /// SetLampHoursThreshold.
        /// </summary>
        public string LampHoursThreshold
        {
            get
            {
                string result = string.Empty;
                if (statusRoot != null)
                    result = statusRoot["LampHoursThreshold"].InnerText;
                return result;
            }
        }

        public string LampTotalIgnitions
        {
            get
            {
                string result = string.Empty;
                if (statusRoot != null)
                    result = statusRoot["LampTotalIgnitions"].InnerText;
                return result;
            }
        }
        public string LampGoodIgnitions
        {
            get
            {
                string result = string.Empty;
                if (statusRoot != null)
                    result = statusRoot["LampGoodIgnitions"].InnerText;
                return result;
            }
        }
        /// <summary>
        /// Returns the serial number the status record gives for the lamp, separate from the
        /// detector SerialNumber in the configuration.
        /// </summary>
        public string LampSerialNumber
        {
            get
            {
                string result = string.Empty;
                if (statusRoot != null)
                    result = statusRoot["LampSerialNumber"].InnerText;
                return result;
            }
        }
        /// <summary>
        /// True when SwitchState1 equals the resource string for the first switch state. That
        /// string is looked up with a null base name, unlike the filter and system state lookups.
        /// Before any status, this returns false.
        /// </summary>
        public bool Switch1On
        {
            get
            {
                bool result = false;
                if (statusRoot != null)
                {
                    string switchState = statusRoot["SwitchState1"].InnerText;
                    result = switchState == AcquityResources.GetICSEnumeration(null, "tSwitchState", "SwitchState_1");
                }
                return result;
            }
        }
        /// <summary>
        /// Same comparison as Switch1On, against the SwitchState2 element.
        /// </summary>
        public bool Switch2On
        {
            get
            {
                bool result = false;
                if (statusRoot != null)
                {
                    string switchState = statusRoot["SwitchState2"].InnerText;
                    result = switchState == AcquityResources.GetICSEnumeration(null, "tSwitchState", "SwitchState_1");
                }
                return result;
            }
        }
        /// <summary>
        /// Same comparison as Switch1On, against the RemoteInputState element.
        /// </summary>
        public bool RemoteInputOn
        {
            get
            {
                bool result = false;
                if (statusRoot != null)
                {
                    string switchState = statusRoot["RemoteInputState"].InnerText;
                    result = switchState == AcquityResources.GetICSEnumeration(null, "tSwitchState", "SwitchState_1");
                }
                return result;
            }
        }
        /// <summary>
        /// Same comparison as Switch1On, against the LampInputState element.
        /// </summary>
        public bool LampInputOn
        {
            get
            {
                bool result = false;
                if (statusRoot != null)
                {
                    string switchState = statusRoot["LampInputState"].InnerText;
                    result = switchState == AcquityResources.GetICSEnumeration(null, "tSwitchState", "SwitchState_1");
                }
                return result;
            }
        }
        /// <summary>
        /// Same comparison as Switch1On, against the ChartMarkInputState element.
        /// </summary>
        public bool ChartMarkInputOn
        {
            get
            {
                bool result = false;
                if (statusRoot != null)
                {
                    string switchState = statusRoot["ChartMarkInputState"].InnerText;
                    result = switchState == AcquityResources.GetICSEnumeration(null, "tSwitchState", "SwitchState_1");
                }
                return result;
            }
        }
        /// <summary>
        /// Same comparison as Switch1On, against the AutoZeroInputState element.
        /// </summary>
        public bool AutoZeroInputOn
        {
            get
            {
                bool result = false;
                if (statusRoot != null)
                {
                    string switchState = statusRoot["AutoZeroInputState"].InnerText;
                    result = switchState == AcquityResources.GetICSEnumeration(null, "tSwitchState", "SwitchState_1");
                }
                return result;
            }
        }
        /// <summary>
        /// Reads AutozeroOffset from inside the ChannelA element and returns it unconverted. It is
        /// empty before status arrives, and it throws if ChannelA is missing from a record.
        /// </summary>
        public string AutoZeroOffsetChannelA
        {
            get
            {
                string result = string.Empty;
                if (statusRoot != null)
                {
                    System.Xml.XmlNode node = statusRoot["ChannelA"];
                    result = node["AutozeroOffset"].InnerText;
                }
                return result;
            }
        }
        /// <summary>
        /// Same as AutoZeroOffsetChannelA, but for ChannelB.
        /// </summary>
        public string AutoZeroOffsetChannelB
        {
            get
            {
                string result = string.Empty;
                if (statusRoot != null)
                {
                    System.Xml.XmlNode node = statusRoot["ChannelB"];
                    result = node["AutozeroOffset"].InnerText;
                }
                return result;
            }
        }
        /// <summary>
        /// Same as AutoZeroOffsetChannelA, but for ChannelC.
        /// </summary>
        public string AutoZeroOffsetChannelC
        {
            get
            {
                string result = string.Empty;
                if (statusRoot != null)
                {
                    System.Xml.XmlNode node = statusRoot["ChannelC"];
                    result = node["AutozeroOffset"].InnerText;
                }
                return result;
            }
        }
        /// <summary>
        /// Same as AutoZeroOffsetChannelA, but for ChannelD.
        /// </summary>
        public string AutoZeroOffsetChannelD
        {
            get
            {
                string result = string.Empty;
                if (statusRoot != null)
                {
                    System.Xml.XmlNode node = statusRoot["ChannelD"];
                    result = node["AutozeroOffset"].InnerText;
                }
                return result;
            }
        }
        /// <summary>
        /// Ratio, Resolution, Reference and Sample expose the Align elements of the status record
        /// as raw text.
        /// </summary>
        public string Ratio
        {
            get
            {
                string result = string.Empty;
                if (statusRoot != null)
                    result = statusRoot["AlignRatio"].InnerText;
                return result;
            }
        }
        public string Resolution
        {
            get
            {
                string result = string.Empty;
                if (statusRoot != null)
                    result = statusRoot["AlignResolution"].InnerText;
                return result;
            }
        }
        public string Reference
        {
            get
            {
                string result = string.Empty;
                if (statusRoot != null)
                    result = statusRoot["AlignReference"].InnerText;
                return result;
            }
        }
        /// <summary>
        /// Sample reads the AlignPeak element, not an element named Sample.
        /// </summary>
        public string Sample
        {
            get
            {
                string result = string.Empty;
                if (statusRoot != null)
                    result = statusRoot["AlignPeak"].InnerText;
                return result;
            }
        }
        /// <summary>
        /// Raw filter position text; FilterPosition maps it to the enum.
        /// </summary>
        public string FilterPositionText
        {
            get
            {
                string result = string.Empty;
                if (statusRoot != null)
                    result = statusRoot["FilterPosition"].InnerText;
                return result;
            }
        }
        /// <summary>
        /// Compares the filter position text against four resource strings in order. Text that
        /// matches none of them, including the empty string before any status arrives, maps to
        /// None.
        /// </summary>
        public FLRFilterPosition FilterPosition
        {
            get
            {
                string status = FilterPositionText;
                FLRFilterPosition position = FLRFilterPosition.None;
                string objectBaseName = this.identityInfo.FilenameRoot;
                if (status == AcquityResources.GetICSEnumeration(objectBaseName, "tFilterPosition", "FilterPositionNone_0"))        // FilterPosition_0
                    position = FLRFilterPosition.None;
                else if (status == AcquityResources.GetICSEnumeration(objectBaseName, "tFilterPosition", "FilterPositionOrder_1"))   // FilterPosition_1
                    position = FLRFilterPosition.Order;
                else if (status == AcquityResources.GetICSEnumeration(objectBaseName, "tFilterPosition", "FilterPositionErbium_2"))  // FilterPosition_2
                    position = FLRFilterPosition.Erbium;
                else if (status == AcquityResources.GetICSEnumeration(objectBaseName, "tFilterPosition", "FilterPositionShutter_3")) // FilterPosition_3
                    position = FLRFilterPosition.Shutter;
                return position;
            }
            // The switch passes each named member through unchanged, and any other numeric value
            // falls to the None default. The result is sent as its integer value, and this setter
            // does not catch failures from IDiag.
            set
            {
                FLRFilterPosition filterPosition = FLRFilterPosition.None;

                switch (value)
                {
                    case FLRFilterPosition.None:
                        filterPosition = FLRFilterPosition.None;
                        break;
                    case FLRFilterPosition.Order:
                        filterPosition = FLRFilterPosition.Order;
                        break;
                    case FLRFilterPosition.Erbium:
                        filterPosition = FLRFilterPosition.Erbium;
                        break;
                    case FLRFilterPosition.Shutter:
                        filterPosition = FLRFilterPosition.Shutter;
                        break;
                }

                serverLib.IDiag.SetFilterPosition((int)filterPosition);
            }
        }
        /// <summary>
        /// double.Parse throws FormatException on text it cannot read, and that exception reaches
        /// the caller.
        /// </summary>
        public float TemperatureCompensationFactor
        {
            get
            {
                string result = "0.0";
                if (statusRoot != null)
                    result = statusRoot["TemperatureCompensationFactor"].InnerText;
                // The status writes the factor with a decimal point; before any status arrives this returns 0.
                return (float)double.Parse(result, System.Globalization.NumberFormatInfo.InvariantInfo);
            }
        }
        /// <summary>
        /// Compares to the exact lowercase text true, so True or 1 read as false.
        /// </summary>
        public bool IsTemperatureCompensationEnabled
        {
            get
            {
                bool result = false;
                if (statusRoot != null)
                    result = statusRoot["TemperatureCompensationEnabled"].InnerText == "true";
                return result;
            }
        }
        /// <summary>
        /// The getter compares the OverrideSaturationDrop element to lowercase true. The setter
        /// sends 1 or 0 through IDiag without catching errors.
        /// </summary>
        public bool OverrideSaturationDropEnabled
        {
            get
            {
                bool result = false;
                if (statusRoot != null)
                    result = statusRoot["OverrideSaturationDrop"].InnerText == "true";
                return result;
            }
            set
            {
                sbyte enable = System.Convert.ToSByte(value);
                serverLib.IDiag.OverrideSaturationResponse(enable);
            }
        }
        /// <summary>
        /// Returns the SignalUnits element text, or an empty string before any status arrives.
        /// </summary>
        public string SignalUnits
        {
            get
            {
                string result = string.Empty;
                if (statusRoot != null)
                    result = statusRoot["SignalUnits"].InnerText;
                return result;
            }
        }
        #endregion

        #region Instrument interface methods
        /// <summary>
        /// Returns the id given to Initialize, which is an empty string until then.
        /// </summary>
        public string Name
        {
            get { return detectorId; }
        }

        /// <summary>
        /// This is some string to identify the specific type of instrument (e.g. UVK, ELSD, etc.)
        /// </summary>
        public string InstrumentType
        {
            get
            {
                // Returns the part before the first #, so AB#7 gives AB. An id with no #, or one
                // that starts with #, gives null, and a null id throws.
                int hashIndex = detectorId.IndexOf('#');
                if (hashIndex > 0)
                    return detectorId.Substring(0, hashIndex);
                else
                    return null;
            }
        }

        /// <summary>
        /// Plain storage with no default. DefaultRoleName uses it on its own when no serial number
        /// is known.
        /// </summary>
        public string ProductName
		{
			get { return productName; }
			set {productName = value;}
		}
		
		/// <summary>
		/// Rereads and reparses the configuration on every get, so SerialNumber and the version
		/// properties see the refreshed document afterwards. Failures are swallowed and whatever
		/// configXml then holds is returned. If decoding produced an empty string, LoadXml throws,
		/// the empty text is returned, and configRoot keeps the previous document.
		/// </summary>
		public string ConfigurationXml
		{
			get
			{
                try
                {
                    iFlrInstr.GetConfiguration(out configXml);
                    configXml = Decompress(configXml);
                    configXmlDocument.LoadXml(configXml);
                    configRoot = configXmlDocument.DocumentElement;
		        }
		        catch (System.Exception)
		        {
		        }
                return configXml;
            }
		}
		
		/// <summary>
		/// Returns the raw text of the latest status record, even if that record failed to parse.
		/// </summary>
		public string StatusXml
		{
			get
			{
                return statusXml;
            }
		}
		
		/// <summary>
		/// Reflects the last status callback; it is false only while the collator reports the
		/// instrument as not found.
		/// </summary>
		public bool IsOnLine
		{
			get
			{
                return isOnLine;
            }
		}
		
		/// <summary>
		/// True only for the exact text true in IsExclusive; with no status yet, the caught null
		/// root gives false.
		/// </summary>
		public bool IsExclusive
		{
			get
			{
                bool isExclusive = false;
                try
                {
                    isExclusive = statusRoot["IsExclusive"].InnerText == "true";
                }
                catch (System.Exception)
                {
                }
                return isExclusive;
            }
		}

		/// <summary>
		/// Available means online, not held exclusively and not initializing. Before any status
		/// arrives, isOnLine is still true, IsExclusive is false and the caught null root leaves
		/// isInit false, so a fresh object reports available.
		/// </summary>
		public bool IsAvailable
		{
			get
			{
                bool isInit = false;
                try
                {
                    isInit = statusRoot["State"].InnerText == AcquityResources.GetICSEnumeration(this.identityInfo.FilenameRoot, "tSystemState", "SystemStateInitializing_0");
                }
                catch (System.Exception)
                {
                }
                return this.isOnLine && !this.IsExclusive && !isInit;
            }
		}

		/// <summary>
		/// Defaults to true, so an object with no status yet, or one whose record lacks State,
		/// reports idle.
		/// </summary>
		public bool IsIdle
		{
			get
			{
                bool isIdle = true;
                try
                {
                    isIdle = statusRoot["State"].InnerText == AcquityResources.GetICSEnumeration(this.identityInfo.FilenameRoot, "tSystemState", "SystemStateIdle_1");
                }
                catch (System.Exception)
                {
                }
                return isIdle;
            }
		}
		
		/// <summary>
		/// Needs both the running system state and the chromatogram function value to be present.
		/// Any other pair, or no status, gives false.
		/// </summary>
		public bool IsInjectionRunning
		{
			get
			{
                bool isInjectionRunning = false;
                try
                {
                    string objectBaseName = this.identityInfo.FilenameRoot;
                    isInjectionRunning =
                        ((statusRoot["State"].InnerText == AcquityResources.GetICSEnumeration(objectBaseName, "tSystemState", "SystemStateRunning_4")) &&
                        (statusRoot["Function"].InnerText == AcquityResources.GetICSEnumeration(objectBaseName, "tFunction", "Fid_LcChromatogram_1001")));
                }
                catch (System.Exception)
                {
                }
                return isInjectionRunning;
            }
		}
        
        public int Rank
        {
            get
            {
                return this.rank;
            }
            set
            {
                this.rank = value;
            }
        }

        /// <summary>
        /// Always reports the FLR detector role, whatever the role ID is.
        /// </summary>
        public SystemRole Role
		{
			get { return SystemRole.Detector_FLR; }
        }

        /// <summary>
        /// Failures from IDiag are swallowed, so the caller gets no sign that the reset was not
        /// sent.
        /// </summary>
        public void ResetInstrument()
        {
            try
            {
                serverLib.IDiag.ResetInstrument();
            }
            catch (System.Exception)
            {
            }
        }
        /// <summary>
        /// Passes the duration straight to IDiag and ignores any error.
        /// </summary>
        public void VisualID(int seconds)
        {
            try
            {
                serverLib.IDiag.VisualID(seconds);
            }
            catch (System.Exception)
            {
            }
        }
        /// <summary>
        /// granted is zeroed first, so it reads 0 if the request throws. The requester is named
        /// with the fixed string Console.
        /// </summary>
        public void RequestExclusive(out sbyte granted)
        {
            granted = 0;
            try
            {
                iFlrInstr.RequestExclusive("Console", out granted);
            }
            catch (System.Exception)
            {
            }
        }
        /// <summary>
        /// Errors from the instrument are discarded.
        /// </summary>
        public void ReleaseExclusive()
        {
            try
            {
                iFlrInstr.ReleaseExclusive();
            }
            catch (System.Exception)
            {
            }
        }
        /// <summary>
        /// Returns an empty string if the call throws.
        /// </summary>
        public string GetContext()
        {
            string context = string.Empty;
            try
            {
                context = serverLib.IDiag.GetContext();
            }
            catch (System.Exception)
            {
            }
            return context;
        }


        // Gets diagnostic data.
        public bool GetDiagnosticData(out string resultsXml)
        {
            // Returns false only when IDiag throws, and resultsXml is empty in that case.
            bool ret = true;
            resultsXml = string.Empty;
            try
            {
                serverLib.IDiag.GetDiagnosticData(out resultsXml);
            }
            catch ( System.Exception )
            {
                ret = false;
            }
            return ret;

        }

        public bool GetDiagnosticXmlData(out string resultsXml)
        {
            // just call the other GetDiagnosticData method
            return GetDiagnosticData(out resultsXml);
        }
        // Executes a command that is defined in the XmlCommand String.
        public bool DoCommand( string commandXml )
        {
            bool ret = false;

            // Malformed command XML makes LoadXml throw XmlException, and nothing here catches it.
            XmlDocument doc = new XmlDocument();
            doc.LoadXml( commandXml );

            // Get the first node
            XmlNode node = doc.DocumentElement;
            // Dispatch uses only the root element name. SysPrep turns the lamp on, and Lamp turns
            // it on for the exact text true and off for anything else, so a Lamp element
            // containing false returns true after switching the lamp off. Any other name returns
            // false. Because SetLamp logs its own errors, true means the command was recognised,
            // not that the lamp changed.
            if (node.Name == "SysPrep")
            {
                SetLamp(true);
                ret =true;
            }
            else if (node.Name == "Lamp")
            {
                SetLamp(node.InnerText == "true");
                ret = true;
            }
            
            return ret;
        }

        public bool DoCommand(string commandXml, out string resultXml)
        {
            // Not used 
            resultXml = string.Empty;
            return false;
        }
        #endregion

		#region compatibility methods
        public void SetExcitationWavelength( float wavelength )
        {
            try
            {
                // Not currently used, so coding not complete.
		    }
		    catch ( System.Exception ex )
		    {
			    TraceLog.WriteException( ex, "Error in RemoteFLR.SetExcitationWavelength" );	
		    }
        }

        /// <summary>
        /// The switch passes each named channel through unchanged and sends any other value as
        /// ChannelA. The channel goes to IDiag as its integer value, and errors are logged, not
        /// returned.
        /// </summary>
        public void SetExcitationWavelength(float wavelength, FLRChannel channel)
        {
            try
            {
                FLRChannel excitationChannel = FLRChannel.ChannelA;

                switch (channel)
                {
                    case FLRChannel.ChannelA:
                        excitationChannel = FLRChannel.ChannelA;
                        break;
                    case FLRChannel.ChannelB:
                        excitationChannel = FLRChannel.ChannelB;
                        break;
                    case FLRChannel.ChannelC:
                        excitationChannel = FLRChannel.ChannelC;
                        break;
                    case FLRChannel.ChannelD:
                        excitationChannel = FLRChannel.ChannelD;
                        break;
                }
                serverLib.IDiag.SetExcitationWavelength(wavelength, (int)excitationChannel);
            }
            catch (System.Exception ex)
            {
                TraceLog.WriteException(ex, "Error in RemoteFLR.SetExcitationWavelength");
            }
        }

        /// <summary>
        /// Uses the same channel mapping as SetExcitationWavelength, with ChannelA as the fallback.
        /// </summary>
        public void SetEmissionWavelength(float wavelength, FLRChannel channel)
        {
            try
            {
                FLRChannel emissionChannel = FLRChannel.ChannelA;

                switch (channel)
                {
                    case FLRChannel.ChannelA:
                        emissionChannel = FLRChannel.ChannelA;
                        break;
                    case FLRChannel.ChannelB:
                        emissionChannel = FLRChannel.ChannelB;
                        break;
                    case FLRChannel.ChannelC:
                        emissionChannel = FLRChannel.ChannelC;
                        break;
                    case FLRChannel.ChannelD:
                        emissionChannel = FLRChannel.ChannelD;
                        break;
                }

                serverLib.IDiag.SetEmissionWavelength(wavelength, (int)emissionChannel);
            }
            catch (System.Exception ex)
            {
                TraceLog.WriteException(ex, "Error in RemoteFLR.SetExcitationWavelength");
            }
        }

        public void SetLamp(bool bOn)
        {
            try
            {
                // Convert.ToSByte turns true into 1 and false into 0, matching the sbyte flag the
                // interface takes; the other boolean commands below convert the same way.
                sbyte onOff = System.Convert.ToSByte(bOn);
                serverLib.IDiag.SetLamp(onOff);
		    }
		    catch ( System.Exception ex )
		    {
			    TraceLog.WriteException( ex, "Error in RemoteFLR.SetLamp" );	
		    }
        }

        /// <summary>
        /// Errors are logged and not reported to the caller.
        /// </summary>
        public void SetLampHoursThreshold(float lampHoursThreshold)
        {
            try
            {
                serverLib.IDiag.SetLampHoursThreshold(lampHoursThreshold);
            }
            catch (System.Exception ex)
            {
                TraceLog.WriteException(ex, "Error in RemoteFLR.SetLampHoursThreshold");
            }

        }

        /// <summary>
        /// All three outputs start as null and stay null if IDiag throws. The casts need each
        /// returned Array to be a string array. If one is not, the cast throws, false is returned,
        /// and any outputs cast before it stay set.
        /// </summary>
        public bool GetLampHistory(out string[] installDates, out string[] serialNumbers, out string[] hours)
        {
            installDates = null;
            serialNumbers = null;
            hours = null;
            bool ret = true;
            try
            {
                Array outInstallDates = null;
                Array outSerialNumbers = null;
                Array outHours = null;
                serverLib.IDiag.GetLampHistory(out outInstallDates, out outSerialNumbers, out outHours);

                installDates = (string[])outInstallDates;
                serialNumbers = (string[])outSerialNumbers;
                hours = (string[])outHours;
            }
            catch (System.Exception ex)
            {
                TraceLog.Write(System.Diagnostics.TraceLevel.Error, "Exception :" + ex.Message, "RemoteELSD.GetLampHistory");
                ret = false;
            }
            return ret;
        }

        public bool ChangeLamp(string serialNumber, float month, float day, float year)
        {
            bool ret = true;

            try
            {
                // serialNumber goes to IDiag by ref, but it is a by-value parameter here, so any
                // change IDiag makes never reaches this method's caller.
                serverLib.IDiag.ChangeLamp(ref serialNumber, month, day, year);
            }
            catch (System.Exception ex)
            {
                TraceLog.WriteException(ex, "Error in RemoteFLR.ChangeLamp");
                ret = false;
            }

            return ret;
        }

        /// <summary>
        /// Returns false when IDiag throws. The cached configuration is not reread, so SerialNumber
        /// keeps showing the old value until ConfigurationXml is read.
        /// </summary>
        public bool SetSerialNumber( string serialNumber ) 
        {
            bool ret = true;

            try
            {
                serverLib.IDiag.SetSerialNumber(serialNumber);
            }
            catch (System.Exception ex)
            {
                TraceLog.WriteException(ex, "Error in RemoteFLR.SerialNumber");
                ret = false;
            }

            return ret;
        }

        public bool PerformSampleScan(float startWaveLen, float endWavelen, float scanRate, bool scanEmission, 
            float staticWavelength, float gain, bool isEmissionUnits)
        {
            bool ret = true;

            try
            {
                // Both flags are sent as 1 or 0, and isEmissionUnits goes in the position passed
                // as rawUnits.
                sbyte emissionState = System.Convert.ToSByte(scanEmission);
                sbyte rawUnits = System.Convert.ToSByte(isEmissionUnits);
                serverLib.IDiag.PerformSampleScan(startWaveLen, endWavelen, scanRate, emissionState, staticWavelength, gain, rawUnits);
            }
            catch (System.Exception ex)
            {
                TraceLog.WriteException(ex, "Error in RemoteFLR.PerformSampleScan");
                ret = false;
            }

            return ret;
        }
        /// <summary>
        /// Takes the same arguments and conversions as PerformSampleScan, but starts the zero scan.
        /// </summary>
        public bool PerformZeroScan(float startWaveLen, float endWavelen, float scanRate, bool scanEmission,
            float staticWavelength, float gain, bool isEmissionUnits )
        {
            bool ret = true;

            try
            {
                sbyte emissionState = System.Convert.ToSByte(scanEmission);
                sbyte rawUnits = System.Convert.ToSByte(isEmissionUnits);
                serverLib.IDiag.PerformZeroScan(startWaveLen, endWavelen, scanRate, emissionState, staticWavelength, gain, rawUnits);
            }
            catch (System.Exception ex)
            {
                TraceLog.WriteException(ex, "Error in RemoteFLR.PerformZeroScan");
                ret = false;
            }

            return ret;
        }

        /// <summary>
        /// Both outputs are null on failure. The casts need float arrays, and a mismatch is
        /// reported as false.
        /// </summary>
        public bool GetScanData(out float[] wavelength, out float[] absorbance)
        {
            bool ret = true;
            wavelength = null;
            absorbance = null;
            try
            {
                Array outWavelength;
                Array outAbsorbance;
                serverLib.IDiag.GetScanData(out outWavelength, out outAbsorbance);
                wavelength = (float[])outWavelength;
                absorbance = (float[])outAbsorbance;
            }
            catch (System.Exception ex)
            {
                TraceLog.WriteException(ex, "Error in RemoteFLR.PerformZeroScan");
                ret = false;
            }

            return ret;

        }

        /// <summary>
        /// The result readers share one pattern: resultsXml starts empty and stays empty if IDiag
        /// throws, and the error is logged.
        /// </summary>
        public void GetSampleScanResults(out string resultsXml)
        {
            resultsXml = string.Empty;
            try
            {
                serverLib.IDiag.GetSampleScanResults(out resultsXml);
            }
            catch (System.Exception ex)
            {
                TraceLog.WriteException(ex, "Error in RemoteFLR.GetScanData");
            }

        }
        /// <summary>
        /// Returns false only if IDiag throws. The outcome is read separately through
        /// GetCalibrationResults.
        /// </summary>
        public bool PerformCalibration()
        {
            bool ret = true;
            try
            {
                serverLib.IDiag.PerformCalibration();
            }
            catch (System.Exception ex)
            {
                TraceLog.WriteException(ex, "Error in RemoteFLR.PerformCalibration");
                ret = false;
            }

            return ret;
        }

        public void GetCalibrationResults(out string resultsXml)
        {
            resultsXml = string.Empty;
            try
            {
                serverLib.IDiag.GetCalibrationResults(out resultsXml);
            }
            catch (System.Exception ex)
            {
                TraceLog.WriteException(ex, "Error in RemoteFLR.GetCalibrationResults");
            }

        }

        /// <summary>
        /// Returns false only if IDiag throws; GetNormalizeUnitsResults reads the outcome.
        /// </summary>
        public bool NormalizeUnits()
        {
            bool ret = true;
            try
            {
                serverLib.IDiag.NormalizeUnits();
            }
            catch (System.Exception ex)
            {
                TraceLog.WriteException(ex, "Error in RemoteFLR.NormailzeUnits");
                ret = false;
            }

            return ret;
        }
        public void GetNormalizeUnitsResults(out string resultsXml)
        {
            resultsXml = string.Empty;
            try
            {
                serverLib.IDiag.GetNormalizeUnitsResults(out resultsXml);
            }
            catch (System.Exception ex)
            {
                TraceLog.WriteException(ex, "Error in RemoteFLR.GetNormailzeUnitsResults");
            }
        }

        /// <summary>
        /// The switch selector is sent as its integer value and the state as 1 or 0. Errors are
        /// logged only.
        /// </summary>
        public void SetSwitchState(FLRSwitches switchSelection, bool on)
        {
            try
            {
                sbyte switchedOn = System.Convert.ToSByte(on);
                serverLib.IDiag.SetSwitchState((int)switchSelection, switchedOn);
            }
            catch (System.Exception ex)
            {
                TraceLog.WriteException(ex, "Error in RemoteFLR.NormailzeUnits");                
            }
        }
        /// <summary>
        /// Returns false only if IDiag throws; CancelAutoZero issues the matching cancel call.
        /// </summary>
        public bool AutoZero()
        {
            bool ret = true;
            try
            {
                serverLib.IDiag.Autozero();
            }
            catch (System.Exception ex)
            {
                TraceLog.WriteException(ex, "Error in RemoteFLR.AutoZero");
                ret = false;
            }

            return ret;
        }

        public bool CancelAutoZero()
        {
            bool ret = true;

            try
            {
                serverLib.IDiag.CancelAutoZero();
            }
            catch (System.Exception ex)
            {
                TraceLog.WriteException(ex, "Error in RemoteFLR.CancelAutoZero");
                ret = false;
            }

            return ret;
        }
        /// <summary>
        /// Starts the test and returns false only if IDiag throws; GetRamanNoiseTestResults fetches
        /// its XML.
        /// </summary>
        public bool RamanNoiseTest()
        {
            bool ret = true;

            try
            {
                serverLib.IDiag.RamanNoiseTest();
            }
            catch (System.Exception ex)
            {
                TraceLog.WriteException(ex, "Error in RemoteFLR.RamanNoiseTest");
                ret = false;
            }

            return ret;
        }
        public void GetRamanNoiseTestResults(out string resultsXml)
        {
            resultsXml = string.Empty;
            try
            {
                serverLib.IDiag.GetRamanNoiseTestResults(out resultsXml);
            }
            catch (System.Exception ex)
            {
                TraceLog.WriteException(ex, "Error in RemoteFLR.GetRamanNoiseTestResults");
            }
        }
        /// <summary>
        /// Returns false only if IDiag throws; GetAutoOptimizeGainResults fetches the outcome.
        /// </summary>
        public bool AutoOptimizeGain()
        {
            bool ret = true;
            try
            {
                serverLib.IDiag.AutoOptimizeGain();
            }
            catch (System.Exception ex)
            {
                TraceLog.WriteException(ex, "Error in RemoteFLR.AutoOptimizeGain");
                ret = false;
            }
            return ret;
        }
        public void GetAutoOptimizeGainResults(out string resultsXml)
        {
            resultsXml = string.Empty;
            try
            {
                serverLib.IDiag.GetAutoOptimizeGainResults(out resultsXml);
            }
            catch (System.Exception ex)
            {
                TraceLog.WriteException(ex, "Error in RemoteFLR.GetAutoOptimizeGainResults");
            }
        }

        /// <summary>
        /// Forwards to IDiag and returns false only if that call throws.
        /// </summary>
        public bool MinimizeInitialization()
        {
            bool ret = true;
            try
            {
                serverLib.IDiag.MinimizeInitialization();
            }
            catch (System.Exception ex)
            {
                TraceLog.WriteException(ex, "Error in RemoteFLR.MinimizeInitialization");
                ret = false;
            }
            return ret;
        }

        /// <summary>
        /// Returns false only if IDiag throws; GetPmtCalibrationResults reads the outcome.
        /// </summary>
        public bool CalibratePmt()
        {
            bool ret = true;
            try
            {
                serverLib.IDiag.CalibratePmt();
            }
            catch (System.Exception ex)
            {
                TraceLog.WriteException(ex, "Error in RemoteFLR.CalibratePmt");
                ret = false;
            }
            return ret;
        }
        public void GetPmtCalibrationResults(out string resultsXml)
        {
            resultsXml = string.Empty;
            try
            {
                serverLib.IDiag.GetPmtCalibrationResults(out resultsXml);
            }
            catch (System.Exception ex)
            {
                TraceLog.WriteException(ex, "Error in RemoteFLR.GetPmtCalibrationResults");
            }
        }
        /// <summary>
        /// Returns false only if IDiag throws; GetNoiseTestResults reads the outcome.
        /// </summary>
        public bool PerformNoiseTest()
        {
            bool ret = true;
            try
            {
                serverLib.IDiag.PerformNoiseTest();
            }
            catch (System.Exception ex)
            {
                TraceLog.WriteException(ex, "Error in RemoteFLR.PerformNoiseTest");
                ret = false;
            }
            return ret;
        }
        public void GetNoiseTestResults(out string resultsXml)
        {
            resultsXml = string.Empty;
            try
            {
                serverLib.IDiag.GetNoiseTestResults(out resultsXml);
            }
            catch (System.Exception ex)
            {
                TraceLog.WriteException(ex, "Error in RemoteFLR.GetNoiseTestResults");
            }
        }
        /// <summary>
        /// Returns false only if IDiag throws; GetDriftTestResults reads the outcome.
        /// </summary>
        public bool PerformDriftTest()
        {
            bool ret = true;
            try
            {
                serverLib.IDiag.PerformDriftTest();
            }
            catch (System.Exception ex)
            {
                TraceLog.WriteException(ex, "Error in RemoteFLR.PerformDriftTest");
                ret = false;
            }
            return ret;
        }
        public void GetDriftTestResults(out string resultsXml)
        {
            resultsXml = string.Empty;
            try
            {
                serverLib.IDiag.GetDriftTestResults(out resultsXml);
            }
            catch (System.Exception ex)
            {
                TraceLog.WriteException(ex, "Error in RemoteFLR.GetDriftTestResults");
            }
        }
        /// <summary>
        /// Forwards to IDiag and returns false only if that call throws.
        /// </summary>
        public bool ResetNvRam()
        {
            bool ret = true;
            try
            {
                serverLib.IDiag.ResetNVRam();
            }
            catch (System.Exception ex)
            {
                TraceLog.WriteException(ex, "Error in RemoteFLR.ResetNvRam");
                ret = false;
            }
            return ret;
        }
        /// <summary>
        /// The align flag is sent as 1 or 0, and false is returned only if IDiag throws.
        /// </summary>
        public bool AlignMirror(bool align)
        {
            bool ret = true;
            try
            {
                sbyte alignNow = System.Convert.ToSByte(align);
                serverLib.IDiag.AlignMirror(alignNow);
            }
            catch (System.Exception ex)
            {
                TraceLog.WriteException(ex, "Error in RemoteFLR.AlignMirrors");
                ret = false;
            }
            return ret;
        }
        /// <summary>
        /// The factor is sent as is and the enable flag as 1 or 0. The status properties for
        /// compensation show the change only after a later status record arrives.
        /// </summary>
        public bool SetThermalCompensation(float compensationFactor, bool enabled )
        {
            bool ret = true;
            try
            {
                sbyte enable = System.Convert.ToSByte(enabled);
                serverLib.IDiag.SetThermalCompensation(compensationFactor, enable);
            }
            catch (System.Exception ex)
            {
                TraceLog.WriteException(ex, "Error in RemoteFLR.SetThermalCompensation");
                ret = false;
            }
            return ret;
        }


        #endregion

		#region IRole interface methods

        public string RoleID
        {
            get 
            { 
                /*
                 * This needs to be lazy about looking up the role, because
                 * it is applied from the role index the first time it is requested.
                 */
                if (this.roleID == string.Empty)
                this.ApplyRole(this.RoleIndex + 1);
                // For example, with RoleIndex 2 the first read calls ApplyRole(3), which stores
                // FL-3; with index 0 it stores FL.
                return this.roleID; 
            }
            // Setting an empty string makes the next read rebuild the ID from RoleIndex.
            set 
            { 
                this.roleID = value; 
            }
        }

        public String RoleName
        {
            get 
            { 
                return this._roleName;     
            }
            set 
            { 
                // A null name is stored as an empty string, so RoleName never returns null.
                _roleName = (value == null) ? "" : value; 
            }
        }

        public string RoleRoot
        {
            get
            {
                return this.roleRoot;
            }
            set
            {
                this.roleRoot = value;
            }
        }

        /// <summary>
        /// Zero-based; ApplyRole(int) sets it to the role number minus one.
        /// </summary>
        public int RoleIndex
        {
            get
            {
                return this.roleIndex ;
            }
            set
            {
                this.roleIndex = value ;
            }
        }

        /// <summary>
        /// Only stored; neither ApplyRole overload changes it.
        /// </summary>
        public int RoleCount
        {
            get 
            { 
                return this.roleCount;
            }
            set 
            { 
                this.roleCount = value; 
            }
        }

        /// <summary>
        /// Always resets RoleRoot to FL. Role numbers of 1 or less, including 0 and negatives, give
        /// index 0 and the ID FL. Larger numbers give index n minus 1 and the ID FL-n, so 27 gives
        /// index 26 and FL-27.
        /// </summary>
        public void ApplyRole(int roleNumber)
        {
            this.RoleRoot = "FL";
            if (roleNumber <= 1)
            {
                this.RoleIndex = 0;
                this.RoleID = this.RoleRoot ;
            }
            else
            {
                this.RoleIndex = roleNumber - 1;
                this.RoleID = String.Format("{0}-{1}", this.RoleRoot, roleNumber);
            }
        }

        /// <summary>
        /// For example, a ProductName of X and a serial of 123 give X [123]. With no serial loaded,
        /// the product name stands alone, and that is null if it was never set.
        /// </summary>
        public string DefaultRoleName
        {
            get
            {
                string result = "";
                string serial = this.SerialNumber;
                if (serial.Length > 0)
                    result = String.Format("{0} [{1}]", this.ProductName, serial);
                else
                    result = this.ProductName;
                return result;
            }
        }

        /// <summary>
        /// Sets only RoleID, so RoleIndex and RoleRoot keep their earlier values and need not agree
        /// with the string.
        /// </summary>
        public void ApplyRole(string roleString)
        {
            this.RoleID = roleString;
        }
		#endregion

		#region IInstrumentInterfaces interface methods
        /// <summary>
        /// Always null here.
        /// </summary>
        public INSTRUMENTIFCLib.IAutoSampler AutosamplerInterface
        {
            get
            {
                return null;
            }
        }
        /// <summary>
        /// Casts iFlrInstr, not the stored iFlrDetector. It yields null before Initialize, or when
        /// the instrument object lacks that interface.
        /// </summary>
        public INSTRUMENTIFCLib.IDetector DetectorInterface
        {
            get
            {
                return this.iFlrInstr as INSTRUMENTIFCLib.IDetector;
            }
        }
        /// <summary>
        /// Also casts iFlrInstr, giving null before Initialize or when IInstrument2 is not
        /// implemented.
        /// </summary>
        public INSTRUMENTIFCLib.IInstrument2 InstrumentInterface
        {
            get
            {
                return this.iFlrInstr as INSTRUMENTIFCLib.IInstrument2;
            }
        }
		#endregion
		#endregion

        /// <summary>
        /// Runs on each DetailedStatusArrived event from the buffer subscribed in Initialize.
        /// isOnLine becomes false only for the exact state InstrStatus_NOTFOUND. The raw text is
        /// stored first, so StatusXml updates even when parsing fails. On a parse failure the error
        /// is logged and statusRoot is not reassigned.
        /// </summary>
        private void OnStatusDetail(string currentState, string statusDetail)
        {
            isOnLine = currentState != "InstrStatus_NOTFOUND";
            statusXml = statusDetail;
            try
            {
                statusXmlDocument.LoadXml(statusDetail);
                statusRoot = statusXmlDocument.DocumentElement;
            }
            catch (System.Exception e)
            {
                TraceLog.Write(System.Diagnostics.TraceLevel.Error, "Exception :" + e.Message, "RemoteFlourescenceDetector.OnStatusDetail");
            }
        }

        /// <summary>
        /// Each input character carries two single-byte characters: its UTF-16 little-endian bytes
        /// are reread as ASCII, so the output is twice as long. For example, one character with
        /// code 0x3F3C yields the bytes 3C 3F, which read as &lt;?. Bytes above 0x7F come out as ?.
        /// The length checks throw into the local catch, which logs the error and returns whatever
        /// was decoded; that is empty when the failure came before decoding, as with a null input.
        /// </summary>
        private string Decompress(string compressedString)
        {
            string decompressed = "";
            try
            {
                int count = compressedString.Length * 2;
                UnicodeEncoding decodeString = new UnicodeEncoding();
                byte[] tempDecoded = decodeString.GetBytes(compressedString);
                System.Exception e = new System.Exception("Byte count mismatch");

                if (tempDecoded.Length != count)
                    throw e;
                ASCIIEncoding decodeBytes = new ASCIIEncoding();
                decompressed = decodeBytes.GetString(tempDecoded, 0, tempDecoded.Length);
                if (decompressed.Length != count)
                    throw e;
            }
            catch (System.Exception e)
            {
                TraceLog.Write(System.Diagnostics.TraceLevel.Error, "Exception :" + e.Message, "Decompress()");
            }

            return decompressed;
        }
        /// <summary>
        /// ProgID, RootXmlElement and ShortName all read identityInfo, which Identity.Info() fills
        /// once when the object is built; RootXmlElement asks it for the Method element name.
        /// </summary>
        public string ProgID
        {
            get { return this.identityInfo.EditorExtName; }
        }

        public string RootXmlElement
        {
            get { return this.identityInfo.RootElement("Method"); }
        }

        public string ShortName
        {
            get { return this.identityInfo.InstrumentType; }
        }

		#region ILeakDetector interface methods
		/// <summary>
		/// Parses StatusXml afresh instead of using statusRoot, so before any status arrives the
		/// empty text makes LoadXml throw to the caller. The raw text is compared with the strings
		/// loaded in Initialize. Unmatched text, or strings that were never loaded, gives
		/// NotPresent.
		/// </summary>
		public LeakDetectorState State(int index)
		{
			LeakDetectorState state = LeakDetectorState.NotPresent;
			XmlDocument doc = new XmlDocument();
			doc.LoadXml( this.StatusXml );
			XmlElement statusRoot = doc.DocumentElement;
			string rawState = statusRoot[ "LeakDetectorState" ].InnerText;
			if (rawState == leakDetectorLeak)
				state = LeakDetectorState.Leak;
			else if (rawState == leakDetectorNoLeak)
				state = LeakDetectorState.NoLeak;
			else if (rawState == leakDetectorNotPresent)
				state = LeakDetectorState.NotPresent;
			else if (rawState == leakDetectorHWNotSupported)
				state = LeakDetectorState.HWNotSupported;
			return state;
		}
	
		/// <summary>
		/// Works the same way as State. Anything other than the enabled string, including the case
		/// where no strings were loaded, gives Disabled.
		/// </summary>
		public LeakDetectorConfig Config( int index )
		{
			LeakDetectorConfig config = LeakDetectorConfig.Disabled;
			XmlDocument doc = new XmlDocument();
			doc.LoadXml( this.StatusXml );
			XmlElement statusRoot = doc.DocumentElement;
			string rawConfig = statusRoot[ "LeakDetectorConfig" ].InnerText;
			if (rawConfig == leakDetectorDisabled)
				config = LeakDetectorConfig.Disabled;
			else if (rawConfig == leakDetectorEnabled)
				config = LeakDetectorConfig.Enabled;
			return  config;
		}
	
		/// <summary>
		/// Sends the flag as 1 or 0 together with the index. Errors from IDiag are not caught.
		/// </summary>
		public void EnableConfig(bool enable, int index )
		{
			this.serverLib.IDiag.SetLeakDetectConfig(System.Convert.ToSByte(enable), index );
		}
		#endregion
	}
}
