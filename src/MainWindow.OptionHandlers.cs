/*
 * Event handlers for the main window's option controls. They calibrate and adjust the depth
 * counter, send serial commands, choose folders, step the stack, file and Excel row counters, and
 * shut down Excel on close. Most handlers copy a control's state into a field or into MySettings,
 * and call MySettings.Save() right away, so every change is persisted on its own. Several handlers
 * set a text box's Text, which raises that box's TextChanged handler here and parses the value
 * back into a field, so these pairs act as one step. Handlers that start device work return at
 * once while bReceiving is set, and timer10Hz is paused while the Excel row or file counter box
 * has focus.
 */
using System;
using System.IO.Ports;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using System.Collections.Generic;
using System.Windows.Media;
using Excel = Microsoft.Office.Interop.Excel;

using Vibro22.Properties;

namespace Vibro22
{
    public partial class MainWindow : Window, IDisposable
    {

        /// <summary>
        /// Computes encoder pulses per meter from the pulse count on labelEncoderPulses and the
        /// reference length typed by the user, then stores it in dPulsesPerMeter and in the saved
        /// settings. All three inputs are parsed with numStyle and cultUSA, so the decimal
        /// separator must be a point. Each failed parse plays the asterisk sound, logs an error and
        /// returns before any field changes.
        /// </summary>
        private void ButtonCalculatePulsesPerMeter_Click(object sender, RoutedEventArgs e)
        {
            double dEncoderPulses;
            double dDepthCounter;
            double dLengthReference;
            bool bParse = double.TryParse(labelEncoderPulses.Content.ToString(), numStyle, cultUSA, out dEncoderPulses);
            if (!bParse)
            {
                System.Media.SystemSounds.Asterisk.Play();
                ComLogError("EncoderPulses is not double");
                return;
            }
            // The depth counter is only checked for being a number here; its value is not used
            // further in this method.
            bParse = double.TryParse(textBoxDepthCounter.Text, numStyle, cultUSA, out dDepthCounter);
            if (!bParse)
            {
                System.Media.SystemSounds.Asterisk.Play();
                ComLogError("DepthCounter is not double");
                return;
            }
            bParse = double.TryParse(textBoxLengthReference.Text, numStyle, cultUSA, out dLengthReference);
            // A reference length of zero is refused like text that does not parse.
            if (!bParse || dLengthReference == 0)
            {
                System.Media.SystemSounds.Asterisk.Play();
                ComLogError("LengthReference is not double");
                return;
            }
            this.dLengthReference = dLengthReference;   // kept for the settings
            // When the up/down box is checked, the sign is flipped, so 5000 pulses over 2.5 m is
            // stored as -2000. An unchecked or indeterminate box keeps the positive value.
            if (checkUpDownCounter.IsChecked == true)
            {
                dPulsesPerMeter = (dEncoderPulses / dLengthReference) * -1;
            }
            else
            {
                dPulsesPerMeter = dEncoderPulses / dLengthReference;
            }

            MySettings.PulsesPerMeter = dPulsesPerMeter;
            MySettings.Save();
            // Shown with two decimals using the US number format, for example 2000 becomes
            // "2000.00".
            textBoxPulsesPerMeter.Text = dPulsesPerMeter.ToString("0.00", nfiUSA);


        }

        /// <summary>
        /// These toggle handlers only set flags such as bLiveDisplay, bNoiseDisplay, bSupplyCurrent
        /// and bReadDepth, which other code reads to decide what to poll or show.
        /// </summary>
        private void ToggleLiveDisplay_Unchecked(object sender, RoutedEventArgs e)
        {
            bLiveDisplay = false;
        }

        /// <summary>
        /// While peak watching is on, the same toggle's caption reads "Stop"; unchecking restores
        /// "Watch peak".
        /// </summary>
        private void TogglePeak_Checked(object sender, RoutedEventArgs e)
        {
            bNoiseDisplay = true;
            togglePeak.Content = "Stop";

        }

        private void TogglePeak_Unchecked(object sender, RoutedEventArgs e)
        {
            bNoiseDisplay = false;
            togglePeak.Content = "Watch peak";
        }

        private void ToggleSupplyCurrent_Unchecked(object sender, RoutedEventArgs e)
        {
            bSupplyCurrent = false;
        }

        private void ToggleSupplyCurrent_Checked(object sender, RoutedEventArgs e)
        {
            bSupplyCurrent = true;
        }

        private void ToggleReadDepth_Checked(object sender, RoutedEventArgs e)
        {
            bReadDepth = true;
        }

        private void ToggleReadDepth_Unchecked(object sender, RoutedEventArgs e)
        {
            bReadDepth = false;
        }

