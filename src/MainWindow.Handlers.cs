/*
 * Event handlers for a WPF window that controls units over the serial port serialPort1 by sending
 * short text commands. Most handlers return at once while bReceiving is set. The others build a
 * command from combo box text, send it through SendCommand, log it with ComLogCommand and often
 * wait a fixed time before reading every pending byte as the reply. Unit numbers are the second
 * space-separated word of a combo's text. The text boxes and combos update shared fields such as
 * iSamplesToRead, iReadSampleRate and iBaudRs485, which later commands and the stack buttons read.
 * Loop and test flags such as bAbort and bRS485Test are set here and checked by running loops.
 */
#region using

using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO.Ports;
using System.Linq;
using System.Media;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Xml.Serialization;
#endregion

namespace Vibro22
{
    public partial class MainWindow
    {


         /// <summary>
         /// Reads view traces for code 116 over iSamplesToRead samples, draws them, then sends the
         /// peak request for the same code to the watch unit. Each ButtonStackN handler below
         /// repeats this with code 100 + N.
         /// </summary>
         private void ButtonStack16_Click(object sender, RoutedEventArgs e)
        {
            // Returns while bReceiving is set, as many handlers here do, so no command goes out
            // during a running reception.
            if (bReceiving) return;

            // ReadViewTraces returns a 2-D byte array that DisplayActualTraces draws directly; the
            // sample count is the shared iSamplesToRead set by the recording-time box.
            byte[,] arrStack = ReadViewTraces(116, iSamplesToRead);
            DisplayActualTraces(arrStack);

            // The unit number is the second space-separated word of the watch-unit text, e.g.
            // "Unit 4" gives 4; text with no space or a non-numeric second word makes the parse
            // step throw.
            string[] sListBoxEntry = comboWatchUnit.Text.Split(' ');
            CommandReadPeak(Int32.Parse(sListBoxEntry[1]), 3, 116);
        }

               /// <summary>
               /// Same sequence as ButtonStack16_Click, using code 115.
               /// </summary>
               private void ButtonStack15_Click(object sender, RoutedEventArgs e)
        {
            if (bReceiving) return;

            byte[,] arrStack = ReadViewTraces(115, iSamplesToRead);
            DisplayActualTraces(arrStack);

            string[] sListBoxEntry = comboWatchUnit.Text.Split(' ');
            CommandReadPeak(Int32.Parse(sListBoxEntry[1]), 3, 115);
        }

                /// <summary>
                /// Same sequence, using code 114.
                /// </summary>
                private void ButtonStack14_Click(object sender, RoutedEventArgs e)
        {
            if (bReceiving) return;

            byte[,] arrStack = ReadViewTraces(114, iSamplesToRead);
            DisplayActualTraces(arrStack);

            string[] sListBoxEntry = comboWatchUnit.Text.Split(' ');
            CommandReadPeak(Int32.Parse(sListBoxEntry[1]), 3, 114);
        }

