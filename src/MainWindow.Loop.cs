/*
 * A 10 Hz timer runs the measurement loop of a serial-connected acquisition system. Each tick
 * counts down two progress timers and may refresh a live view. It then runs one of five time slots
 * in turn: start-up and settings, device polling, trigger watching, screen and file-name refresh,
 * and end-of-trace processing. Slot 4 stops the timer while it runs a blocking correlation,
 * stacking or view-only pass, then re-arms the trigger and restarts the timer. The start and stop
 * handlers steer this through checkLoop and shared flags. Helpers find serial ports, probe units
 * for channel counts, build SEG-2 file names and derive sample counts from the recording settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.IO.Ports;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Microsoft.Win32;
using System.Media;

namespace Vibro22
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Runs once per timer tick. The work is spread over five slots selected by iTimeSlot, so
        /// each slot runs on every fifth processed tick, which is 500 ms if ticks are 100 ms apart
        /// as the slot comment says.
        /// </summary>
        private void Timer10Hz_Tick(object sender, EventArgs e)
        {
            // A tick that arrives while a receive is in progress returns before iTimeSlot is
            // advanced, so the rotation pauses and no slot is skipped.
            if (bReceiving) return;

            // iTickTimer1 is the recording countdown that slot 2 starts on a trigger. progressBar1
            // shows the ticks left, and the label is cleared on the tick that reaches zero.
            if (iTickTimer1 > 0)
            {
                iTickTimer1--;
                progressBar1.Value = iTickTimer1;
                labelprogBar1.Content = "acquire trace";
                if (iTickTimer1 == 0) { labelprogBar1.Content = string.Empty; }
            }
            // iTickTimer2 is a connecting countdown. When it reaches zero it sets bStartInit,
            // which slot 0 uses to run the port and font set-up once. If both countdowns run, the
            // bar shows this one, because it is written last.
            if (iTickTimer2 > 0)
            {
                iTickTimer2--;
                progressBar1.Value = iTickTimer2;
                labelprogBar1.Content = "connecting";
                if (iTickTimer2 == 0)
                {
                    labelprogBar1.Content = string.Empty;
                    bStartInit = true;
                }
            }

            // The live display runs on every processed tick, not just in one slot.
            if (bLiveDisplay) { DisplayLive(ReadLive()); }

            // The post-increment makes the switch see the current slot while the counter moves on.
            // Only case 4 sets it back to 0, so the cycle runs 0, 1, 2, 3, 4 and then 0 again.
            switch (iTimeSlot++)
            {
                //100ms = 10Hz interval
                case 0:
                    // The flag is cleared before the set-up call, so set-up happens once per
                    // connecting countdown even if a later tick sees this slot again.
                    if (bStartInit)
                    {
                        bStartInit = false;
                        InitFontAndSerialPort();
                    }

                    // update settings
                    if (iSettingsSaveCounter++ > 20)
                    {
                        // The counter is compared before it is increased. Values 0 to 20 fail and
                        // the 22nd visit (value 21) saves, so settings are saved about every 22
                        // visits to slot 0, roughly 11 s at 500 ms per visit.
                        iSettingsSaveCounter = 0;
                        UpdateMySettings();
                    }
                    break;

                case 1:
                    // Sonde current and arm angle are polled only while the motor runs. With the
                    // live checkbox off, the angle label shows a placeholder.
                    if (bMotorRunning)
                    {
                      if (!bReceiving)
                      {
                        CommandReadSondeCurrent();
                        if (checkBoxWatchArmAngleLive.IsChecked == true) { GetArmAngle(); }
                        else { labelGetAngle.Content = "xxx°"; }
                      }
                    }
                    if (bReadEncoderPulses) { CommandReadEncoderPulses(); }
                    if (bReadDepth)
                    {
                        CommandReadEncoderPulses();
                        // Depth is the start depth plus the encoder pulses converted to meters.
                        // For example, start 10.0, 2500 pulses and 1000 pulses per meter give
                        // 12.50, shown with two decimals in US number format.
                        dDepth = dStartDepth + (Convert.ToDouble(iDepthEncoderPulses) / dPulsesPerMeter);
                        textBoxDepthCounter.Text = dDepth.ToString("0.00", nfiUSA);
                    }

                    break;

                case 2:
                    // The continuous command and heading polls each skip their turn while a
                    // receive is in progress instead of waiting for it.
                    if (checkBoxSendCommandContinuous.IsChecked == true) 
                    { 
                      if (!bReceiving) SendTextBoxCommand(); 
                    }
                    if (checkBoxGetHeadingContinuous.IsChecked == true)
                    {
                      if (!bReceiving) CommandReadHeading();
                    }
                    if (checkLoop.IsChecked == true)
                    {
                        // When the trace is complete, the flag is set and break leaves the whole
                        // switch, so the trigger check is skipped. Slot 4 processes the trace on
                        // the next tick.
                        if (Check4TraceComplete(5)) { bTraceComplete = true; break; }

                        // A trigger starts the countdown only when none is running, so a trigger
                        // seen during recording does not restart it.
                        if (CheckIsTriggered(5) && iTickTimer1 == 0)
                        {
                            progressBar1.IsIndeterminate = false;
                            //release the ticks:
                            iTickTimer1 = int.Parse(textBoxRecordingTime.Text) / 100 + 3;
                            ComLogTimeMessage("Triggered " + iTickTimer1.ToString(), " Ticks \n");
                            progressBar1.Maximum = iTickTimer1;
                            progressBar1.Value = iTickTimer1;
                        }
                        else
                        {
                            // With no countdown running and no trigger seen, the label shows that
                            // the loop is waiting.
                            if (iTickTimer1 == 0)
                            {
                                labelprogBar1.Content = "waiting for trigger";
                            }
                        }
                    }
                    break;

                case 3:
                    // The watch unit text is split on spaces, and its second token is parsed as
                    // the unit number. The index and parse only run when the noise display is on
                    // and no receive is in progress.
                    var sWatchUnit = comboWatchUnit.Text.Split(' ');
                    if (bNoiseDisplay) { if (!bReceiving) CommandReadPeak(Int32.Parse(sWatchUnit[1]), 2, 0); }

                    // Storage mode index 3 is the one that shows the correlation subfolder, prefix
                    // and file name controls.
                    if (comboSEG2Store.SelectedIndex == 3)
                    {

                      checkCorrelationSubfolder.Visibility = Visibility.Visible;
                      textBoxCorrSubfolder.Visibility = Visibility.Visible;
                      labelCorrPrefix.Visibility = Visibility.Visible;
                      textCorrPrefix.Visibility = Visibility.Visible;
                      labelCorrFilename.Visibility = Visibility.Visible;
                    }
                    else
                    {
                      checkCorrelationSubfolder.Visibility = Visibility.Hidden;
                      textBoxCorrSubfolder.Visibility = Visibility.Hidden;
                      labelCorrPrefix.Visibility = Visibility.Hidden;
                      textCorrPrefix.Visibility = Visibility.Hidden;
                      labelCorrFilename.Visibility = Visibility.Hidden;
                    }

                    // File names are rebuilt on every pass, so the title, labels and later writes
                    // follow edits to the folder, prefix and counter boxes.
                    UpdateLongFileNames();
                    Window1.Title = sWindowTitle + "   " + DateTime.Now.ToString() + "        Survey: " + sLongFilename1;
                    // The date is written with US culture and upper-cased, so the month
                    // abbreviation comes out in capitals.
                    textBoxACQUISITION_DATE.Text = DateTime.Now.ToString("dd/MMM/yyyy", cultUSA).ToUpper();
                    textBoxACQUISITION_TIME.Text = DateTime.Now.ToLongTimeString();
                    textBoxRecordNumber.Text = sFieldRecordNumber;
                    labelRecordInfo.Content = textBoxPrefix.Text + textBoxFileCounter.Text;
                    // The slider value is shown as newtons (value / 3) and kilograms (value /
                    // 30.6). For example, 306 gives 102 N and 10 kg, both rounded to whole
                    // numbers.
                    labelNewtonSet.Content = (sliderPressOnCurrent.Value / 3.0).ToString("0", nfiUSA) + " N  = " + (sliderPressOnCurrent.Value / 30.6).ToString("0", nfiUSA) + " kg";
                    if (serialPort1.IsOpen)
                    {
                        labelSumChannels.Foreground = Brushes.Black;
                    }
                    else
                    {
                        // While the port is closed, the label switches colour on each visit to
                        // this slot, so it blinks at half the slot rate.
                        labelSumChannels.Content = "No connections";
                        if (BlinkOn) { labelSumChannels.Foreground = Brushes.Crimson; }
                        else { labelSumChannels.Foreground = Brushes.White; }
                        BlinkOn = !BlinkOn;
                    }
                    break;

                case 4:
                    // In hydrophone test mode the trace counts as complete on every pass, so slot
                    // 4 processes it without waiting for the unit.
                    if (checkBoxHydrophonTest.IsChecked == true) { bTraceComplete = true; }
                    if (checkLoop.IsChecked == true && bTraceComplete)
                    {
                        // The timer is stopped for the whole blocking pass, so no tick can
                        // re-enter while the waits below pump UI messages with DoEvents. It
                        // restarts after the branches.
                        timer10Hz.Stop();
                        bTraceComplete = false;
                        progressBar1.IsIndeterminate = false;
                        // The branch is chosen by the two auto checkboxes: correlation only,
                        // stacking only, or neither. If both are checked, none of the three
                        // branches runs and only the timer restart follows.
                        if (checkCorrAuto.IsChecked == true && checkStackAuto.IsChecked == false)
                        {
                            progressBar1.IsIndeterminate = true;
                            if (checkSendSweepEach.IsChecked == true)
                            {
                                //Upload sweep
                                dtUploadStartZeit = DateTime.Now;
                                // int.Parse throws if the RS-485 baud text is not an integer.
                                int iBaud = Int32.Parse(comboBaudRS485.Text);

                                //print send time:
                                int iTransmitBit = 10000000 / iBaud + 2;
                                // The time per byte in microseconds is 10,000,000 / baud + 2. The
                                // estimate is that times two per sample, converted to seconds. At
                                // 115200 baud: 86 + 2 = 88 µs, and with 65000 samples 88 × 130000
                                // / 1,000,000 = 11 s. It is only shown in the label and does not
                                // limit the wait.
                                int iUploadSeconds = iTransmitBit * iSamplesToRead * 2 / 1000000;

                                //send start command to processing unit:
                                UploadSweep();
                                //"no" wait necessary, the processing unit will interrupt this until upload complete
                                Thread.Sleep(800);
                                //now wait for the signal: upload complete, or Stop, which unticks checkLoop:
                                do
                                {
                                    // Each pass updates the elapsed mm:ss, polls for completion,
                                    // pumps UI messages, and sleeps 100 ms when not done. The loop
                                    // ends on completion or when Stop unticks checkLoop.
                                    ts1 = DateTime.Now - dtUploadStartZeit;

                                    labelprogBar1.Content =
                                      "uploading sweep (" + iUploadSeconds.ToString() + "s) "
                                      + ts1.Minutes.ToString("00") + ":" + ts1.Seconds.ToString("00");

                                    bTemp = Check4UploadComplete();
                                    System.Windows.Forms.Application.DoEvents();
                                    if (bTemp)
                                    {
                                        // On completion, the message left in labelprogBar2 is
                                        // moved to the status bar and the log, and then cleared.
                                        bSweepUploadComplete = true;
                                        bSweepUploading = false;
                                        labelStatusBar.Content = labelprogBar2.Content;
                                        ComLogMessage(labelprogBar2.Content.ToString(), " ");
                                        labelprogBar2.Content = string.Empty;
                                    }
                                    else
                                    {
                                        Thread.Sleep(100);
                                        bSweepUploadComplete = false;
                                        bSweepUploading = true;
                                    }
                                } while (!bTemp && checkLoop.IsChecked == true);
                            }

                            // The checksum upload and the correlation start run whether the upload
                            // wait ended by completion or by Stop.
                            UploadChecksum();
                            //start the cross correlation:
                            dtCorrelationStartZeit = DateTime.Now;
                            DoCorrelate();
                            // Polls every 900 ms until the unit confirms. Stop unticks checkLoop and
                            // StopLoop sets bCorrComplete to true; either lets an abort leave this loop,
                            // also one made during the upload above.
                            do
                            {
                                ts1 = DateTime.Now - dtCorrelationStartZeit;
                                //GET CONFIRMATION BACK
                                labelprogBar1.Content = "correlating " + ts1.Minutes.ToString("00") + ":" + ts1.Seconds.ToString("00");
                                // A confirmed result moves the elapsed-time text to the status bar
                                // and clears both progress labels. The loop condition then ends
                                // the wait after one more 900 ms pause.
                                bTemp = Check4CorrComplete();
                                if (bTemp)
                                {
                                    bCorrComplete = true;
                                    labelStatusBar.Content = labelprogBar1.Content;
                                    labelprogBar2.Content = string.Empty;
                                    labelprogBar1.Content = string.Empty;
                                }
                                System.Windows.Forms.Application.DoEvents();
                                Thread.Sleep(900);
                            } while (!bCorrComplete && checkLoop.IsChecked == true);
                            // After correlation the result is previewed, and it is written to
                            // SEG-2 when that option is on, with an optional sound first.
                            Preview();
                            if (checkSEG2.IsChecked == true)
                            {
                                if (checkBoxSoundReady.IsChecked == true) SystemSounds.Asterisk.Play();
                                WriteAllTraces();
                            }
                            // With sweep-loop triggering on, the trigger is re-armed for the next
                            // sweep. Otherwise the loop ends by unticking checkLoop, which slots 2
                            // and 4 test.
                            if (checkTriggerSweepLoop.IsChecked == true)
                            {
                                EnableTrigger();
                                if (checkBoxSoundReady.IsChecked == true) SystemSounds.Asterisk.Play();
                            }
                            else
                            {
                                checkLoop.IsChecked = false;
                            }
                            labelprogBar1.Content = string.Empty;
                            labelprogBar2.Content = string.Empty;
                        }
                        if (checkStackAuto.IsChecked == true && checkCorrAuto.IsChecked == false)
                        {
                            labelprogBar2.Content = "stacking";
                            // DoStack starts stacking on the unit. The stack limit and count are
                            // read before waiting for it to finish.
                            DoStack();

                            int iMaxStack;
                            bool bResult = int.TryParse(textBoxMaxNumberOfStacks.Text, out iMaxStack);
                            // A stack limit that does not parse falls back to 4, and the box is
                            // rewritten to match.
                            if (!bResult) { iMaxStack = 4; textBoxMaxNumberOfStacks.Text = "4"; }

                            // int.Parse throws if the stack box is not an integer.
                            int iStacks = int.Parse(textBoxStack.Text) + 1;
                            // Wait
                            do
                            {
                                // Polls every 300 ms until the stack is reported ready.
                                // ButtonStopLoop_Click also sets bStackComplete, so Stop ends this
                                // wait. The body always runs at least once.
                                if (Check4StackComplete(100)) { ComLogTimeMessage("Stack ready", "\n"); bStackComplete = true; }
                                System.Windows.Forms.Application.DoEvents();
                                Thread.Sleep(300);
                            } while (!bStackComplete);

                            Preview();

                            // The loop re-arms while the next stack number (the stack just done,
                            // shown in textBoxStack, plus one) is at or below the maximum. Once it
                            // is above the maximum, the loop stops and the optional SEG-2 write and
                            // clear are done.
                            if (iStacks <= iMaxStack)
                            {
                                EnableTrigger();
                                if (checkBoxSoundReady.IsChecked == true) SystemSounds.Asterisk.Play();
                            }
                            //-------STOP at defined stack number
                            else
                            {
                                checkLoop.IsChecked = false;

                                // At the stack limit, storage mode index 1 writes the traces when
                                // SEG-2 is on, and clears the stack when stack clear is checked.
                                if (comboSEG2Store.SelectedIndex == 1)
                                {
                                    if (checkSEG2.IsChecked == true)
                                    {
                                      if (checkBoxSoundError.IsChecked == true) SystemSounds.Asterisk.Play();
                                      WriteAllTraces();
                                    }
                                    if (checkStackClear.IsChecked == true)
                                    {
                                        ClearStack();
                                    }
                                }
                            }
                        }

                        // In view-only mode each trace is previewed, optionally written, and the
                        // trigger is re-armed, so the loop keeps going until Stop.
                        if (checkStackAuto.IsChecked == false && checkCorrAuto.IsChecked == false)
                        {
                            //View only!
                            Preview();
                            if (checkSEG2.IsChecked == true)
                            {
                                WriteAllTraces();
                            }
                            if (checkBoxHydrophonTest.IsChecked == true)
                            {
                                // In hydrophone test mode the motor is stopped and, after a 500 ms
                                // pause, the result tab is shown before the trigger is re-armed.
                                MotorStop();
                                Thread.Sleep(500);
                                tabControl1.SelectedIndex = 4;//display result
                            }
                            EnableTrigger();
                        }
                        timer10Hz.Start();
                    }
                    // The slot counter goes back to 0 on every visit to slot 4, whether or not
                    // processing ran.
                    iTimeSlot = 0;
                    break;
            }
        }

        /// <summary>
        /// Builds all SEG-2 paths by plain string joining, so the folder boxes must end in a path
        /// separator for the names to land inside them. The counter is padded to four digits, so
        /// counter 7 and prefix "A" give "A0007.sg2". Correlation names add the subfolder and
        /// correlation prefix. The two spreadsheet names leave out the base folder.
        /// </summary>
        private void UpdateLongFileNames()
        {
            textBoxFileCounter.Text = iSeg2FileCounter.ToString("0000");
            Seg2Directory1 = textBoxSEG2Folder.Text;
            Seg2Directory2 = textBoxBackupFolder.Text;
            Seg2Directory3 = textBoxSEG2Folder.Text + textBoxCorrSubfolder.Text;
            sLongFilename1 = textBoxSEG2Folder.Text + textBoxPrefix.Text + textBoxFileCounter.Text + ".sg2";
            textBoxCompleteFileName.Text = sLongFilename1;
            sLongFilename2 = textBoxBackupFolder.Text + textBoxPrefix.Text + textBoxFileCounter.Text + ".sg2";
            sCorrFilename1 = textBoxSEG2Folder.Text + textBoxCorrSubfolder.Text + textCorrPrefix.Text + textBoxFileCounter.Text + ".sg2";
            sCorrFilename2 = textBoxBackupFolder.Text + textBoxCorrSubfolder.Text + textCorrPrefix.Text + textBoxFileCounter.Text + ".sg2";
            labelCorrFilename.Content = sCorrFilename1;
            sExelTraceFileName = textBoxPrefix.Text + textBoxFileCounter.Text + ".sg2";
            sExelCorrFileName = textBoxCorrSubfolder.Text + textCorrPrefix.Text + textBoxFileCounter.Text + ".sg2";
        }
        /// <summary>
        /// Runs only with auto preview on. Mode 0 shows data set 0 on the result tab. Mode 1 shows
        /// data set 0 as the current traces and data set 10 as the stack result. Mode 2 shows data
        /// set 20, read with the listening-window length.
        /// </summary>
        private void Preview()
        {
            if (checkAutoPreview.IsChecked == true)
            {
                switch (comboPreview.SelectedIndex)
                {
                    case 0:
                        // With clear preview on, the shot and trace counters are reset and the
                        // drawn traces removed, so the new traces start a fresh plot.
                        if (checkBoxClearPreview.IsChecked == true)
                        {
                            iShotNumber = 0;
                            iNumberOfTraces2Draw = 0;
                            dgTraces.Children.Clear();
                        }
                        byte[,] arr = ReadViewTraces(0, iSamplesToRead);
                        DisplayTraces(arr);
                        tabControl1.SelectedIndex = 4;//display result
                        break;
                    case 1://Snapshot
                        tabControl1.SelectedIndex = 5;//display Snapshot results (actual traces)
                        byte[,] arrSnapshot = ReadViewTraces(0, iSamplesToRead);
                        DisplayActualTraces(arrSnapshot);
                        byte[,] arrStack = ReadViewTraces(10, iSamplesToRead);
                        DisplayStackResultTraces(arrStack);
                        break;
                    case 2:
                        byte[,] arrQC = ReadViewTraces(20, iSweepLagSamples);
                        DisplayCorrResultTraces(arrQC);
                        tabControl1.SelectedIndex = 6; //Correlation result tab
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Arms the unit for the next trace. It resets the trace-complete state, waits 100 ms, then
        /// enables the external or signal trigger according to the radio buttons. If neither radio
        /// is checked, only the reset is sent. The bar then spins while waiting.
        /// </summary>
        private void EnableTrigger()
        {
            CommandResetTraceComplete();
            Thread.Sleep(100);
            if (radioExternTrigger.IsChecked == true)
            {
                CommandEnableHardwareTrigger(1, 1);
            }
            if (radioSignalTrigger.IsChecked == true)
            {
                CommandEnableSignalTrigger();
            }
            progressBar1.IsIndeterminate = true;
        }

        #region user interface trigger and loop
        private void ButtonStart_Click(object sender, RoutedEventArgs e)
        {
            // With preview, stacking, correlation and SEG-2 all off, a single trigger is armed
            // with the loop unticked, so slot 4 never processes the trace. Any of them starts the
            // loop.
            if (checkAutoPreview.IsChecked == false && checkStackAuto.IsChecked == false && checkCorrAuto.IsChecked == false && checkSEG2.IsChecked == false)
            {
                labelStatusBar.Content = string.Empty;
                labelprogBar2.Content = "manual trigger";
                checkLoop.IsChecked = false;
                EnableTrigger();
            }
            else
            {
                StartLoop();
            }
        }
        /// <summary>
        /// Turns off the supply-current and noise polling and the heading polling, optionally sends
        /// the encoder remote start, and arms the trigger. Ticking checkLoop last is what makes
        /// slots 2 and 4 take part.
        /// </summary>
        private void StartLoop()
        {
            bSupplyCurrent = false;
            bNoiseDisplay = false;
            if (checkRemoteStart.IsChecked == true) CommandEncoderRemoteStart(5);
            checkBoxGetHeadingContinuous.IsChecked = false;
            labelprogBar2.Content = "in loop";
            EnableTrigger();
            checkLoop.IsChecked = true;
        }
        private void ButtonStopLoop_Click(object sender, RoutedEventArgs e)
        {
            // These three flags let the waits in slot 4 leave: unticking checkLoop ends the upload
            // and correlation waits, and bStackComplete ends the stack wait.
            bAbort = true;
            checkLoop.IsChecked = false;
            bStackComplete = true;
            // While a receive is in progress, StopLoop is not called here and bAbort stays true,
            // and the cursor is left unchanged.
            if (bReceiving) return;
            StopLoop(); bAbort = false; this.Cursor = null;
        }

        private void StopLoop()
        {
            // The hardware trigger is sent with 0 as the second argument, where EnableTrigger
            // sends 1. Then the abort command is sent.
            CommandEnableHardwareTrigger(1, 0);
            CommandAbort();
            bNoiseDisplay = false;
            bReadEncoderPulses = false;
            UncheckReadEncoderPulses();
            UncheckGetDepth();
            checkBoxGetHeadingContinuous.IsChecked = false;
            bReadDepth = false;

            progressBar1.IsIndeterminate = false;
            labelprogBar1.Content = "";
            bEnabled = false;
            bWait4Trigger = false;

            bLiveDisplay = false;
            // Setting the upload and correlation flags to complete lets the correlation wait in
            // slot 4 end on its next check.
            bSweepUploadComplete = true;
            bSweepUploading = false;
            bCorrelating = false;
            bCorrComplete = true;
            toggleLiveDisplay.Content = "Watch live";

        }
        #endregion
        #region user interface utility
        /// <summary>
        /// Picks the journal folder and falls back to the user's documents folder when the box is
        /// empty. The folder is created if missing. A file is opened only when journal logging is
        /// checked.
        /// </summary>
        private void NewComlogFile()
        {
            string path = string.Empty;
            bool bAlreadyExists = true;
            string newpath = textBoxComLogPath.Text;
            if (newpath == string.Empty)
            {
                newpath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            }
            if (!Directory.Exists(newpath))
            {
                Directory.CreateDirectory(newpath);
            }
            // The first free name from ComLog1 to ComLog99 in that folder is used. If all exist,
            // the loop ends on the last one checked and appends to it.
            for (int i = 1; i < 100 & bAlreadyExists; i++)
            {
                path = System.IO.Path.Combine(newpath, "ComLog" + i.ToString() + ".txt");
                bAlreadyExists = File.Exists(path);
            }

            // The status bar and label show the chosen path even when logging is off and no file
            // is opened.
            iAnzahl = 0;
            labelStatusBar.Content = "Journal file: " + path;
            labelComLogFile.Content = path;

            if (checkComLog.IsChecked == true)
            {
                // Opens in append mode with AutoFlush, so each journal write reaches the file at
                // once. The saved folder is the text box value, which stays empty when the
                // documents fallback was used.
                swComLog = new StreamWriter(path, true);
                swComLog.AutoFlush = true;
                swComLog.Write("Start " + DateTime.Now.ToString() + "\n");
                MySettings.ComLogFolder = textBoxComLogPath.Text;
                MySettings.Save();
            }
        }
        /// <summary>
        /// Derives all sample counts from the text boxes with integer arithmetic. For example, a
        /// 4000 ms trace at 2000 samples/s gives 8000 samples, a 3000 ms sweep gives 6000, the
        /// listening window is 8000 − 6000 = 2000, and a 100 ms trigger delay gives 200 pre-trigger
        /// samples. int.Parse throws on any non-integer box.
        /// </summary>
        private void UpdateRecordingParameter()
        {
            iTraceLenghtMs = int.Parse(textBoxRecordingTime.Text);
            iReadSampleRate = int.Parse(comboSampleRate.Text);
            iSweepLenMs = int.Parse(textBoxSweepTime.Text);
            iTriggerDelay = int.Parse(textBoxTriggerDelay.Text);
            iSamplesToRead = iTraceLenghtMs * iReadSampleRate / 1000;
            iSweepSamples = iSweepLenMs * iReadSampleRate / 1000;
            iSweepLagSamples = iSamplesToRead - iSweepSamples;
            iPreTriggerSamples = iTriggerDelay * iReadSampleRate / 1000;

            // The interval in seconds is the reciprocal of the rate, so 2000 samples/s gives
            // 0.0005 s, shown as 0.5 ms on the label.
            fSampleInterval = 1.0f / iReadSampleRate;
            textBoxSampleInterval.Text = fSampleInterval.ToString("0.########", nfiUSA);

            labelSamplesPerSecond.Content = "= " + (fSampleInterval * 1000.0).ToString("0.####", nfiUSA) + " ms";
            labelSweepLagMs.Content = (iTraceLenghtMs - iSweepLenMs).ToString();
            labelRecordSamples.Content = "= " + iSamplesToRead.ToString() + " samples (65000 max.)";
            labelSweepSamples.Content = "= " + iSweepSamples.ToString() + " samples";
            labelListeningSamples.Content = "= " + iSweepLagSamples.ToString() + " samples";
            labelPreTriggerSamples.Content = "= " + iSamplesToRead.ToString() + " samples";
            labelPreTriggerSamples.Content = "= " + iPreTriggerSamples.ToString() + " samples";

            labelNumSamplesCC.Content = "Samples: " + iSamplesToRead.ToString();
            labelCorrLag.Content = "Listening: " + iSweepLagSamples.ToString();
            // The enable button turns tomato here and goes back to light gray only in
            // ButtonEnable_Click, after CommandEnable is sent.
            buttonEnable.Background = Brushes.Tomato;
        }

        private void ResetWindowSize()
        {
            Window1.Width = 1400;
            Window1.Height = 900;
        }

        /// <summary>
        /// Returns false when listing fails or no port is found. Otherwise the names are sorted as
        /// strings, so COM10 comes before COM2. They are listed and logged, and the combo text ends
        /// on the last sorted name.
        /// </summary>
        private bool FindSerialPorts()
        {
            string[] ports;
            try
            {
                ports = SerialPort.GetPortNames();
            }
            catch
            {
                return false;
            }
            if (ports.Length == 0 || ports[0] == string.Empty)
            {
                ComLogError("No serial ports found");
                SystemSounds.Asterisk.Play();
                return false;
            }
            else
            {
                Array.Sort(ports);
                comboPortNames.Items.Clear();
                ComLogMessage("Serial Ports", ": ");
                foreach (string s in ports)
                {
                    comboPortNames.Items.Add(s);
                    comboPortNames.Text = s;
                    ComLogMessage(s, " ");
                }
                return true;

            }
        }

        /// <summary>
        /// Closes any open port, then takes the RS-485 and USB baud rates and the port name from
        /// the saved settings. The port baud comes from the USB value. The port is not opened here.
        /// </summary>
        private bool InitSerialPort()
        {
            if (serialPort1.IsOpen)
            {
                serialPort1.Close();
                serialPort1.Dispose();
                bSerialPortOpen = false;
                checkUSBOpen.IsChecked = false;
            }
            comboBaudRS485.Text = MySettings.BaudRateRS485;
            comboBaudUSB.Text = MySettings.BaudRateUSB;
            serialPort1.PortName = MySettings.ComPortName;
            comboPortNames.Text = MySettings.ComPortName;
            serialPort1.BaudRate = int.Parse(comboBaudUSB.Text);

            int iBufferSize = 262240;

            if ((serialPort1.ReadBufferSize = iBufferSize) != iBufferSize)
            {
                ComLogError("Error: ReadBufferSize");
                return false;
            }

            ComLogMessage("in use:" + comboPortNames.Text, "\n");
            return true;
        }

        private string CheckTriggerUnit()
        {
            string sTestPortName = string.Empty;
            string sTriggerPortName = string.Empty;
            int iAnzahl = comboPortNames.Items.Count;
            // Ports are probed from the last entry back to the first, at a fixed 115200 baud. The
            // first port that answers "ok" wins, and the port is left closed. A port that fails to
            // open is skipped.
            for (int i = iAnzahl; i > 0; i--)
            {
                serialPort1.Close();
                bSerialPortOpen = false;
                checkUSBOpen.IsChecked = false;

                sTestPortName = comboPortNames.Items[i - 1].ToString();
                serialPort1.PortName = sTestPortName;
                serialPort1.BaudRate = 115200;
                if (!serialPort1.IsOpen)
                {
                    try
                    {
                        serialPort1.Open();
                        bSerialPortOpen = true;
                        checkUSBOpen.IsChecked = true;
                    }
                    catch
                    {
                        bSerialPortOpen = false;
                        checkUSBOpen.IsChecked = false;

                        continue;
                    }

                    // The probe is ESC, "id 1" and a carriage return. The reply is read after a 10
                    // ms pause and only if more than 5 bytes arrived, so a slower unit on that
                    // port is passed over.
                    string sCommand = "\u001bid 1\r";
                    byte[] buffer = encASCII.GetBytes(sCommand);
                    serialPort1.Write(buffer, 0, buffer.Length);
                    Thread.Sleep(10);
                    int rxBytes = serialPort1.BytesToRead;
                    if (rxBytes > 5)
                    {
                        char[] InBuff = new char[rxBytes];
                        serialPort1.Read(InBuff, 0, rxBytes);
                        string sRead = new string(InBuff);
                        string[] sTokens = sRead.Split(' ');

                        // The reply is expected to have at least three space-separated tokens. A
                        // shorter reply counts as no unit on that port.
                        string sAnswer = sTokens.Length > 2 ? sTokens[2].ToLower() : String.Empty;

                        if (sAnswer == "ok")
                        {
                            sTriggerPortName = sTestPortName;
                            serialPort1.Close();
                            bSerialPortOpen = false;
                            checkUSBOpen.IsChecked = false;
                            break;
                        }
                    }
                    serialPort1.Close();
                    bSerialPortOpen = false;
                    checkUSBOpen.IsChecked = false;

                }
            }
            // An empty string means no port answered "ok".
            return sTriggerPortName;
        }


        /// <summary>
        /// Each settings entry except the last is taken as a unit, and its second space-separated
        /// token is the unit id. For each one, the ID command is sent and the reply is read 50 ms
        /// later. Counts and both lists are reset first, so they reflect only this scan.
        /// </summary>
        private void CheckChannels()
        {
            object ob;
            string[] sTokens;
            string sText;

            string sUnit = string.Empty;
            listBoxChannels.Items.Clear();
            listBoxSeg2Traces.Items.Clear();
            iNumUnits = iNumChannels = 0;
            for (int i = 0; i < comboSettings.Items.Count - 1; i++)
            {
                ob = comboSettings.Items[i];
                sText = ob.ToString();
                sTokens = sText.Split(' ');
                sUnit = sTokens[1];
                CommandID(sUnit);
                Thread.Sleep(50);
                FillListBoxChannels(sUnit);//add 'units' to listbox(es)
            }
            Thread.Sleep(50);
        }
        /// <summary>
        /// Reads whatever the port holds as the ID reply and expects "unit count OK". The reply is
        /// rejected if the status is not OK, the unit differs from the one asked for, the unit is
        /// echoed back as "id", or the count is not an integer. An empty buffer unticks the USB
        /// box.
        /// </summary>
        private void FillListBoxChannels(string sUnit)
        {
            CheckBox chb3;
            if (!serialPort1.IsOpen)
            {
                ComLogError("serial port closed");
            }
            else
            {
                int rxBytes = serialPort1.BytesToRead;
                if (rxBytes == 0)
                {
                    checkUSBOpen.IsChecked = false;
                    ComLogMessage("?", "");
                    return;
                }
                char[] InBuff = new char[rxBytes];
                serialPort1.Read(InBuff, 0, rxBytes);
                string sRead = new string(InBuff);
                string[] sTokens = sRead.Split(' ');
                ComLogMessage(sRead, "\n");
                if (sTokens.Length < 3) { ComLogError("ID return: " + sTokens.Length.ToString()); return; }
                string unit = sTokens[0];
                string sNumber = sTokens[1];
                string sStatus = sTokens[2].ToUpper();
                if (sStatus != "OK") { ComLogError("not ok!"); return; }
                if (unit != sUnit) { ComLogError("not unit!"); return; }
                if (unit == "id") { ComLogError("Echo Error!"); return; }
                int result;
                bool bResult = int.TryParse(sNumber, out result);
                if (!bResult) { ComLogError("not integer!"); return; }

                // The same number of checkboxes is added to both the display list and the SEG-2
                // list. The trace count shown is the channels of all units so far.
                for (int i = 1; i <= result; i++)
                {
                    chb3 = new CheckBox();
                    chb3.Margin = new Thickness(3);
                    chb3.Padding = new Thickness(15, 0, 0, 0);
                    // A reply of "3 8 ok" for unit 3 gives eight boxes labelled with the unit, a
                    // tab, and 1 to 8, all checked.
                    chb3.Content = sUnit + "\t" + i.ToString();
                    chb3.IsChecked = true;
                    listBoxChannels.Items.Add(chb3);
                    iNumChannels++;
                }
                for (int i = 1; i <= result; i++)
                {
                    chb3 = new CheckBox();
                    chb3.Margin = new Thickness(3);
                    chb3.Padding = new Thickness(15, 0, 0, 0);
                    chb3.Content = sUnit + "\t" + i.ToString();
                    chb3.IsChecked = true;
                    listBoxSeg2Traces.Items.Add(chb3);
                }
                textBoxNumberOfTraces.Text = iNumChannels.ToString();
                iNumUnits++;
                // The label uses "Unit" for the first unit and "Units" after that, with the
                // running channel total.
                if (iNumUnits == 1)
                {
                    string sLabel = iNumUnits.ToString() + " Unit   " + iNumChannels.ToString() + " Channels";
                    labelSumChannels.Content = sLabel;
                    labelStatusBar.Content = sLabel;
                }
                else
                {
                    string sLabel = iNumUnits.ToString() + " Units   " + iNumChannels.ToString() + " Channels";
                    labelSumChannels.Content = sLabel;
                    labelStatusBar.Content = sLabel;
                }
                textBoxReceiverLocation.Text = textBoxDepthCounter.Text; //update shot location
                // The receiver location is copied from the depth counter, and the version request
                // uses the unit id parsed as an integer, which throws if the id is not numeric.
                CommandReadVersion(int.Parse(unit)); //Get Sweep Parameters from processing unit
            }
        }

        /// <summary>
        /// Collects the labels of the checked display boxes in list order. It fills a full-size
        /// array first and copies the used part, so the result has exactly as many entries as
        /// checked boxes, and that count is also stored for display.
        /// </summary>
        private string[] Channels2Read()
        {
            string[] sTemp = new string[listBoxChannels.Items.Count];
            int x = 0;
            foreach (var item in listBoxChannels.Items)
            {
                CheckBox chB = (CheckBox)item;
                if (chB.IsChecked == true)
                {
                    sTemp[x] = chB.Content.ToString();
                    x++;
                }
            }

            string[] result = new string[x];
            for (int i = 0; i < x; i++) { result[i] = string.Copy(sTemp[i]); }

            iNumberOfCheckedTraces2Display = x;
            return result;
        }

        /// <summary>
        /// Works like Channels2Read on the SEG-2 list, and writes the checked count to the trace
        /// count box instead of a field.
        /// </summary>
        private string[] Channels2Write()
        {
            string[] sTemp = new string[listBoxSeg2Traces.Items.Count];
            int x = 0;
            int i = 0;
            foreach (var item in listBoxSeg2Traces.Items)
            {
                CheckBox chB = (CheckBox)item;
                if (chB.IsChecked == true)
                {
                    sTemp[x] = chB.Content.ToString();
                    x++;
                    i++;
                }
            }
            textBoxNumberOfTraces.Text = x.ToString();
            string[] result = new string[x];
            for (i = 0; i < x; i++) { result[i] = string.Copy(sTemp[i]); }

            return result;
        }
        #endregion

        private void ButtonEnable_Click(object sender, RoutedEventArgs e)
        {
            if (bReceiving) return;

            var tokens = comboSettings.Text.Split(' ');     // Id 0
            // The unit number is the second space-separated token of the settings text. Parse
            // throws if it is missing or not an integer.
            int iUnit = Int32.Parse(tokens[1]);

            CommandEnable(iUnit);
            buttonEnable.Background = Brushes.LightGray;
        }
        /// <summary>
        /// Unlike Preview, this runs whatever the auto preview setting and always draws with
        /// DisplayTraces on the result tab.
        /// </summary>
        private void ButtonPreview_Click(object sender, RoutedEventArgs e)
        {
            if (bReceiving) return;
            if (checkBoxClearPreview.IsChecked == true)
            {
                iShotNumber = 0;
                iNumberOfTraces2Draw = 0;
                dgTraces.Children.Clear();
            }
            progressBar1.Value = 0;
            int iBase = 0;
            int iSampleBytes = iSamplesToRead;
            // The correlation preview reads data set 20 and shows the listening window only.
            if (comboPreview.SelectedIndex == 2)
            {
                iBase = 20;
                iSampleBytes = iSweepLagSamples;
            }
            byte[,] arr = ReadViewTraces(iBase, iSampleBytes);
            DisplayTraces(arr);
            tabControl1.SelectedIndex = 4;//display Result tab on top
        }
        private void ButtonViewLastTrace_Click(object sender, RoutedEventArgs e)
        {
            if (bReceiving) return;
            // Reads data set 0 with the full trace length, the same set Preview shows as the
            // current traces.
            byte[,] arr = ReadViewTraces(0, iSamplesToRead);
            DisplayActualTraces(arr);
        }
        private void ButtonCorrView_Click(object sender, RoutedEventArgs e)
        {
            if (bReceiving) return;
            // Reads data set 20 with the listening-window length, as correlation preview mode
            // does.
            byte[,] arr = ReadViewTraces(20, iSweepLagSamples);
            DisplayCorrResultTraces(arr);
        }
        private void ButtonStackResult_Click(object sender, RoutedEventArgs e)
        {
            if (bReceiving) return;
            // Reads data set 10 with the full trace length, the set Preview shows as the stack
            // result.
            byte[,] arr = ReadViewTraces(10, iSamplesToRead);
            DisplayStackResultTraces(arr);
        }
    }
}
