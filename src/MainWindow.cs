/*
 * Provides the window's serial link to the units and its traffic log. Connect2Unit1 tries each
 * listed port and USB baud rate until unit 1 answers an "id 1" command with "ok". Connect2Units
 * then sets unit 1's RS-485 rate with "se 1 rs N" and checks whether a given unit answers.
 * SendCommand writes single commands. Every command is framed as ESC + text + CR and encoded with
 * encASCII, and replies are read after fixed sleeps. All traffic goes to textBoxComTraffic, and
 * also to swComLog while checkComLog is ticked.
 */
#pragma warning disable 3021 // ( Don't warn about Cls-complient )

using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Media;
using System.Windows.Threading;
using System.Windows.Forms;
using System.IO;
using System.IO.Ports;
using Microsoft.Office.Interop.Excel;
using System.Windows.Media.Effects;

namespace Vibro22
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : System.Windows.Window, System.IDisposable
    {
        int iShutOffReason;

        int iArmAngle;

        int iLastMotorCurrent;
        int iLastRunningTimeX100;
        int iCableheadVoltageX10;

        int iDepthEncoderPulses;

        int CurrentExcelRow;
        /// <summary>
        /// Being static, these Excel objects are shared by every MainWindow instance rather than
        /// held per window.
        /// </summary>
        static Microsoft.Office.Interop.Excel.Application xlApp1;
        static Microsoft.Office.Interop.Excel.Workbook xlWb1;
        static Microsoft.Office.Interop.Excel.Worksheet xlWs1;

        float[,,] alllHistoryTraces;  // alle Traces in allen Files bis zu 121,4k pro File, max 30 files

        int iNumberOfSelectedHistoryFiles;
        int iNumberOfTracesInHistoryFiles;
        int iNumberOfSamplesInHistoryFiles;
        int iSampleRateInHistoryFiles;
        int iSeg2FormatCode;
        int iSeg2FormatCodeHistory;  // aus der Historyfile
        int[] iDataIndexInHistoryFiles;
        float fSampleIntervalInHistoryFiles;

        string CorrPeakValues1;
        string CorrPeakValues2;
        string sCorrelatedDataTraces;
        string sFieldRecordNumber;
        string sErrors;


        int iErrorCounter;
        int iErrorSumme;
        int iLoopNumber;
        int iErrorZero;
        int iErrorChecks;

        Int32 iNumberOfTraces;
        int iTraceLenghtMs;

        int iSamplesToRead;
        int iReadSampleRate;
        int iTriggerDelay;
        int iPreTriggerSamples;

        Int32 iSweepLenMs;
        int iSweepLagSamples;
        int iSweepSamples;

        int iShotNumber;

        int iNumberOfTraces2Draw;
        int iNumUnits;
        int iNumChannels;
        int iAllUnits;

        int iNumberOfCheckedTraces2Display;
        int iNumberOfCheckedSeg2Traces;

        int iPreviewTraceWidth;
        int iPreviewWiggleWidth;

        int iSeg2FileCounter;

        int iTabControlIndex;

        int iTickTimer1;
        int iTickTimer2;

        float fSampleInterval;
        double dPretrigger;
        double dRecordTime;
        double dSampleRate;

        string sRS485 = "0";
        string Seg2Directory1;
        string Seg2Directory2;
        string Seg2Directory3;

        string sLongFilename1;
        string sLongFilename2;

        string sCorrFilename1;
        string sCorrFilename2;
        string sExelTraceFileName;
        string sExelCorrFileName;

        private byte[,] byteSeg2Traces;
        private byte[,] allSeg2Traces;

        /// <summary>
        /// Written by the ComLog methods only while checkComLog is ticked, so it must be open
        /// whenever that box is checked.
        /// </summary>
        StreamWriter swComLog;

        DateTime dtCompassCalibrationStartTime;
        DateTime dtCorrelationStartZeit;
        DateTime dtUploadStartZeit;
        DateTime dtStartZeit;
        TimeSpan ts1;  // CorrelationTime

        string[] HistoryFileList;
        string[] SelectedFileList;

        System.Windows.Media.GlyphTypeface gtf;

        bool bTemp = false;

        // Thread safety object
        private volatile int iCounter10ms = 0;  // INC Task and background thread - mark to possible change from simultaneously running threads. Each access is mapped to cache
        public int pubInt = 0;

        private bool SendCommand(string s1)
        {
            // Example: s1 "ab" becomes the bytes 1B 61 62 0D.
            string sz1 = (char)(27) + s1 + (char)(13);
            byte[] byteData = encASCII.GetBytes(sz1);  // CR/ r/ 0D
            bool b1 = false;
            // When the port is closed, this call only opens it and returns false without writing,
            // so a second call is needed to actually send the command.
            if (serialPort1.IsOpen == false)
            {
                try {
                        serialPort1.Open();
                        bSerialPortOpen = true;
                        checkUSBOpen.IsChecked = true;   
                }
                catch (Exception e8 ) {
                    // On a failed open the port is closed, the USB box is unticked and the error
                    // is logged, so the caller sees false and the UI shows the port as down.
                    serialPort1.Close();
                    checkUSBOpen.IsChecked = false;
                    ComLogError("serial port failed " + e8.Message);
                    return false;
                }
            }
            else
            {
                try {
                    checkUSBOpen.IsChecked = true;
                    // Both buffers are emptied before writing, so leftover bytes from an earlier
                    // exchange are not read as the reply to this command.
                    serialPort1.DiscardInBuffer();
                    serialPort1.DiscardOutBuffer();
                    // The wait after writing is the first space-separated word of
                    // comboBoxReadTolerance, taken as milliseconds; "200 ms" sleeps 200 ms. A text
                    // not starting with an integer throws after the write has already gone out,
                    // and the catch then logs it and returns false.
                    string[] splits1 = comboBoxReadTolerance.Text.Split(new char[] { ' ' });
                    serialPort1.Write(byteData, 0, byteData.Length);
                    System.Threading.Thread.Sleep(Int32.Parse(splits1[0]));
                    b1 = true;
                }
                catch (Exception e8) {
                    ComLogError("sending command failed " + e8.Message);
                    return false;
                }
            }
            return b1;
        }

        /// <summary>
        /// Connect2Units
        /// </summary>
        /// <param name="iUnit"></param>
        private void Connect2Units( int iUnit)
        {
            // Returns nothing, so callers learn of success only through comboBaudRS485's
            // selection, the log and the CommandReadVersion call. If no rate answers, it returns
            // without any log entry.
            int i3;
            int iBaudFactor;
            string sCommand = "id " + iUnit.ToString();
            string sCommandFull = (char)(27) + sCommand + (char)(13);
            string sCommandBaud = String.Empty;
            string sCommandBaudFull=String.Empty;
            string sReplyCommand = String.Empty;
            string sStatusReply = String.Empty;

            byte[] byteDataCommand = encASCII.GetBytes(sCommandFull);  // CR/ r/ 0D
            byte[] byteDataBaud;

            if (serialPort1.IsOpen == false)  // after contact to unit 1
            {
                ComLogError("serial port closed");
            }
            else
            {
                // Each configured RS-485 rate is turned into a factor by integer division by 1200
                // and sent to unit 1: 9600 gives "se 1 rs 8" and 14400 gives "se 1 rs 12". A rate
                // below 1200 gives factor 0, and a non-numeric entry throws FormatException, which
                // this method does not catch.
                for (int i1 = 0; i1 < MySettings.ListBaudRateRS485.Count; i1++)
                {
                    iBaudFactor = Int32.Parse(MySettings.ListBaudRateRS485[i1] ) / 1200 ;  // 1200/2400/4800/9600/14400
                    sCommandBaud = "se 1 rs " + iBaudFactor.ToString();
                    sCommandBaudFull = (char)(27) + sCommandBaud + (char)(13);
                    byteDataBaud = encASCII.GetBytes(sCommandBaudFull);  // CR/ r/ 0D
                    serialPort1.Write(byteDataBaud, 0, byteDataBaud.Length);
                    System.Threading.Thread.Sleep(50);

                    // Clearing the input here drops any answer to the baud command, so only the
                    // reply to the id command is read below.
                    serialPort1.DiscardInBuffer();
                    serialPort1.DiscardOutBuffer();

                    serialPort1.Write(byteDataCommand, 0, byteDataCommand.Length);
                    System.Threading.Thread.Sleep(100);

                    // The port is checked again before reading BytesToRead, and a port that closed
                    // in the meantime counts as no reply.
                    if (serialPort1.IsOpen == true)
                    {
                        i3 = serialPort1.BytesToRead;
                    }
                    else
                    {
                        i3 = 0;
                    }

                    if (i3 > 0)
                    {
                        char[] cReply = new char[i3];
                        serialPort1.Read(cReply, 0, i3);  // something came back
                        sReplyCommand = new string(cReply);
                        string[] splitsReceived = sReplyCommand.Split(' ');
                        // The status is the third space-separated word, compared in lower case, so
                        // a reply splitting into "x", "y", "OK" passes. Fewer than three words
                        // yields an empty status, and the next rate is tried.
                        sStatusReply = splitsReceived.Length > 2 ? splitsReceived[2].ToLower() : String.Empty;
                        if (sStatusReply == "ok")
                        {
                            // On success the matching rate index is selected, the unit's version
                            // is read, and the loop ends at the first rate that works.
                            comboBaudRS485.SelectedIndex = i1;
                            ComLogMessage("Unit " + sReplyCommand +" "+ comboBaudRS485.Text, "\n");
                            CommandReadVersion(iUnit);
                            return;
                        }

                    }// i3>0
                }  // for baud
                
            }  // serial port open

        }

        /// <summary>
        /// Connect2Unit1 at USB Connection 
        /// </summary>
        /// <returns></returns>
        private bool Connect2Unit1()

        {
            // Returns true only after a reply whose third word is "ok". The port and baud rate
            // that worked stay set on serialPort1 and are selected in the combo boxes.
            bool b1 = false;
            int i2, i4;
            string s99 = "No serial ports found";
            string sCommand = (char)(27) + "id 1" + (char)(13);
            byte[] byteData = encASCII.GetBytes(sCommand);  // CR/ r/ 0D       

            // If FindSerialPorts reports no ports, the message goes to the status bar and the log
            // and false is returned before the wait cursor is set.
            if (!(FindSerialPorts()))
            {
                labelStatusBar.Content = s99;
                ComLogMessage(s99, "\n");
                return b1;
            }
            this.Cursor = System.Windows.Input.Cursors.Wait;
            // Ports are tried from the last combo entry down to the first.
            i2 = comboPortNames.Items.Count-1;
            while (i2 > -1)
            {
                // SerialPort does not allow PortName to change while open, so any port left open
                // from the previous pass is closed first.
                if (serialPort1.IsOpen == true)
                {
                    serialPort1.Close();
                    serialPort1.Dispose();
                }
                serialPort1.PortName = comboPortNames.Items[i2].ToString();  // from the last to the first item
                ComLogMessage("Portname:" + serialPort1.PortName," ");
                try
                {

                    serialPort1.Open();
                    ComLogMessage("try open " + serialPort1.PortName, "\n");
                     // sweep and wait   
                    for (i4 = 0; i4 < MySettings.ListBaudRateUSB.Count; i4++)
                    {
                        // For one port, the baud rates are tried in list order. Any exception,
                        // from Open, Parse or Write, skips that port's remaining rates and moves
                        // to the next port.
                        serialPort1.BaudRate = Int32.Parse(MySettings.ListBaudRateUSB[i4]);
                        ComLogMessage("baud:" + serialPort1.BaudRate.ToString(), " ");
                        serialPort1.DiscardInBuffer();
                        serialPort1.DiscardOutBuffer();
                        serialPort1.Write(byteData, 0, byteData.Length);
                        System.Threading.Thread.Sleep(150);

                        // The id command is written twice. Bytes that answered the first write are
                        // thrown away, so only what arrives within 150 ms of the second write is
                        // judged.
                        serialPort1.DiscardInBuffer();
                        serialPort1.DiscardOutBuffer();
                        serialPort1.Write(byteData, 0, byteData.Length);
                        System.Threading.Thread.Sleep(150);
                        int i3 = serialPort1.BytesToRead;
                        ComLogMessage("bytes=" + serialPort1.BytesToRead.ToString(),"\n");
                        if (i3 > 0)   // something came back
                        {
                            char[] cReply = new char[i3];
                            serialPort1.Read(cReply, 0, i3);
                            string sReply = new string(cReply);
                            string[] splitsReceived = sReply.Split(new char[] { ' ' });
                            // As in Connect2Units, a reply with fewer than three words counts as
                            // a failure, and the next baud rate is tried.
                            string sStatusReply = splitsReceived.Length > 2 ? splitsReceived[2].ToLower() : String.Empty;
                            if (sStatusReply == "ok")  // wenns antwortet gut
                            {
                                // The found baud and port indices are selected, so other code can
                                // read the working settings from comboBaudUSB and comboPortNames.
                                comboBaudUSB.SelectedIndex = i4;
                                ComLogMessage("connected with unit " + sReply + " baud:" + comboBaudUSB.Text,"\n");
                                labelStatusBar.Content = "connected with unit " + sReply + " baud:" + comboBaudUSB.Text;
                                comboPortNames.SelectedIndex = i2;
                                this.Cursor = null;
                                return true;
                            }
                        }

                    }
                  
                }
                catch (Exception MyException)
                {
                    // On a failure the port is closed, the selection is reset to the last port,
                    // and the while loop goes on with the next lower index.
                    serialPort1.Close();
                    this.Cursor = null;
                    ComLogMessage("catch " + MyException.Message,"\n");
                    comboPortNames.SelectedIndex = comboPortNames.Items.Count-1;
                }
                i2=i2-1;
            }

            // Reached only when no port and rate pair answered "ok", so b1 is still false.
            this.Cursor = null;
            return b1;

        }  // Connect2Unit1 ()

        private void ComLogCommand( string s1)
        {
            // Commands are logged in angle brackets with no timestamp or line break, so successive
            // commands run together on one line.
            string s4 = "<" + s1 + ">";
            textBoxComTraffic.AppendText(s4);
            textBoxComTraffic.ScrollToEnd();
            // swComLog is only written while checkComLog is ticked; ticking the box opens it.
            if (checkComLog.IsChecked == true) swComLog.Write(s4);  // is only opend when checked 
        }
        private void ComLogError(string s1)
        {
            // The time is formatted as two-digit fields, so 9:05:03 appears as "(09:05:03) error
            // …". Each line ends with a newline.
            string s2 = System.DateTime.Now.Hour.ToString("00");
            string s3 = System.DateTime.Now.Minute.ToString("00");
            string s4 = System.DateTime.Now.Second.ToString("00");
            string s7 = "(" + s2 + ":" + s3 + ":" + s4 + ")";
            string s5 = s7 + " error " + s1 + "\n";
            textBoxComTraffic.AppendText(s5);
            textBoxComTraffic.ScrollToEnd();
            if (checkComLog.IsChecked == true) swComLog.Write(s5);  // is only opend when checked 
            // An audible asterisk sound is played for errors only, and only when
            // checkBoxSoundError is ticked.
            if (checkBoxSoundError.IsChecked == true) SystemSounds.Asterisk.Play();
        }
        private void ComLogMessage(string s1,string s2)
        {
            // The caller's s2 is the separator, " " or "\n", so consecutive calls build one line:
            // "Portname:COM3 " followed by "try open COM3\n" gives "Portname:COM3 try open
            // COM3\n".
            string s5 =  s1 + s2;
            textBoxComTraffic.AppendText(s5);
            textBoxComTraffic.ScrollToEnd();
            if (checkComLog.IsChecked == true) swComLog.Write(s5);  // is only opend when checked 
        }
        private void ComLogTimeMessage(string s1, string s4)
        {
            string s2 = System.DateTime.Now.Hour.ToString("00");
            string s3 = System.DateTime.Now.Minute.ToString("00");
            string s7 = System.DateTime.Now.Second.ToString("00");
            // The newline comes before the timestamp, not after the text, so each timed message
            // starts a fresh line; s1 "x" with s4 "" at 14:05:09 gives "\n(14:05:09)x".
            string s8 =  "\n(" + s2 + ":" + s3 + ":" + s7 + ")";
            string s5 = s8 + s1 + s4  ;
            textBoxComTraffic.AppendText(s5);
            textBoxComTraffic.ScrollToEnd();
            if (checkComLog.IsChecked == true) swComLog.Write(s5);  // is only opend when checked 
        }




    }  //class MainWindow
}
