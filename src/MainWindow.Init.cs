/*
 * Sets up the main window's shared state and moves settings between the persisted Settings object
 * and the controls. The constructor loads the XAML controls, fills them from MySettings through
 * InitFromMySettings, and then starts a 100 ms dispatcher timer. InitFontAndSerialPort loads the
 * glyph typeface that DisplayHistory needs, attaches the compass timer handler, and opens a serial
 * port if one is found. UpdateMySettings copies the control state back into MySettings and saves
 * it. DisplayHistory draws one chosen channel from several loaded files as side-by-side wiggle
 * columns in dgHistory.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using System.Windows.Media;
using System.IO.Ports;
using System.Globalization;
using System.IO;
using System.Text;
using Microsoft.Win32;
using Excel = Microsoft.Office.Interop.Excel;
using System.Reflection;
using Vibro22.Properties;
using System.Windows.Media.Effects;
using System.Windows.Input;
using System.Linq;

namespace Vibro22
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        //Global Variables:
        readonly public SerialPort serialPort1 = new SerialPort();  //erzeugt eine Nutzbare Instanz

        /// <summary>
        /// InitFromMySettings reads this object at start-up, and UpdateMySettings writes every
        /// value back into it before calling Save.
        /// </summary>
        private Settings MySettings = new Settings();

        private int iBaudRs485 { get; set; }
        public bool bLiveDisplay { get; set; }

        int StartExcelRow = 41;
        private bool bExcelSheetOpen = false;
        private string sExcelFileName = string.Empty;
        int iAnzahl = 0;

        /// <summary>
        /// Missing.Value is the usual placeholder passed for optional arguments in Office interop
        /// calls.
        /// </summary>
        object misVal = System.Reflection.Missing.Value;

        /// <summary>
        /// Each DrawingGroup gathers the drawings for one display. In this file only dgHistory is
        /// filled, by DisplayHistory, which wraps it in a new DrawingImage for imageHistory.
        /// </summary>
        DrawingGroup dgTraces = new DrawingGroup();
        DrawingGroup dgActualTrace = new DrawingGroup();
        DrawingGroup dgStackResult = new DrawingGroup();
        DrawingGroup dgCorr = new DrawingGroup();
        DrawingGroup dgHistory = new DrawingGroup();
        DrawingGroup dgLive = new DrawingGroup();
        DrawingGroup dgMotor = new DrawingGroup();
        GeometryGroup ggMotor = new GeometryGroup();


        LineGeometry lineGeo1 = new LineGeometry();
        /// <summary>
        /// Em size for every glyph run in DisplayHistory. It is also the vertical step between the
        /// stacked digits of a file number, and half of it is each digit's advance.
        /// </summary>
        double pointSize = 13;

        GeometryDrawing geoDraw1 = new GeometryDrawing();
        DrawingImage drawImg1 = new DrawingImage();
        Pen pen1 = new Pen();

        string sWindowTitle = "VSP-Vibro22 V.24.01  ";

        /// <summary>
        /// The start-up value of 1000 is replaced in InitFromMySettings by the stored value, or by
        /// 0 if that value's text does not parse.
        /// </summary>
        double dPulsesPerMeter = 1000;
        double dDepth = 0;
        double dStartDepth = 0;
        double dLengthReference = 0.5;    // = 50cm reference length

        /// <summary>
        /// Holds 1000 bytes. InitFontAndSerialPort sets every byte to zero.
        /// </summary>
        byte[] byteEmtyPackage = new Byte[1000];      // Paket fuer Serial-Steuerung mit Checksumme am Ende

        /// <summary>
        /// DispatcherTimer ticks run on the UI thread, so the tick handler may touch controls
        /// directly.
        /// </summary>
        readonly DispatcherTimer timer10Hz = new DispatcherTimer();
        /// <summary>
        /// InitFontAndSerialPort sets a 1 s interval and attaches TmrCompassTick. Nothing in this
        /// file starts the timer.
        /// </summary>
        readonly DispatcherTimer tmrCompass = new DispatcherTimer();

        readonly ASCIIEncoding encASCII = new ASCIIEncoding();

        /// <summary>
        /// These en-US formats always use '.' as the decimal separator, whatever the system
        /// culture. Depth and reference length are displayed with them.
        /// </summary>
        readonly NumberFormatInfo nfiUSA = new CultureInfo("en-US", false).NumberFormat;
        readonly CultureInfo cultUSA = new CultureInfo("en-US");
        readonly NumberStyles numStyle = NumberStyles.Number;


        bool bSerialPortInitalized = false;
        /// <summary>
        /// Marked volatile so that a read on any thread sees the latest write. It becomes true only
        /// after serialPort1.Open returns without throwing.
        /// </summary>
        volatile bool bSerialPortOpen = false;
        bool bTraceComplete = false;
        bool bStackComplete = false;
        bool bStacking = false;
        bool bCorrComplete = false;
        bool bCorrelating = false;

        bool bSweepUploadComplete = false;
        bool bSweepUploading = false;
        bool bWait4Trigger = false;
        bool bTracesDrawn = true;
        bool bNoiseDisplay = false;
        bool bEnabled { get; set; } = false;

        bool bReadEncoderPulses = false;
        bool bReadDepth = false;
        bool bPressing = false;
        bool bReleasing = false;
        bool bSupplyCurrent = false;

        bool bMotorStopped = false;
        bool bMotorRunning = false;

        //Global bool Variables cablecheck
        bool bFirstError = false;
        bool bRS485Test = false;
        bool bReceiving = false;
        bool bAbort = false;

        // Blink Bool
        bool BlinkOn = false;
        /// <summary>
        /// These counters are volatile for the same reason: they are read and written outside a
        /// single call chain.
        /// </summary>
        volatile int iTimeSlot = 0;
        volatile int iMotorSeconds = 0;
        volatile int iSettingsSaveCounter = 0;

        bool bStartInit = false;
        bool bCorrOrTrace = false;
        bool bTimeElapsed = false;

        //---------------------------------------------------------------
        //------------- Main Window--------------------------------------
        //---------------------------------------------------------------

        public MainWindow()
        {
            // Must come first, because InitFromMySettings writes to named controls that exist only
            // after the XAML is loaded.
            InitializeComponent();

            // Settings are restored before the 10 Hz timer is started.
            InitFromMySettings();

            // A 100 ms interval gives the 10 Hz rate the timer's name refers to.
            timer10Hz.Interval = TimeSpan.FromMilliseconds(100);
            timer10Hz.Tick += Timer10Hz_Tick;
            timer10Hz.Start();

            iTickTimer2 = 5;

            progressBar1.Maximum = 5;
        }

        //---------------------------------------------------------------
        //------------- InitFromMySettings ------------------------------
        //---------------------------------------------------------------
        private void InitFromMySettings()
        {
            // Set Tabitem
            iTabControlIndex = 0;
            // The stored tab index is not used at start-up; the first tab is always selected.
            tabControl1.SelectedIndex = iTabControlIndex;          // set to first Tab, Start-Up

            // The item lists are bound here, before the stored SelectedIndex values are applied
            // below, so each index points into a list that is already filled.
            comboWatchUnit.ItemsSource = MySettings.ListAllUnits;
            comboBoxUnitPermanentSettings.ItemsSource = MySettings.ListAllUnits;
            comboBoxCabletestUnit.ItemsSource = MySettings.ListDownholeUnits;
            comboSignalTriggerUnit.ItemsSource = MySettings.ListUpholeUnits;
            comboBoxReferenceSweepUnit.ItemsSource = MySettings.ListUpholeUnits;
            comboClamping.ItemsSource = MySettings.ListDownholeUnits;
            comboSettings.ItemsSource = MySettings.ListAllUnits;
            comboBoxDownloadUnit.ItemsSource = MySettings.ListAllUnits;
            comboBoxCorrelationUnit.ItemsSource = MySettings.ListAllUnits;
            comboTriggerUnit.ItemsSource = MySettings.ListUpholeUnits;
            comboBoxLiveUnit.ItemsSource = MySettings.ListAllUnits;

            comboBaudUSB.ItemsSource = MySettings.ListBaudRateUSB;
            comboBaudRS485.ItemsSource = MySettings.ListBaudRateRS485;


            // Restores the window position and size that UpdateMySettings saved.
            Window1.Width = MySettings.WindowWidth;
            Window1.Top = MySettings.WindowTop;
            Window1.Height = MySettings.WindowHeight;
            Window1.Left = MySettings.WindowLeft;

            // If the stored text is not an integer, the width falls back to 50. The value is
            // written back as text, so the setting and the text box both hold a valid integer, for
            // example "abc" becomes "50".
            bTemp = int.TryParse(MySettings.PreviewTraceWidth, out iPreviewTraceWidth);
            if (!bTemp)
            {
                iPreviewTraceWidth = 50;
            }
            MySettings.PreviewTraceWidth = iPreviewTraceWidth.ToString();
            textBoxPreviewTraceWidth.Text = MySettings.PreviewTraceWidth;

            // Uses the same pattern as the preview trace width, with a fallback of 90.
            bTemp = int.TryParse(MySettings.PreviewWiggleWidth, out iPreviewWiggleWidth);
            if (!bTemp)
            {
                iPreviewWiggleWidth = 90;
            }
            MySettings.PreviewWiggleWidth = iPreviewWiggleWidth.ToString();
            textBoxPreviewWiggleWidth.Text = MySettings.PreviewWiggleWidth;

            // Set Index of Combos
            comboSampleRate.SelectedIndex = MySettings.IndexSamplingRate;
            comboSignalTriggerUnit.SelectedIndex = MySettings.IndexSignalTriggerUnit;
            comboBoxSignalTriggerChannel.SelectedIndex = MySettings.IndexSignalTriggerChannel;
            comboWatchUnit.SelectedIndex = MySettings.IndexWatchUnit;
            comboBoxReferenceSweepUnit.SelectedIndex = MySettings.IndexReferenceSweepUnit;
            comboBoxReferenceSweepChannel.SelectedIndex = MySettings.IndexReferenceSweepChannel;
            comboBoxDownloadUnit.SelectedIndex = MySettings.IndexDownloadUnit;
            comboBoxCorrelationUnit.SelectedIndex = MySettings.IndexCorrelationUnit;
            comboClamping.SelectedIndex = MySettings.IndexClampingUnit;
            comboSettings.SelectedIndex = MySettings.IndexSettings;
            comboTriggerUnit.SelectedIndex = MySettings.IndexTriggerUnit;
            comboBoxUnitPermanentSettings.SelectedIndex = MySettings.IndexPermanentSettings;
            comboBoxCabletestUnit.SelectedIndex = MySettings.IndexCabletestUnit;
            comboBoxLiveUnit.SelectedIndex = MySettings.IndexLiveUnit;
            comboBoxReadTolerance.SelectedIndex = MySettings.IndexReadTolerance;

            // Paths
            textBoxPrefix.Text = MySettings.SurveyPrefix;
            textBoxFileCounter.Text = MySettings.Seg2FileCounter;
            textBoxTriggerDelay.Text = MySettings.TriggerDelay;
            textBoxRecordingTime.Text = MySettings.RecordingTime;
            textBoxSweepTime.Text = MySettings.SweepTime;

            // The SEG-2 folders are copied into fields. UpdateMySettings saves them from these
            // fields, not from textBoxSEG2Folder or textBoxBackupFolder.
            Seg2Directory1 = MySettings.Seg2Folder1;
            Seg2Directory2 = MySettings.Seg2Folder2;

            // SEG-2 File settings
            textBoxCLIENT.Text = MySettings.Seg2Client;
            textBoxCOMPANY.Text = MySettings.Seg2Company;
            textBoxINSTRUMENT.Text = MySettings.Seg2Instrument;
            textBoxJobID.Text = MySettings.Seg2JobId;
            textBoxObserver.Text = MySettings.Seg2Observer;
            textBoxNOTE.Text = MySettings.Seg2Notes;
            textBoxHistoryPath.Text = MySettings.HistoryFolder;
            textBoxHistoryWiggleDistance.Text = MySettings.HistoryTraceWidth;
            textBoxHistoryWiggleWidth.Text = MySettings.HistoryWiggleWidth;
            textBoxSEG2Folder.Text = MySettings.Seg2Folder1;
            textBoxBackupFolder.Text = MySettings.Seg2Folder2;
            textBoxPrefix.Text = MySettings.SurveyPrefix;
            textCorrPrefix.Text = MySettings.CorrPrefix;
            // Sweep 
            textBoxSweepStart.Text = MySettings.SweepStart;
            textBoxSweepEnd.Text = MySettings.SweepEnd;
            textBoxTraceNumberOfSweep.Text = MySettings.SweepChannel;
            textBoxComLogPath.Text = MySettings.ComLogFolder;

            // The stored number goes through the text box and is parsed back with the current
            // culture. On failure both the text and dPulsesPerMeter become 0; for example, a
            // stored 1000 gives "1000" and then 1000.
            textBoxPulsesPerMeter.Text = MySettings.PulsesPerMeter.ToString();
            if (!Double.TryParse(textBoxPulsesPerMeter.Text, out dPulsesPerMeter))
            {
                textBoxPulsesPerMeter.Text = "0.0"; dPulsesPerMeter = 0;
            }
            // Shown with two decimals in en-US format, for example 12.3456 becomes "12.35".
            textBoxDepthCounter.Text = MySettings.Depth.ToString("0.00", nfiUSA);
            // Replaces the 0.5 start-up value with the stored reference length.
            dLengthReference = MySettings.LengthReference;
            textBoxLengthReference.Text = dLengthReference.ToString(nfiUSA);

            checkComLog.IsChecked = MySettings.UseComLogFile;
            checkExcelRecordingSheet.IsChecked = MySettings.UseExelSheet;
            checkBoxSoundError.IsChecked = MySettings.SoundOnError;
            checkBoxSoundReady.IsChecked = MySettings.SoundOnReady;
            checkBoxSoundTrigger.IsChecked = MySettings.SoundOnTrigger;
            checkUseChecksum.IsChecked = MySettings.UseChecksum;
            checkReadBytePackages.IsChecked = MySettings.UsePackets;
            checkUploadSweepPackets.IsChecked = MySettings.UseSweepPackets;
            checkBoxRepeatSettings.IsChecked = MySettings.RepeatSettings;
            checkOverwrite.IsChecked = MySettings.PreventOverwrite;
            checkCorrelationSubfolder.IsChecked = MySettings.CorrSubfolder;
            checkBoxClearPreview.IsChecked = MySettings.ClearPreview;

            RadioCC1.IsChecked = MySettings.UsePilotUnitSweepUpload;
            radioSignalTrigger.IsChecked = MySettings.SignalTrigger;
            radioExternTrigger.IsChecked = MySettings.ExternTrigger;

            // Get fix variables
            iShotNumber = 0;
            iNumberOfCheckedSeg2Traces = 0;
            iNumberOfTraces = 0;
            iNumberOfTraces2Draw = 0;

            // The three recording values are parsed from the controls just filled. A failed parse
            // gives 0 ms pretrigger, 1000 for recording time or 1000 for sample rate, and the
            // control is reset to match.
            if (!Double.TryParse(textBoxTriggerDelay.Text, out dPretrigger))
            {
                dPretrigger = 0;
                textBoxTriggerDelay.Text = "0";
            }
            if (!Double.TryParse(textBoxRecordingTime.Text, out dRecordTime))
            {
                dRecordTime = 1000;
                textBoxRecordingTime.Text = "1000";
            }
            // comboSampleRate.Text comes from the SelectedIndex applied above, so a missing or
            // invalid index leads to the 1000 fallback.
            if (!Double.TryParse(comboSampleRate.Text, out dSampleRate))
            {
                dSampleRate = 1000;
                comboSampleRate.Text = "1000";
            }

            // Called only after dPretrigger, dRecordTime and dSampleRate all hold parsed or
            // fallback values.
            UpdateRecordingParameter();

            // Init Variables
            iAllUnits = MySettings.ListAllUnits.Count;
            // The three status labels start empty.
            labelprogBar1.Content = string.Empty;       // [%] von Aufzeichnung
            labelprogBar2.Content = string.Empty;       // Sweep wird gesendet
            labelRecordInfo.Content = string.Empty;       // DDD Aufzeichnung

            sliderReleaseCurrent.Value = MySettings.MotorReleaseCurrent;
            sliderPressOnCurrent.Value = MySettings.MotorPressOnCurrent;
            sliderSignalTriggerValue.Value = MySettings.SignalTriggerValue;
        }


        //---------------------------------------------------------------
        //------------- InitFontAndSerialPort ---------------------------
        //---------------------------------------------------------------
        private void InitFontAndSerialPort()
        {
            // Compass Init
            tmrCompass.Interval = TimeSpan.FromSeconds(1);
            // Only the handler and the interval are set here; the label updates begin once the
            // timer is started.
            tmrCompass.Tick += TmrCompassTick;

            // empty package with all Bytes to "Zero"
            for (int i = 0; i < 1000; i++)
            {
                // Every byte of the 1000-byte package is set to zero.
                byteEmtyPackage[i] = 0;
            }

            //Font
            try
            {
                // gtf must be set before any history or trace legend is drawn, whether or not a
                // serial port is found.
                gtf = new GlyphTypeface(new Uri(Environment.GetFolderPath(Environment.SpecialFolder.Fonts) + "\\consola.ttf"));
            }
            catch (Exception ex)
            {
                // The error is reported and the sound played before the Courier fallback runs, so
                // the report appears even if the fallback also throws.
                ComLogError(ex.Message + " Please copy consolas.ttf in this directory");
                System.Media.SystemSounds.Asterisk.Play();
                // This fallback has no catch of its own, so if Courier is missing too the
                // exception leaves InitFontAndSerialPort.
                gtf = new GlyphTypeface(new Uri(Environment.GetFolderPath(Environment.SpecialFolder.Fonts) + "\\cour.ttf"));  // Courier
            }

            // With no port found, neither InitSerialPort nor Open is attempted, and the window
            // carries on with the port closed.
            bool bPortExists = FindSerialPorts();

            if (bPortExists)
            {
                // The result is stored, but the Open attempt below happens whatever it returns.
                bSerialPortInitalized = InitSerialPort();

                try
                {
                    // If the port is already open, none of the steps inside run: the flag, the
                    // check box and CheckChannels are left as they are.
                    if (!serialPort1.IsOpen)
                    {
                        serialPort1.Open();
                        // These steps run only after Open succeeds, so an exception leaves
                        // bSerialPortOpen false and the check box unchanged.
                        bSerialPortOpen = true;
                        checkUSBOpen.IsChecked = true;
                        CheckChannels();        // check reading is possible on serial port
                    }

                }
                catch (Exception ex)
                {
                    // The exception is caught here and not rethrown, so start-up continues with
                    // the port closed.
                    ComLogError(ex.Message + "Error opening default serial port");
                    System.Media.SystemSounds.Asterisk.Play();

                }
            }
            else
            {
                ComLogError("no serial ports detected");
                System.Media.SystemSounds.Asterisk.Play();
            }
        }

        /// <summary>
        /// Mirrors InitFromMySettings: it copies control and field state into MySettings, and the
        /// final Save persists everything assigned before it.
        /// </summary>
        private void UpdateMySettings()
        {
            // Text Boxes
            MySettings.HistoryFolder = textBoxHistoryPath.Text;
            MySettings.ComLogFolder = textBoxComLogPath.Text;
            MySettings.PreviewTraceWidth = textBoxPreviewTraceWidth.Text;
            MySettings.HistoryFolder = textBoxHistoryPath.Text;
            MySettings.PreviewWiggleWidth = textBoxPreviewWiggleWidth.Text;
            MySettings.HistoryTraceWidth = textBoxHistoryWiggleDistance.Text;
            MySettings.HistoryWiggleWidth = textBoxHistoryWiggleWidth.Text;

            // Hardware Settings
            MySettings.ComPortName = serialPort1.PortName;

            // These numbers are taken from the fields, not from the text boxes, so the saved
            // values are the last ones parsed into those fields.
            MySettings.Depth = dDepth;
            MySettings.LengthReference = dLengthReference;
            MySettings.PulsesPerMeter = dPulsesPerMeter;

            // Indexes
            MySettings.IndexHistoryTrace = comboBoxTraceNumberInHistoryFiles.SelectedIndex;
            MySettings.IndexWatchUnit = comboWatchUnit.SelectedIndex;
            MySettings.IndexSignalTriggerUnit = comboSignalTriggerUnit.SelectedIndex;
            MySettings.IndexSignalTriggerChannel = comboBoxSignalTriggerChannel.SelectedIndex;
            MySettings.IndexReferenceSweepUnit = comboBoxReferenceSweepUnit.SelectedIndex;
            MySettings.IndexSamplingRate = comboSampleRate.SelectedIndex;
            MySettings.IndexTriggerUnit = comboTriggerUnit.SelectedIndex;
            MySettings.IndexCabletestUnit = comboBoxCabletestUnit.SelectedIndex;
            MySettings.IndexLiveUnit = comboBoxLiveUnit.SelectedIndex;

            MySettings.IndexReadTolerance = comboBoxReadTolerance.SelectedIndex;

            // window geometry
            MySettings.WindowHeight = Window1.Height;
            MySettings.WindowLeft = Window1.Left;
            MySettings.WindowWidth = Window1.Width;
            MySettings.WindowTop = Window1.Top;

            // The text fields are stored as raw strings. InitFromMySettings parses the recording
            // values again and falls back when they are invalid.
            MySettings.Seg2FileCounter = textBoxFileCounter.Text;
            MySettings.SurveyPrefix = textBoxPrefix.Text;
            MySettings.CorrPrefix = textCorrPrefix.Text;
            MySettings.TriggerDelay = textBoxTriggerDelay.Text;
            MySettings.RecordingTime = textBoxRecordingTime.Text;
            MySettings.SweepTime = textBoxSweepTime.Text;
            MySettings.SweepChannel = textBoxTraceNumberOfSweep.Text;
            MySettings.SweepStart = textBoxSweepStart.Text;
            MySettings.SweepEnd = textBoxSweepEnd.Text;

            MySettings.MotorPressOnCurrent = sliderPressOnCurrent.Value;
            MySettings.MotorReleaseCurrent = sliderReleaseCurrent.Value;
            MySettings.SignalTriggerValue = sliderSignalTriggerValue.Value;

            MySettings.IndexReferenceSweepChannel = comboBoxReferenceSweepChannel.SelectedIndex;
            MySettings.Seg2Folder1 = Seg2Directory1;
            MySettings.Seg2Folder2 = Seg2Directory2;

            // SEG-2 File settings
            MySettings.Seg2Client = textBoxCLIENT.Text;
            MySettings.Seg2Company = textBoxCOMPANY.Text;
            MySettings.Seg2Instrument = textBoxINSTRUMENT.Text;
            MySettings.Seg2JobId = textBoxJobID.Text;
            MySettings.Seg2Observer = textBoxObserver.Text;
            MySettings.Seg2Notes = textBoxNOTE.Text;

            // checkboxes
            MySettings.SoundOnError = checkBoxSoundError.IsChecked.Value;
            MySettings.SoundOnReady = checkBoxSoundReady.IsChecked.Value;
            MySettings.SoundOnTrigger = checkBoxSoundTrigger.IsChecked.Value;
            MySettings.UseChecksum = checkUseChecksum.IsChecked.Value;
            MySettings.ExternTrigger = radioExternTrigger.IsChecked.Value;
            MySettings.SignalTrigger = radioSignalTrigger.IsChecked.Value;

            MySettings.CorrSubfolder = checkCorrelationSubfolder.IsChecked.Value;
            MySettings.RepeatSettings = checkBoxRepeatSettings.IsChecked.Value;
            MySettings.UsePilotUnitSweepUpload = RadioCC1.IsChecked.Value;

            MySettings.ClearPreview = checkBoxClearPreview.IsChecked.Value;
            // Must stay last; any assignment placed after it would not be saved until the next
            // call.
            MySettings.Save();
        }

        //---------------------------------------------------------------
        //------------- Compass calibration timer -----------------------
        //---------------------------------------------------------------
        private void TmrCompassTick(object sender, EventArgs e)
        {
            // Only the Minutes and Seconds components are shown, so the display wraps after an
            // hour: 1 h 5 min 7 s appears as "05:07".
            ts1 = DateTime.Now - dtCompassCalibrationStartTime;
            labelCalibrationTime.Content = ts1.Minutes.ToString("00") + ":" + ts1.Seconds.ToString("00");
        }

        //---------------------------------------------------------------
        //------------- Display History ---------------------------------
        //---------------------------------------------------------------
        private void DisplayHistory(float[,,] allTraces)
        {
            // DoEvents processes pending window messages, so the wait cursor appears before the
            // drawing loop blocks the UI thread.
            this.Cursor = Cursors.Wait;
            System.Windows.Forms.Application.DoEvents();
            // The flag is false while drawing and set true only at the end, so an exception
            // partway through leaves it false.
            bTracesDrawn = false;

            // Must hold an integer, since int.Parse throws otherwise. It sets how many files are
            // drawn and must not exceed the first dimension of allTraces or the count of
            // SelectedFileList.
            int iNumberChecked = int.Parse(textBoxHistoryNumberChecked.Text);

            int iWiggleWidth;
            // A width or distance that does not parse is replaced by its default, and the text box
            // is updated to match.
            if (!int.TryParse(textBoxHistoryWiggleWidth.Text, out iWiggleWidth))
            {
                textBoxHistoryWiggleWidth.Text = "50";
                iWiggleWidth = 50;
            }

            int iWiggleDistance;
            if (!int.TryParse(textBoxHistoryWiggleDistance.Text, out iWiggleDistance))
            {
                textBoxHistoryWiggleDistance.Text = "25";
                iWiggleDistance = 25;
            }

            // One pixel is used per sample vertically. The first column sits at twice the distance
            // plus 5, for example 25 gives x = 55, then 80, 105 and so on.
            int iXPos = iWiggleDistance + iWiggleDistance + 5;
            int iSamples = iNumberOfSamplesInHistoryFiles;

            // Truncating caps the column height at 1000 pixels below the top offset.
            if (checkBoxTrunkateHistory.IsChecked == true && iSamples > 1000) iSamples = 1000;
            // With overwrite checked, earlier columns stay in dgHistory and the new ones are drawn on
            // top at the same x positions.
            if (checkBoxOverwiteHistory.IsChecked == false) dgHistory.Children.Clear();

            int iTrace;
            // The trace number in the combo is 1-based; subtracting 1 gives the array index. A
            // non-numeric entry falls back to trace 1, which is index 0.
            if (!int.TryParse(comboBoxTraceNumberInHistoryFiles.Text, out iTrace))
            {
                iTrace = 1;
            }

            // The vertical file number uses four digits at y = 13, 26, 39 and 52 with pointSize
            // 13, so all of them fit above the top offset of 60.
            const int iTopOffset = 60;

            for (int iFile = 0; iFile < iNumberChecked; iFile++)
            {
                // normalize trace to its maximum amplitude
                double[] dNormalized = new double[iSamples];
                double dMax = 0;
                for (int s = 0; s < iSamples; s++)
                {
                    // Each file's chosen trace is scaled by its own peak, so every wiggle spans
                    // the same width whatever its absolute amplitude. A trace that is all zeros
                    // is divided by 1 and stays a flat line.
                    double dAbs = Math.Abs(allTraces[iFile, iTrace - 1, s]);
                    if (dAbs > dMax) dMax = dAbs;
                }
                if (dMax == 0) dMax = 1;
                for (int s = 0; s < iSamples; s++)
                {
                    dNormalized[s] = allTraces[iFile, iTrace - 1, s] / dMax;
                }

                // file number taken from the file name
                string sFileName = SelectedFileList[iFile];
                // Takes the four characters that end four places before the end of the name, for
                // example "ABCD0012.sg2" gives "0012".
                string sFileNumber = sFileName.Substring(sFileName.Length - 8, 4);

                // time scale
                int iMajorTick;
                int iMinorTick;
                string sTimeLabel;
                // Since one sample is one pixel, a major tick every iMajorTick samples equals the
                // label time. For example, 1000 Hz with 100 samples is 100 ms, and 48000 Hz with
                // 96 samples is 2 ms, with minor ticks every 24 samples, which is 0.5 ms. Other
                // rates still get 100-sample ticks but are labelled "error".
                switch (iSampleRateInHistoryFiles)
                {
                    case 250:
                        iMajorTick = 125; iMinorTick = iMajorTick / 5; sTimeLabel = "500 ms";
                        break;
                    case 500:
                        iMajorTick = 125; iMinorTick = iMajorTick / 5; sTimeLabel = "250 ms";
                        break;
                    case 1000:
                        iMajorTick = 100; iMinorTick = iMajorTick / 5; sTimeLabel = "100 ms";
                        break;
                    case 2000:
                        iMajorTick = 100; iMinorTick = iMajorTick / 5; sTimeLabel = "50 ms";
                        break;
                    case 4000:
                        iMajorTick = 100; iMinorTick = iMajorTick / 5; sTimeLabel = "25 ms";
                        break;
                    case 8000:
                        iMajorTick = 80; iMinorTick = iMajorTick / 5; sTimeLabel = "10 ms";
                        break;
                    case 16000:
                        iMajorTick = 80; iMinorTick = iMajorTick / 5; sTimeLabel = "5 ms";
                        break;
                    case 48000:
                        iMajorTick = 96; iMinorTick = iMajorTick / 4; sTimeLabel = "2 ms";
                        break;
                    default:
                        iMajorTick = 100; iMinorTick = iMajorTick / 5; sTimeLabel = "error";
                        break;
                }

                // file number written vertically above the trace
                double[] dCharAdvance = new double[] { pointSize / 2 };
                double dCharY = pointSize;
                foreach (char c in sFileNumber)
                {
                    ushort[] glyph = new ushort[] { gtf.CharacterToGlyphMap[c] };
                    GlyphRun runChar = new GlyphRun(gtf, 0, false, pointSize, glyph, new Point(iXPos - 3, dCharY), dCharAdvance, null, null, null, null, null, null);
                    dgHistory.Children.Add(new GlyphRunDrawing(Brushes.Black, runChar));
                    dCharY += pointSize;
                }

                // zero line and minor ticks
                GeometryGroup ggMinor = new GeometryGroup();
                // The zero line runs from y = 60 to 60 plus iSamples. Each tick is iWiggleDistance
                // wide and centred on it, using integer halves, so 25 gives 12 on each side.
                ggMinor.Children.Add(new LineGeometry(new Point(iXPos, iTopOffset), new Point(iXPos, iSamples + iTopOffset)));
                for (int iY = iTopOffset; iY < iSamples + iTopOffset; iY += iMinorTick)
                {
                    ggMinor.Children.Add(new LineGeometry(new Point(iXPos - iWiggleDistance / 2, iY), new Point(iXPos + iWiggleDistance / 2, iY)));
                }
                dgHistory.Children.Add(new GeometryDrawing(Brushes.Blue, new Pen(Brushes.DimGray, 0.4), ggMinor));

                // major ticks
                GeometryGroup ggMajor = new GeometryGroup();
                for (int iY = iTopOffset; iY < iSamples + iTopOffset; iY += iMajorTick)
                {
                    ggMajor.Children.Add(new LineGeometry(new Point(iXPos - iWiggleDistance / 2, iY), new Point(iXPos + iWiggleDistance / 2, iY)));
                }
                dgHistory.Children.Add(new GeometryDrawing(Brushes.Blue, new Pen(Brushes.Black, 0.4), ggMajor));

                // time label only beside the first trace
                if (iXPos < 60)
                {
                    ushort[] glyphs = new ushort[sTimeLabel.Length];
                    double[] advances = new double[sTimeLabel.Length];
                    for (int k = 0; k < sTimeLabel.Length; k++)
                    {
                        ushort glyphIndex = gtf.CharacterToGlyphMap[sTimeLabel[k]];
                        glyphs[k] = glyphIndex;
                        // AdvanceWidths are in em units, so multiplying by the point size gives
                        // the spacing in pixels.
                        advances[k] = gtf.AdvanceWidths[glyphIndex] * pointSize;
                    }
                    // Placed at x = 3, level with the first major tick below the top, so the label
                    // names the span from the top to that tick.
                    GlyphRun runLabel = new GlyphRun(gtf, 0, false, pointSize, glyphs, new Point(3, iMajorTick + iTopOffset), advances, null, null, null, null, null, null);
                    dgHistory.Children.Add(new GlyphRunDrawing(Brushes.Black, runLabel));
                }

                // wiggle trace, positive part filled by horizontal lines
                GeometryGroup ggWiggle = new GeometryGroup();
                // The integer division happens before the conversion to double, so a width of 51
                // gives 25. Normalized samples of plus or minus 1 then reach 25 pixels on either
                // side of the zero line.
                double dHalfWidth = iWiggleWidth / 2;
                // Starting at the top of the zero line makes the first segment run from the axis
                // to the first sample.
                Point pLast = new Point(iXPos, iTopOffset);
                for (int s = 0; s < iSamples - 1; s++)
                {
                    double dValue = dNormalized[s];
                    Point pNext = new Point(dValue * dHalfWidth + iXPos, s + iTopOffset);
                    ggWiggle.Children.Add(new LineGeometry(pLast, pNext));
                    // Each positive sample also gets a horizontal line back to the zero line,
                    // which shades the right-hand lobes; negative lobes are only outlined.
                    if (dValue > 0)
                    {
                        ggWiggle.Children.Add(new LineGeometry(pNext, new Point(iXPos, s + iTopOffset)));
                    }
                    pLast = pNext;
                }

                Brush brushWiggle = null;
                // The colour follows the trace number, not the file: trace 1 is red, 2 green, 3
                // purple, 4 chocolate, and trace 5 is red again.
                switch ((iTrace - 1) % 4)
                {
                    case 0: brushWiggle = Brushes.Red; break;
                    case 1: brushWiggle = Brushes.Green; break;
                    case 2: brushWiggle = Brushes.Purple; break;
                    case 3: brushWiggle = Brushes.Chocolate; break;
                }
                if (brushWiggle != null)
                {
                    dgHistory.Children.Add(new GeometryDrawing(Brushes.Blue, new Pen(brushWiggle, 0.6), ggWiggle));
                }

                // Each file's column is shifted right by the wiggle distance; the wiggle width
                // only sets the amplitude.
                iXPos += iWiggleDistance;
            }

            // A new DrawingImage wraps the same dgHistory group each time, so the image shows
            // every child drawn so far, including any kept by overwrite mode.
            imageHistory.Source = new DrawingImage(dgHistory);
            bTracesDrawn = true;
        }
    }
}