        /// <summary>
        /// The comma key is swallowed (Handled = true) and a point is inserted in its place,
        /// replacing any selection. Decimal input then matches the US culture parse in
        /// ButtonCalculatePulsesPerMeter_Click.
        /// </summary>
        private void TextBoxLengthReference_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.OemComma)
            {
                e.Handled = true;
                (sender as TextBox).SelectedText = ".";
            }
        }

        /// <summary>
        /// On close, the RS485 baud rate is reset and the settings are written before Excel is shut
        /// down. Any failure while closing the workbook, quitting Excel or releasing the COM
        /// objects is swallowed, so closing never throws from here; a workbook that fails to close
        /// still lets Excel quit.
        /// </summary>
        private void Window1_Closed(object sender, EventArgs e)
        {
            // The baud rate reset and the settings write come before any Excel call, so an Excel
            // failure cannot skip them.
            ResetBaudrateRS485();
            UpdateMySettings();
            ComLogTimeMessage(" Application end", "\n");
            try
            {
                // The first argument of Workbook.Close is SaveChanges, so true saves the workbook
                // as it closes.
                xlWb1.Close(true, misVal, misVal);
            }
            catch { }
            try
            {
                // Quit comes before the COM references are released: first the application, then
                // the workbook, then the worksheet.
                xlApp1.Quit();
                ReleaseExcelObject(xlApp1);
                ReleaseExcelObject(xlWb1);
                ReleaseExcelObject(xlWs1);
            }
            catch { }
           
        }
        /// <summary>
        /// Releases one COM reference through Marshal.ReleaseComObject. A failure is logged with
        /// the full exception text instead of being thrown.
        /// </summary>
        private void ReleaseExcelObject(object obj)
        {
            try
            {
                try
                {
                    Marshal.ReleaseComObject(obj);
                    obj = null;
                }
                catch (Exception ex)
                {
                    obj = null;
                    ComLogError("Unable to release Excel Object " + ex.ToString());
                }
            }
            finally
            {
                // Runs in finally, so a garbage collection is requested whether or not the release
                // succeeded.
                GC.Collect();
            }
        }

        /// <summary>
        /// The port is initialized only when FindSerialPorts reports a port, and the result is
        /// stored in bSerialPortInitalized. Otherwise the flag keeps its old value and the user
        /// gets a log entry and a sound.
        /// </summary>
        private void ButtonFindSerialPorts_Click(object sender, RoutedEventArgs e)
        {
            bool bFindPort1 = FindSerialPorts();
            if (bFindPort1)
            {
                bSerialPortInitalized = InitSerialPort();
                return;
            }
            ComLogError("no serial ports detected");
            System.Media.SystemSounds.Asterisk.Play();
        }

        /// <summary>
        /// Shifts the depth by one meter. The encoder pulses are reset first, then the new start
        /// depth is the current depth plus 1, and the displayed depth is the start plus pulses
        /// divided by pulses per meter.
        /// </summary>
        private void ButtonDepthMeterIncrement_Click(object sender, RoutedEventArgs e)
        {
            CommandResetEncoderPulses();
            dStartDepth = dDepth;
            dStartDepth++;
            // Example: dDepth 10.00 and iDepthEncoderPulses at 0 give a start of 11 and a depth of
            // 11.00. With dPulsesPerMeter at 0, double division gives infinity or NaN instead of
            // throwing.
            dDepth = dStartDepth + Convert.ToDouble(iDepthEncoderPulses) / dPulsesPerMeter;
            // Setting this text raises TextBoxDepthCounter_TextChanged, which parses the same
            // value back into dDepth.
            textBoxDepthCounter.Text = dDepth.ToString("0.00", nfiUSA);
            ComLogMessage(textBoxDepthCounter.Text, "m ");
        }

        /// <summary>
        /// Same steps as the meter increment, with a step of 0.01 m; 10.00 becomes 10.01 when no
        /// pulses are counted.
        /// </summary>
        private void ButtonDepthCentimeterIncrement_Click(object sender, RoutedEventArgs e)
        {
            CommandResetEncoderPulses();
            dStartDepth = dDepth;
            dStartDepth += 0.01;
            dDepth = dStartDepth + Convert.ToDouble(iDepthEncoderPulses) / dPulsesPerMeter;
            textBoxDepthCounter.Text = dDepth.ToString("0.00", nfiUSA);
            ComLogMessage(textBoxDepthCounter.Text, "m ");
        }

        /// <summary>
        /// Same steps as the meter increment, but one meter down; 10.00 becomes 9.00 when no pulses
        /// are counted.
        /// </summary>
        private void ButtonDepthMeterDecrement_Click(object sender, RoutedEventArgs e)
        {
            CommandResetEncoderPulses();
            dStartDepth = dDepth;
            dStartDepth--;
            dDepth = dStartDepth + Convert.ToDouble(iDepthEncoderPulses) / dPulsesPerMeter;
            textBoxDepthCounter.Text = dDepth.ToString("0.00", nfiUSA);
            ComLogMessage(textBoxDepthCounter.Text + " ", "\n");
        }

        /// <summary>
        /// Same steps with a step of 0.01 m down; 10.00 becomes 9.99 when no pulses are counted.
        /// </summary>
        private void ButtonDepthCentimeterDecrement_Click(object sender, RoutedEventArgs e)
        {
            CommandResetEncoderPulses();
            dStartDepth = dDepth;
            dStartDepth -= 0.01;
            dDepth = dStartDepth + Convert.ToDouble(iDepthEncoderPulses) / dPulsesPerMeter;
            textBoxDepthCounter.Text = dDepth.ToString("0.00", nfiUSA);
            ComLogMessage(textBoxDepthCounter.Text + " ", "\n");
        }

        /// <summary>
        /// The encoder pulses are reset on both check and uncheck, so each switch of the loop
        /// starts from a fresh count.
        /// </summary>
        private void CheckReadDepthCounterLoop_Checked(object sender, RoutedEventArgs e)
        {
            CommandResetEncoderPulses();
            bReadDepth = true;
        }

        private void CheckReadDepthCounterLoop_Unchecked(object sender, RoutedEventArgs e)
        {
            CommandResetEncoderPulses();
            bReadDepth = false;
        }

        /// <summary>
        /// Closes and disposes the serial port and forces the check box back to unchecked, whatever
        /// state the click left it in.
        /// </summary>
        private void CheckUSBOpen_Click(object sender, RoutedEventArgs e)
        {
            serialPort1.Close();
            serialPort1.Dispose();
            checkUSBOpen.IsChecked = false;
            labelStatusBar.Content = serialPort1.PortName + " is closed";

        }

        private void ToggleLiveDisplay_Checked(object sender, RoutedEventArgs e)
        {
            bLiveDisplay = true;
        }

        /// <summary>
        /// A new log file is started only while logging is switched on; otherwise the click has no
        /// effect.
        /// </summary>
        private void ButtonNewComLog_Click(object sender, RoutedEventArgs e)
        {
            if (checkComLog.IsChecked == true)
            {
                NewComlogFile();
            }
        }

        /// <summary>
        /// Channels are checked only after a successful connection; a failed connection shows "No
        /// connections" in the channel summary label.
        /// </summary>
        private void ButtonConnect2Unit1_Click(object sender, RoutedEventArgs e)
        {
            bool bReturn = Connect2Unit1();
            if (bReturn)
            {
                CheckChannels();
            }
            else
                labelSumChannels.Content = "No connections";

        }


        /// <summary>
        /// Limits the maximum stack count to the range 1 to 16 and writes the clamped value back to
        /// the text box. Text that does not parse becomes 4, and a stack number that does not parse
        /// becomes 1.
        /// </summary>
        private void CheckStackAuto_Checked(object sender, RoutedEventArgs e)
        {

            // Example: "20" becomes 16, "0" or "-3" become 1, and "abc" becomes 4 before the range
            // checks, which it passes.
            int iMaxNumberOfStack2;            
            bool bParse2 = int.TryParse(textBoxMaxNumberOfStacks.Text, out iMaxNumberOfStack2);
            if (!bParse2)
            {
                iMaxNumberOfStack2 = 4;
                textBoxMaxNumberOfStacks.Text = "4";
            }
            if (iMaxNumberOfStack2 > 16)
            {
                iMaxNumberOfStack2 = 16;
                textBoxMaxNumberOfStacks.Text = "16";
            }
            if (iMaxNumberOfStack2 < 1)
            {
                iMaxNumberOfStack2 = 1;
                textBoxMaxNumberOfStacks.Text = "1";
            }
            int iStackNumber;
            if (!int.TryParse(textBoxStackNumber.Text, out iStackNumber)) textBoxStackNumber.Text = "1";
            // Automatic stacking selects the second entry of both the SEG2 store and the preview
            // combo boxes.
            comboSEG2Store.SelectedIndex = 1;
            comboPreview.SelectedIndex = 1;
        }

        /// <summary>
        /// A right click on the traffic box clears all logged serial traffic from the view.
        /// </summary>
        private void TextBoxComTraffic_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
    
            textBoxComTraffic.Clear();
        }

        /// <summary>
        /// Automatic correlation selects the third entry of the SEG2 store, preview and stack
        /// source combo boxes.
        /// </summary>
        private void CheckCorrAuto_Checked(object sender, RoutedEventArgs e)
        {
            comboSEG2Store.SelectedIndex = 2;
            comboPreview.SelectedIndex = 2;
            comboStackSource.SelectedIndex = 2;
        }



        private void CheckComLog_Checked(object sender, RoutedEventArgs e)
        {
                if (swComLog == null) NewComlogFile();    // open the log when none is open
                MySettings.UseComLogFile = true;
                MySettings.Save();
        }

        /// <summary>
        /// Unchecking only stores the setting; an open log writer is left as it is.
        /// </summary>
        private void CheckComLog_Unchecked(object sender, RoutedEventArgs e)
        {
           
                MySettings.UseComLogFile = false;
                MySettings.Save();
        }

        /// <summary>
        /// Each settings check box handler below writes its flag and saves at once, so the choice
        /// survives a restart without relying on the close handler.
        /// </summary>
        private void CheckExcelRecordingSheet_Unchecked(object sender, RoutedEventArgs e)
        {

            MySettings.UseExelSheet = false;
            MySettings.Save();
        }

        private void CheckExcelRecordingSheet_Checked(object sender, RoutedEventArgs e)
        {
            MySettings.UseExelSheet = true;
            MySettings.Save();
        }
  

        /// <summary>
        /// On OK, the chosen folder gets a trailing backslash, so file names can be appended
        /// directly, and is shown and saved. On Cancel, nothing changes.
        /// </summary>
        private void ButtonComLogFolder_Click(object sender, RoutedEventArgs e)
        {
            
            System.Windows.Forms.FolderBrowserDialog dialog = new System.Windows.Forms.FolderBrowserDialog();
            dialog.SelectedPath = MySettings.ComLogFolder;
            System.Windows.Forms.DialogResult result = dialog.ShowDialog();
            dialog.ShowNewFolderButton = true;

            if (result == System.Windows.Forms.DialogResult.OK)
            {

                string sPath = dialog.SelectedPath + "\\";
                textBoxComLogPath.Text = sPath;
                MySettings.ComLogFolder = sPath;
                MySettings.Save();
            }


        }

        /// <summary>
        /// The "all" box works inverted: checking it unchecks every channel box, and unchecking it
        /// checks them all. Every item in listBoxChannels must be a CheckBox, because the direct
        /// cast throws InvalidCastException otherwise.
        /// </summary>
        private void CheckViewAllOnOff_Checked(object sender, RoutedEventArgs e)
        {
            foreach (var o in listBoxChannels.Items)
            {
                {
                    CheckBox cb = (CheckBox)o;

                    if (cb.IsChecked == true)
                    {
                        cb.IsChecked = false;
                    }
                }
            }
        }

        private void CheckViewAllOnOff_Unchecked(object sender, RoutedEventArgs e)
        {
            foreach (var o in listBoxChannels.Items)
            {
                {
                    CheckBox cb = (CheckBox)o;
                    if (cb.IsChecked == false)
                        cb.IsChecked = true;
                }

            }
        }

        /// <summary>
        /// Restores the default recording values, then calls UpdateRecordingParameter after all
        /// controls are set, so it reads the new values.
        /// </summary>
        private void ButtonDefault_Click(object sender, RoutedEventArgs e)
        {
            comboSampleRate.SelectedIndex = 3;
            textBoxRecordingTime.Text = "1000";
            textBoxSweepTime.Text = "500";
            labelSweepLagMs.Content = "500";
            textBoxTriggerDelay.Text = "0";
            UpdateRecordingParameter();
        }

        private void ButtonOpenExcelRecordingSheet_Click(object sender, RoutedEventArgs e)
        {     
            ExcelOpen();
        }

        /// <summary>
        /// Picks the first SEG2 folder. On OK, it is stored with a trailing backslash in
        /// Seg2Directory1, the text box and the settings.
        /// </summary>
        private void ButtonSEG2Folder1_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.FolderBrowserDialog dialog = new System.Windows.Forms.FolderBrowserDialog();
            dialog.SelectedPath = MySettings.Seg2Folder1;
            System.Windows.Forms.DialogResult result = dialog.ShowDialog();
            dialog.ShowNewFolderButton = true;

            if (result == System.Windows.Forms.DialogResult.OK)
            {
                Seg2Directory1 = dialog.SelectedPath + "\\";
                // Setting this text raises TextBoxSEG2Folder_TextChanged, which writes the same
                // path to the field and settings a second time.
                textBoxSEG2Folder.Text = Seg2Directory1;
                MySettings.Seg2Folder1 = Seg2Directory1;
                MySettings.Save();
            }
        }

        /// <summary>
        /// Sends the text of textBoxSendCommand and logs any reply. Nothing happens when the port
        /// is closed, and a command that SendCommand rejects is neither logged nor answered.
        /// </summary>
        private void SendTextBoxCommand()
        {
            if (!serialPort1.IsOpen)
                return;

            string strCommand = textBoxSendCommand.Text;


            bool bSendCommand = SendCommand(strCommand);
            if (!bSendCommand)
                return;

            ComLogCommand(strCommand);
            // Waits a fixed 50 ms for the device to answer. Only the bytes already buffered after
            // that pause are read, and a later part of the reply stays in the port buffer.
            Thread.Sleep(50);

            int iNumberInPort = serialPort1.BytesToRead;
            if (iNumberInPort == 0)
                return;

            // The buffer is sized from BytesToRead, and the characters read are logged as one
            // string.
            char[] charsRead = new char[iNumberInPort];
            serialPort1.Read(charsRead, 0, iNumberInPort);
            string strRead = new string(charsRead);
            ComLogMessage("\n", strRead);
        }

        private void ButtonSetCommand_Click(object sender, RoutedEventArgs e)
        {
            SendTextBoxCommand();
        }
        private void ButtonPorts_Click(object sender, RoutedEventArgs e)
        {
            FindSerialPorts();

        }

        /// <summary>
        /// Calls Connect2Units for units 11, 12 and 13 in turn, on the UI thread.
        /// </summary>
        private void ButtonCheckUnits_Click(object sender, RoutedEventArgs e)
        {
            Connect2Units(11);
            Connect2Units(12);
            Connect2Units(13);
        }

        /// <summary>
        /// Picks the backup SEG2 folder the same way as ButtonSEG2Folder1_Click; setting the text
        /// box also raises TextBoxBackupFolder_TextChanged.
        /// </summary>
        private void ButtonSEG2Folder2_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.FolderBrowserDialog dialog = new System.Windows.Forms.FolderBrowserDialog();
            dialog.SelectedPath = MySettings.Seg2Folder2;
            System.Windows.Forms.DialogResult result = dialog.ShowDialog();
            dialog.ShowNewFolderButton = true;
            if (result == System.Windows.Forms.DialogResult.OK)
            {
                Seg2Directory2 = dialog.SelectedPath + "\\";
                textBoxBackupFolder.Text = Seg2Directory2;
                MySettings.Seg2Folder2 = Seg2Directory2;
                MySettings.Save();
            }
        }

        /// <summary>
        /// Every text change, including each typed character, becomes the backup folder and is
        /// saved at once, with no check that the path exists.
        /// </summary>
        private void TextBoxBackupFolder_TextChanged(object sender, TextChangedEventArgs e)
        {
            Seg2Directory2 = textBoxBackupFolder.Text;
            MySettings.Seg2Folder2 = Seg2Directory2;
            MySettings.Save();
        }

        /// <summary>
        /// Shows the slider value as force and mass, both rounded to whole numbers. Example: 306
        /// gives 306/3 = 102 N and 306/30.6 = 10 kg.
        /// </summary>
        private void SliderPressOnCurrent_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            labelNewtonSet.Content = (sliderPressOnCurrent.Value / 3).ToString("0", nfiUSA) + " N  = " +
                (sliderPressOnCurrent.Value / 30.6).ToString("0", nfiUSA) + " kg";

        }

        /// <summary>
        /// Adds the entry "Unit " plus the parsed number, so "07" is stored as "Unit 7". Text that
        /// is not an integer is logged and the list is left unchanged.
        /// </summary>
        private void ButtonAddUnitNumber_Click(object sender, RoutedEventArgs e)
        {
            int iUnitNumber;
            bool bParse = int.TryParse(textBoxAddUnitNumber.Text, out iUnitNumber); 
            if (!bParse)
            {
                ComLogError("not integer!");
                return;
            }
            MySettings.ListAllUnits.Add("Unit " + iUnitNumber.ToString());
            MySettings.Save();
            textBoxAddUnitNumber.Text = "";
        }

        /// <summary>
        /// Removes the entry that matches "Unit " plus the parsed number, so "007" removes "Unit
        /// 7"; a number with no entry changes nothing.
        /// </summary>
        private void ButtonDeleteUnitNumber_Click(object sender, RoutedEventArgs e)
        {
            int iUnitNumber;
            bool bParse = int.TryParse(textBoxAddUnitNumber.Text, out iUnitNumber);
            if (!bParse)
            {
                ComLogError("not integer!");
                return;
            }
            MySettings.ListAllUnits.Remove("Unit " + iUnitNumber.ToString());
            textBoxAddUnitNumber.Text = "";
        }

        /// <summary>
        /// Each DropDownClosed handler below saves the combo's SelectedIndex, which WPF reports as
        /// -1 when nothing is selected.
        /// </summary>
        private void ComboSettings_DropDownClosed(object sender, EventArgs e)
        {
                MySettings.IndexSettings = comboSettings.SelectedIndex;
                MySettings.Save();
        }

        private void ComboWatchUnit_DropDownClosed(object sender, EventArgs e)
        {
            MySettings.IndexWatchUnit = comboWatchUnit.SelectedIndex;
            MySettings.Save();
        }

        private void ComboBoxCabletestUnit_DropDownClosed(object sender, EventArgs e)
        {
            MySettings.IndexCabletestUnit = comboBoxCabletestUnit.SelectedIndex;
            MySettings.Save();
        }

        private void ComboBoxReferenceSweepUnit_DropDownClosed(object sender, EventArgs e)
        {
            MySettings.IndexReferenceSweepUnit = comboBoxReferenceSweepUnit.SelectedIndex;
            MySettings.Save(); 
        }

        private void ComboBoxDownloadUnit_DropDownClosed(object sender, EventArgs e)
        {
            MySettings.IndexDownloadUnit = comboBoxDownloadUnit.SelectedIndex;
            MySettings.Save(); 
        }

        private void ComboBoxCorrelationUnit_DropDownClosed(object sender, EventArgs e)
        {
            MySettings.IndexCorrelationUnit = comboBoxCorrelationUnit.SelectedIndex;
            MySettings.Save(); 
        }

        private void ComboSignalTriggerUnit_DropDownClosed(object sender, EventArgs e)
        {
            MySettings.IndexSignalTriggerUnit = comboSignalTriggerUnit.SelectedIndex;
            MySettings.Save();
        }

        private void ComboClamping_DropDownClosed(object sender, EventArgs e)
        {
            MySettings.IndexClampingUnit = comboClamping.SelectedIndex;
            MySettings.Save(); 
        }

        private void ComboTriggerUnit_DropDownClosed(object sender, EventArgs e)
        {
            MySettings.IndexTriggerUnit = comboTriggerUnit.SelectedIndex;
            MySettings.Save(); 
        }

        private void ComboBoxUnitPermanentSettings_DropDownClosed(object sender, EventArgs e)
        {
            MySettings.IndexPermanentSettings = comboBoxUnitPermanentSettings.SelectedIndex;
            MySettings.Save(); 
        }

        private void ComboBoxLiveUnit_DropDownClosed(object sender, EventArgs e)
        {
            MySettings.IndexLiveUnit = comboBoxLiveUnit.SelectedIndex;
            MySettings.Save(); 
        }




        /// <summary>
        /// Restarts timer10Hz after editing, the counterpart to the GotFocus handler that stops it
        /// while the row is being typed.
        /// </summary>
        private void TextBoxExcelRowCounter_LostFocus(object sender, RoutedEventArgs e)
        {
            if (bExcelSheetOpen)
                timer10Hz.Start();
        }

        /// <summary>
        /// Parses the typed Excel row into CurrentExcelRow, held between StartExcelRow and 9999. It
        /// is ignored while no sheet is open.
        /// </summary>
        private void TextBoxExcelRowCounter_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!bExcelSheetOpen)
                return;
            int iTemp;
            bool bParse = int.TryParse(textBoxExcelRowCounter.Text, out iTemp);
            if (!bParse)
            {
                iTemp = 0;
                // Text that does not parse is replaced by StartExcelRow. Setting Text raises this
                // handler again, which then parses that value.
                textBoxExcelRowCounter.Text = StartExcelRow.ToString();
            }
            if (iTemp > 9999)
            {
                iTemp = 9999;
            }
            // Example: with StartExcelRow 2, typing "1" gives row 2 and "12000" gives row 9999.
            // The text box keeps the typed text, and only the field is clamped.
            if (iTemp < StartExcelRow)
            {
                iTemp = StartExcelRow;
            }
            CurrentExcelRow = iTemp;

        }

        private void TextBoxExcelRowCounter_GotFocus(object sender, RoutedEventArgs e)
        {
            if (bExcelSheetOpen)
                timer10Hz.Stop();
        }

        /// <summary>
        /// A double click on the depth label switches to the tab at index 7 and puts the focus in
        /// the depth counter box.
        /// </summary>
        private void labelDepthLeft_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            tabControl1.SelectedIndex = 7;
            textBoxDepthCounter.Focus();
        }

        /// <summary>
        /// Moves the row down by one, but never below StartExcelRow; a row at or under it is set to
        /// StartExcelRow.
        /// </summary>
        private void ButtonExcelRowDecrement_Click(object sender, RoutedEventArgs e)
        {
            if (!bExcelSheetOpen)
                return;
            int iTemp = CurrentExcelRow;
            if (iTemp <= StartExcelRow)
            {
                iTemp = StartExcelRow;
            }
            else
            {
                iTemp--;
            }
            CurrentExcelRow = iTemp;
            // Writing the text raises TextBoxExcelRowCounter_TextChanged, which parses the same
            // value back into CurrentExcelRow.
            textBoxExcelRowCounter.Text = CurrentExcelRow.ToString();


        }

        private void buttonResizeWindow_Click(object sender, RoutedEventArgs e)
        {
            ResetWindowSize();
        }

        private void checkUploadSweepPackets_Checked(object sender, RoutedEventArgs e)
        {
            MySettings.UseSweepPackets = true;
            MySettings.Save();
        }

        private void checkUploadSweepPackets_Unchecked(object sender, RoutedEventArgs e)
        {

            MySettings.UseSweepPackets = false;
            MySettings.Save();

        }

        private void CheckReadBytePackages_Checked(object sender, RoutedEventArgs e)
        {
            MySettings.UsePackets = true;
            MySettings.Save();
        }

        private void CheckReadBytePackages_Unchecked(object sender, RoutedEventArgs e)
        {
            MySettings.UsePackets = false;
            MySettings.Save();
        }

        private void CheckUseChecksum_Checked(object sender, RoutedEventArgs e)
        {
            MySettings.UseChecksum = true;
            MySettings.Save();
        }

        private void CheckUseChecksum_Unchecked(object sender, RoutedEventArgs e)
        {
            MySettings.UseChecksum = false;
            MySettings.Save();
        }


        /// <summary>
        /// A row above 9999 is set back to 9999, and any other row moves up by one. The text box is
        /// then updated, which raises the TextChanged handler.
        /// </summary>
        private void ButtonExcelRowIncrement_Click(object sender, RoutedEventArgs e)
        {
            if (!bExcelSheetOpen)
                return;
            int iTemp = CurrentExcelRow;
            if (iTemp > 9999)
            {
                iTemp = 9999;
            }
            else
            {
                iTemp++;
            }
            CurrentExcelRow = iTemp;
            textBoxExcelRowCounter.Text = CurrentExcelRow.ToString();
        }




        private void CheckOverwrite_Checked(object sender, RoutedEventArgs e)
        {
            MySettings.PreventOverwrite = true;
            MySettings.Save();
        }

        private void CheckOverwrite_Unchecked(object sender, RoutedEventArgs e)
        {
            MySettings.PreventOverwrite = false;
            MySettings.Save();
        }

        /// <summary>
        /// Writes to the recording sheet only while it is open; otherwise the click does nothing.
        /// </summary>
        private void ButtonExcelWrite_Click(object sender, RoutedEventArgs e)
        {
            if (!bExcelSheetOpen)
                return;
            ExcelMessage("");
        }


        /// <summary>
        /// Parses the box straight into dDepth. A failed parse leaves dDepth at 0, because TryParse
        /// sets its out value to zero, and plays a sound and logs an error.
        /// </summary>
        private void TextBoxDepthCounter_TextChanged(object sender, TextChangedEventArgs e)
        {
            bool bParse1 = double.TryParse(textBoxDepthCounter.Text, numStyle, cultUSA, out dDepth);
            if (!bParse1)
            {
                System.Media.SystemSounds.Asterisk.Play();
                ComLogError("DepthCounter is not valid! use floating point number i.e. 100.23");
            }
        }

        private void TextBoxSEG2Folder_TextChanged(object sender, TextChangedEventArgs e)
        {
            Seg2Directory1 = textBoxSEG2Folder.Text;
            MySettings.Seg2Folder1 = Seg2Directory1;
            MySettings.Save();

        }

    

        private void ButtonUploadSweep_Click(object sender, RoutedEventArgs e)
        {
          UploadSweep();
        }

        /// <summary>
        /// Starts a sweep upload unless a reception is running. The two flags are set before
        /// anything is sent, and a reset command goes out ahead of the upload command.
        /// </summary>
        private void UploadSweep()
        {
            if (bReceiving)
                return;

            bSweepUploadComplete = false;
            bSweepUploading = true;
            string sResetCommand = "lc 1 r";

            SendCommand(sResetCommand);
            ComLogCommand(sResetCommand);
            string strCommand;
            // Each combo text is split on spaces and its second word is used, so "Unit 12" gives
            // "12". A text with no space makes index 1 throw IndexOutOfRangeException.
            string[] saSweepUnit = comboBoxReferenceSweepUnit.Text.Split(' ');
            string[] saSweepChannel = comboBoxReferenceSweepChannel.Text.Split(' ');
            string[] saDownloadUnit = comboBoxDownloadUnit.Text.Split(' ');
            string[] saSweepNumber = comboBoxDownloadSweepNumber.Text.Split(' ');


    
            if (checkUploadSweepPackets.IsChecked == true)
            {
                // Example: unit 12, channel 3, download unit 11, sweep 2 and 1000 samples give "ss
                // 12 3 11 2 1000 p". The trailing " p" is added only when packet upload is
                // checked.
                strCommand = "ss " + saSweepUnit[1] + " " + saSweepChannel[1] + " " + saDownloadUnit[1] + " " + saSweepNumber[1] + " " + iSamplesToRead.ToString() + " p";
            }
            else
            {
                strCommand = "ss " + saSweepUnit[1] + " " + saSweepChannel[1] + " " + saDownloadUnit[1] + " " + saSweepNumber[1] + " " + iSamplesToRead.ToString();
            }
            SendCommand(strCommand);
            ComLogCommand(strCommand);
        }

        /// <summary>
        /// The signal trigger is enabled only while no reception is running.
        /// </summary>
        private void ButtonSignalTrigger_Click(object sender, RoutedEventArgs e)
        {
            if (bReceiving)
                return;
   
              CommandEnableSignalTrigger();
        }

        /// <summary>
        /// timer10Hz is paused while the file counter box has focus and restarted when it loses
        /// focus.
        /// </summary>
        private void TextBoxFileCounter_GotFocus(object sender, RoutedEventArgs e)
        {
            timer10Hz.Stop();
        }

        private void TextBoxFileCounter_LostFocus(object sender, RoutedEventArgs e)
        {
            timer10Hz.Start();
        }

        /// <summary>
        /// Parses the typed file number into iSeg2FileCounter, clamped to 0 to 9999. Text that does
        /// not parse resets the box to "0"; out-of-range text stays as typed while the field is
        /// clamped.
        /// </summary>
        private void TextBoxFileCounter_TextChanged(object sender, TextChangedEventArgs e)
        {
            int iTemp;
            bool bParse = int.TryParse(textBoxFileCounter.Text, out iTemp);
            if (!bParse)
            {
                iTemp = 0;
                textBoxFileCounter.Text = "0";
            }
            if (iTemp > 9999)
            {
                iTemp = 9999;
            }
            if (iTemp < 0)
            {
                iTemp = 0;
            }
            iSeg2FileCounter = iTemp;
        }

        /// <summary>
        /// A right click sets the counter field to 1 without changing the text box.
        /// </summary>
        private void TextBoxFileCounter_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            iSeg2FileCounter = 1;
        }

        /// <summary>
        /// Starts from the number in the text box, not from iSeg2FileCounter, and updates only the
        /// field. int.Parse throws FormatException if the text is not an integer.
        /// </summary>
        private void ButtonFileCounterIncrement_Click(object sender, RoutedEventArgs e)
        {
            int iTemp = int.Parse(textBoxFileCounter.Text);
            iTemp++;
            if (iTemp > 9999)
            {
                iTemp = 9999;
            }
            if (iTemp < 0)
            {
                iTemp = 0;
            }
            iSeg2FileCounter = iTemp;
        }

        /// <summary>
        /// Counterpart of the increment: the text value minus one, clamped to 0 to 9999, goes into
        /// iSeg2FileCounter only; "0" stays 0.
        /// </summary>
        private void ButtonFileCounterDecrement_Click(object sender, RoutedEventArgs e)
        {
            int iTemp = int.Parse(textBoxFileCounter.Text);
            iTemp--;
            if (iTemp > 9999)
            {
                iTemp = 9999;
            }
            if (iTemp < 0)
            {
                iTemp = 0;
            }
            iSeg2FileCounter = iTemp;
        }

        private void ButtonResetDepthCounter_Click(object sender, RoutedEventArgs e)
        {
            CommandResetDephtCounter();
        }

        private void TextBoxDepth_TextInput(object sender, TextCompositionEventArgs e)
        {
        }

        private void TextBoxDepth_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
        }

        private void ButtonSetDepth_Click(object sender, RoutedEventArgs e)
        {
            CommandSetStartDepth();
        }



        private void ButtonDoStack_Click(object sender, RoutedEventArgs e)
        {
            DoStack();
        }

        /// <summary>
        /// Does nothing while receiving. A stack number that does not parse becomes 1 before it is
        /// sent. The stack command is sent before the state flags are set.
        /// The button for the current stack (1 to 16) is highlighted, then the stack number moves
        /// forward, stopping at 16.
        /// </summary>
        private void DoStack()
        {
            if (bReceiving)
                return;

            int iCurrentStackNumber;
            // The stack number used for this stack is shown in textBoxStack further down, whatever
            // happens to the counter.
            if (!int.TryParse(textBoxStackNumber.Text, out iCurrentStackNumber)) { iCurrentStackNumber = 1; textBoxStackNumber.Text = "1"; }
            CommandDoStack();
            bStackComplete = false;
            bStacking = true;
            // Numbers outside 1 to 16 match no case, so no button is highlighted, but the command
            // has already been sent.
            switch (iCurrentStackNumber)
            {
                case 1:
                    buttonStack1.Background = Brushes.Chartreuse;
                    break;
                case 2:
                    buttonStack2.Background = Brushes.Chartreuse;
                    break;
                case 3:
                    buttonStack3.Background = Brushes.Chartreuse;
                    break;
                case 4:
                    buttonStack4.Background = Brushes.Chartreuse;
                    break;
                case 5:
                    buttonStack5.Background = Brushes.Chartreuse;
                    break;
                case 6:
                    buttonStack6.Background = Brushes.Chartreuse;
                    break;
                case 7:
                    buttonStack7.Background = Brushes.Chartreuse;
                    break;
                case 8:
                    buttonStack8.Background = Brushes.Chartreuse;
                    break;
                case 9:
                    buttonStack9.Background = Brushes.Chartreuse;
                    break;
                case 10:
                    buttonStack10.Background = Brushes.Chartreuse;
                    break;
                case 11:
                    buttonStack11.Background = Brushes.Chartreuse;
                    break;
                case 12:
                    buttonStack12.Background = Brushes.Chartreuse;
                    break;
                case 13:
                    buttonStack13.Background = Brushes.Chartreuse;
                    break;
                case 14:
                    buttonStack14.Background = Brushes.Chartreuse;
                    break;
                case 15:
                    buttonStack15.Background = Brushes.Chartreuse;
                    break;
                case 16:
                    buttonStack16.Background = Brushes.Chartreuse;
                    break;
            }
            textBoxStack.Text = iCurrentStackNumber.ToString();

            // Example: "5" highlights buttonStack5 and leaves "6" for the next stack; "16"
            // highlights buttonStack16 and stays at 16.
            if (iCurrentStackNumber > 0 & iCurrentStackNumber < 16)
            {
                iCurrentStackNumber++;
                textBoxStackNumber.Text = iCurrentStackNumber.ToString();
            }
        }

        /// <summary>
        /// The number moves up only within 1 to 16, and down only from 2 to 16, so out-of-range
        /// text, or text that is not a number, leaves it unchanged.
        /// </summary>
        private void ButtonStackCounterIncrement_Click(object sender, RoutedEventArgs e)
        {
            int iStackNumber;
            int.TryParse(textBoxStackNumber.Text, out iStackNumber);
            
            if (iStackNumber > 0 & iStackNumber < 16)
            {
                iStackNumber++;
                textBoxStackNumber.Text = iStackNumber.ToString();
            }
        }

        private void ButtonStackCounterDecrement_Click(object sender, RoutedEventArgs e)
        {
            int iStackNumber;
            // Text that does not parse leaves iStackNumber at 0, which is outside both ranges, so
            // nothing changes.
            int.TryParse(textBoxStackNumber.Text, out iStackNumber);
            
            if (iStackNumber > 1 & iStackNumber < 17)
            {
                iStackNumber--;
                textBoxStackNumber.Text = iStackNumber.ToString();
            }
        }

        public void Dispose()
        {
            Window1.Dispose();
        }
    }
}