                /// <summary>
                /// Same sequence, using code 113.
                /// </summary>
                private void ButtonStack13_Click(object sender, RoutedEventArgs e)
        {
            if (bReceiving) return;

            byte[,] arrStack = ReadViewTraces(113, iSamplesToRead);
            DisplayActualTraces(arrStack);

            string[] sListBoxEntry = comboWatchUnit.Text.Split(' ');
            CommandReadPeak(Int32.Parse(sListBoxEntry[1]), 3, 113);
        }
        /// <summary>
        /// Same sequence, using code 112.
        /// </summary>
        private void ButtonStack12_Click(object sender, RoutedEventArgs e)
        {
            if (bReceiving) return;

            byte[,] arrStack = ReadViewTraces(112, iSamplesToRead);
            DisplayActualTraces(arrStack);

            string[] sListBoxEntry = comboWatchUnit.Text.Split(' ');
            CommandReadPeak(Int32.Parse(sListBoxEntry[1]), 3, 112);
        }
        /// <summary>
        /// Same sequence, using code 111.
        /// </summary>
        private void ButtonStack11_Click(object sender, RoutedEventArgs e)
        {
            if (bReceiving) return;

            byte[,] arrStack = ReadViewTraces(111, iSamplesToRead);
            DisplayActualTraces(arrStack);

            string[] sListBoxEntry = comboWatchUnit.Text.Split(' ');
            CommandReadPeak(Int32.Parse(sListBoxEntry[1]), 3, 111);
        }
        /// <summary>
        /// Same sequence, using code 110.
        /// </summary>
        private void ButtonStack10_Click(object sender, RoutedEventArgs e)
        {
            if (bReceiving) return;

            byte[,] arrStack = ReadViewTraces(110, iSamplesToRead);
            DisplayActualTraces(arrStack);

            string[] sListBoxEntry = comboWatchUnit.Text.Split(' ');
            CommandReadPeak(Int32.Parse(sListBoxEntry[1]), 3, 110);
        }
        /// <summary>
        /// Same sequence, using code 109.
        /// </summary>
        private void ButtonStack9_Click(object sender, RoutedEventArgs e)
        {
            if (bReceiving) return;

            byte[,] arrStack = ReadViewTraces(109, iSamplesToRead);
            DisplayActualTraces(arrStack);

            string[] sListBoxEntry = comboWatchUnit.Text.Split(' ');
            CommandReadPeak(Int32.Parse(sListBoxEntry[1]), 3, 109);
        }
        /// <summary>
        /// Same sequence, using code 108.
        /// </summary>
        private void ButtonStack8_Click(object sender, RoutedEventArgs e)
        {
            if (bReceiving) return;

            byte[,] arrStack = ReadViewTraces(108, iSamplesToRead);
            DisplayActualTraces(arrStack);

            string[] sListBoxEntry = comboWatchUnit.Text.Split(' ');
            CommandReadPeak(Int32.Parse(sListBoxEntry[1]), 3, 108);
        }
        /// <summary>
        /// Same sequence, using code 107.
        /// </summary>
        private void ButtonStack7_Click(object sender, RoutedEventArgs e)
        {
            if (bReceiving) return;

            byte[,] arrStack = ReadViewTraces(107, iSamplesToRead);
            DisplayActualTraces(arrStack);

            string[] sListBoxEntry = comboWatchUnit.Text.Split(' ');
            CommandReadPeak(Int32.Parse(sListBoxEntry[1]), 3, 107);
        }
        /// <summary>
        /// Same sequence, using code 106.
        /// </summary>
        private void ButtonStack6_Click(object sender, RoutedEventArgs e)
        {
            if (bReceiving) return;

            byte[,] arrStack = ReadViewTraces(106, iSamplesToRead);
            DisplayActualTraces(arrStack);

            string[] sListBoxEntry = comboWatchUnit.Text.Split(' ');
            CommandReadPeak(Int32.Parse(sListBoxEntry[1]), 3, 106);
        }
        /// <summary>
        /// Same sequence, using code 105.
        /// </summary>
        private void ButtonStack5_Click(object sender, RoutedEventArgs e)
        {
            if (bReceiving) return;

            byte[,] arrStack = ReadViewTraces(105, iSamplesToRead);
            DisplayActualTraces(arrStack);

            string[] sListBoxEntry = comboWatchUnit.Text.Split(' ');
            CommandReadPeak(Int32.Parse(sListBoxEntry[1]), 3, 105);
        }
        /// <summary>
        /// Same sequence, using code 104.
        /// </summary>
        private void ButtonStack4_Click(object sender, RoutedEventArgs e)
        {
            if (bReceiving) return;

            byte[,] arrStack = ReadViewTraces(104, iSamplesToRead);
            DisplayActualTraces(arrStack);

            string[] sListBoxEntry = comboWatchUnit.Text.Split(' ');
            CommandReadPeak(Int32.Parse(sListBoxEntry[1]), 3, 104);
        }
        /// <summary>
        /// Same sequence, using code 103.
        /// </summary>
        private void ButtonStack3_Click(object sender, RoutedEventArgs e)
        {
            if (bReceiving) return;

            byte[,] arrStack = ReadViewTraces(103, iSamplesToRead);
            DisplayActualTraces(arrStack);

            string[] sListBoxEntry = comboWatchUnit.Text.Split(' ');
            CommandReadPeak(Int32.Parse(sListBoxEntry[1]), 3, 103);
        }
        /// <summary>
        /// Same sequence, using code 102.
        /// </summary>
        private void ButtonStack2_Click(object sender, RoutedEventArgs e)
        {
            if (bReceiving) return;

            byte[,] arrStack = ReadViewTraces(102, iSamplesToRead);
            DisplayActualTraces(arrStack);

            string[] sListBoxEntry = comboWatchUnit.Text.Split(' ');
            CommandReadPeak(Int32.Parse(sListBoxEntry[1]), 3, 102);
        }


     /// <summary>
     /// Stack 1 uses code 101, the low end of the range 101 to 116 that the sixteen handlers cover.
     /// </summary>
     private void ButtonStack1_Click(object sender, RoutedEventArgs e)
        {
            if (bReceiving) return;

           byte[,] arrStack = ReadViewTraces(101, iSamplesToRead);
            DisplayActualTraces(arrStack);

            string[] sListBoxEntry = comboWatchUnit.Text.Split(' ');
            CommandReadPeak(Int32.Parse(sListBoxEntry[1]), 3, 101);
        }


        /// <summary>
        /// Writes all traces through WriteAllTraces, blocked like the other commands while
        /// receiving.
        /// </summary>
        private void ButtonStoreSeg2_Click(object sender, RoutedEventArgs e)
        {
            if (bReceiving) return;

            WriteAllTraces();
        }



        private void ButtonTrigger_Click(object sender, RoutedEventArgs e)
        {
            if (bReceiving) return;

            // The trigger command takes argument 255; the status text is set after the call
            // without checking any reply.
            CommandTrigger(255);
            labelStatusBar.Content = "triggered";
        }


        /// <summary>
        /// Starts pressing; the F5 key in Window1_KeyUp does the same under the same guard.
        /// </summary>
        private void ButtonPressOn_Click(object sender, RoutedEventArgs e)
        {
            if (bReceiving) return;
            PressOn();
        }


        /// <summary>
        /// Stops the motor; F6 in Window1_KeyUp does the same.
        /// </summary>
        private void ButtonStop_Click(object sender, RoutedEventArgs e)
        {
            if (bReceiving) return;
            MotorStop();
        }



        /// <summary>
        /// Releases through Release; F7 in Window1_KeyUp does the same.
        /// </summary>
        private void ButtonRelease_Click(object sender, RoutedEventArgs e)
        {
            if (bReceiving) return;
            Release();


        } // ende ButtonRelease_Click


       

        /// <summary>
        /// Sends a single heading request; ButtonGetArmAngle_Click sends the same request before
        /// reading current and arm angle.
        /// </summary>
        private void ButtonHeading_Click(object sender, RoutedEventArgs e)
        {
            if (bReceiving) return;
            CommandReadHeading();
        }

