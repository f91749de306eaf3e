/*
 * Sends short text commands over the serial port to numbered units, reads their replies, and
 * writes rows into an Excel recording sheet. The commands drive a clamping arm motor, recording
 * triggers, stacking and correlation, and a depth encoder. A typical method builds a two-letter
 * command plus a unit number, sends it with SendCommand, logs it, sleeps a few milliseconds, then
 * reads whatever BytesToRead reports in one go, treating a reply equal to the command text as an
 * echo. The completion checks instead poll the port until a single '1' arrives or a timeout
 * passes. Window fields carry state between methods: GetArmAngle fills iArmAngle and
 * iLastMotorCurrent, which ExcelMessage later records, and ExcelOpen must have created xlApp1 and
 * xlWs1 and set CurrentExcelRow before ExcelMessage writes rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.IO;
using Excel = Microsoft.Office.Interop.Excel;
using System.Reflection;
using System.Diagnostics;
using Microsoft.Win32;
using System.Windows.Threading;

namespace Vibro22
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window, IDisposable
    {
        // ExcelRecordingSheet
        private void ExcelOpen()
        {
            // When recording is switched off the method leaves bExcelSheetOpen false and never
            // shows the dialog, so no workbook is created.
            if (checkExcelRecordingSheet.IsChecked == false)
            {
                ComLogMessage("Excel check not checked", "\n");
                bExcelSheetOpen = false;
                return;
            }
            // Create OpenFileDialog 
            OpenFileDialog dlg = new OpenFileDialog();
            // Set filter for file extension and default file extension 
            dlg.Filter = "Excel files (*.xlsx) | *.xlsx; *.XLSX; *.xls; *.XLS | All files (*.*)|*.*";
            // The dialog starts in the folder stored in MySettings.Seg2Folder1, not in the folder
            // of the last recording sheet.
            dlg.InitialDirectory = MySettings.Seg2Folder1;

            dlg.Title = "Select one file only";
            // Display OpenFileDialog by calling ShowDialog method 
            Nullable<bool> result = dlg.ShowDialog();
            // Get the selected file name and display in a TextBox 
            if (result == true)
            {
                // Open document 
                sExcelFileName = dlg.FileName;
                // The chosen path is saved to settings right away, before Excel is started, so it
                // persists even if opening the workbook later throws.
                MySettings.ExcelRecordingSheet = sExcelFileName;

                MySettings.Save();
                labelExcelRecordingSheet.Content = sExcelFileName;
            }
            else
                return;

            // If the dialog is cancelled, the method has already returned above, leaving
            // bExcelSheetOpen and the previous workbook fields as they were.
            Cursor = null;

            xlApp1 = new Excel.Application();
            // Excel is not installed
            if (xlApp1 == null)
            {
                ComLogMessage("Excel is not installed", "\n");
                sExcelFileName = string.Empty;
                bExcelSheetOpen = false;
                return;
            }
            // In the Excel interop Workbooks.Open call, the second argument is UpdateLinks and the
            // third is ReadOnly; passing false opens the workbook for writing, which ExcelMessage
            // needs. Missing.Value leaves every other option at Excel's default.
            xlWb1 = xlApp1.Workbooks.Open(sExcelFileName,
                    3,
                    false,
                    Missing.Value,
                    Missing.Value,
                    Missing.Value,
                    Missing.Value,
                    Missing.Value,
                    Missing.Value,
                    Missing.Value,
                    Missing.Value,
                    Missing.Value,
                    Missing.Value,
                    Missing.Value,
                    Missing.Value);
            // Only the first sheet of the workbook is used; Excel sheet indexes start at 1, not 0.
            xlWs1 = xlWb1.Sheets[1];
            xlApp1.Visible = true;
            bExcelSheetOpen = true;
            // Every newly opened sheet starts writing at StartExcelRow, so the first ExcelMessage
            // call after opening also fills the header cells.
            CurrentExcelRow = StartExcelRow;
            textBoxExcelRowCounter.Text = CurrentExcelRow.ToString();
        }

        private void ExcelMessage(string s1)
        {

            // The force text is the absolute motor current divided by 3 and rounded to a whole
            // number; for example, a current of -450 gives "150".
            string sNewtonCurrent = (Math.Abs(iLastMotorCurrent) / 3.0).ToString("0", nfiUSA);
            string sDepth = dDepth.ToString("0.00", nfiUSA);
            // These strings are built before the check, so they are computed even when no Excel
            // instance exists and nothing is written.
            if (xlApp1 == null)
            { // Excel is not installed
                return;
            }
            try
            {
                // One row per call: column 1 depth, 2 the caller's text, 3 the time as
                // hours:minutes, 4 the force in N, 5 the arm angle, 6 the accumulated error text.
                xlWs1.Cells[CurrentExcelRow, 1] = sDepth;
                xlWs1.Cells[CurrentExcelRow, 2] = s1;
                xlWs1.Cells[CurrentExcelRow, 3] = DateTime.Now.ToString("HH:mm");
                xlWs1.Cells[CurrentExcelRow, 4] = sNewtonCurrent + " N";
                xlWs1.Cells[CurrentExcelRow, 5] = iArmAngle.ToString() + "°";
                xlWs1.Cells[CurrentExcelRow, 6] = sErrors;

                // Only on the first row of a sheet are the recording parameters copied into fixed
                // cells C34 to C38, so later rows do not overwrite them.
                if (CurrentExcelRow == StartExcelRow)
                {
                    xlWs1.Cells[34, 3] = comboSampleRate.Text;
                    xlWs1.Cells[35, 3] = textBoxRecordingTime.Text;
                    xlWs1.Cells[36, 3] = textBoxSweepTime.Text;
                    xlWs1.Cells[37, 3] = labelSweepLagMs.Content;
                    xlWs1.Cells[38, 3] = textBoxTriggerDelay.Text;
                }
                // The row counter advances only after all writes succeed; if a cell write throws,
                // the next call writes to the same row again.
                CurrentExcelRow++;
                textBoxExcelRowCounter.Text = CurrentExcelRow.ToString();
            }
            catch
            {
                ComLogMessage("Excel write error", "\n");
            }
        }

        private void CommandReadVersion(int iUnit)
        {
            // Returns silently on a closed port, unlike the other read commands, which log an
            // error.
            if (serialPort1.IsOpen == false)
            {
                return;
            }
            string sCommand = "ve " + iUnit.ToString();
            if (SendCommand(sCommand) == false) return;
            ComLogCommand(sCommand);
            // wait 30 ms after read command
            System.Threading.Thread.Sleep(30);
            Int32 iCount = serialPort1.BytesToRead;
            if (iCount == 0)
            {
                ComLogMessage("?", "");
                return;
            }
            char[] cBuffer = new char[iCount];
            serialPort1.Read(cBuffer, 0, iCount);
            string s1 = new string(cBuffer);

            // If the unit sends back the command text itself, the reply is logged as an echo error
            // instead of as a version.
            if (sCommand == s1)
            {// echo
                ComLogError("echo error");
                return;
            }
            string s2;
            // Units numbered above 10 are shown with the RS485 baud rate and the others with the
            // USB baud rate; for example, unit 12 uses comboBaudRS485.
            if (iUnit > 10)
                s2 = comboBaudRS485.Text;
            else
                s2 = comboBaudUSB.Text;
            ComLogMessage(s1, " " + s2 + "\n");
        }

        private void CommandReadHeading()
        {
            if (serialPort1.IsOpen == false)
            {
                ComLogError("serial port closed");
                return;
            }
            // The unit number is the second space-separated word of the combo text; any text that
            // does not split into exactly two words makes the method return without sending.
            string[] sa1 = comboClamping.Text.Split(' ');
            if (sa1.Length != 2) return;


            string sCommand = "co " + sa1[1] + " h";
            if (SendCommand(sCommand) == false) return;
            ComLogCommand(sCommand);
            // wait 30 ms after read command
            System.Threading.Thread.Sleep(30);
            Int32 iCount = serialPort1.BytesToRead;
            if (iCount == 0)
            {
                ComLogMessage(" ? ", "");
                return;
            }
            char[] cBuffer = new char[iCount];
            serialPort1.Read(cBuffer, 0, iCount);
            string s1 = new string(cBuffer);
            // The raw reply is logged before the echo check, so an echo appears in the log both as
            // a message and as an error.
            ComLogMessage(s1, "\n");
            if (sCommand == s1)
            {// echo
                ComLogError("echo error");
                return;
            }
            int iHeading;
            // The unit reports the heading in tenths of a degree; a reply that is not an integer
            // is replaced by 3599, which displays as 359.9 degrees.
            bool b1 = int.TryParse(s1, out iHeading);
            if (b1 == false)
                iHeading = 3599;// Compass error
            double dHeading = iHeading / 10.0;
            // Adds a quarter turn and wraps at 360; for example, a reply of 3000 gives 300.0
            // degrees and a heading90 of 390 % 360 = 30.
            double dHeading90 = (dHeading + 90.0) % 360.0;
            labelHeading90.Content = dHeading90.ToString("0", nfiUSA);
            textBoxHeading.Text = dHeading.ToString("0", nfiUSA);
            textBoxOrientation.Text = textBoxHeading.Text;
            // Integer division drops the tenths here, so a reply of 1237 shows "North 123°", while
            // the text box rounds 123.7 to "124".
            labelCompassLeft.Content = "North " + (iHeading / 10).ToString() + "°";
            // The needle is turned back by the heading about the canvas centre so it points north.
            lineNordZeiger.RenderTransform = new RotateTransform(-dHeading, 100, 100);
        } // CommandReadHeading

        private void DrawStrom(int iStrom, int iZeit)
        {
            // Current is scaled by one quarter and time by one tenth; for example, a current of
            // 800 and a time of 1500 give 200 and 150.
            double y1 = Convert.ToDouble(iStrom) / 4.0;
            double x1 = Convert.ToDouble(iZeit) / 10.0;
            Line line1 = new Line();
            line1.StrokeThickness = 1.0;
            line1.Stroke = System.Windows.Media.Brushes.Green;
            line1.X1 = x1;
            line1.X2 = x1;
            line1.Y1 = x1;
            line1.Y2 = y1;
        }

        private void GetArmAngle()
        {
            if (serialPort1.IsOpen == false)
            {
                ComLogError("serial port closed");
                return;
            }
            string[] sa1 = comboClamping.Text.Split(' ');
            if (sa1.Length != 2) return;


            // Requests the arm status from the clamping unit; the reply is expected as five
            // space-separated integers.
            string sCommand = "ar " + sa1[1] + " g";
            if (SendCommand(sCommand) == false) return;
            ComLogCommand(sCommand);
            string[] sa2 = comboBoxReadTolerance.Text.Split(' ');
            // The wait is the first word of the read tolerance text plus 20 ms; for example, "100
            // ms" waits 120 ms. int.Parse throws if that word is not a number.
            System.Threading.Thread.Sleep(int.Parse(sa2[0]) + 20);
            Int32 iCount = serialPort1.BytesToRead;

            // Replies shorter than 9 characters are rejected before reading, so they stay in the
            // port buffer.
            if (iCount < 9)
            {
                ComLogError(iCount.ToString() + " bytes");
                return;
            }

            char[] cBuffer = new char[iCount];
            serialPort1.Read(cBuffer, 0, iCount);
            string s1 = new string(cBuffer);
            if (s1 == string.Empty) return;

            string[] sa1a = s1.Split(' ');
            if (sa1a[0] == string.Empty) return;

            // At least five fields are needed: shut-off reason, arm angle, motor current, running
            // time in hundredths of a second, and cable head voltage in tenths of a volt.
            if (sa1a.Length < 5) return;

            // iShutOffReason   
            // 0 = unknown, 1 = clamped, 2 = heavy overcurrent, 3 = timer expired, 4 = user stop,
            // 5 = minimum angle reached, 6 = maximum angle reached, 7 = under voltage, 9 = running
            bool b1 = int.TryParse(sa1a[0], out iShutOffReason);
            // Each TryParse writes straight into a field, and a failed parse sets that field to 0.
            // An early return therefore leaves the earlier fields updated and the failing one
            // zeroed, while no display is refreshed.
            if (!b1) return;
            // iArmAngle
            b1 = int.TryParse(sa1a[1], out iArmAngle);
            if (!b1) return;
            // iLastMotorCurrent
            b1 = int.TryParse(sa1a[2], out iLastMotorCurrent);
            if (!b1) return;
            // iLastRunningTimeX100
            b1 = int.TryParse(sa1a[3], out iLastRunningTimeX100);
            if (!b1) return;
            // iCableheadVoltageX10
            b1 = int.TryParse(sa1a[4], out iCableheadVoltageX10);
            if (!b1) return;

            // The running time is reported in hundredths of a second; for example, 1234 becomes
            // 12.34 and is shown as "12.3".
            double dRunningTime = Convert.ToDouble(iLastRunningTimeX100) / 100.0;
            labelGetAngle.Content = iArmAngle.ToString() + "°";
            // status bar
            labelAngleLeft.Content = "Arm " + iArmAngle.ToString() + "°";
            sliderAngle.Value = iArmAngle;
            // DrawStrom
            DrawStrom(iLastMotorCurrent, iLastRunningTimeX100);
            // progress bar
            progressBarMotorCurrent.Value = Math.Abs(iLastMotorCurrent);
            // text box
            labelMotorCurrent.Content = iLastMotorCurrent.ToString();
            // Shows the current divided by 3 as newtons and divided by 30.6 as kilograms; for
            // example, 306 gives "102 N  = 10 kg".
            labelNewtonActuell.Content = (Math.Abs(iLastMotorCurrent) / 3.0).ToString("0", nfiUSA)
                                            + " N  = " + (Math.Abs(iLastMotorCurrent) / 30.6).ToString("0", nfiUSA)
                                            + " kg";
            labelRunningTime.Content = dRunningTime.ToString("0.0", nfiUSA);
            // The voltage is reported in tenths of a volt; for example, 245 is shown as "24.5 V".
            labelCablehead.Content = (iCableheadVoltageX10 / 10.0).ToString(nfiUSA) + " V";
            ProgressBarCablehead.Value = iCableheadVoltageX10 / 10.0;

            string sReason = string.Empty;
            // Every reason except "running" and unknown codes clears bMotorRunning; that flag
            // gates RelaxArm, PressOn and Release. Code 0 also leaves the status bar unchanged.
            switch (iShutOffReason)
            {
                case 0: sReason = "unknown";
                    break;
                case 1: sReason = "clamped with normal current";
                    labelStatusBar.Content = "clamped with " + labelNewtonActuell.Content;
                    bMotorRunning = false;
                    // get heading
                    CommandReadHeading();
                    if (checkBoxSoundReady.IsChecked == true)
                        System.Media.SystemSounds.Asterisk.Play();
                    break;
                case 2: sReason = "blocking with heavy overcurrent";
                    labelStatusBar.Content = sReason;
                    bMotorRunning = false;
                    break;
                case 3: sReason = "timer expired";
                    labelStatusBar.Content = sReason;
                    bMotorRunning = false;
                    break;
                case 4: sReason = "user stop";
                    labelStatusBar.Content = sReason;
                    bMotorRunning = false;
                    break;
                case 5: sReason = "minimum angle reached";
                    labelStatusBar.Content = sReason;
                    bMotorRunning = false;
                    break;
                case 6: sReason = "maximum angle reached";
                    labelStatusBar.Content = sReason;
                    bMotorRunning = false;
                    break;
                case 7: sReason = "undervoltage";
                    labelStatusBar.Content = sReason;
                    bMotorRunning = false;
                    break;
                case 9: sReason = "running";
                    // While the arm is running, the status bar shows the clamping force only for
                    // positive currents, so a negative current leaves the previous status text.
                    if (iLastMotorCurrent > 0)
                    {
                        labelStatusBar.Content = "clamping with " + labelNewtonActuell.Content;
                    }
                    break;
                default: break;
            }
            ComLogMessage(s1 + " " + sReason, "\n");
            labelReason.Content = sReason + " (" + iLastMotorCurrent.ToString() + " mA)";

        }// GetArmAngle

        private void RelaxArm()
        {
            // Switches the window to the fourth tab, where the arm controls appear to be, before
            // anything is sent.
            tabControl1.SelectedIndex = 3;
            string[] sa1 = comboClamping.Text.Split(' ');
            if (sa1.Length != 2) return;

            // The relax command is sent only while the motor is idle; otherwise the call only
            // switches tabs and stops the depth reading loop.
            if (bMotorRunning == false)
            {
                string sCommand = "ar " + sa1[1] + " 0";
                if (SendCommand(sCommand) == false) return;
                ComLogCommand(sCommand);
                ComLogTimeMessage("relax", "\n");
                labelStatusBar.Content = "relaxed";
            }
            // Stops the depth reading loop; this is reached only if the unit text parsed and, when
            // a command was sent, the send succeeded.
            checkReadDepthCounterLoop.IsChecked = false;
            bReadDepth = false;
        }// RelaxArm

        private void PressOn()
        {
            tabControl1.SelectedIndex = 3;
            string[] sa1 = comboClamping.Text.Split(' ');
            if (sa1.Length != 2) return;

            if (bMotorRunning == false)
            {
                // The clamp command carries the press-on current and the target angle, taken from
                // label texts; for example, "ar 3 1 500 45".
                string sCommand = "ar " + sa1[1] + " 1 " + labelPressOnCurrent.Content + " " + labelSliderPressOnAngle.Content;
                if (SendCommand(sCommand) == false) return;
                ComLogCommand(sCommand);
                // Marks the motor as running so further arm commands are refused until GetArmAngle
                // reports a stop reason or MotorStop is called; iMotorSeconds restarts at zero.
                bMotorRunning = true;
                bPressing = true;
                iMotorSeconds = 0;
                ComLogTimeMessage("clamp", "\n");
            }
            checkReadDepthCounterLoop.IsChecked = false;
            bReadDepth = false;
        }// PressOn

        private void Release()
        {
            tabControl1.SelectedIndex = 3;
            string[] sa1 = comboClamping.Text.Split(' ');

            if (sa1.Length != 2) return;

            if (bMotorRunning == false)
            {
                // Same layout as the clamp command, but with mode 2 and the release current and
                // angle, for example "ar 3 2 400 10".
                string sCommand = "ar " + sa1[1] + " 2 " + labelReleaseCurrent.Content + " " + labelSliderReleaseAngle.Content;
                if (SendCommand(sCommand) == false) return;
                ComLogCommand(sCommand);
                bMotorRunning = true;
                bReleasing = true;
                iMotorSeconds = 0;
                ComLogTimeMessage("release", "\n");
            }
            checkReadDepthCounterLoop.IsChecked = false;
            bReadDepth = false;
            // The status bar shows "releasing" even when no command was sent because the motor was
            // already running.
            labelStatusBar.Content = "releasing";
        }// Release

        private void MotorStop()
        {
            tabControl1.SelectedIndex = 3;
            // stop timer
            bMotorRunning = false;
            bReleasing = false;
            bPressing = false;

            string[] sa1 = comboClamping.Text.Split(' ');
            if (sa1.Length != 2) return;

            string sCommand = "ar " + sa1[1] + " 3";
            if (SendCommand(sCommand) == false) return;
            ComLogCommand(sCommand);
            ComLogTimeMessage(" stop" , "\n");
            labelReason.Content = "stopped";
            labelStatusBar.Content = "stopped";
        }// MotorStop

        private bool Check4CorrComplete()
        {
            // stop loop if com closed
            bool bCorrComplete = false;
            string[] sa1;

            if (serialPort1.IsOpen == false)
            {
                ComLogError("serial port closed");
                return bCorrComplete;
            }
            // Catch C1 flag
            if (checkLoop.IsChecked == false)
            {
                return bCorrComplete;
            }
            // The unit comes from the reference sweep combo when RadioCC1 is checked, and from the
            // watch unit combo otherwise.
            string sUnit = string.Empty;
            if (RadioCC1.IsChecked == false)
                sa1 = comboWatchUnit.Text.Split(' ');
            else
                sa1 = comboBoxReferenceSweepUnit.Text.Split(' ');

            // sa1[1] throws IndexOutOfRangeException if the chosen combo text has no space.
            sUnit = "cc " + sa1[1];
            ComLogCommand(sUnit);
            if (SendCommand(sUnit) == false) return false;
            // The port is read immediately after sending with no wait, so only bytes that are
            // already waiting count; completion needs a reply of exactly "1".
            Int32 iCount = serialPort1.BytesToRead;
            if (iCount > 0)
            {
                char[] cBuffer = new char[iCount];
                serialPort1.Read(cBuffer, 0, iCount);
                string sBuffer = new string(cBuffer);

                ComLogMessage(sBuffer, " ");

                if (sBuffer == "1")
                {
                    bCorrComplete = true;
                    if (checkBoxSoundReady.IsChecked == true)
                        System.Media.SystemSounds.Asterisk.Play();
                }
            }
            return bCorrComplete;
        }// Check4CorrComplete

        private bool Check4UploadComplete()
        {
            // CPU has data ready and is waiting for download command
            bool bUploadComplete = false;

            if (serialPort1.IsOpen == false)
            {
                ComLogError("serial port closed");
                return bUploadComplete;
            }

            string sCommand = string.Empty;
            string[] sa1 = comboBoxReferenceSweepUnit.Text.Split(' ');

            // Asks the reference sweep unit whether its upload is finished; the unit replies with
            // a single character.
            sCommand = "lc " + sa1[1];
            if (SendCommand(sCommand) == false) return false;

            ComLogCommand(sCommand);
            // Catch flag
            Int32 iCount = serialPort1.BytesToRead;
            if (iCount > 0)
            {
                // Only the first character waiting is read; any further bytes stay in the buffer.
                int c1 = serialPort1.ReadChar();
                if (c1 == '1')
                {
                    bUploadComplete = true;
                    // Upload time is measured from dtUploadStartZeit, which must be set when the
                    // upload starts.
                    ts1 = DateTime.Now - dtUploadStartZeit;
                    // TimeSpan.Minutes and Seconds are components, so hours are dropped; for
                    // example, 125 s shows "02:05" and 1 h 1 min shows "01:00".
                    string sMessage = comboBoxReferenceSweepUnit.Text + " Upload time " + ts1.Minutes.ToString("00")
                                        + ":" + ts1.Seconds.ToString("00");
                    ComLogTimeMessage(sMessage,"\n");
                    labelStatusBar.Content = sMessage;
                }
            }
            return bUploadComplete;

        }// Check4UploadComplete

        private void UploadChecksum()
        {
            int iUnit1, iUnit2, iChecksum1, iChecksum2;
            // assign your units
            string[] sa1 = comboWatchUnit.Text.Split(' ');
            // int.Parse throws if the second word of either unit combo is not a number.
            iUnit1 = int.Parse(sa1[1]);
            sa1 = comboBoxReferenceSweepUnit.Text.Split(' ');
            iUnit2 = int.Parse(sa1[1]);
            if (checkUseChecksum.IsChecked == true)
            {
                // read checksum
                iChecksum2 = ReadCheckSum(iUnit2);
                iChecksum1 = ReadCheckSum(iUnit1);
                if (iChecksum1 == iChecksum2)
                {
                    ComLogMessage(" ok", "\n");
                }
                else
                {
                    // A mismatch only plays a sound when error sounds are enabled; nothing is
                    // logged. When checksums are disabled the method does nothing.
                    if (checkBoxSoundError.IsChecked == true)
                        System.Media.SystemSounds.Asterisk.Play();
                }
            }
        }// UploadChecksum

        private bool Check4StackComplete(long lWaitMilliSeconds)
        {
            // CPU has data ready and is waiting for download command
            bool bStackComplete1 = false;
            if (serialPort1.IsOpen == false)
            {
                ComLogError("serial port closed");
                // On a closed port the shared field bStackComplete is set to true while the method
                // returns false, so callers that watch the field stop waiting even though no
                // completion was seen.
                bStackComplete = true;
                return bStackComplete1;
            }
            Int32 iCount = 0;
            long lDurationMilliSeconds;
            int c1;
            string[] sa1 = comboWatchUnit.Text.Split(' ');
            string sUnit = "sc " + sa1[1];
            if (SendCommand(sUnit) == false) return false;
            ComLogCommand(sUnit);
            // Catch C1 flag
            Stopwatch stopWatch = Stopwatch.StartNew();
            // Busy-polls without sleeping until a '1' arrives or lWaitMilliSeconds pass, blocking
            // the calling thread for up to that long.
            do
            {
                if (serialPort1.IsOpen == false)
                {
                    ComLogError("serial port closed");
                    bStackComplete = true;
                    return bStackComplete1;
                }
                lDurationMilliSeconds = stopWatch.ElapsedMilliseconds;

                iCount = serialPort1.BytesToRead;
                // A byte is read only when exactly one is waiting; two or more waiting bytes are
                // never consumed in this loop, so the call then runs until the timeout.
                if (iCount == 1)
                {
                    c1 = serialPort1.ReadChar();
                    if (c1 == '1')
                    {
                        bStackComplete1 = true;
                        // correlation complete
                        if (checkBoxSoundReady.IsChecked == true)
                            System.Media.SystemSounds.Asterisk.Play();
                        break;
                    }
                }

            } while (lDurationMilliSeconds < lWaitMilliSeconds );

            stopWatch.Stop();
            return bStackComplete1;
        }// Check4StackComplete

        private bool Check4TraceComplete(long lWaitMilliSeconds)
        {
            // stop loop if com closed
            bool bTraceComplete1 = false;

            if (serialPort1.IsOpen == false)
            {
                ComLogError("serial port closed");
                return bTraceComplete1;
            }

            Int32 iCount = 0;
            long lDurationMilliSeconds;

            int c1;
            // The trace complete query always goes to unit 1, not to a selected unit.
            string sUnit = "tc 1";
            if (SendCommand(sUnit) == false) return false;
            ComLogCommand(sUnit);
            // Catch flag from C1
            Stopwatch stopWatch = Stopwatch.StartNew();
            do
            {
                // The elapsed time is sampled at the top of each pass, so one more check of the
                // port happens after the limit is reached.
                lDurationMilliSeconds = stopWatch.ElapsedMilliseconds;
                iCount = serialPort1.BytesToRead;
                if (iCount == 1)
                {
                    c1 = serialPort1.ReadChar();
                    if (c1 == '1')
                    {
                        bTraceComplete1 = true;
                        if (checkBoxSoundReady.IsChecked == true)
                            System.Media.SystemSounds.Asterisk.Play();
                        break;
                    }

                }
            } while (lDurationMilliSeconds < lWaitMilliSeconds);

            stopWatch.Stop();
            return bTraceComplete1;
        }// Check4TraceComplete

        private bool  CheckIsTriggered(long lWaitMilliSeconds)
        {
            bool bTriggered = false;
            if (!serialPort1.IsOpen)
            {
                ComLogError("serial port closed");
                return bTriggered;
            }
            Int32 iCount = 0;
            // Like the other completion checks, this waits for a single '1' from unit 1 within
            // lWaitMilliSeconds.
            if (SendCommand("it 1") == false) return false;
            ComLogCommand("it 1");
            // Catch flag
            long lDurationMilliSeconds;
            Stopwatch stopWatch = Stopwatch.StartNew();
            do
            {
                lDurationMilliSeconds = stopWatch.ElapsedMilliseconds;
                iCount = serialPort1.BytesToRead;
                if (iCount == 1)
                {
                    Int32 iByte = serialPort1.ReadChar();
                    if (iByte == 49)
                    {// 49 = '1' unit
                        bTriggered = true;
                        if (checkBoxSoundReady.IsChecked == true)
                            System.Media.SystemSounds.Asterisk.Play();
                        break;
                    }
                }
            } while (lDurationMilliSeconds < lWaitMilliSeconds);
            stopWatch.Stop();

            return bTriggered;
        }// CheckIsTriggered

        private void CommandResetIsTriggered()
        {
            // Resets the triggered flag on unit 1 only; the send result is not checked and the
            // local bTraceComplete is cleared anyway.
            string sCommand = "is 1 r";

            SendCommand(sCommand);
            ComLogCommand(sCommand);
            ComLogMessage("reset Is-triggered flag", "\n");
            bTraceComplete = false;
        }//CommandResetIsTriggered

        private void CommandEncoderRemoteStart(int iMs)
        {
            // The millisecond value follows the unit number, for example "ei 1 500" for iMs = 500.
            string sCommand = "ei 1 " + iMs.ToString();
            SendCommand(sCommand);
            ComLogCommand(sCommand);
            ComLogTimeMessage("Vib remote start" , "\n");
        }

        private void CommandResetStackComplete()
        {
            // Uses unit number 255 rather than a single selected unit; this reset also clears the
            // local bTraceComplete, not a stack flag.
            string sCommand = "sc 255 r";

            SendCommand(sCommand);
            ComLogCommand(sCommand);
            ComLogMessage("reset stack complete flag", "\n");
            bTraceComplete = false;
        }// CommandResetStackComplete

        private void CommandResetCorrComplete()
        {
            // Uses unit number 255 like the stack reset; the local bTraceComplete is cleared
            // whether or not the send succeeds.
            string sCommand = "cc 255 r";

            SendCommand(sCommand);
            ComLogCommand(sCommand);
            ComLogMessage("reset corr complete flag", "\n");
            bTraceComplete = false;
        }

        private void CommandResetTraceComplete()
        {
            string sCommand = "tc 255 r";

            SendCommand(sCommand);
            ComLogCommand(sCommand); 
            ComLogMessage(" reset tc flag", "\n");
            bTraceComplete = false;
        }// CommandResetTraceComplete

        private void CommandDisable(int iUnit)
        {
            // Sends zeros in place of the sample rate and recording time of the enable command,
            // and clears bEnabled without checking the send.
            string sCommand = "en " + iUnit.ToString() + " 0 0";// to disable unit 
            SendCommand(sCommand);
            ComLogCommand(sCommand);
            bEnabled = false;
            ComLogTimeMessage("disable", "\n");
        }// CommandDisable

        private void CommandEnable(int iUnit)
        {
            int iRecordingTimems;
            bool bValid = false;
            // An invalid recording time falls back to 1000 ms, and the text box is rewritten so
            // the window shows the value actually sent.
            bValid = int.TryParse(textBoxRecordingTime.Text, out iRecordingTimems);
            if (!bValid)
            {
                iRecordingTimems = 1000;
                textBoxRecordingTime.Text = "1000";
            }

            int iDelayTimems;
            // An invalid trigger delay falls back to 0 ms and is written back to the text box.
            bValid = int.TryParse(textBoxTriggerDelay.Text, out iDelayTimems);
            if (!bValid)
            {
                iDelayTimems = 0;
                textBoxTriggerDelay.Text = "0";
            }

            int iOffsetSamples;
            // An invalid offset sample count falls back to 2000 and is written back, even when the
            // offset option is off and the value is not sent.
            bValid = int.TryParse(comboBoxNumberOffsetSamples.Text, out iOffsetSamples);
            if (!bValid)
            {
                iOffsetSamples = 2000;
                comboBoxNumberOffsetSamples.Text = "2000";
            }
            string sCommand = string.Empty;

            // The offset count is appended only when the offset check box is ticked; for example,
            // unit 2, rate text "4000", 1000 ms and 0 ms give "en 2 4000 1000 0", plus " 2000"
            // with the offset.
            if (checkBoxOffset.IsChecked == true)
                sCommand = "en " + iUnit.ToString() + " "
                                + comboSampleRate.Text + " "
                                + iRecordingTimems.ToString() + " "
                                + iDelayTimems.ToString() + " "
                                + iOffsetSamples.ToString();
            else
                sCommand = "en " + iUnit.ToString() + " "
                                + comboSampleRate.Text + " "
                                + iRecordingTimems.ToString() + " "
                                + iDelayTimems.ToString();

            SendCommand(sCommand);
            ComLogCommand(sCommand);
            ComLogTimeMessage("set recording values" , "\n");
        }// CommandEnable

        private void CommandReadCorrResult(string spur, string format)
        {
            // The sweep lag in samples is sent as the third argument, for example "rd 1 4 2048".
            string sCommand = "rd " + spur + " " + format + " " + iSweepLagSamples.ToString();
            // read correlation min 19 bytes
            if (SendCommand(sCommand) == false) return;
            ComLogCommand(sCommand);
            ComLogMessage("reading correlation" , "\n");
            // No reply is read here; after the 20 ms pause the correlation data is left in the
            // port buffer.
            System.Threading.Thread.Sleep(20);

        }// CommandReadCorrResult

        private void CommandTrigger(int iUnit)
        {
            string sCommand = "tr " + iUnit.ToString();
            SendCommand(sCommand);
            ComLogCommand(sCommand);
            ComLogTimeMessage("trigger command" , "\n");

            // The tick count is one per 100 ms of recording plus 3; for example, 1000 ms gives 13.
            // int.Parse throws if the text box is not numeric.
            iTickTimer1 = int.Parse(textBoxRecordingTime.Text) / 100 + 3;
            // The progress bar is set full at the tick count, so it can count down as ticks pass.
            progressBar1.Maximum = iTickTimer1;
            progressBar1.Value = iTickTimer1;
            System.Threading.Thread.Sleep(20);
        }// CommandTrigger

        private void CommandDoStack()
        {
            string s1 = comboStackSource.Text;
            string source = string.Empty;
            // The three stack sources map to codes 0, 10 and 20; any other text leaves the code
            // empty.
            if (s1 == "Traces") source = " 0 ";
            if (s1 == "Stack") source = " 10 ";
            if (s1 == "Correlation") source = " 20 ";
            int iSampleNr = iSamplesToRead;
            // The third item, Correlation, stacks the sweep lag sample count; the other sources
            // use iSamplesToRead. For example, "Stack", stack number "8" and 4096 samples give "st
            // 255 10 8 4096".
            if (comboStackSource.SelectedIndex == 2)
            {
                iSampleNr = iSweepLagSamples;
            }
            string sCommand = "st 255" + source + textBoxStackNumber.Text + " " + iSampleNr.ToString();
            SendCommand(sCommand);
            ComLogCommand(sCommand);
            // bStacking is set without checking whether the command was sent.
            bStacking = true;
            System.Threading.Thread.Sleep(20);
        }// DoStack

        private void CommandEnableSignalTrigger()
        {
            string[] sa1 = comboSignalTriggerUnit.Text.Split(' ');
            string[] sa2 = comboBoxSignalTriggerChannel.Text.Split(' ');
            // The unit and channel are the second words of their combo texts, and the trigger
            // level is the slider value, for example "es 2 3 50".
            string sCommand = "es " + sa1[1] + " " + sa2[1]
                                + " " + sliderSignalTriggerValue.Value.ToString();
            SendCommand(sCommand);
            ComLogCommand(sCommand);
            ComLogTimeMessage("enable signal trigger","\n");
            System.Threading.Thread.Sleep(20);
        }// CommandEnableSignalTrigger

        private void CommandEnableHardwareTrigger(int iUnit, int iOnOff)
        {
            string sCommand = "eh " + iUnit.ToString() + " " + iOnOff.ToString() ;
            SendCommand(sCommand);
            ComLogCommand(sCommand);
            // Only the values 0 and 1 are logged; any other iOnOff value is still sent but
            // produces no log line.
            switch (iOnOff)
            {
                case 0: ComLogTimeMessage("disable hardware trigger", "\n");
                    break;
                case 1: ComLogTimeMessage("enable hardware trigger", "\n");
                    break;
                default: break;
            }
            System.Threading.Thread.Sleep(20);
        }// CommandEnableHardwareTrigger

        private void CommandAbort()
        {
            // Sent to unit number 255, like the stack and correlation resets.
            string sCommand = "ab 255";
            SendCommand(sCommand);
            ComLogCommand(sCommand);
            ComLogTimeMessage("Loop aborted"  , "\n");
            System.Threading.Thread.Sleep(20);
        }// CommandAbort

        private void CommandClearStack()
        {
            // Stack source 0 with a count of 0 is used to clear the stack on unit number 255.
            string sCommand = "st 255 0 0";

            SendCommand(sCommand);
            ComLogCommand(sCommand);
            ComLogMessage(" clear stack" , "\n");
            System.Threading.Thread.Sleep(20);
        }// CommandClearStack

        private bool CommandID(string sUnit)
        {
            string sCommand = "id " + sUnit;
            if (SendCommand(sCommand) == false)
            {
                ComLogError("SendCommand");
                return false;
            }

            // The 150 ms pause happens before the command is logged; no reply is read, so any
            // identification text stays in the port buffer.
            System.Threading.Thread.Sleep(150);
            ComLogCommand(sCommand);
            return true;

        }// CommandID

        private void CommandResetEncoderPulses()
        {
            if (serialPort1.IsOpen == false)
            {
                ComLogError("serial port closed");
                return;
            }
            // Resets the depth encoder on unit 1; the reply is expected to be the pulse count as a
            // plain integer.
            string sCommand = "dc 1 0";
            if (SendCommand(sCommand) == false) return;
            ComLogCommand(sCommand);
            System.Threading.Thread.Sleep(10);
            Int32 iCount = serialPort1.BytesToRead;
            if (iCount == 0)
            {
                ComLogError("no response");
                return;
            }
            char[] cBuffer = new char[iCount];
            serialPort1.Read(cBuffer, 0, iCount);
            string s1 = new string(cBuffer);
            // An echoed command returns before the start depth is touched.
            if (sCommand == s1) return;
            // int.Parse throws if the reply is not a plain integer.
            int iPulses = int.Parse(s1);
            labelEncoderPulses.Content = iPulses.ToString();
            // The pulse count from the reply is shown first. The depth reached becomes the start
            // depth, and then both the counter and the label are set to zero.
            dStartDepth = dDepth;
            iDepthEncoderPulses = 0;
            labelEncoderPulses.Content = iDepthEncoderPulses.ToString();

        }// CommandResetEncoderPulses

        private void CommandResetDephtCounter()
        {
            // The encoder reset sets the start depth to the current depth first; both are then
            // forced to 0.
            CommandResetEncoderPulses();
            dDepth = 0.0;
            dStartDepth = 0.0;
            textBoxDepthCounter.Text = dDepth.ToString("0.00", nfiUSA);
            ComLogMessage(textBoxDepthCounter.Text , "\n");
        }// CommandResetDephtCounter

        private void CommandSetStartDepth()
        {
            bool bValid = double.TryParse(textBoxDepthCounter.Text, numStyle, nfiUSA,
                                        out dStartDepth);
            if (!bValid)
            {
                // Text that does not parse as a number resets the start depth to 0.00 without
                // touching the encoder.
                dStartDepth = 0.0;
                textBoxDepthCounter.Text = dStartDepth.ToString("0.00", nfiUSA);
            }
            else
            {
                CommandResetEncoderPulses();
                dDepth = dStartDepth;
                textBoxDepthCounter.Text = dDepth.ToString("0.00", nfiUSA);
            }
            ComLogMessage("Set start depth " + textBoxDepthCounter.Text , "\n");
        }// CommandSetStartDepth

        private void CommandReadEncoderPulses()
        {
            if (serialPort1.IsOpen == false)
            {
                ComLogError("serial port closed");
                return;
            }
            // Reads the encoder count from unit 1 with the read argument 1, in contrast to the
            // reset argument 0 above.
            string sCommand = "dc 1 1";
            if (SendCommand(sCommand) == false) return;

            ComLogCommand(sCommand);
            System.Threading.Thread.Sleep(20);
            Int32 iCount = serialPort1.BytesToRead;
            if (iCount == 0)
            {
                ComLogError("no response");
                return;
            }
            char[] cBuffer = new char[iCount];
            serialPort1.Read(cBuffer, 0, iCount);
            string s1 = new string(cBuffer);
            if (sCommand == s1) return;
            // int.Parse throws on a reply that is not a plain integer, for example one that
            // carries trailing characters.
            iDepthEncoderPulses = int.Parse(s1);
            labelEncoderPulses.Content = iDepthEncoderPulses.ToString();

        }// CommandReadEncoderPulses

        private void CommandReadPeak(int iUnit, int iFormat, int iTrace)
        {
            // Trace 1 -> correlation 2 -> stack  -1 -> all 20 -> from corr stream
            if (serialPort1.IsOpen == false)
            {
                ComLogError("serial port closed");
                return;
            }
            // Builds the command from unit, format and trace selector, for example "ad 1 4 20".
            string sCommand = "ad " + iUnit.ToString() + " " + iFormat.ToString() + " " + iTrace.ToString();
            if (SendCommand(sCommand) == false) return;
            ComLogCommand(sCommand);
            System.Threading.Thread.Sleep(50);
            Int32 iCount = serialPort1.BytesToRead;
            if (iCount == 0)
            {
                ComLogError("no response");
                return;
            }
            char[] cBuffer = new char[iCount];
            serialPort1.Read(cBuffer, 0, iCount);
            string s1 = new string(cBuffer);
            string[] sa1 = s1.Split(' ');
            // must be 4 trace amplitudes
            if (sa1.Length != 4) return;

            double dPeakX, dPeakY, dPeakZ, dPeakH;
            // Each value that does not parse is shown as 0.00 rather than rejecting the whole
            // reply.
            if (!double.TryParse(sa1[0], numStyle, nfiUSA, out dPeakX))
            {
                dPeakX = 0.0;
            }
            if (!double.TryParse(sa1[1], numStyle, nfiUSA, out dPeakY))
            {
                dPeakY = 0.0;
            }
            if (!double.TryParse(sa1[2], numStyle, nfiUSA, out dPeakZ))
            {
                dPeakZ = 0.0;
            }
            if (!double.TryParse(sa1[3], numStyle, nfiUSA, out dPeakH))
            {
                dPeakH = 0.0;
            }

            ComLogMessage(s1 , "\n");
            // An echo such as "ad 1 4 20" also splits into four words, so it passes the length
            // check and parses to zeros. This check then stops it before any label changes.
            if (sCommand == s1)
            {// Echo Error
                ComLogError("Echo error!");
                return;
            }
            string sPeakPercentX = dPeakX.ToString("0.00", nfiUSA);
            string sPeakPercentY = dPeakY.ToString("0.00", nfiUSA);
            string sPeakPercentZ = dPeakZ.ToString("0.00", nfiUSA);
            string sPeakPercentH = dPeakH.ToString("0.00", nfiUSA);

            LabelPeakX.Content = "1 =" + sPeakPercentX + " %";
            LabelPeakY.Content = "2 =" + sPeakPercentY + " %";
            LabelPeakZ.Content = "3 =" + sPeakPercentZ + " %";
            LabelPeakH.Content = "4 =" + sPeakPercentH + " %";
            // Only format 4 with trace 20 updates the per-unit correlation labels and strings;
            // unit 1 goes to the first set and every other unit to the second.
            if (iUnit == 1)
            {
                if (iFormat == 4 && iTrace == 20)
                {
                    labelCorrUnit1.Content = "Unit " + iUnit.ToString();
                    labelCorrAmplitude1.Content = sPeakPercentX
                                                + "\t" + sPeakPercentY
                                                + "\t" + sPeakPercentZ
                                                + "\t" + sPeakPercentH;
                    CorrPeakValues1 = sPeakPercentX + " "
                                        + sPeakPercentY + " "
                                        + sPeakPercentZ + " "
                                        + sPeakPercentH;
                }
            }
            else
            {
                if (iFormat == 4 && iTrace == 20)
                {
                    labelCorrUnit2.Content = "Unit " + iUnit.ToString();
                    labelCorrAmplitude2.Content = sPeakPercentX
                                                + "\t" + sPeakPercentY
                                                + "\t" + sPeakPercentZ
                                                + "\t" + sPeakPercentH;
                    CorrPeakValues2 = sPeakPercentX + " "
                                        + sPeakPercentY + " "
                                        + sPeakPercentZ + " "
                                        + sPeakPercentH;
                }
            }
            // The bars are scaled by the selected range, ×1000, ×100 or ×10, so smaller ranges
            // magnify the bars; for example, 0.05 % with radioP01 gives 50. With none checked the
            // values are unscaled.
            if (radioP01.IsChecked == true)
            {
                dPeakX *= 1000;
                dPeakY *= 1000;
                dPeakZ *= 1000;
                dPeakH *= 1000;
            }

            if (radioP1.IsChecked == true)
            {
                dPeakX *= 100;
                dPeakY *= 100;
                dPeakZ *= 100;
                dPeakH *= 100;
            }

            if (radioP10.IsChecked == true)
            {
                dPeakX *= 10;
                dPeakY *= 10;
                dPeakZ *= 10;
                dPeakH *= 10;
            }

            ProgressBarX.Value = dPeakX;
            ProgressBarY.Value = dPeakY;
            ProgressBarZ.Value = dPeakZ;
            ProgressBarH.Value = dPeakH;

        } // CommandReadPeak

    }
}
