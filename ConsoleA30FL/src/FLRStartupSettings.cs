using System;
using System.IO;
using System.Xml;

namespace Talrelor.ACQUITY
{
    /// <summary>
    /// The system startup settings of one detector, kept in a settings file per instrument.
    /// </summary>
    public class FLRStartupSettings
    {
        /// <summary>
        /// What the startup does with the detector.
        /// </summary>
        public class Parameters
        {
            public bool lampOn = true;
        }

        public Parameters parameters = new Parameters();

        private string settingsFile;

        public FLRStartupSettings(string instrumentId)
        {
            string name = instrumentId;
            foreach (char c in Path.GetInvalidFileNameChars())
                name = name.Replace(c, '_');
            settingsFile = Path.Combine(SettingsFolder, "FLRStartup_" + name + ".xml");
        }

        /// <summary>
        /// The folder of the settings files.
        /// </summary>
        public static string SettingsFolder = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Talrelor", "ACQUITY");

        public void SetDefaults()
        {
            parameters = new Parameters();
        }

        public void SetNanoDefaults()
        {
            SetDefaults();
        }

        /// <summary>
        /// Reads the stored settings; without a readable file the defaults apply.
        /// </summary>
        public void Restore()
        {
            try
            {
                Set(File.ReadAllText(settingsFile));
            }
            catch (Exception e)
            {
                if (!(e is FileNotFoundException || e is DirectoryNotFoundException))
                    TraceLog.WriteException(e);
                SetDefaults();
            }
        }

        public void Store()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(settingsFile));
            File.WriteAllText(settingsFile, ToString());
        }

        /// <summary>
        /// The settings as text: the form Set reads back.
        /// </summary>
        public override string ToString()
        {
            return "<FLRStartup><LampOn>" + XmlConvert.ToString(parameters.lampOn) + "</LampOn></FLRStartup>";
        }

        /// <summary>
        /// Takes the settings from text made by ToString; a missing entry keeps its value.
        /// </summary>
        public void Set(string settings)
        {
            XmlDocument xmlDocument = new XmlDocument();
            xmlDocument.XmlResolver = null;
            xmlDocument.LoadXml(settings);
            XmlNode lampOn = xmlDocument.DocumentElement["LampOn"];
            if (lampOn != null)
                parameters.lampOn = XmlConvert.ToBoolean(lampOn.InnerText);
        }
    }
}