        /// <summary>
        /// Puts the unit chosen in comboClamping into compass calibration and, once the unit
        /// answers, records the start time and starts tmrCompass.
        /// </summary>
        private void ButtonEnterCalibration_Click(object sender, RoutedEventArgs e)
        {
            if (bReceiving) return;

            string[] sListBoxEntry = comboClamping.Text.Split(' ');
            // Builds "co <unit> c", for example "co 5 c" when the clamping combo reads "Unit 5".
            string s3 = "co " + sListBoxEntry[1] + " c";

            // A failed send returns before anything is logged or read.
            if (!(SendCommand(s3))) return;
            ComLogCommand(s3);

            // Waits 100 ms for the reply; any bytes pending by then count as an answer.
            Thread.Sleep(100);
            if (!(serialPort1.IsOpen)) return;
            int iBytes = serialPort1.BytesToRead;
            if (iBytes == 0)
            {
                ComLogError("no response");
            }
            else
            {
                // The reply is read only to empty the input buffer; its content is not used.
                Char[] cResponse = new Char[iBytes];
                serialPort1.Read(cResponse, 0, iBytes);

                ComLogTimeMessage("enter compass calibration", "\n");

                // The start time and the timer are set only when a reply came; with no reply only
                // an error is logged.
                dtCompassCalibrationStartTime = DateTime.Now;
                tmrCompass.Start();
            }
        }

        /// <summary>
        /// Ends compass calibration for the comboClamping unit and shows the unit's reply in the
        /// heading box.
        /// </summary>
        private void ButtonExitCalibration_Click(object sender, RoutedEventArgs e)
        {
            if (!(serialPort1.IsOpen)) return;
            if (bReceiving) return;

            string[] sListBoxEntry = comboClamping.Text.Split(' ');
            // The timer is stopped before the send, so it stops even if the command then fails.
            tmrCompass.Stop();

            // mit e=exit beenden
            string s3 = "co " + sListBoxEntry[1] + " e";
            if (!(SendCommand(s3))) return;
            ComLogCommand(s3);
            // Waits 300 ms, longer than on entry, before reading; with no bytes by then only an
            // error is logged and the heading box keeps its old text.
            Thread.Sleep(300);
            if (!(serialPort1.IsOpen)) return;
            int iBytes = serialPort1.BytesToRead;
            if (iBytes == 0)
            {
                ComLogError("no response");
            }
            else
            {
                Char[] cResponse = new Char[iBytes];
                serialPort1.Read(cResponse, 0, iBytes);
                string sResponse = new String(cResponse);
                textBoxHeading.Text = sResponse;
                ComLogTimeMessage("exit compass calibration", "\n");
            }
        }


        /// <summary>
        /// Changes the USB baud rate on both ends: first tells unit 1 the new rate as a multiple of
        /// 1200, then reopens serialPort1 at that rate and rechecks the channels.
        /// </summary>
        private void ComboBaudUSB_DropDownClosed(object sender, EventArgs e)
        {
            if (bReceiving) return;

            string sBaudUsb = comboBaudUSB.SelectionBoxItem.ToString();
            int iBaudUsb = Int32.Parse(sBaudUsb);

            // einstellen am Mainboard
            string s2 = "se 1 us " + ((iBaudUsb / 1200).ToString());
            // The rate code is the baud divided by 1200, e.g. 115200 gives "se 1 us 96" and 9600
            // gives 8. The command goes out at the old rate, so it has to precede the local
            // switch.
            if (!(SendCommand(s2))) return;
            ComLogCommand(s2);
            // The 30 ms pause gives the command time to leave before the input is discarded and
            // the port closed.
            Thread.Sleep(30);

            // baudrate einstellen und schliessen
            if (serialPort1.IsOpen)
            {
                // alle Receive-Zeichen löschen
                serialPort1.DiscardInBuffer();

                serialPort1.Close();
                bSerialPortOpen = false;
                checkUSBOpen.IsChecked = false;
            }

            // BaudRate is set while the port is closed; Open then makes the new rate active.
            serialPort1.BaudRate = iBaudUsb;
            Thread.Sleep(10);

            serialPort1.Open();
            bSerialPortOpen = true;
            checkUSBOpen.IsChecked = true;
            Thread.Sleep(10);

            // Channels are rechecked only once the port is open again at the new rate.
            CheckChannels();
        }

        /// <summary>
        /// Switches serialPort1 to the chosen port name and stores it in the settings; the port is
        /// left closed afterwards.
        /// </summary>
        private void ComboPortNames_DropDownClosed(object sender, EventArgs e)
        {
            // com port 
            string sPortName = comboPortNames.SelectionBoxItem.ToString();

            // The port is closed first because SerialPort does not allow PortName to change while
            // it is open.
            if (serialPort1.IsOpen)
            {
                serialPort1.Close();
                bSerialPortOpen = false;
                checkUSBOpen.IsChecked = false;
            }

            try
            {
                serialPort1.PortName = sPortName;

                MySettings.ComPortName = sPortName;
                MySettings.Save();
            }
            catch (Exception exp)
            {
                // Any failure, such as a name rejected by PortName, leaves the port marked closed,
                // logs the message and beeps; Save follows the assignment, so the setting is then
                // not saved.
                bSerialPortOpen = false;
                checkUSBOpen.IsChecked = false;
                ComLogError("Error opening serial port " + sPortName + exp.Message);
                SystemSounds.Asterisk.Play();
            }
        }

