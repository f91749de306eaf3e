// The program's own settings, written in the form Visual Studio gives a Settings.settings file:
// one user-scoped property per setting that MainWindow reads or writes, with its default value.

namespace Vibro22.Properties {
    
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        /// <summary>
        /// User scope lets the program change this list at run time and have Save write it to the
        /// per-user config. The default is the XML form a StringCollection is serialized to, and it
        /// is turned back into a collection on first read. It holds seven entries, one more than
        /// the uphole and downhole defaults put together, because Unit 255 appears only here.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("<?xml version=\"1.0\" encoding=\"utf-16\"?>\r\n<ArrayOfString xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\">\r\n  <string>Unit 1</string>\r\n  <string>Unit 2</string>\r\n  <string>Unit 11</string>\r\n  <string>Unit 12</string>\r\n  <string>Unit 13</string>\r\n  <string>Unit 14</string>\r\n  <string>Unit 255</string>\r\n</ArrayOfString>")]
        public global::System.Collections.Specialized.StringCollection ListAllUnits {
            // Returns the collection object the settings hold. Add or Remove on it changes the
            // stored list in place without going through the setter, so no SettingChanging event
            // is raised for such edits.
            get {
                // The key must match the property name exactly. ApplicationSettingsBase registers
                // each setting under its property name, and the indexer throws
                // SettingsPropertyNotFoundException for a name it does not know.
                return ((global::System.Collections.Specialized.StringCollection)(this["ListAllUnits"]));
            }
            // Assigning through the indexer raises SettingChanging first. A handler can cancel it,
            // and then the value is not stored. Otherwise the value is stored and PropertyChanged
            // follows.
            set {
                // The new value lives only in memory until Save is called on the settings object,
                // so a run that ends without Save loses it.
                this["ListAllUnits"] = value;
            }
        }
        
        /// <summary>
        /// Defaults to two entries, Unit 1 and Unit 2, which are also in the ListAllUnits default.
        /// Nothing in this class keeps the three unit lists in step once a user edits one of them.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("<?xml version=\"1.0\" encoding=\"utf-16\"?>\r\n<ArrayOfString xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\">\r\n  <string>Unit 1</string>\r\n  <string>Unit 2</string>\r\n</ArrayOfString>")]
        public global::System.Collections.Specialized.StringCollection ListUpholeUnits {
            get {
                return ((global::System.Collections.Specialized.StringCollection)(this["ListUpholeUnits"]));
            }
            set {
                // Replacing the whole collection here, rather than editing the returned one in
                // place, is what raises the change events.
                this["ListUpholeUnits"] = value;
            }
        }
        
        /// <summary>
        /// Defaults to Unit 11 to Unit 14. Together with the uphole default this covers six of the
        /// seven ListAllUnits entries, leaving out only Unit 255.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("<?xml version=\"1.0\" encoding=\"utf-16\"?>\r\n<ArrayOfString xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\">\r\n  <string>Unit 11</string>\r\n  <string>Unit 12</string>\r\n  <string>Unit 13</string>\r\n  <string>Unit 14</string>\r\n</ArrayOfString>")]
        public global::System.Collections.Specialized.StringCollection ListDownholeUnits {
            get {
                return ((global::System.Collections.Specialized.StringCollection)(this["ListDownholeUnits"]));
            }
            set {
                this["ListDownholeUnits"] = value;
            }
        }
        
        /// <summary>
        /// Four rates held as text: 57600, 115200, 230400 and 460800. Each one doubles the one
        /// before: 57600 × 2 = 115200, 115200 × 2 = 230400, 230400 × 2 = 460800.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("<?xml version=\"1.0\" encoding=\"utf-16\"?>\r\n<ArrayOfString xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\">\r\n  <string>57600</string>\r\n  <string>115200</string>\r\n  <string>230400</string>\r\n  <string>460800</string>\r\n</ArrayOfString>")]
        public global::System.Collections.Specialized.StringCollection ListBaudRateUSB {
            get {
                // The entries are strings, so a caller must parse one before using it as a number;
                // for example "230400" parses to 230400.
                return ((global::System.Collections.Specialized.StringCollection)(this["ListBaudRateUSB"]));
            }
            set {
                this["ListBaudRateUSB"] = value;
            }
        }
        
