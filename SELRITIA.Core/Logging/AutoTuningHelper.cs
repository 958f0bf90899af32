/*
 * Loads and saves one pre-auto-tune store file in a logs folder under the application's base
 * directory. The read path parses the file's XML into a PreAutoTuneStage, whose root is "values"
 * and whose "value" children become its item array. A missing or unreadable file is logged and
 * yields an empty instance. The write path stores a caller-supplied string verbatim. The two
 * indexers let callers look up items by position or by name without checking for a null array.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Linq;

namespace Intel.SELRITIA.Logging
{
    public class AutoTuningHelper
    {
        public static PreAutoTuneStage ReadPreAutoTuneStage()
        {
            return ReadPreAutoTuneStage(Resource.PreAutoTuneStoreFileName);
        }

        public static PreAutoTuneStage ReadPreAutoTuneStage(string fileName)
        {
            PreAutoTuneStage values = new PreAutoTuneStage();
            // The bare file name is joined to a logs folder by plain concatenation, the same rule
            // the write overload uses, so both sides reach one file.
            fileName = AppDomain.CurrentDomain.BaseDirectory + "logs\\" + fileName;
            if (!File.Exists(fileName))
            {
                LoggingManager.Post(AlertType.Error, "File does not exist", String.Format("The pre auto tune store file({0}) is missing", fileName));
                // The default instance has a null item array, so callers should read it through
                // the indexers, which return null in that case.
                return values;
            }

            try
            {
                using (TextReader txtReader = new StreamReader(fileName))
                {
                    XmlSerializer objSerializer = new XmlSerializer(typeof(PreAutoTuneStage));
                    // With DTDs prohibited and no resolver, the parser does not fetch external
                    // entities or referenced resources.
                    XmlReaderSettings objSettings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };

                     values = (PreAutoTuneStage)objSerializer.Deserialize(XmlReader.Create(txtReader, objSettings));
                }
            }
            catch (Exception ex)
            {
                // Any IO or parse failure is logged and swallowed, and the caller gets the same
                // empty instance as for a missing file.
                LoggingManager.Post(AlertType.Error, @"Error while reading pre auto tune stages", ex);
            }
            return values;
        }

        public static void WritePreAutoTuneStage(string values)
        {
            WritePreAutoTuneStage(Resource.PreAutoTuneStoreFileName, values);
        }

        public static void WritePreAutoTuneStage(string fileName, string values)
        {
            fileName = AppDomain.CurrentDomain.BaseDirectory + "logs\\" + fileName;
            try
            {
                // This replaces the whole file with the text as given. Nothing is serialized here,
                // so the text must already follow the values/value layout for the reader to load
                // it back.
                File.WriteAllText(fileName, values);
            }
            catch(Exception ex)
            {
                LoggingManager.Post(AlertType.Error, @"Error while writing pre auto tune stages", ex);
            }
        }

    }

    [System.Xml.Serialization.XmlRootAttribute("values", Namespace = "", IsNullable = false)]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class PreAutoTuneStage
    {

        private PreAutoTuneStageItem[] valueField;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("value")]
        public PreAutoTuneStageItem[] AutoTuneLogItems
        {
            get
            {
                return this.valueField;
            }
            set
            {
                this.valueField = value;
            }
        }

        public PreAutoTuneStageItem this[int index]
        {
            get
            {
                // For example, with three items, index 3 or -1 returns null instead of throwing.
                if (this.valueField != null && index < this.valueField.Count() && index >= 0)
                    return this.valueField[index];

                return null;
            }
        }

        public PreAutoTuneStageItem this[string name]
        {
            get
            {
                if (this.valueField == null)
                    return null;

                // Names match ignoring case. If two items match, SingleOrDefault throws instead of
                // picking one.
                return this.valueField.SingleOrDefault(i => String.Equals(i.Name, name, StringComparison.OrdinalIgnoreCase));
            }
        }
    }

}