        /// <summary>
        /// Sets the RS485 rate of units 14, 13, 12, 11, 1 and 2 from the combo, as a multiple of
        /// 1200, then rechecks the channels.
        /// </summary>
        private void ComboBaudRS485_DropDownClosed(object sender, EventArgs e)
        {
            if (bReceiving) return;

            string sBaudRs485 = comboBaudRS485.SelectionBoxItem.ToString();
            iBaudRs485 = Int32.Parse(sBaudRs485);
            // The RS485 rate must not exceed the USB rate; a higher choice is only reported and no
            // unit is changed.
            if (iBaudRs485 > serialPort1.BaudRate)
            {
                ComLogMessage("Selected RS485 baudrate is too high", "\n");
                SystemSounds.Asterisk.Play();
            } // zu hoch
            else
            {
                if (iBaudRs485 == serialPort1.BaudRate)
                {
                    // An equal rate is lowered by one 1200 step, e.g. 115200 becomes 114000 and is
                    // sent as code 95.
                    iBaudRs485 -= 1200;
                    ComLogMessage("RS485 baudrate slightly reduced to " + iBaudRs485.ToString(), "\n");
                }

                // Elektronik_Unit14; hinterstes Rack
                string s2 = "se 14 rs " + (iBaudRs485 / 1200).ToString();
                // Units are set one by one with 50 ms pauses; the first failed send returns,
                // leaving later units at their old rate and skipping CheckChannels.
                if (!(SendCommand(s2))) return;
                ComLogCommand(s2);
                Thread.Sleep(50);

                // Elektronik_Unit13;
                string s5 = "se 13 rs " + (iBaudRs485 / 1200).ToString();
                if (!(SendCommand(s5))) return;
                ComLogCommand(s5);
                Thread.Sleep(50);


                // Elektronik_Unit12;
                string s8 = "se 12 rs " + (iBaudRs485 / 1200).ToString();
                if (!(SendCommand(s8))) return;
                ComLogCommand(s8);
                Thread.Sleep(50);


                // Elektronik_Unit11;
                string s11 = "se 11 rs " + (iBaudRs485 / 1200).ToString();
                if (!(SendCommand(s11))) return;
                ComLogCommand(s11);
                Thread.Sleep(50);

                // Units 1 and 2 are set last, after units 14 to 11.
                string s14 = "se 1 rs " + (iBaudRs485 / 1200).ToString();
                if (!(SendCommand(s14))) return;
                ComLogCommand(s14);
                Thread.Sleep(50);

                string s17 = "se 2 rs " + (iBaudRs485 / 1200).ToString();
                if (!(SendCommand(s17))) return;
                ComLogCommand(s17);
                Thread.Sleep(50);

                // läuft das neu Baud
                CheckChannels();
            }
        } // ende BaudRs485

        /// <summary>
        /// Puts the same six units as the RS485 handler back to code 32, i.e. 38400, then units 1
        /// and 2 to USB code 96, i.e. 115200; serialPort1's own rate is not changed here.
        /// </summary>
        private void ResetBaudrateRS485()
        {
            // 32*1200
            string s4 = "se 11 rs 32";
            // Each send is checked; a failure stops the sequence, so later units keep their rates.
            if (!(SendCommand(s4))) return;
            ComLogCommand(s4);
            Thread.Sleep(50);

            // 32*1200
            s4 = "se 12 rs 32";
            if (!(SendCommand(s4))) return;
            ComLogCommand(s4);
            Thread.Sleep(50);

            // 32*1200
            s4 = "se 13 rs 32";
            if (!(SendCommand(s4))) return;
            ComLogCommand(s4);
            Thread.Sleep(50);

            // 32*1200
            s4 = "se 14 rs 32";
            if (!(SendCommand(s4))) return;
            ComLogCommand(s4);
            Thread.Sleep(50);

            // 32*1200
            s4 = "se 1 rs 32";
            if (!(SendCommand(s4))) return;
            ComLogCommand(s4);
            Thread.Sleep(50);

            // 32*1200
            s4 = "se 2 rs 32";
            if (!(SendCommand(s4))) return;
            ComLogCommand(s4);
            Thread.Sleep(50);

            // 96*1200
            s4 = "se 1 us 96";
            // The USB codes are sent last, after all RS485 rates have been set.
            if (!(SendCommand(s4))) return;
            ComLogCommand(s4);
            Thread.Sleep(50);
            // 96*1200
            s4 = "se 2 us 96";
            if (!(SendCommand(s4))) return;
            ComLogCommand(s4);
            Thread.Sleep(50);
        }



        private void ComboSampleRate_DropDownClosed(object sender, EventArgs e)
        {
            // Passes the new sample-rate choice to UpdateRecordingParameter; unlike the time
            // boxes, this call is not wrapped in a try block.
            UpdateRecordingParameter();
        }
        /// <summary>
        /// Turns the sweep time in ms into iSweepSamples at the current iReadSampleRate.
        /// </summary>
        private void TextBoxSweepTime_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            // enable no sweep time change while running!
            if (string.IsNullOrEmpty(textBoxSweepTime.Text)) return;

            int i;
            // Non-numeric text, such as a half-typed entry, leaves the previous sweep values
            // unchanged.
            var success = Int32.TryParse(textBoxSweepTime.Text, out i);
            if (!success) return;

            iSweepLenMs = i;
            // Uses the stored iReadSampleRate rather than rereading the combo, e.g. 200 ms at 2000
            // Hz gives 400 samples.
            iSweepSamples = (i * iReadSampleRate) / 1000; // in ms

            try
            {
                // A failure while updating is swallowed and only recorded in bFirstError.
                UpdateRecordingParameter();
            }
            catch
            {
                bFirstError = true;
            }

            // ends on next stack
        }