        /// <summary>
        /// Five rates, from 9600 to 115200, each double the last. 57600 and 115200 also appear in
        /// the USB list, while 9600, 19200 and 38400 appear only here.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("<?xml version=\"1.0\" encoding=\"utf-16\"?>\r\n<ArrayOfString xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\">\r\n  <string>9600</string>\r\n  <string>19200</string>\r\n  <string>38400</string>\r\n  <string>57600</string>\r\n  <string>115200</string>\r\n</ArrayOfString>")]
        public global::System.Collections.Specialized.StringCollection ListBaudRateRS485 {
            get {
                return ((global::System.Collections.Specialized.StringCollection)(this["ListBaudRateRS485"]));
            }
            set {
                this["ListBaudRateRS485"] = value;
            }
        }
        
        /// <summary>
        /// Held as a string, not an int, so it can be matched directly against the entries of
        /// ListBaudRateUSB. Its default, 115200, is the second entry of that list's default. No
        /// check here keeps a stored value inside the list.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("115200")]
        public string BaudRateUSB {
            get {
                return ((string)(this["BaudRateUSB"]));
            }
            set {
                this["BaudRateUSB"] = value;
            }
        }
        
        /// <summary>
        /// The default 38400 is the third of the five default RS485 rates. Like BaudRateUSB, it is
        /// text and must be parsed before it can be used as a number.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("38400")]
        public string BaudRateRS485 {
            get {
                return ((string)(this["BaudRateRS485"]));
            }
            set {
                this["BaudRateRS485"] = value;
            }
        }
        
        /// <summary>
        /// The default COM1 is plain text. The setter stores any string and does not check that a
        /// port of that name exists.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("COM1")]
        public string ComPortName {
            get {
                return ((string)(this["ComPortName"]));
            }
            set {
                this["ComPortName"] = value;
            }
        }
        
        /// <summary>
        /// Declared as double. The default text is converted with the invariant culture, and a
        /// saved value is written back the same way, so the user config reads the same under
        /// locales that use a comma as the decimal mark.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("1400")]
        public double WindowWidth {
            get {
                // The unboxing cast succeeds because the settings hold a boxed double: the default
                // is converted to the declared type, and the setter only accepts a double.
                return ((double)(this["WindowWidth"]));
            }
            set {
                this["WindowWidth"] = value;
            }
        }
        
        /// <summary>
        /// With the width default of 1400, this default of 900 gives a 14:9 starting size until
        /// saved values replace both.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("900")]
        public double WindowHeight {
            get {
                return ((double)(this["WindowHeight"]));
            }
            set {
                this["WindowHeight"] = value;
            }
        }
        
