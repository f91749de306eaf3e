/*
 * Builds the whole main window in code. InitializeComponent creates a DockPanel root, fills the
 * internal fields below with new controls, and attaches event handlers from the rest of the
 * partial class. Add, NewButton and AddTab keep that construction to one expression per control.
 * The status strip is docked before the peak-watch strip, so it sits at the very bottom. The
 * TabControl is added last, so the DockPanel's default last-child fill gives it the remaining
 * space. Every field here stays null until InitializeComponent has run.
 */
using System;
using System.Collections.Generic;
using System.Windows.Threading;
using System.Windows.Media;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Interop;

namespace Vibro22
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window, IDisposable
    {
        /// <summary>
        /// Set to this in InitializeComponent, so it is the window itself under a second name; the
        /// window's own KeyUp, Closed and SizeChanged handlers are attached through it.
        /// </summary>
        internal MainWindow Window1;

        internal DockPanel dockLinks, dockUnten;

        /// <summary>
        /// Several of these labels have no handler code. Their Content is bound to a combo box's
        /// Text, a text box's Text or a slider's Value, so they echo that control's current state.
        /// For example, labelDepthLeft shows textBoxDepthCounter's text.
        /// </summary>
        internal Label labelprogBar1, labelprogBar2, labelStatusBar, labelRecordInfo, labelConnectionUSBComPort,
            labelConnectionUSBBaudrate, labelConnectionRS485Baudrate, labelSumChannels, labelAngleLeft, labelCompassLeft,
            labelDepthLeft, lableSamplingRate, lableRecordingTime, labelStackLoop, labelRecordingStatus,
            LabelPeakX, LabelPeakY, LabelPeakZ, LabelPeakH, labelBaud2, labelSamplesPerSecond, labelPreTriggerSamples,
            labelOffsetSamples, labelRecordSamples, labelSweepSamples, labelListeningSamples, labelSweepLagMs,
            labelComLogFile, labelExcelRecordingSheet, labelCorrPrefix, labelCorrFilename, labelNOT, labelCablehead,
            labelSupplyCurrent, labelPressOnCurrent, labelReleaseCurrent, labelMotorCurrent, labelSliderReleaseAngle,
            labelNewtonSet, labelNewtonActuell, labelSliderPressOnAngle, labelGetAngle, labelRunningTime, labelReason,
            labelStackSource, labelNumSamplesCC, labelCorrLag, labelCorrUnit1, labelCorrUnit2, labelCorrAmplitude1,
            labelCorrAmplitude2, labelCalibrationTime, labelHeading90, labelEncoderPulses, labelNumberFilesInFolder;

        /// <summary>
        /// ProgressBarSupplyCurrent and progressBarMotorCurrent get Maximum 1000, matching the
        /// 0–1000 range of the current sliders. The others keep the default 0–100 range.
        /// </summary>
        internal ProgressBar progressBar1, progressBar2, ProgressBarX, ProgressBarY, ProgressBarZ, ProgressBarH,
            progressBarCableTest, ProgressBarCablehead, ProgressBarSupplyCurrent, progressBarMotorCurrent;

        /// <summary>
        /// checkBoxWatchArmAngleLive starts checked and checkBoxAutoUpdateHistory starts disabled;
        /// the rest start unchecked and enabled.
        /// </summary>
        internal CheckBox checkUSBOpen, checkReadDepthCounterLoop, checkLoop, checkAutoPreview, checkStackAuto,
            checkCorrAuto, checkSEG2, checkBoxOffset, checkBoxRepeatSettings, checkReadBytePackages, checkUseChecksum,
            checkOverwrite, checkBoxSoundTrigger, checkBoxSoundReady, checkBoxSoundError, checkComLog,
            checkExcelRecordingSheet, checkBackup, checkCorrelationSubfolder, checkBoxWatchArmAngleLive,
            checkBoxTrunkate, checkBoxClearPreview, checkViewAllOnOff, checkStackClear, checkSendSweepEach,
            checkUploadSweepPackets, checkRemoteStart, checkTriggerSweepLoop, checkBoxGetHeadingContinuous,
            checkUpDownCounter, checkBoxHydrophonTest, checkBoxSendCommandContinuous, checkBoxTrunkateHistory,
            checkBoxOverwiteHistory, checkBoxZoomHistory, checkBoxAutoUpdateHistory;

        internal RadioButton radioExternTrigger, radioSignalTrigger, radioP10, radioP100, radioP1, radioP01,
            RadioCC1, RadioCC2;

        /// <summary>
        /// Some buttons share handlers with unnamed twins. For example, buttonPreview and
        /// buttonPreview2 both call ButtonPreview_Click, and an unfielded Stack button also calls
        /// ButtonDoStack_Click. A change to one handler therefore affects several places. The
        /// history Get files, Update and Show buttons start disabled.
        /// </summary>
        internal Button buttonTrigger, buttonStart, buttonPreview, buttonDoStack, buttonStopLoop, buttonStoreSeg2,
            buttonPorts, buttonCheckUnits, buttonconnect2Unit1, buttonEnable, buttonDefault, buttonComLogFolder,
            buttonNewComLog, buttonOpenExcelRecordingSheet, buttonExcelRowIncrement, buttonExcelRowDecrement,
            buttonExcelWrite, buttonSEG2Folder2, buttonSEG2Folder1, buttonFileCounterIncrement,
            buttonFileCounterDecrement, buttonStop, buttonPressOn, buttonRelease, buttonRelaxArmAngle,
            buttonGetArmAngle, buttonClearTraces, buttonPreview2, buttonStackCounterIncrement,
            buttonStackCounterDecrement, buttonClearStack, buttonStack1, buttonStack2, buttonStack3, buttonStack4,
            buttonStack5, buttonStack6, buttonStack7, buttonStack8, buttonStack9, buttonStack10, buttonStack11,
            buttonStack12, buttonStack13, buttonStack14, buttonStack15, buttonStack16, buttonViewLastTrace,
            buttonStackResult, buttonUploadSweep, buttonCorrelate, buttonCorrView, buttonSignalTrigger,
            buttonEnterCalibration, buttonExitCalibration, buttonHeading, buttonResetEncoderPulses,
            buttonResetDepthCounter, buttonCalculatePulsesPerMeter, buttonSetDepth, buttonSetPulsesPerMeter,
            buttonSetCommand, buttonAddUnitNumber, buttonDeleteUnitNumber, buttonResizeWindow, buttonSetValue,
            buttonSafeFlash, buttonStoreHistoryImage, buttonHistoryFolder, buttonGetHistoryFiles,
            buttonUpdateHistory, buttonShowHistory;

        /// <summary>
        /// A RepeatButton raises Click over and over while held, so each depth step handler can run
        /// many times during one press.
        /// </summary>
        internal RepeatButton buttonDepthMeterIncrement, buttonDepthCentimeterIncrement, buttonDepthMeterDecrement,
            buttonDepthCentimeterDecrement;

        /// <summary>
        /// Selections are acted on in DropDownClosed handlers, which run whenever the list closes,
        /// even if the choice did not change. comboSampleRate has no initial selection, so the
        /// label bound to its Text is empty until a rate is picked. comboBoxFlashSettings items
        /// carry their short code in Tag.
        /// </summary>
        internal ComboBox comboBoxCorrelationChannel, comboPreview, comboStackSource, comboSEG2Store, comboWatchUnit,
            comboPortNames, comboBaudUSB, comboBaudRS485, comboTriggerUnit, comboBoxCabletestUnit, comboSampleRate,
            comboSettings, comboBoxNumberOffsetSamples, comboBoxReadTolerance, comboBoxSampleFormat, comboClamping,
            comboBoxLiveUnit, comboBoxLiveSamples, comboBoxLiveComponent, comboBoxLiveGain, comboBoxLiveStride,
            comboBoxReferenceSweepUnit, comboBoxReferenceSweepChannel, comboBoxDownloadUnit,
            comboBoxDownloadSweepNumber, comboBoxCorrelationUnit, comboBoxCorrelationTrace, comboSignalTriggerUnit,
            comboBoxSignalTriggerChannel, comboBoxFlashSettings, comboBoxUnitPermanentSettings,
            comboBoxTraceNumberInHistoryFiles;

        internal ToggleButton togglePeak, toggleButtonCableTest, toggleLiveDisplay, toggleButtonReadEncoderPulses,
            toggleButtonGetDepth;

        internal TextBox textBoxComTraffic, textBoxRecordingTime, textBoxTriggerDelay, textBoxSweepTime,
            textBoxComLogPath, textBoxExcelRowCounter, textBoxBackupFolder, textBoxSEG2Folder, textBoxCompleteFileName,
            textBoxFileCounter, textBoxPrefix, textCorrPrefix, textBoxCorrSubfolder, textBoxNumberOfTraces,
            textBoxACQUISITION_DATE, textBoxACQUISITION_TIME, textBoxCLIENT, textBoxCOMPANY, textBoxINSTRUMENT,
            textBoxJobID, textBoxObserver, textBoxTRACE_SORT, textBoxUNITS, textBoxNOTE, textBoxSizeOfDescriptorBlock,
            textBoxBytesInDataBlock, textBoxSamplesInDataBlock, textBoxTraceType, textBoxSampleInterval,
            textBoxRecordNumber, textBoxChannelNumber, textBoxAmplitudeRecovery, textBoxStack,
            textBoxReceiverLocation, textBoxOrientation, textBoxPreviewTraceWidth, textBoxPreviewWiggleWidth,
            textBoxMaxNumberOfStacks, textBoxStackNumber, textBoxSweepStart, textBoxSweepEnd,
            textBoxTraceNumberOfSweep, textBoxMoveUpTime, textBoxHeading, textBoxDepthCounter, textBoxPulsesPerMeter,
            textBoxLengthReference, textBoxSendCommand, textBoxAddUnitNumber, textBoxPermanentSettings,
            textBoxHistoryPath, textBoxHistoryNumberChecked, textBoxHistoryFiles2Check, textBoxHistoryWiggleWidth,
            textBoxHistoryWiggleDistance;

        internal TabControl tabControl1;

        internal TabItem tabPageEinstellungen, tabQuality, tabPageFiles, tabItemClamping, tabItemTraces, tabStack,
            tabVibro;

        internal ListBox listBoxSeg2Traces, listBoxChannels, listBoxHistoryFiles;

        /// <summary>
        /// All sliders snap to whole-number ticks. The current sliders run from 0 to 1000, the
        /// angle sliders from 0 to 90, and the signal trigger slider from 0 to 100.
        /// </summary>
        internal Slider sliderPressOnCurrent, sliderReleaseCurrent, sliderReleaseAngle, sliderPressOnAngle,
            sliderAngle, sliderSignalTriggerValue;

        internal Canvas canvasDisplayLive;

        internal Image imageDisplayLive, image1, imageActualTrace, imageStackResult, imageCorr, imageHistory;

        internal ScrollViewer scroll1, scrollStack, scrollResult, scrollCorr, scrollHistory;

        /// <summary>
        /// An Auto-width first column that holds the stack controls group box; the star-sized
        /// second column holds the trace and result images.
        /// </summary>
        internal ColumnDefinition gridStackCol0;

        internal GroupBox groupBoxStack1;

        internal Grid gridGroupStack;

        /// <summary>
        /// Drawn in a 200×200 canvas from the centre (100,100) to (100,10), which gives a 90-pixel
        /// red needle pointing straight up.
        /// </summary>
        internal System.Windows.Shapes.Line lineNordZeiger;

        /// <summary>
        /// Returns the element typed as T, so one line can create a control, insert it and store it
        /// in a field. The constraint matches Panel.Children, which only holds UIElements.
        /// </summary>
        private static T Add<T>(Panel panel, T element) where T : UIElement
        {
            panel.Children.Add(element);
            return element;
        }

        /// <summary>
        /// The click handler is attached before the button is placed anywhere, so it is already
        /// wired when the caller adds the button.
        /// </summary>
        private static Button NewButton(string content, RoutedEventHandler click)
        {
            Button button = new Button { Content = content };
            button.Click += click;
            return button;
        }

        /// <summary>
        /// Puts a StackPanel inside a vertically scrolling ScrollViewer as the tab's content and
        /// returns the inner panel. Callers add controls to that panel, not to the tab. The Stack
        /// tab is built without this helper because it needs a two-column Grid.
        /// </summary>
        private static StackPanel AddTab(TabControl tabs, TabItem tab, string header)
        {
            tab.Header = header;
            StackPanel panel = new StackPanel();
            tab.Content = new ScrollViewer { Content = panel, VerticalScrollBarVisibility = ScrollBarVisibility.Auto };
            tabs.Items.Add(tab);
            return panel;
        }

        /// <summary>
        /// Control creation order is display order, because each Add appends to its panel. The
        /// Depth, History, Live, Trigger, Compass and Service tabs use TabItems with no field, so
        /// they can only be reached through tabControl1.Items.
        /// </summary>
        public void InitializeComponent()
        {
            Window1 = this;
            Window1.KeyUp += Window1_KeyUp;
            Window1.Closed += Window1_Closed;
            Window1.SizeChanged += Window1_SizeChanged;

            DockPanel root = new DockPanel();
            Content = root;

            // status bar
            StackPanel statusPanel = new StackPanel { Orientation = Orientation.Horizontal };
            DockPanel.SetDock(statusPanel, Dock.Bottom);
            root.Children.Add(statusPanel);
            labelprogBar1 = Add(statusPanel, new Label());
            progressBar1 = Add(statusPanel, new ProgressBar { Width = 100, Height = 16 });
            labelprogBar2 = Add(statusPanel, new Label());
            progressBar2 = Add(statusPanel, new ProgressBar { Width = 100, Height = 16 });
            labelStatusBar = Add(statusPanel, new Label());

            // recording panel
            dockLinks = new DockPanel();
            DockPanel.SetDock(dockLinks, Dock.Left);
            root.Children.Add(dockLinks);
            StackPanel leftPanel = new StackPanel();
            dockLinks.Children.Add(leftPanel);
            labelRecordInfo = Add(leftPanel, new Label());
            checkUSBOpen = Add(leftPanel, new CheckBox { Content = "USB" });
            checkUSBOpen.Click += CheckUSBOpen_Click;
            labelConnectionUSBComPort = Add(leftPanel, new Label());
            labelConnectionUSBBaudrate = Add(leftPanel, new Label());
            labelConnectionRS485Baudrate = Add(leftPanel, new Label());
            labelSumChannels = Add(leftPanel, new Label());
            radioExternTrigger = Add(leftPanel, new RadioButton { Content = "External trigger" });
            radioSignalTrigger = Add(leftPanel, new RadioButton { Content = "Signal trigger" });
            buttonTrigger = Add(leftPanel, NewButton("Trigger", ButtonTrigger_Click));
            labelAngleLeft = Add(leftPanel, new Label());
            labelCompassLeft = Add(leftPanel, new Label());
            Add(leftPanel, NewButton("Press on", ButtonPressOn_Click));
            Add(leftPanel, NewButton("Stop", ButtonStop_Click));
            Add(leftPanel, NewButton("Release", ButtonRelease_Click));
            labelDepthLeft = Add(leftPanel, new Label());
            labelDepthLeft.MouseDoubleClick += labelDepthLeft_MouseDoubleClick;
            buttonDepthMeterIncrement = Add(leftPanel, new RepeatButton { Content = "+1 m" });
            buttonDepthMeterIncrement.Click += ButtonDepthMeterIncrement_Click;
            buttonDepthCentimeterIncrement = Add(leftPanel, new RepeatButton { Content = "+1 cm" });
            buttonDepthCentimeterIncrement.Click += ButtonDepthCentimeterIncrement_Click;
            buttonDepthMeterDecrement = Add(leftPanel, new RepeatButton { Content = "-1 m" });
            buttonDepthMeterDecrement.Click += ButtonDepthMeterDecrement_Click;
            buttonDepthCentimeterDecrement = Add(leftPanel, new RepeatButton { Content = "-1 cm" });
            buttonDepthCentimeterDecrement.Click += ButtonDepthCentimeterDecrement_Click;
            checkReadDepthCounterLoop = Add(leftPanel, new CheckBox { Content = "Read depth counter" });
            checkReadDepthCounterLoop.Checked += CheckReadDepthCounterLoop_Checked;
            checkReadDepthCounterLoop.Unchecked += CheckReadDepthCounterLoop_Unchecked;
            lableSamplingRate = Add(leftPanel, new Label());
            lableRecordingTime = Add(leftPanel, new Label());
            labelStackLoop = Add(leftPanel, new Label());
            comboBoxCorrelationChannel = Add(leftPanel, new ComboBox { Items = { "Channel 1", "Channel 2", "Channel 3", "Channel 4" }, SelectedIndex = 0 });
            comboPreview = Add(leftPanel, new ComboBox { Items = { "Traces", "Snapshot", "Correlation" }, SelectedIndex = 0 });
            comboStackSource = Add(leftPanel, new ComboBox { Items = { "Traces", "Stack", "Correlation" }, SelectedIndex = 0 });
            comboSEG2Store = Add(leftPanel, new ComboBox { Items = { "Traces", "Stack", "Correlation", "Correlation and traces" }, SelectedIndex = 0 });
            buttonStart = Add(leftPanel, NewButton("Start", ButtonStart_Click));
            buttonPreview = Add(leftPanel, NewButton("Preview", ButtonPreview_Click));
            buttonDoStack = Add(leftPanel, NewButton("Stack", ButtonDoStack_Click));
            Add(leftPanel, NewButton("Correlate", ButtonCorrelate_Click));
            buttonStopLoop = Add(leftPanel, NewButton("Stop loop", ButtonStopLoop_Click));
            checkLoop = Add(leftPanel, new CheckBox { Content = "Loop" });
            checkAutoPreview = Add(leftPanel, new CheckBox { Content = "Auto preview" });
            checkStackAuto = Add(leftPanel, new CheckBox { Content = "Auto stack" });
            checkStackAuto.Checked += CheckStackAuto_Checked;
            checkCorrAuto = Add(leftPanel, new CheckBox { Content = "Auto correlate" });
            checkCorrAuto.Checked += CheckCorrAuto_Checked;
            buttonStoreSeg2 = Add(leftPanel, NewButton("Store SEG-2", ButtonStoreSeg2_Click));
            checkSEG2 = Add(leftPanel, new CheckBox { Content = "SEG-2" });
            labelRecordingStatus = Add(leftPanel, new Label());

            // peak watch panel
            dockUnten = new DockPanel();
            DockPanel.SetDock(dockUnten, Dock.Bottom);
            root.Children.Add(dockUnten);
            StackPanel bottomPanel = new StackPanel { Orientation = Orientation.Horizontal };
            dockUnten.Children.Add(bottomPanel);
            comboWatchUnit = Add(bottomPanel, new ComboBox());
            comboWatchUnit.DropDownClosed += ComboWatchUnit_DropDownClosed;
            radioP10 = Add(bottomPanel, new RadioButton { Content = "10" });
            radioP100 = Add(bottomPanel, new RadioButton { Content = "100" });
            radioP1 = Add(bottomPanel, new RadioButton { Content = "1" });
            radioP01 = Add(bottomPanel, new RadioButton { Content = "0.1" });
            togglePeak = Add(bottomPanel, new ToggleButton { Content = "Peak" });
            togglePeak.Checked += TogglePeak_Checked;
            togglePeak.Unchecked += TogglePeak_Unchecked;
            textBoxComTraffic = Add(bottomPanel, new TextBox { Width = 200 });
            textBoxComTraffic.MouseRightButtonUp += TextBoxComTraffic_MouseRightButtonUp;
            LabelPeakX = Add(bottomPanel, new Label());
            ProgressBarX = Add(bottomPanel, new ProgressBar { Width = 80, Height = 16 });
            LabelPeakY = Add(bottomPanel, new Label());
            ProgressBarY = Add(bottomPanel, new ProgressBar { Width = 80, Height = 16 });
            LabelPeakZ = Add(bottomPanel, new Label());
            ProgressBarZ = Add(bottomPanel, new ProgressBar { Width = 80, Height = 16 });
            LabelPeakH = Add(bottomPanel, new Label());
            ProgressBarH = Add(bottomPanel, new ProgressBar { Width = 80, Height = 16 });

            tabControl1 = new TabControl();
            root.Children.Add(tabControl1);

            // settings
            tabPageEinstellungen = new TabItem();
            StackPanel settingsPanel = AddTab(tabControl1, tabPageEinstellungen, "Settings");
            buttonPorts = Add(settingsPanel, NewButton("Ports", ButtonFindSerialPorts_Click));
            buttonCheckUnits = Add(settingsPanel, NewButton("Check units", ButtonCheckUnits_Click));
            buttonconnect2Unit1 = Add(settingsPanel, NewButton("Connect", ButtonConnect2Unit1_Click));
            comboPortNames = Add(settingsPanel, new ComboBox());
            labelConnectionUSBComPort.SetBinding(ContentProperty, new Binding("Text") { Source = comboPortNames });
            comboPortNames.DropDownClosed += ComboPortNames_DropDownClosed;
            comboBaudUSB = Add(settingsPanel, new ComboBox());
            labelConnectionUSBBaudrate.SetBinding(ContentProperty, new Binding("Text") { Source = comboBaudUSB });
            comboBaudUSB.DropDownClosed += ComboBaudUSB_DropDownClosed;
            comboBaudRS485 = Add(settingsPanel, new ComboBox());
            labelConnectionRS485Baudrate.SetBinding(ContentProperty, new Binding("Text") { Source = comboBaudRS485 });
            comboBaudRS485.DropDownClosed += ComboBaudRS485_DropDownClosed;
            comboTriggerUnit = Add(settingsPanel, new ComboBox());
            comboTriggerUnit.DropDownClosed += ComboTriggerUnit_DropDownClosed;
            toggleButtonCableTest = Add(settingsPanel, new ToggleButton { Content = "Cable test" });
            toggleButtonCableTest.Checked += ToggleButtonCableTest_Checked;
            toggleButtonCableTest.Unchecked += ToggleButtonCableTest_Unchecked;
            comboBoxCabletestUnit = Add(settingsPanel, new ComboBox());
            comboBoxCabletestUnit.DropDownClosed += ComboBoxCabletestUnit_DropDownClosed;
            progressBarCableTest = Add(settingsPanel, new ProgressBar { Height = 16 });
            labelBaud2 = Add(settingsPanel, new Label());
            labelSamplesPerSecond = Add(settingsPanel, new Label());
            labelPreTriggerSamples = Add(settingsPanel, new Label());
            labelOffsetSamples = Add(settingsPanel, new Label());
            labelRecordSamples = Add(settingsPanel, new Label());
            labelSweepSamples = Add(settingsPanel, new Label());
            labelListeningSamples = Add(settingsPanel, new Label());
            labelSweepLagMs = Add(settingsPanel, new Label());
            comboSampleRate = Add(settingsPanel, new ComboBox { Items = { "250", "500", "1000", "2000", "4000", "8000", "16000", "48000" } });
            lableSamplingRate.SetBinding(ContentProperty, new Binding("Text") { Source = comboSampleRate });
            comboSampleRate.DropDownClosed += ComboSampleRate_DropDownClosed;
            comboSettings = Add(settingsPanel, new ComboBox());
            comboSettings.DropDownClosed += ComboSettings_DropDownClosed;
            textBoxRecordingTime = Add(settingsPanel, new TextBox());
            lableRecordingTime.SetBinding(ContentProperty, new Binding("Text") { Source = textBoxRecordingTime });
            textBoxRecordingTime.TextChanged += TextBoxRecordingTime_TextChanged;
            textBoxTriggerDelay = Add(settingsPanel, new TextBox());
            textBoxTriggerDelay.TextChanged += TextBoxTriggerDelay_TextChanged;
            textBoxSweepTime = Add(settingsPanel, new TextBox());
            textBoxSweepTime.TextChanged += TextBoxSweepTime_TextChanged;
            buttonEnable = Add(settingsPanel, NewButton("Enable", ButtonEnable_Click));
            buttonDefault = Add(settingsPanel, NewButton("Default", ButtonDefault_Click));
            checkBoxOffset = Add(settingsPanel, new CheckBox { Content = "Offset" });
            checkBoxRepeatSettings = Add(settingsPanel, new CheckBox { Content = "Repeat settings" });
            comboBoxNumberOffsetSamples = Add(settingsPanel, new ComboBox { Items = { "500", "1000", "2000", "4000" } });

            // quality
            tabQuality = new TabItem();
            StackPanel qualityPanel = AddTab(tabControl1, tabQuality, "Quality");
            checkReadBytePackages = Add(qualityPanel, new CheckBox { Content = "Read byte packages" });
            checkReadBytePackages.Checked += CheckReadBytePackages_Checked;
            checkReadBytePackages.Unchecked += CheckReadBytePackages_Unchecked;
            checkUseChecksum = Add(qualityPanel, new CheckBox { Content = "Use checksum" });
            checkUseChecksum.Checked += CheckUseChecksum_Checked;
            checkUseChecksum.Unchecked += CheckUseChecksum_Unchecked;
            checkOverwrite = Add(qualityPanel, new CheckBox { Content = "Prevent overwrite" });
            checkOverwrite.Checked += CheckOverwrite_Checked;
            checkOverwrite.Unchecked += CheckOverwrite_Unchecked;
            comboBoxReadTolerance = Add(qualityPanel, new ComboBox { Items = { "10 ms", "20 ms", "50 ms", "100 ms", "200 ms" } });
            checkBoxSoundTrigger = Add(qualityPanel, new CheckBox { Content = "Sound on trigger" });
            checkBoxSoundReady = Add(qualityPanel, new CheckBox { Content = "Sound when ready" });
            checkBoxSoundError = Add(qualityPanel, new CheckBox { Content = "Sound on error" });
            checkComLog = Add(qualityPanel, new CheckBox { Content = "COM log" });
            checkComLog.Checked += CheckComLog_Checked;
            checkComLog.Unchecked += CheckComLog_Unchecked;
            textBoxComLogPath = Add(qualityPanel, new TextBox());
            buttonComLogFolder = Add(qualityPanel, NewButton("...", ButtonComLogFolder_Click));
            labelComLogFile = Add(qualityPanel, new Label());
            buttonNewComLog = Add(qualityPanel, NewButton("New log", ButtonNewComLog_Click));
            checkExcelRecordingSheet = Add(qualityPanel, new CheckBox { Content = "Excel recording sheet" });
            checkExcelRecordingSheet.Unchecked += CheckExcelRecordingSheet_Unchecked;
            checkExcelRecordingSheet.Checked += CheckExcelRecordingSheet_Checked;
            labelExcelRecordingSheet = Add(qualityPanel, new Label());
            buttonOpenExcelRecordingSheet = Add(qualityPanel, NewButton("Open", ButtonOpenExcelRecordingSheet_Click));
            buttonExcelRowIncrement = Add(qualityPanel, NewButton("+", ButtonExcelRowIncrement_Click));
            buttonExcelRowDecrement = Add(qualityPanel, NewButton("-", ButtonExcelRowDecrement_Click));
            buttonExcelWrite = Add(qualityPanel, NewButton("Write", ButtonExcelWrite_Click));
            textBoxExcelRowCounter = Add(qualityPanel, new TextBox());
            textBoxExcelRowCounter.LostFocus += TextBoxExcelRowCounter_LostFocus;
            textBoxExcelRowCounter.TextChanged += TextBoxExcelRowCounter_TextChanged;
            textBoxExcelRowCounter.GotFocus += TextBoxExcelRowCounter_GotFocus;
            checkBackup = Add(qualityPanel, new CheckBox { Content = "Backup" });
            textBoxBackupFolder = Add(qualityPanel, new TextBox());
            textBoxBackupFolder.TextChanged += TextBoxBackupFolder_TextChanged;
            buttonSEG2Folder2 = Add(qualityPanel, NewButton("...", ButtonSEG2Folder2_Click));

            // files
            tabPageFiles = new TabItem();
            StackPanel filesPanel = AddTab(tabControl1, tabPageFiles, "Files");
            checkCorrelationSubfolder = Add(filesPanel, new CheckBox { Content = "Correlation subfolder" });
            labelCorrPrefix = Add(filesPanel, new Label());
            textBoxSEG2Folder = Add(filesPanel, new TextBox());
            textBoxSEG2Folder.TextChanged += TextBoxSEG2Folder_TextChanged;
            buttonSEG2Folder1 = Add(filesPanel, NewButton("...", ButtonSEG2Folder1_Click));
            textBoxCompleteFileName = Add(filesPanel, new TextBox());
            textBoxFileCounter = Add(filesPanel, new TextBox());
            textBoxFileCounter.TextChanged += TextBoxFileCounter_TextChanged;
            textBoxFileCounter.GotFocus += TextBoxFileCounter_GotFocus;
            textBoxFileCounter.LostFocus += TextBoxFileCounter_LostFocus;
            textBoxFileCounter.MouseRightButtonUp += TextBoxFileCounter_MouseRightButtonUp;
            textBoxPrefix = Add(filesPanel, new TextBox());
            textCorrPrefix = Add(filesPanel, new TextBox());
            buttonFileCounterIncrement = Add(filesPanel, NewButton("+", ButtonFileCounterIncrement_Click));
            buttonFileCounterDecrement = Add(filesPanel, NewButton("-", ButtonFileCounterDecrement_Click));
            textBoxCorrSubfolder = Add(filesPanel, new TextBox());
            labelCorrFilename = Add(filesPanel, new Label());
            listBoxSeg2Traces = Add(filesPanel, new ListBox());
            labelNOT = Add(filesPanel, new Label());
            labelNOT.MouseUp += LabelNOT_MouseUp;
            textBoxNumberOfTraces = Add(filesPanel, new TextBox());
            textBoxACQUISITION_DATE = Add(filesPanel, new TextBox());
            textBoxACQUISITION_TIME = Add(filesPanel, new TextBox());
            textBoxCLIENT = Add(filesPanel, new TextBox());
            textBoxCOMPANY = Add(filesPanel, new TextBox());
            textBoxINSTRUMENT = Add(filesPanel, new TextBox());
            textBoxJobID = Add(filesPanel, new TextBox());
            textBoxObserver = Add(filesPanel, new TextBox());
            textBoxTRACE_SORT = Add(filesPanel, new TextBox());
            textBoxUNITS = Add(filesPanel, new TextBox());
            textBoxNOTE = Add(filesPanel, new TextBox());
            textBoxSizeOfDescriptorBlock = Add(filesPanel, new TextBox());
            textBoxBytesInDataBlock = Add(filesPanel, new TextBox());
            textBoxSamplesInDataBlock = Add(filesPanel, new TextBox());
            comboBoxSampleFormat = Add(filesPanel, new ComboBox { Items = { "32 bit integer", "32 bit float" }, SelectedIndex = 1 });
            textBoxTraceType = Add(filesPanel, new TextBox());
            textBoxSampleInterval = Add(filesPanel, new TextBox());
            textBoxRecordNumber = Add(filesPanel, new TextBox());
            textBoxChannelNumber = Add(filesPanel, new TextBox());
            textBoxAmplitudeRecovery = Add(filesPanel, new TextBox());
            textBoxStack = Add(filesPanel, new TextBox());
            textBoxReceiverLocation = Add(filesPanel, new TextBox());
            textBoxOrientation = Add(filesPanel, new TextBox());

            // clamping
            tabItemClamping = new TabItem();
            StackPanel clampingPanel = AddTab(tabControl1, tabItemClamping, "Clamping");
            comboClamping = Add(clampingPanel, new ComboBox());
            comboClamping.DropDownClosed += ComboClamping_DropDownClosed;
            labelCablehead = Add(clampingPanel, new Label());
            ProgressBarCablehead = Add(clampingPanel, new ProgressBar { Height = 16 });
            ProgressBarSupplyCurrent = Add(clampingPanel, new ProgressBar { Height = 16, Maximum = 1000 });
            labelSupplyCurrent = Add(clampingPanel, new Label());
            buttonStop = Add(clampingPanel, NewButton("Stop", ButtonStop_Click));
            buttonPressOn = Add(clampingPanel, NewButton("Press on", ButtonPressOn_Click));
            buttonRelease = Add(clampingPanel, NewButton("Release", ButtonRelease_Click));
            sliderPressOnCurrent = Add(clampingPanel, new Slider { Maximum = 1000, TickFrequency = 1, IsSnapToTickEnabled = true });
            labelPressOnCurrent = Add(clampingPanel, new Label());
            labelPressOnCurrent.SetBinding(ContentProperty, new Binding("Value") { Source = sliderPressOnCurrent });
            sliderReleaseCurrent = Add(clampingPanel, new Slider { Maximum = 1000, TickFrequency = 1, IsSnapToTickEnabled = true });
            labelReleaseCurrent = Add(clampingPanel, new Label());
            labelReleaseCurrent.SetBinding(ContentProperty, new Binding("Value") { Source = sliderReleaseCurrent });
            progressBarMotorCurrent = Add(clampingPanel, new ProgressBar { Height = 16, Maximum = 1000 });
            labelMotorCurrent = Add(clampingPanel, new Label());
            sliderReleaseAngle = Add(clampingPanel, new Slider { Maximum = 90, TickFrequency = 1, IsSnapToTickEnabled = true });
            labelSliderReleaseAngle = Add(clampingPanel, new Label());
            labelSliderReleaseAngle.SetBinding(ContentProperty, new Binding("Value") { Source = sliderReleaseAngle });
            sliderPressOnAngle = Add(clampingPanel, new Slider { Maximum = 90, TickFrequency = 1, IsSnapToTickEnabled = true });
            labelNewtonSet = Add(clampingPanel, new Label());
            labelNewtonActuell = Add(clampingPanel, new Label());
            labelSliderPressOnAngle = Add(clampingPanel, new Label());
            labelSliderPressOnAngle.SetBinding(ContentProperty, new Binding("Value") { Source = sliderPressOnAngle });
            buttonRelaxArmAngle = Add(clampingPanel, NewButton("Relax arm", ButtonRelaxArmAngle_Click));
            sliderAngle = Add(clampingPanel, new Slider { Maximum = 90, TickFrequency = 1, IsSnapToTickEnabled = true });
            buttonGetArmAngle = Add(clampingPanel, NewButton("Get arm angle", ButtonGetArmAngle_Click));
            labelGetAngle = Add(clampingPanel, new Label());
            checkBoxWatchArmAngleLive = Add(clampingPanel, new CheckBox { Content = "Watch arm angle", IsChecked = true });
            labelRunningTime = Add(clampingPanel, new Label());
            labelReason = Add(clampingPanel, new Label());

            // traces
            tabItemTraces = new TabItem();
            StackPanel tracesPanel = AddTab(tabControl1, tabItemTraces, "Traces");
            textBoxPreviewTraceWidth = Add(tracesPanel, new TextBox());
            textBoxPreviewTraceWidth.TextChanged += TextBoxPreviewTraceWidth_TextChanged;
            textBoxPreviewWiggleWidth = Add(tracesPanel, new TextBox());
            textBoxPreviewWiggleWidth.TextChanged += TextBoxPreviewWiggleWidth_TextChanged;
            checkBoxTrunkate = Add(tracesPanel, new CheckBox { Content = "Truncate" });
            checkBoxClearPreview = Add(tracesPanel, new CheckBox { Content = "Clear preview" });
            buttonClearTraces = Add(tracesPanel, NewButton("Clear", ButtonClearTraces_Click));
            buttonPreview2 = Add(tracesPanel, NewButton("Preview", ButtonPreview_Click));
            listBoxChannels = Add(tracesPanel, new ListBox());
            checkViewAllOnOff = Add(tracesPanel, new CheckBox { Content = "All" });
            checkViewAllOnOff.Checked += CheckViewAllOnOff_Checked;
            checkViewAllOnOff.Unchecked += CheckViewAllOnOff_Unchecked;
            image1 = new Image();
            scroll1 = Add(tracesPanel, new ScrollViewer { Content = image1, HorizontalScrollBarVisibility = ScrollBarVisibility.Auto });

            // stack
            tabStack = new TabItem { Header = "Stack" };
            tabControl1.Items.Add(tabStack);
            Grid stackGrid = new Grid();
            tabStack.Content = new ScrollViewer { Content = stackGrid, VerticalScrollBarVisibility = ScrollBarVisibility.Auto };
            gridStackCol0 = new ColumnDefinition { Width = GridLength.Auto };
            stackGrid.ColumnDefinitions.Add(gridStackCol0);
            stackGrid.ColumnDefinitions.Add(new ColumnDefinition());
            groupBoxStack1 = new GroupBox();
            stackGrid.Children.Add(groupBoxStack1);
            gridGroupStack = new Grid();
            groupBoxStack1.Content = gridGroupStack;
            StackPanel stackPanel = new StackPanel();
            gridGroupStack.Children.Add(stackPanel);
            textBoxMaxNumberOfStacks = Add(stackPanel, new TextBox());
            textBoxStackNumber = Add(stackPanel, new TextBox { Text = "1" });
            buttonStackCounterIncrement = Add(stackPanel, NewButton("+", ButtonStackCounterIncrement_Click));
            buttonStackCounterDecrement = Add(stackPanel, NewButton("-", ButtonStackCounterDecrement_Click));
            buttonClearStack = Add(stackPanel, NewButton("Clear stack", ButtonClearStack_Click));
            checkStackClear = Add(stackPanel, new CheckBox { Content = "Clear" });
            buttonStack1 = Add(stackPanel, NewButton("1", ButtonStack1_Click));
            buttonStack2 = Add(stackPanel, NewButton("2", ButtonStack2_Click));
            buttonStack3 = Add(stackPanel, NewButton("3", ButtonStack3_Click));
            buttonStack4 = Add(stackPanel, NewButton("4", ButtonStack4_Click));
            buttonStack5 = Add(stackPanel, NewButton("5", ButtonStack5_Click));
            buttonStack6 = Add(stackPanel, NewButton("6", ButtonStack6_Click));
            buttonStack7 = Add(stackPanel, NewButton("7", ButtonStack7_Click));
            buttonStack8 = Add(stackPanel, NewButton("8", ButtonStack8_Click));
            buttonStack9 = Add(stackPanel, NewButton("9", ButtonStack9_Click));
            buttonStack10 = Add(stackPanel, NewButton("10", ButtonStack10_Click));
            buttonStack11 = Add(stackPanel, NewButton("11", ButtonStack11_Click));
            buttonStack12 = Add(stackPanel, NewButton("12", ButtonStack12_Click));
            buttonStack13 = Add(stackPanel, NewButton("13", ButtonStack13_Click));
            buttonStack14 = Add(stackPanel, NewButton("14", ButtonStack14_Click));
            buttonStack15 = Add(stackPanel, NewButton("15", ButtonStack15_Click));
            buttonStack16 = Add(stackPanel, NewButton("16", ButtonStack16_Click));
            labelStackSource = Add(stackPanel, new Label());
            Add(stackPanel, NewButton("Stack", ButtonDoStack_Click));
            buttonViewLastTrace = Add(stackPanel, NewButton("Last trace", ButtonViewLastTrace_Click));
            buttonStackResult = Add(stackPanel, NewButton("Result", ButtonStackResult_Click));
            StackPanel stackImages = new StackPanel();
            Grid.SetColumn(stackImages, 1);
            stackGrid.Children.Add(stackImages);
            imageActualTrace = new Image();
            scrollStack = Add(stackImages, new ScrollViewer { Content = imageActualTrace, HorizontalScrollBarVisibility = ScrollBarVisibility.Auto });
            imageStackResult = new Image();
            scrollResult = Add(stackImages, new ScrollViewer { Content = imageStackResult, HorizontalScrollBarVisibility = ScrollBarVisibility.Auto });

            // vibro
            tabVibro = new TabItem();
            StackPanel vibroPanel = AddTab(tabControl1, tabVibro, "Vibro");
            RadioCC1 = Add(vibroPanel, new RadioButton { Content = "CC1" });
            RadioCC2 = Add(vibroPanel, new RadioButton { Content = "CC2" });
            comboBoxReferenceSweepUnit = Add(vibroPanel, new ComboBox());
            comboBoxReferenceSweepUnit.DropDownClosed += ComboBoxReferenceSweepUnit_DropDownClosed;
            comboBoxReferenceSweepChannel = Add(vibroPanel, new ComboBox { Items = { "Channel 1", "Channel 2", "Channel 3", "Channel 4" } });
            comboBoxDownloadUnit = Add(vibroPanel, new ComboBox());
            comboBoxDownloadUnit.DropDownClosed += ComboBoxDownloadUnit_DropDownClosed;
            comboBoxDownloadSweepNumber = Add(vibroPanel, new ComboBox { Items = { "Sweep 1", "Sweep 2", "Sweep 3", "Sweep 4" }, SelectedIndex = 0 });
            buttonUploadSweep = Add(vibroPanel, NewButton("Upload sweep", ButtonUploadSweep_Click));
            checkSendSweepEach = Add(vibroPanel, new CheckBox { Content = "Send sweep each time" });
            checkUploadSweepPackets = Add(vibroPanel, new CheckBox { Content = "Upload in packets" });
            checkUploadSweepPackets.Checked += checkUploadSweepPackets_Checked;
            checkUploadSweepPackets.Unchecked += checkUploadSweepPackets_Unchecked;
            textBoxSweepStart = Add(vibroPanel, new TextBox());
            textBoxSweepEnd = Add(vibroPanel, new TextBox());
            textBoxTraceNumberOfSweep = Add(vibroPanel, new TextBox());
            labelNumSamplesCC = Add(vibroPanel, new Label());
            labelCorrLag = Add(vibroPanel, new Label());
            comboBoxCorrelationUnit = Add(vibroPanel, new ComboBox());
            comboBoxCorrelationUnit.DropDownClosed += ComboBoxCorrelationUnit_DropDownClosed;
            comboBoxCorrelationTrace = Add(vibroPanel, new ComboBox { Items = { "Trace", "Stack", "Correl." }, SelectedIndex = 0 });
            buttonCorrelate = Add(vibroPanel, NewButton("Correlate", ButtonCorrelate_Click));
            textBoxMoveUpTime = Add(vibroPanel, new TextBox());
            checkRemoteStart = Add(vibroPanel, new CheckBox { Content = "Remote start" });
            checkTriggerSweepLoop = Add(vibroPanel, new CheckBox { Content = "Trigger sweep loop" });
            buttonCorrView = Add(vibroPanel, NewButton("View", ButtonCorrView_Click));
            labelCorrUnit1 = Add(vibroPanel, new Label());
            labelCorrUnit2 = Add(vibroPanel, new Label());
            labelCorrAmplitude1 = Add(vibroPanel, new Label());
            labelCorrAmplitude2 = Add(vibroPanel, new Label());
            imageCorr = new Image();
            scrollCorr = Add(vibroPanel, new ScrollViewer { Content = imageCorr, HorizontalScrollBarVisibility = ScrollBarVisibility.Auto });

            // depth
            StackPanel depthPanel = AddTab(tabControl1, new TabItem(), "Depth");
            textBoxDepthCounter = Add(depthPanel, new TextBox());
            labelDepthLeft.SetBinding(ContentProperty, new Binding("Text") { Source = textBoxDepthCounter });
            textBoxDepthCounter.TextChanged += TextBoxDepthCounter_TextChanged;
            textBoxPulsesPerMeter = Add(depthPanel, new TextBox());
            textBoxLengthReference = Add(depthPanel, new TextBox());
            textBoxLengthReference.KeyDown += TextBoxLengthReference_KeyDown;
            toggleButtonReadEncoderPulses = Add(depthPanel, new ToggleButton { Content = "Read encoder pulses" });
            toggleButtonReadEncoderPulses.Checked += ToggleButtonReadEncoderPulses_Checked;
            toggleButtonReadEncoderPulses.Unchecked += ToggleButtonReadEncoderPulses_Unchecked;
            buttonResetEncoderPulses = Add(depthPanel, NewButton("Reset pulses", ButtonResetEncoderPulses_Click));
            toggleButtonGetDepth = Add(depthPanel, new ToggleButton { Content = "Get depth" });
            toggleButtonGetDepth.Unchecked += ToggleButtonGetDepth_Unchecked;
            toggleButtonGetDepth.Checked += ToggleButtonGetDepth_Checked;
            buttonResetDepthCounter = Add(depthPanel, NewButton("Reset depth", ButtonResetDepthCounter_Click));
            buttonCalculatePulsesPerMeter = Add(depthPanel, NewButton("Calculate pulses per meter", ButtonCalculatePulsesPerMeter_Click));
            buttonSetDepth = Add(depthPanel, NewButton("Set depth", ButtonSetDepth_Click));
            buttonSetPulsesPerMeter = Add(depthPanel, NewButton("Set pulses per meter", ButtonSetPulsesPerMeter_Click));
            labelEncoderPulses = Add(depthPanel, new Label { Content = "0" });
            checkUpDownCounter = Add(depthPanel, new CheckBox { Content = "Up/down counter" });

            // history
            StackPanel historyPanel = AddTab(tabControl1, new TabItem(), "History");
            buttonStoreHistoryImage = Add(historyPanel, NewButton("Store image", ButtonStoreHistoryImage_Click));
            comboBoxTraceNumberInHistoryFiles = Add(historyPanel, new ComboBox { IsEnabled = false });
            comboBoxTraceNumberInHistoryFiles.DropDownClosed += ComboBoxTraceNumberInHistoryFiles_DropDownClosed;
            checkBoxTrunkateHistory = Add(historyPanel, new CheckBox { Content = "Truncate" });
            checkBoxOverwiteHistory = Add(historyPanel, new CheckBox { Content = "Overwrite" });
            checkBoxZoomHistory = Add(historyPanel, new CheckBox { Content = "Zoom" });
            checkBoxAutoUpdateHistory = Add(historyPanel, new CheckBox { Content = "Auto update", IsEnabled = false });
            textBoxHistoryPath = Add(historyPanel, new TextBox());
            buttonHistoryFolder = Add(historyPanel, NewButton("...", ButtonHistoryFolder_Click));
            textBoxHistoryNumberChecked = Add(historyPanel, new TextBox());
            labelNumberFilesInFolder = Add(historyPanel, new Label());
            textBoxHistoryFiles2Check = Add(historyPanel, new TextBox());
            textBoxHistoryWiggleWidth = Add(historyPanel, new TextBox());
            textBoxHistoryWiggleDistance = Add(historyPanel, new TextBox());
            buttonGetHistoryFiles = Add(historyPanel, NewButton("Get files", ButtonGetHistoryFiles_Click));
            buttonGetHistoryFiles.IsEnabled = false;
            listBoxHistoryFiles = Add(historyPanel, new ListBox());
            listBoxHistoryFiles.MouseRightButtonDown += ListBoxHistoryFiles_MouseRightButtonDown;
            buttonUpdateHistory = Add(historyPanel, NewButton("Update", ButtonUpdateHistory_Click));
            buttonUpdateHistory.IsEnabled = false;
            buttonShowHistory = Add(historyPanel, NewButton("Show", ButtonShowHistory_Click));
            buttonShowHistory.IsEnabled = false;
            imageHistory = new Image();
            scrollHistory = Add(historyPanel, new ScrollViewer { Content = imageHistory, HorizontalScrollBarVisibility = ScrollBarVisibility.Auto });

            // live display
            StackPanel livePanel = AddTab(tabControl1, new TabItem(), "Live");
            canvasDisplayLive = Add(livePanel, new Canvas { Height = 300 });
            imageDisplayLive = new Image();
            canvasDisplayLive.Children.Add(imageDisplayLive);
            comboBoxLiveUnit = Add(livePanel, new ComboBox());
            comboBoxLiveUnit.DropDownClosed += ComboBoxLiveUnit_DropDownClosed;
            comboBoxLiveSamples = Add(livePanel, new ComboBox { Items = { "100 samples", "200 samples", "500 samples", "1000 samples" }, SelectedIndex = 0 });
            comboBoxLiveComponent = Add(livePanel, new ComboBox { Items = { "X 1", "Y 2", "Z 3", "H 4" }, SelectedIndex = 0 });
            comboBoxLiveGain = Add(livePanel, new ComboBox { Items = { "Gain 1", "Gain 10", "Gain 100", "Gain 1000" }, SelectedIndex = 0 });
            comboBoxLiveStride = Add(livePanel, new ComboBox { Items = { "Stride 1", "Stride 2", "Stride 5", "Stride 10" }, SelectedIndex = 0 });
            toggleLiveDisplay = Add(livePanel, new ToggleButton { Content = "Live" });
            toggleLiveDisplay.Checked += ToggleLiveDisplay_Checked;
            toggleLiveDisplay.Unchecked += ToggleLiveDisplay_Unchecked;

            // signal trigger
            StackPanel triggerPanel = AddTab(tabControl1, new TabItem(), "Trigger");
            comboSignalTriggerUnit = Add(triggerPanel, new ComboBox());
            comboSignalTriggerUnit.DropDownClosed += ComboSignalTriggerUnit_DropDownClosed;
            comboBoxSignalTriggerChannel = Add(triggerPanel, new ComboBox { Items = { "Channel 1", "Channel 2", "Channel 3", "Channel 4" } });
            sliderSignalTriggerValue = Add(triggerPanel, new Slider { Maximum = 100, TickFrequency = 1, IsSnapToTickEnabled = true });
            buttonSignalTrigger = Add(triggerPanel, NewButton("Signal trigger", ButtonSignalTrigger_Click));

            // compass
            StackPanel compassPanel = AddTab(tabControl1, new TabItem(), "Compass");
            buttonEnterCalibration = Add(compassPanel, NewButton("Enter calibration", ButtonEnterCalibration_Click));
            labelCalibrationTime = Add(compassPanel, new Label());
            buttonExitCalibration = Add(compassPanel, NewButton("Exit calibration", ButtonExitCalibration_Click));
            buttonHeading = Add(compassPanel, NewButton("Heading", ButtonHeading_Click));
            checkBoxGetHeadingContinuous = Add(compassPanel, new CheckBox { Content = "Continuous" });
            Canvas compassCanvas = Add(compassPanel, new Canvas { Width = 200, Height = 200 });
            labelHeading90 = new Label();
            compassCanvas.Children.Add(labelHeading90);
            lineNordZeiger = new System.Windows.Shapes.Line { X1 = 100, Y1 = 100, X2 = 100, Y2 = 10, Stroke = Brushes.Red, StrokeThickness = 2 };
            compassCanvas.Children.Add(lineNordZeiger);
            textBoxHeading = Add(compassPanel, new TextBox());

            // service
            StackPanel servicePanel = AddTab(tabControl1, new TabItem(), "Service");
            textBoxSendCommand = Add(servicePanel, new TextBox());
            textBoxAddUnitNumber = Add(servicePanel, new TextBox());
            buttonSetCommand = Add(servicePanel, NewButton("Send", ButtonSetCommand_Click));
            buttonAddUnitNumber = Add(servicePanel, NewButton("Add unit", ButtonAddUnitNumber_Click));
            buttonDeleteUnitNumber = Add(servicePanel, NewButton("Delete unit", ButtonDeleteUnitNumber_Click));
            buttonResizeWindow = Add(servicePanel, NewButton("Resize window", buttonResizeWindow_Click));
            checkBoxHydrophonTest = Add(servicePanel, new CheckBox { Content = "Hydrophone test" });
            checkBoxSendCommandContinuous = Add(servicePanel, new CheckBox { Content = "Send continuously" });
            comboBoxFlashSettings = Add(servicePanel, new ComboBox { Items = {
                new ComboBoxItem { Content = "us (USB baud / 1200)", Tag = "us" },
                new ComboBoxItem { Content = "rs (RS485 baud / 1200)", Tag = "rs" },
                new ComboBoxItem { Content = "ic", Tag = "ic" } } });
            comboBoxFlashSettings.DropDownClosed += ComboBoxFlashSettings_DropDownClosed;
            textBoxPermanentSettings = Add(servicePanel, new TextBox());
            buttonSetValue = Add(servicePanel, NewButton("Set value", ButtonSetValue_Click));
            buttonSafeFlash = Add(servicePanel, NewButton("Save to flash", ButtonSafeFlash_Click));
            comboBoxUnitPermanentSettings = Add(servicePanel, new ComboBox());
            comboBoxUnitPermanentSettings.DropDownClosed += ComboBoxUnitPermanentSettings_DropDownClosed;
        }
    }
}