        /// <summary>
        /// Turns the recording time into iSamplesToRead, which the stack buttons and DoCorrelate
        /// use as their sample count.
        /// </summary>
        private void TextBoxRecordingTime_TextChanged(object sender, TextChangedEventArgs e)
        {
            // enable no recording time change while running!
            if (string.IsNullOrEmpty(textBoxRecordingTime.Text)) return;

            int i;
            var success = Int32.TryParse(textBoxRecordingTime.Text, out i);
            if (!success) return;

            iTraceLenghtMs = i;
            // The sample rate is reread from the combo outside the try block, so a non-numeric
            // rate text throws before iSamplesToRead is updated.
            iReadSampleRate = Int32.Parse(comboSampleRate.Text);
            // Recording length in samples, for example 1000 ms at 1000 Hz gives 1000.
            iSamplesToRead = (i * iReadSampleRate) / 1000; // in ms

            try
            {
                UpdateRecordingParameter();
            }
            catch
            {
                bFirstError = true;
            }

            // ends on next stack
        }

        /// <summary>
        /// Converts the trigger delay in ms to iPreTriggerSamples and shows the count next to the
        /// box.
        /// </summary>
        private void TextBoxTriggerDelay_TextChanged(object sender, TextChangedEventArgs e)
        {
            // enable no sweep time change while running!
            if (string.IsNullOrEmpty(textBoxTriggerDelay.Text)) return;

            int i;
            var success = Int32.TryParse(textBoxTriggerDelay.Text, out i);
            if (!success) return;

            iReadSampleRate = Int32.Parse(comboSampleRate.Text);
            // E.g. 50 ms at 4000 Hz gives 200 samples and the label "= 200 samples"; the delay in
            // ms itself is not stored.
            iPreTriggerSamples = (i * iReadSampleRate) / 1000; // in ms
            string s = "= " + iPreTriggerSamples.ToString() + " samples";
            try
            {
                // Only the label update is guarded; a failure sets bFirstError and keeps the
                // sample count already stored.
                labelPreTriggerSamples.Content = s;
            }
            catch
            {
                bFirstError = true;
            }
        }