        /// <summary>
        /// Together with WindowLeft, this defaults to the point 0,0. Nothing here checks that a
        /// saved position still lies on a screen that is present.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public double WindowTop {
            get {
                return ((double)(this["WindowTop"]));
            }
            set {
                this["WindowTop"] = value;
            }
        }
        
        /// <summary>
        /// Defaults to 0. A negative value is stored unchanged, because the property applies no
        /// range check.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public double WindowLeft {
            get {
                return ((double)(this["WindowLeft"]));
            }
            set {
                this["WindowLeft"] = value;
            }
        }
        
        /// <summary>
        /// Text default 50. The preview widths (50 and 90) are larger than the history widths (25
        /// and 50): twice as large for the trace and 1.8 times as large for the wiggle.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("50")]
        public string PreviewTraceWidth {
            get {
                return ((string)(this["PreviewTraceWidth"]));
            }
            set {
                this["PreviewTraceWidth"] = value;
            }
        }
        
        /// <summary>
        /// Default 90, held as text. A non-numeric entry is stored unchanged, so parsing and its
        /// failure have to be handled wherever the value is read.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("90")]
        public string PreviewWiggleWidth {
            get {
                return ((string)(this["PreviewWiggleWidth"]));
            }
            set {
                this["PreviewWiggleWidth"] = value;
            }
        }
        
        /// <summary>
        /// Holds a folder path as text. The setter stores any string without checking that the
        /// folder exists.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string HistoryFolder {
            get {
                return ((string)(this["HistoryFolder"]));
            }
            set {
                this["HistoryFolder"] = value;
            }
        }
        
        /// <summary>
        /// Default 25, half of the PreviewTraceWidth default of 50.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("25")]
        public string HistoryTraceWidth {
            get {
                return ((string)(this["HistoryTraceWidth"]));
            }
            set {
                this["HistoryTraceWidth"] = value;
            }
        }
        
        /// <summary>
        /// Default 50. This is the same text as the PreviewTraceWidth default, but the two are
        /// separate settings, so changing one leaves the other as it is.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("50")]
        public string HistoryWiggleWidth {
            get {
                return ((string)(this["HistoryWiggleWidth"]));
            }
            set {
                this["HistoryWiggleWidth"] = value;
            }
        }
        
        /// <summary>
        /// This is the only Index setting whose default is not 0; it starts at 2. The default text
        /// "2" is converted to an int by the Int32 converter on first read.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("2")]
        public int IndexSamplingRate {
            get {
                // The unboxing cast requires a boxed int. That holds because the setter takes only
                // an int and the default is converted to int.
                return ((int)(this["IndexSamplingRate"]));
            }
            set {
                this["IndexSamplingRate"] = value;
            }
        }
        
        /// <summary>
        /// This and the later Index settings default to 0 and have no bounds check, so a negative
        /// or very large value is stored and read back unchanged.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int IndexSignalTriggerUnit {
            get {
                return ((int)(this["IndexSignalTriggerUnit"]));
            }
            set {
                this["IndexSignalTriggerUnit"] = value;
            }
        }
        
        /// <summary>
        /// Kept separate from IndexSignalTriggerUnit, so storing or resetting one does not touch
        /// the other.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int IndexSignalTriggerChannel {
            get {
                return ((int)(this["IndexSignalTriggerChannel"]));
            }
            set {
                this["IndexSignalTriggerChannel"] = value;
            }
        }
        
        /// <summary>
        /// Default 0, int, stored per user like every setting in this class.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int IndexWatchUnit {
            get {
                return ((int)(this["IndexWatchUnit"]));
            }
            set {
                this["IndexWatchUnit"] = value;
            }
        }
        
        /// <summary>
        /// The reference sweep unit and channel are two independent ints, each defaulting to 0.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int IndexReferenceSweepUnit {
            get {
                return ((int)(this["IndexReferenceSweepUnit"]));
            }
            set {
                this["IndexReferenceSweepUnit"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int IndexReferenceSweepChannel {
            get {
                return ((int)(this["IndexReferenceSweepChannel"]));
            }
            set {
                this["IndexReferenceSweepChannel"] = value;
            }
        }
        
        /// <summary>
        /// Default 0. Like the other Index values, it is kept in memory and written only when Save
        /// runs.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int IndexDownloadUnit {
            get {
                return ((int)(this["IndexDownloadUnit"]));
            }
            set {
                this["IndexDownloadUnit"] = value;
            }
        }
        
        /// <summary>
        /// Default 0, with no range check.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int IndexCorrelationUnit {
            get {
                return ((int)(this["IndexCorrelationUnit"]));
            }
            set {
                this["IndexCorrelationUnit"] = value;
            }
        }
        
        /// <summary>
        /// Default 0, with no range check.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int IndexClampingUnit {
            get {
                return ((int)(this["IndexClampingUnit"]));
            }
            set {
                this["IndexClampingUnit"] = value;
            }
        }
        
        /// <summary>
        /// Default 0. The setter accepts any int.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int IndexSettings {
            get {
                return ((int)(this["IndexSettings"]));
            }
            set {
                this["IndexSettings"] = value;
            }
        }
        
        /// <summary>
        /// Default 0 for the trigger unit index, stored separately from IndexSignalTriggerUnit.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int IndexTriggerUnit {
            get {
                return ((int)(this["IndexTriggerUnit"]));
            }
            set {
                this["IndexTriggerUnit"] = value;
            }
        }
        
        /// <summary>
        /// Default 0 and stored per user, like IndexSettings but a separate setting.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int IndexPermanentSettings {
            get {
                return ((int)(this["IndexPermanentSettings"]));
            }
            set {
                this["IndexPermanentSettings"] = value;
            }
        }
        
        /// <summary>
        /// Default 0, with no range check.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int IndexCabletestUnit {
            get {
                return ((int)(this["IndexCabletestUnit"]));
            }
            set {
                this["IndexCabletestUnit"] = value;
            }
        }
        
        /// <summary>
        /// Default 0, with no range check.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int IndexLiveUnit {
            get {
                return ((int)(this["IndexLiveUnit"]));
            }
            set {
                this["IndexLiveUnit"] = value;
            }
        }
        
        /// <summary>
        /// Default 0. The setter accepts any int.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int IndexReadTolerance {
            get {
                return ((int)(this["IndexReadTolerance"]));
            }
            set {
                this["IndexReadTolerance"] = value;
            }
        }
        
        /// <summary>
        /// Default 0, the last of the Index settings.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int IndexHistoryTrace {
            get {
                return ((int)(this["IndexHistoryTrace"]));
            }
            set {
                this["IndexHistoryTrace"] = value;
            }
        }
        
        /// <summary>
        /// Prefix text is stored exactly as given, with no trimming or character check by the
        /// setter.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string SurveyPrefix {
            get {
                return ((string)(this["SurveyPrefix"]));
            }
            set {
                this["SurveyPrefix"] = value;
            }
        }
        
        /// <summary>
        /// Stored as given and independent of SurveyPrefix.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string CorrPrefix {
            get {
                return ((string)(this["CorrPrefix"]));
            }
            set {
                this["CorrPrefix"] = value;
            }
        }
        
        /// <summary>
        /// A counter held as the four-character text 0000 rather than an int, so the leading zeros
        /// survive a save and reload. Code that increments it must parse it and pad it back: "0009"
        /// parses to 9, adding one gives 10, and only explicit padding to four digits turns that
        /// into "0010".
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0000")]
        public string Seg2FileCounter {
            get {
                return ((string)(this["Seg2FileCounter"]));
            }
            set {
                this["Seg2FileCounter"] = value;
            }
        }
        
        /// <summary>
        /// Default 0, held as text, so it must be parsed before arithmetic.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public string TriggerDelay {
            get {
                return ((string)(this["TriggerDelay"]));
            }
            set {
                this["TriggerDelay"] = value;
            }
        }
        
        /// <summary>
        /// Default 1000, twice the SweepTime default of 500. No rule here keeps the sweep time
        /// below the recording time.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("1000")]
        public string RecordingTime {
            get {
                return ((string)(this["RecordingTime"]));
            }
            set {
                this["RecordingTime"] = value;
            }
        }
        
        /// <summary>
        /// Default 500, held as text like RecordingTime.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("500")]
        public string SweepTime {
            get {
                return ((string)(this["SweepTime"]));
            }
            set {
                this["SweepTime"] = value;
            }
        }
        
        /// <summary>
        /// SweepStart and SweepEnd are independent strings. Their setters enforce no order between
        /// start and end.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string SweepStart {
            get {
                return ((string)(this["SweepStart"]));
            }
            set {
                this["SweepStart"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string SweepEnd {
            get {
                return ((string)(this["SweepEnd"]));
            }
            set {
                this["SweepEnd"] = value;
            }
        }
        
        /// <summary>
        /// Held as text, even though the Index settings store other channel choices as ints.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string SweepChannel {
            get {
                return ((string)(this["SweepChannel"]));
            }
            set {
                this["SweepChannel"] = value;
            }
        }
        
        /// <summary>
        /// The attribute writes SEG2\\, which is the C# escape for a single backslash, so the
        /// stored default is SEG2\ with a trailing separator. Appending a file name by plain
        /// concatenation therefore gives SEG2\name.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("SEG2\\")]
        public string Seg2Folder1 {
            get {
                return ((string)(this["Seg2Folder1"]));
            }
            set {
                this["Seg2Folder1"] = value;
            }
        }
        
        /// <summary>
        /// The default Backup\ also ends in a backslash. Both folder defaults are relative paths,
        /// so a file API that receives them resolves them against the process's current directory.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Backup\\")]
        public string Seg2Folder2 {
            get {
                return ((string)(this["Seg2Folder2"]));
            }
            set {
                this["Seg2Folder2"] = value;
            }
        }
        
        /// <summary>
        /// This and the next five text settings (Company, Instrument, JobId, Observer, Notes)
        /// accept any string. No length or character limit is applied when they are stored.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string Seg2Client {
            get {
                return ((string)(this["Seg2Client"]));
            }
            set {
                this["Seg2Client"] = value;
            }
        }
        
        /// <summary>
        /// Free text with no default content, stored as given.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string Seg2Company {
            get {
                return ((string)(this["Seg2Company"]));
            }
            set {
                this["Seg2Company"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string Seg2Instrument {
            get {
                return ((string)(this["Seg2Instrument"]));
            }
            set {
                this["Seg2Instrument"] = value;
            }
        }
        
        /// <summary>
        /// Stored as text, so an identifier with leading zeros or letters keeps its exact form.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string Seg2JobId {
            get {
                return ((string)(this["Seg2JobId"]));
            }
            set {
                this["Seg2JobId"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string Seg2Observer {
            get {
                return ((string)(this["Seg2Observer"]));
            }
            set {
                this["Seg2Observer"] = value;
            }
        }
        
        /// <summary>
        /// The last of the six Seg2 text fields, stored unchanged like the others.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string Seg2Notes {
            get {
                return ((string)(this["Seg2Notes"]));
            }
            set {
                this["Seg2Notes"] = value;
            }
        }
        
        /// <summary>
        /// Kept separate from the UseComLogFile switch, so turning that switch off leaves the
        /// folder stored for later use.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string ComLogFolder {
            get {
                return ((string)(this["ComLogFolder"]));
            }
            set {
                this["ComLogFolder"] = value;
            }
        }
        
        /// <summary>
        /// Kept separate from the UseExelSheet switch, so clearing the switch keeps this value.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string ExcelRecordingSheet {
            get {
                return ((string)(this["ExcelRecordingSheet"]));
            }
            set {
                this["ExcelRecordingSheet"] = value;
            }
        }
        
        /// <summary>
        /// Double with default 0. Invariant conversion means a saved value such as 12.5 reads back
        /// as 12.5 under any locale.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public double Depth {
            get {
                return ((double)(this["Depth"]));
            }
            set {
                this["Depth"] = value;
            }
        }
        
        /// <summary>
        /// Default 1000. The setter accepts any double, including 0 and negative values.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("1000")]
        public double PulsesPerMeter {
            get {
                return ((double)(this["PulsesPerMeter"]));
            }
            set {
                this["PulsesPerMeter"] = value;
            }
        }
        
        /// <summary>
        /// The default text 0.5 is read with the invariant culture, so the period is the decimal
        /// mark whatever the machine's locale is.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0.5")]
        public double LengthReference {
            get {
                return ((double)(this["LengthReference"]));
            }
            set {
                this["LengthReference"] = value;
            }
        }
        
        /// <summary>
        /// MotorPressOnCurrent and MotorReleaseCurrent both default to 306 but are separate
        /// settings, so changing one leaves the other at its own value.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("306")]
        public double MotorPressOnCurrent {
            get {
                return ((double)(this["MotorPressOnCurrent"]));
            }
            set {
                this["MotorPressOnCurrent"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("306")]
        public double MotorReleaseCurrent {
            get {
                return ((double)(this["MotorReleaseCurrent"]));
            }
            set {
                this["MotorReleaseCurrent"] = value;
            }
        }
        
        /// <summary>
        /// A double with default 10. It is stored apart from the bool SignalTrigger further down.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("10")]
        public double SignalTriggerValue {
            get {
                return ((double)(this["SignalTriggerValue"]));
            }
            set {
                this["SignalTriggerValue"] = value;
            }
        }
        
        /// <summary>
        /// For bool settings, the default text False is converted by the Boolean converter, which
        /// ignores letter case, so false or FALSE would read the same.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool UseComLogFile {
            get {
                return ((bool)(this["UseComLogFile"]));
            }
            set {
                this["UseComLogFile"] = value;
            }
        }
        
        /// <summary>
        /// Default false. The name is spelled UseExelSheet, and the indexer key repeats that
        /// spelling, so both must change together.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool UseExelSheet {
            get {
                return ((bool)(this["UseExelSheet"]));
            }
            set {
                this["UseExelSheet"] = value;
            }
        }
        
        /// <summary>
        /// SoundOnError, SoundOnReady and SoundOnTrigger all default to off and are stored
        /// independently of one another.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool SoundOnError {
            get {
                return ((bool)(this["SoundOnError"]));
            }
            set {
                this["SoundOnError"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool SoundOnReady {
            get {
                return ((bool)(this["SoundOnReady"]));
            }
            set {
                this["SoundOnReady"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool SoundOnTrigger {
            get {
                return ((bool)(this["SoundOnTrigger"]));
            }
            set {
                this["SoundOnTrigger"] = value;
            }
        }
        
        /// <summary>
        /// Default false, independent of UsePackets and UseSweepPackets.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool UseChecksum {
            get {
                return ((bool)(this["UseChecksum"]));
            }
            set {
                this["UseChecksum"] = value;
            }
        }
        
        /// <summary>
        /// UsePackets and UseSweepPackets are separate flags, both off by default, so one can be on
        /// while the other is off.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool UsePackets {
            get {
                return ((bool)(this["UsePackets"]));
            }
            set {
                this["UsePackets"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool UseSweepPackets {
            get {
                return ((bool)(this["UseSweepPackets"]));
            }
            set {
                this["UseSweepPackets"] = value;
            }
        }
        
        /// <summary>
        /// Default false.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool RepeatSettings {
            get {
                return ((bool)(this["RepeatSettings"]));
            }
            set {
                this["RepeatSettings"] = value;
            }
        }
        
        /// <summary>
        /// One of only two bool settings that default to true; the other is ExternTrigger.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool PreventOverwrite {
            get {
                return ((bool)(this["PreventOverwrite"]));
            }
            set {
                this["PreventOverwrite"] = value;
            }
        }
        
        /// <summary>
        /// Default false.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool CorrSubfolder {
            get {
                return ((bool)(this["CorrSubfolder"]));
            }
            set {
                this["CorrSubfolder"] = value;
            }
        }
        
        /// <summary>
        /// Default false.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool ClearPreview {
            get {
                return ((bool)(this["ClearPreview"]));
            }
            set {
                this["ClearPreview"] = value;
            }
        }
        
        /// <summary>
        /// Default false.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool UsePilotUnitSweepUpload {
            get {
                return ((bool)(this["UsePilotUnitSweepUpload"]));
            }
            set {
                this["UsePilotUnitSweepUpload"] = value;
            }
        }
        
        /// <summary>
        /// Defaults to off while ExternTrigger defaults to on. The two are stored independently, so
        /// nothing here stops both from being true at the same time.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool SignalTrigger {
            get {
                return ((bool)(this["SignalTrigger"]));
            }
            set {
                this["SignalTrigger"] = value;
            }
        }
        
        /// <summary>
        /// Defaults to true, the only trigger switch that starts on.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool ExternTrigger {
            get {
                return ((bool)(this["ExternTrigger"]));
            }
            set {
                this["ExternTrigger"] = value;
            }
        }
    }
}