        /// <summary>
        /// Clicking the label recounts the traces to write from Channels2Write and shows the count.
        /// </summary>
        private void LabelNOT_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // wer gerade SEG-2 ist wird nicht gezählt
            string[] sTraces = Channels2Write();
            iNumberOfTraces = sTraces.Count();
            textBoxNumberOfTraces.Text = iNumberOfTraces.ToString();
        } // ende labelNOT_MouseUp

        private void ComboBoxFlashSettings_DropDownClosed(object sender, EventArgs e)
        {
            if (bReceiving) return;

            // Cleared first, so an unanswered read leaves the box empty rather than showing the
            // last value.
            textBoxPermanentSettings.Text = "";
            ComboBoxItem cb = (ComboBoxItem)comboBoxFlashSettings.SelectedItem;
            if (cb == null) return;

            string[] sWatchUnit = comboBoxUnitPermanentSettings.Text.Split(' ');
            // The setting code is the selected item's Tag, e.g. "Unit 5" with tag T sends "se 5
            // T".
            string sSettingscode = cb.Tag.ToString();

            // se 65 ic  nebenbei gelesen wird
            string s3 = "se " + sWatchUnit[1] + " " + sSettingscode;
            if (!(SendCommand(s3))) return;
            ComLogCommand(s3);
            // Waits 50 ms and shows all pending bytes as the current value; with none the box
            // stays empty.
            Thread.Sleep(50);
            if (!(serialPort1.IsOpen)) return;
            int iBytes = serialPort1.BytesToRead;
            if (iBytes == 0)
            {
            }
            else
            {
                Char[] cResponse = new Char[iBytes];
                serialPort1.Read(cResponse, 0, iBytes);
                string sResponse = new String(cResponse);
                textBoxPermanentSettings.Text = sResponse;
            }
        } // ende comboBoxFlashSetting_DropDown



        /// <summary>
        /// Writes the value typed in the box to the selected setting, then reads it back and shows
        /// the answer in the same box.
        /// </summary>
        private void ButtonSetValue_Click(object sender, RoutedEventArgs e)
        {
            if (bReceiving) return;

            ComboBoxItem cb = (ComboBoxItem)comboBoxFlashSettings.SelectedItem;
            if (cb == null) return;

            string[] sWatchUnit = comboBoxUnitPermanentSettings.Text.Split(' ');
            string sSettingscode = cb.Tag.ToString();
            string sSetValue = textBoxPermanentSettings.Text;


            // setzen
            string s3 = "se " + sWatchUnit[1] + " " + sSettingscode + " " + sSetValue;
            // lesen
            string s2 = "se " + sWatchUnit[1] + " " + sSettingscode;
            // Set and read are sent back to back with 50 ms pauses and the input is not read in
            // between, so any reply to the set command is shown together with the read-back.
            if (!(SendCommand(s3))) return;
            ComLogCommand(s3);
            Thread.Sleep(50);
            if (!(SendCommand(s2))) return;
            ComLogCommand(s2);
            Thread.Sleep(50);
            if (!(serialPort1.IsOpen)) return;
            int iBytes = serialPort1.BytesToRead;
            if (iBytes == 0)
            {
                // No reply after both commands shows "error" in the value box.
                textBoxPermanentSettings.Text = "error";
            }
            else
            {
                Char[] cResponse = new Char[iBytes];
                serialPort1.Read(cResponse, 0, iBytes);
                string sResponse = new String(cResponse);
                textBoxPermanentSettings.Text = sResponse;
            }
        } // ende btnSetValue_Click

        private void ButtonSafeFlash_Click(object sender, RoutedEventArgs e)
        {
            if (bReceiving) return;

            string[] sWatchUnit = comboBoxUnitPermanentSettings.Text.Split(' ');
            // Sends the "sa" command for the chosen unit; no reply is awaited.
            string s2 = "se " + sWatchUnit[1] + " sa";
            if (!(SendCommand(s2))) return;
            ComLogCommand(s2);
        }
        /// <summary>
        /// Asks master Unit1 to test the cable to Unit2 with the given Baud code and waits up to
        /// 500 ms for a single reply byte; true only for the byte '1'.
        /// </summary>
        private bool CableTest(int Unit1, int Unit2, int Baud)
        {
            // unit1 is the master Unit, unit2 is the slave for loopback termination

            if (bReceiving)
            {
                ComLogMessage("! receiving", "\n");
                return false;
            }


            string s2 = "ct " + Unit1.ToString() + " " + Unit2.ToString() + " " + Baud.ToString();

            if (!(SendCommand(s2)))
            {
                ComLogMessage("! send no command", "\n");
                return false;
            } // Fehler im Sendecode 
            ComLogCommand(s2);

            if (!(serialPort1.IsOpen))
            {
                ComLogMessage("! port not open", "\n");
                return false;
            }

            // Polls without sleeping for about 500 ms measured with Environment.TickCount, so the
            // calling thread is busy for that time.
            int iStartTime = System.Environment.TickCount;
            int iTimeOut = iStartTime + 500;

            while (true)
            {
                // Only exactly one pending byte ends the wait; '1' means pass and any other byte
                // fail. Two or more pending bytes do not match this test, so the loop then runs
                // until the timeout.
                if (serialPort1.BytesToRead == 1)
                {
                    int iChar = serialPort1.ReadByte();
                    if (iChar == '1')
                        return true;
                    else
                        return false;
                }
                else
                {
                    int iStopTime = System.Environment.TickCount;
                    if (iStopTime > iTimeOut)
                    {
                        ComLogMessage("timeout", "\n");
                        return false;
                    }
                } // laenger als timeout
            }
        } // ende cableTest

        /// <summary>
        /// Steps the RS485 cable test from code 8 to 250, i.e. 9600 to 300000 baud, between the
        /// trigger unit and the cable-test unit, stopping at the first failure or when Stop is
        /// pressed.
        /// </summary>
        private void ToggleButtonCableTest_Checked(object sender, RoutedEventArgs e)
        {
            bRS485Test = true;
            toggleButtonCableTest.Content = "Stop";

            int iStart = Int32.Parse(comboBaudRS485.Text);

            string[] sLabelEntry = comboTriggerUnit.Text.Split(' ');
            int iUnit1 = Int32.Parse(sLabelEntry[1]);

            string[] sLabelEntry2 = comboBoxCabletestUnit.Text.Split(' ');
            int iUnit2 = Int32.Parse(sLabelEntry2[1]);



            iStart /= 1200; // in umrechnen

            int iMaxBaud = 250;
            progressBarCableTest.Maximum = iMaxBaud;
            progressBarCableTest.Minimum = 1;
            progressBarCableTest.Value = 1;




            // Each step waits 66 ms, tests and stores the baud in sRS485 before checking the
            // result, so after a failure sRS485 holds the first failing rate.
            for (int i = 8; i <= iMaxBaud; i += 1)
            {
                System.Threading.Thread.Sleep(66);
                int iTimes = i * 1200;
                string sBaud = iTimes.ToString();
                bool success = CableTest(iUnit1, iUnit2, i);
                sRS485 = sBaud;
                if (!success)
                {
                    bRS485Test = false;
                    toggleButtonCableTest.Content = "Start";
                    // Unchecking the button also runs ToggleButtonCableTest_Unchecked, which sets
                    // the same caption and flag.
                    toggleButtonCableTest.IsChecked = false;
                    return;
                } // fehler im test

                // Groups thousands by the current culture, e.g. 9600 shows as 9,600 with an
                // English culture.
                string sBaudGrouped = String.Format("{0:0,0}", iTimes);
                labelBaud2.Content = sBaudGrouped;
                progressBarCableTest.Value = i;
                // Stop clears bRS485Test through the Unchecked handler; it is seen here after the
                // step that was running.
                if (!bRS485Test)
                    return;
                // DoEvents lets the window process a Stop click between steps; without it no input
                // would be handled until the loop ends.
                System.Windows.Forms.Application.DoEvents();
            }

            toggleButtonCableTest.Content = "Start";
            toggleButtonCableTest.IsChecked = false;
            bRS485Test = false; // wurde auch gerade ausgeschaltet
        } // ende toggleButtonCableTest_Click

        /// <summary>
        /// Stop ends the running test loop at its next check of bRS485Test.
        /// </summary>
        private void ToggleButtonCableTest_Unchecked(object sender, RoutedEventArgs e)
        {
            toggleButtonCableTest.Content = "Start";
            bRS485Test = false;
        } // ende toggleButtonCableTest_UnChecked

        private void Window1_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Shows the new window size in the status bar, e.g. "1024 x 768".
            labelStatusBar.Content = Window1.Width.ToString() + " x " + Window1.Height.ToString();
        }

        /// <summary>
        /// Keyboard shortcuts: F11 stops the loop, F9 starts it or a manual trigger, F8 to F5 run
        /// the arm and motor actions, and Left/Right step through tabs 0 to 8.
        /// </summary>
        private void Window1_KeyUp(object sender, KeyEventArgs e)
        {
            // stop loop mode
            if (e.Key == Key.F11)
            {
                // bAbort and bStackComplete are set even while receiving; only StopLoop and the
                // reset of bAbort wait until no reception is running, so bAbort stays set in that
                // case.
                bAbort = true;
                checkLoop.IsChecked = false;
                bStackComplete = true;
                if (bReceiving) return;
                StopLoop();
                bAbort = false;
                this.Cursor = null;
            }

            // start loop mode
            if (e.Key == Key.F9)
            {
                // With none of the four auto modes checked, F9 arms a single manual trigger
                // instead of starting the loop.
                if ((checkAutoPreview.IsChecked == false) && (checkStackAuto.IsChecked == false) && (checkCorrAuto.IsChecked == false) && (checkSEG2.IsChecked == false)) // kein loop geschaltet 
                {
                    labelStatusBar.Content = "";
                    labelprogBar2.Content = "manual trigger";
                    checkLoop.IsChecked = false;
                    EnableTrigger();
                }
                else
                    StartLoop();
            } // f9


            // relax arm
            if (e.Key == Key.F8)
            {
                if (bReceiving) return;
                RelaxArm();
            } // f8

            // release probe
            if (e.Key == Key.F7)
            {
                if (bReceiving) return;
                Release();
            } // f7

            // motor stop
            if (e.Key == Key.F6)
            {
                if (bReceiving) return;
                MotorStop();
            } // f6

            // pressing
            if (e.Key == Key.F5)
            {
                if (bReceiving) return;
                PressOn();
            } // f5

            if (e.Key == Key.Left)
            {
                // The tab index is kept in iTabControlIndex and held within 0 to 8 before being
                // applied to tabControl1.
                if (iTabControlIndex > 0)
                {
                    iTabControlIndex--;
                    tabControl1.SelectedIndex = iTabControlIndex;
                }
            }
            if (e.Key == Key.Right)
            {
                if (iTabControlIndex < 8)
                {
                    iTabControlIndex++;
                    tabControl1.SelectedIndex = iTabControlIndex;
                }
            }



        }

        private void ButtonClearTraces_Click(object sender, RoutedEventArgs e)
        {
            // Clears the drawn preview traces without sending any command.
            ClearPreviewTraces();
        }

        /// <summary>
        /// Resets the shot counter and the count of traces to draw, and removes every drawn element
        /// from dgTraces.
        /// </summary>
        private void ClearPreviewTraces()
        {
            iShotNumber = 0;
            iNumberOfTraces2Draw = 0;
            dgTraces.Children.Clear();
        }

        /// <summary>
        /// Keeps iPreviewTraceWidth in step with its box; text that is not an integer, including
        /// empty text, falls back to 50.
        /// </summary>
        private void TextBoxPreviewTraceWidth_TextChanged(object sender, TextChangedEventArgs e)
        {
            bool success = Int32.TryParse(textBoxPreviewTraceWidth.Text, out iPreviewTraceWidth);
            if (!success)
            {
                iPreviewTraceWidth = 50;
                textBoxPreviewTraceWidth.Text = "50";
            }
            else
            {
                // Writing the parsed value back normalises the text, e.g. "007" becomes "7", and
                // raises this handler again with text that already matches.
                textBoxPreviewTraceWidth.Text = iPreviewTraceWidth.ToString();
            }
        }

        /// <summary>
        /// Same rule as the trace width box, for iPreviewWiggleWidth.
        /// </summary>
        private void TextBoxPreviewWiggleWidth_TextChanged(object sender, TextChangedEventArgs e)
        {
            bool success = Int32.TryParse(textBoxPreviewWiggleWidth.Text, out iPreviewWiggleWidth);
            if (!success)
            {
                iPreviewWiggleWidth = 50;
                textBoxPreviewWiggleWidth.Text = "50";
            }
            else
            {
                textBoxPreviewWiggleWidth.Text = iPreviewWiggleWidth.ToString();
            }
        }



        private void ButtonClearStack_Click(object sender, RoutedEventArgs e)
        {
            ClearStack();
        }

        /// <summary>
        /// Sends the clear-stack command, resets all sixteen stack buttons and sets the stack
        /// number to 1; nothing changes while receiving.
        /// </summary>
        private void ClearStack()
        {

            if (bReceiving) return;
            CommandClearStack();

            // All sixteen buttons return to Gainsboro, whatever colour they had.
            buttonStack1.Background = Brushes.Gainsboro;
            buttonStack2.Background = Brushes.Gainsboro;
            buttonStack3.Background = Brushes.Gainsboro;
            buttonStack4.Background = Brushes.Gainsboro;
            buttonStack5.Background = Brushes.Gainsboro;
            buttonStack6.Background = Brushes.Gainsboro;
            buttonStack7.Background = Brushes.Gainsboro;
            buttonStack8.Background = Brushes.Gainsboro;
            buttonStack9.Background = Brushes.Gainsboro;
            buttonStack10.Background = Brushes.Gainsboro;
            buttonStack11.Background = Brushes.Gainsboro;
            buttonStack12.Background = Brushes.Gainsboro;
            buttonStack13.Background = Brushes.Gainsboro;
            buttonStack14.Background = Brushes.Gainsboro;
            buttonStack15.Background = Brushes.Gainsboro;
            buttonStack16.Background = Brushes.Gainsboro;

            // Stack numbering restarts at 1.
            textBoxStackNumber.Text = "1";
        } // ende ClearStack



        /// <summary>
        /// Relaxes the arm, waits 2 s on the UI thread with the wait cursor shown, then reads the
        /// arm angle.
        /// </summary>
        private void ButtonRelaxArmAngle_Click(object sender, RoutedEventArgs e)
        {
            // get the heading
            if (bReceiving) return;

            this.Cursor = Cursors.Wait;
            RelaxArm();
            System.Threading.Thread.Sleep(2000);
            GetArmAngle();
            this.Cursor = null;
        }

        private void ButtonGetArmAngle_Click(object sender, RoutedEventArgs e)
        {
            if (bReceiving) return;
            // Requests heading and sonde current 50 ms apart before GetArmAngle.
            CommandReadHeading();
            System.Threading.Thread.Sleep(50);
            CommandReadSondeCurrent();
            System.Threading.Thread.Sleep(50);
            GetArmAngle();
        }

        private void ButtonCorrelate_Click(object sender, RoutedEventArgs e)
        {
            DoCorrelate();
            // The correlation tab, index 6, is selected even if DoCorrelate returned without
            // sending.
            tabControl1.SelectedIndex = 6;
        } // ende ButtonCorrelatie_Click

        private void DoCorrelate()
        {
            if (bReceiving) return;

            // Maps the combo text to the source code: "Trace" 0, "Stack" 10, "Correl." 20; any
            // other text leaves sCom empty.
            string sCorrelateTrace = comboBoxCorrelationTrace.Text; // Trace, stack, correl
            string sCom = string.Empty;
            if (sCorrelateTrace.Equals("Trace"))
                sCom = " 0 ";
            if (sCorrelateTrace.Equals("Stack"))
                sCom = " 10 ";
            if (sCorrelateTrace.Equals("Correl."))
                sCom = " 20 ";

            string[] sListBoxEntry = comboBoxCorrelationUnit.Text.Split(' ');
            string[] sListBoxEntry2 = comboBoxCorrelationChannel.Text.Split(' ');
            // Example: "cr 3 10 2 4000 150" correlates the stack of channel 2 on unit 3 over 4000
            // samples with a lag of 150. A failed send logs no start; the flag is still cleared,
            // so the loop waits for Stop rather than take the last result as new.
            string s2 = "cr " + sListBoxEntry[1] + sCom + sListBoxEntry2[1] + " " + iSamplesToRead.ToString() + " " + iSweepLagSamples.ToString();
            bCorrComplete = false;
            if (SendCommand(s2) == false) return;
            ComLogCommand(s2);

            ComLogTimeMessage("Correlation start", "\n");
        } // ende Correlate

        /// <summary>
        /// Turns off the loop and auto modes and the flags for continuous readings such as encoder
        /// pulses, supply current and depth.
        /// </summary>
        private void ResetAllCheckBoxes()
        {
            checkLoop.IsChecked = false;
            checkAutoPreview.IsChecked = false;
            bNoiseDisplay = false;
            // bReadEncoderPulses and bReadDepth are cleared directly, so their toggle buttons keep
            // their current captions.
            bReadEncoderPulses = false;
            checkBoxGetHeadingContinuous.IsChecked = false;
            checkCorrAuto.IsChecked = false;
            checkStackAuto.IsChecked = false;
            bSupplyCurrent = false;
            checkSEG2.IsChecked = false;
            bReadDepth = false; // updateCurrents




        } // ende ResetAllCheckBoxes

        private void ToggleButtonReadEncoderPulses_Checked(object sender, RoutedEventArgs e)
        {
            CheckReadEncoderPulses();
        }

        private void ToggleButtonReadEncoderPulses_Unchecked(object sender, RoutedEventArgs e)
        {
            UncheckReadEncoderPulses();
        }

        /// <summary>
        /// Caption and bReadEncoderPulses are set together so the button names the action it will
        /// take next.
        /// </summary>
        private void CheckReadEncoderPulses()
        {
            toggleButtonReadEncoderPulses.Content = "Reading Pulses Stop";
            bReadEncoderPulses = true;
        } // ende CheckReadEncoderPulses

        private void UncheckReadEncoderPulses()
        {
            toggleButtonReadEncoderPulses.Content = "Reading Pulses Start";
            bReadEncoderPulses = false;
        } // ende UncheckReadEncoderPulses

        private void ToggleButtonGetDepth_Unchecked(object sender, RoutedEventArgs e)
        {
            UncheckGetDepth();
        } // ende ToggleButtonGetDepth_Unchecked

        private void ToggleButtonGetDepth_Checked(object sender, RoutedEventArgs e)
        {
            CheckGetDepth();
        } // ende ToggleButtonGetDepth_Checked

        /// <summary>
        /// Caption and bReadDepth are set together, as for the encoder pulses toggle.
        /// </summary>
        private void CheckGetDepth()
        {
            toggleButtonGetDepth.Content = "Stop reading depth";
            bReadDepth = true;
        } // ende CheckGetDepth
        private void UncheckGetDepth()
        {
            toggleButtonGetDepth.Content = "Start reading depth";
            bReadDepth = false;
        } // ende UncheckGetDepth


        private void ButtonResetEncoderPulses_Click(object sender, RoutedEventArgs e)
        {
            // Sends the reset command for the encoder pulse count; no bReceiving check is made
            // here.
            CommandResetEncoderPulses();
        }

        private void ButtonSetPulsesPerMeter_Click(object sender, RoutedEventArgs e)
        {
            // Parsed with US number formatting so that a dot is the decimal point whatever the
            // system locale; a failed parse leaves the value in use and the stored setting unchanged.
            double dPulses;
            bool success = Double.TryParse(textBoxPulsesPerMeter.Text, numStyle, cultUSA,
                           out dPulses);
            if (success)
            {
                // The box shows two decimals while the stored and saved value keeps full
                // precision, e.g. 12.3456 is shown as 12.35 but kept as 12.3456.
                dPulsesPerMeter = dPulses;
                textBoxPulsesPerMeter.Text = dPulsesPerMeter.ToString("0.00", nfiUSA);

                // Only a successfully parsed value is saved to the settings.
                MySettings.PulsesPerMeter = dPulsesPerMeter;
                MySettings.Save();
            }
            else
            {
                SystemSounds.Asterisk.Play();
                ComLogError("Pulses per meter is not double");
            }
        }



    } // end class
} // end namespace
