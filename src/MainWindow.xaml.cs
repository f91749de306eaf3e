/*
 * Drives a digitizer over serialPort1 with short text commands and turns the replies into
 * progress-bar readings, byte traces and checksums, and loads stacks of SEG2 files from a folder
 * for the history view. Each command goes out through SendCommand and is logged. The reply is then
 * taken either after a fixed sleep or after Wait4ReceivedBytes polls until enough bytes arrive or
 * a timeout passes, which leaves bTimeElapsed set on timeout. The history steps must run in order
 * (GetHistoryFiles, ListCheckedHistoryFiles, GetParametersFromFirstHistoryFile, ReadHistoryFiles,
 * DisplayHistory), since each uses arrays and counts the one before it sets.
 */
using System;
using System.IO.Ports;
using System.Text;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.IO;
using System.Diagnostics;
using System.Windows.Shapes;
using System.Windows.Media.Imaging;
using System.Windows.Input;
using System.Linq;
using System.Globalization;
using Microsoft.Win32;
using System.Collections.Generic;

namespace Vibro22
{
    /// <summary>
    /// Communication with SEG2 Digitizer
    /// </summary>

    public partial class MainWindow : Window
    {     
        // private functions
        // send commands for test purposes, display respond
        #region SerialCommands ReadNoise()
        void CommandReadNoise(int iUnit, int iValues)
        {
            // Reads four levels from unit iUnit with an "ad" request and shows each on its bar and
            // label. For example, iUnit 2 and iValues 8 send "ad 2 8".
            string sCommand;
            int iBytes;

            // A closed port ends the call with nothing logged and the bars left as they were.
            if (!serialPort1.IsOpen)
            {
                return;
            }
            
            sCommand = "ad "+iUnit.ToString() + " " + iValues.ToString();

            if(!SendCommand(sCommand))
            {                
                return;
            }
            ComLogCommand(sCommand);
            // The reply is not polled for. Whatever has arrived after 50 ms is taken as the whole
            // answer, and a reply still in transit fails the four-field check below.
            System.Threading.Thread.Sleep(50);
            iBytes = serialPort1.BytesToRead;
            if (iBytes == 0)
            {
                ComLogError("no response");
                return;
            }

            char[] arrInput_char = new char[iBytes];
            serialPort1.Read(arrInput_char, 0, iBytes);
            string strInput = new string(arrInput_char);
            // The reply must split on single spaces into exactly four fields. Any other count
            // returns before anything is logged or shown, and a non-numeric field makes
            // Double.Parse throw.
            string[] Noise = strInput.Split(' ');
            if (Noise.Length != 4)
            {
                return;
            }
            double dDisplay1 = Double.Parse(Noise[0], nfiUSA);
            double dDisplay2 = Double.Parse(Noise[1], nfiUSA);
            double dDisplay3 = Double.Parse(Noise[2], nfiUSA);
            double dDisplay4 = Double.Parse(Noise[3], nfiUSA);
            
            ComLogMessage(strInput, "\n");
            if (sCommand == strInput)
            {
                ComLogError("Echo Error");
            }
            else
            {
                // WPF coerces a progress bar value into its Minimum to Maximum range. The labels
                // below read the value back from the bars, so they show the coerced number with
                // two decimals.
                ProgressBarX.Value = dDisplay1;
                ProgressBarY.Value = dDisplay2;
                ProgressBarZ.Value = dDisplay3;
                ProgressBarH.Value = dDisplay4;

                string sX, sY, sZ, sH;
                sX = ProgressBarX.Value.ToString("0.00",nfiUSA);
                sY = ProgressBarY.Value.ToString("0.00",nfiUSA);
                sZ = ProgressBarZ.Value.ToString("0.00",nfiUSA);
                sH = ProgressBarH.Value.ToString("0.00",nfiUSA);
                LabelPeakX.Content = sX + " %";
                LabelPeakY.Content = sY + " %";
                LabelPeakZ.Content = sZ + " %";
                LabelPeakH.Content = sH + " %";
            }
        }
        #endregion
        #region SerialCommands ReadSondeCurrent()
        /// <summary>
        /// Sends "si 1" and shows the reply as a supply current. Only 10 ms are allowed for the
        /// answer to arrive before BytesToRead is sampled.
        /// </summary>
        void CommandReadSondeCurrent()
        {
            string sCommand;
            int iBytes;
            string sTemp;
            if (!serialPort1.IsOpen)
            {
                return;
            }


            sCommand = "si 1";
            if (!SendCommand(sCommand))
            {                
                return;
            }
            ComLogCommand(sCommand);
            System.Threading.Thread.Sleep(10);
            iBytes = serialPort1.BytesToRead;
            if (iBytes == 0)
            {
                ComLogError("no response");
                return;
            }
            char[] arrInput_char = new char[iBytes];
            serialPort1.Read(arrInput_char, 0, iBytes);
            string strInput = new string(arrInput_char);
            sTemp = " mA";
            if (sCommand == strInput)
            {
                ComLogError("Echo error");
            }
            else
            {
                ComLogMessage( strInput, " ");
                // Int32.Parse takes the whole reply, so it must be integer text with at most
                // surrounding white space, otherwise it throws. The label shows the raw reply text
                // followed by " mA".
                ProgressBarSupplyCurrent.Value = Int32.Parse(strInput);
                labelSupplyCurrent.Content = strInput+ sTemp;
            }

        }
        #endregion
        // send ReceiveBytes
        #region SerialCommands Wait4ReceivedBytes()
        int Wait4ReceivedBytes(int iNumBytes,int iMillies)
        {
            // Waits until at least iNumBytes bytes sit in the port buffer or the timeout passes,
            // and returns the count last seen, which can exceed iNumBytes. Callers read the bytes
            // themselves.
            int iRecBytes,iTimeout,iMillis1,iMillis;
            // The baud combo text must be an integer, or int.Parse throws. A baud of zero throws
            // on the division below.
            int iBaud = int.Parse(comboBaudRS485.Text);
            // byte time
            int iByteTime = 10000000/iBaud +2;
            // timeout
            string[] sTolerance = comboBoxReadTolerance.Text.Split(' ');
            // Multiplying before dividing keeps precision. At 115200 baud the byte time is
            // 10000000 / 115200 + 2 = 88, so 1000 bytes with tolerance 50 and iMillies 5 give 88 +
            // 50 + 5 = 143 ms. The tolerance is the first word of comboBoxReadTolerance and must
            // parse as an integer.
            iTimeout = (iByteTime * iNumBytes/1000) + int.Parse(sTolerance[0]) + iMillies;
            string sTimeout,sResult;
            

            if (!serialPort1.IsOpen)
            {
                ComLogError("serial port closed");
                if (checkBoxSoundError.IsChecked == true) System.Media.SystemSounds.Asterisk.Play();
                return 0;
            }
            
            sTimeout = "";
            sResult = "";
            // bTimeElapsed is shared with ReadTraces4Seg2, which zero-fills a trace when it is
            // still true after the wait. It ends true only when the wait stopped short of
            // iNumBytes.
            bTimeElapsed = false;
            progressBar1.Minimum = 0;
            progressBar1.Maximum = iNumBytes;
            // new code, count bytes with CPU Tick time
            Stopwatch stopWatch = Stopwatch.StartNew();
            long lngMillies = 0;
            // The loop spins without sleeping. Being a do-while, it polls at least once even when
            // the timeout is zero or less.
            do
            {
                lngMillies = stopWatch.ElapsedMilliseconds;
                iMillis = System.Convert.ToInt32(lngMillies);
                if (serialPort1.IsOpen)
                {
                    iRecBytes = serialPort1.BytesToRead;
                }
                else
                {
                    iRecBytes = 0;
                }                            
                // Screen updates happen only when the elapsed milliseconds are a multiple of 16.
                // Several passes within that same millisecond can each repeat the update.
                iMillis1 = iMillis % 16;
                if (iRecBytes >= iNumBytes)
                {
                    bTimeElapsed = false;
                    break;
                }
                else
                {
                    bTimeElapsed = true;
                    if (iMillis1 == 0)
                    {
                        // The status text shows minutes and seconds since dtStartZeit. DoEvents
                        // lets pending window messages run, so the bars repaint during the
                        // blocking wait.
                        ts1 = (DateTime.Now - dtStartZeit);
                        labelStatusBar.Content = " read data " + ts1.Minutes.ToString("00") + ":" + ts1.Seconds.ToString("00");
                        progressBar1.Value = iRecBytes;
                        labelprogBar1.Content = iRecBytes.ToString();
                        labelprogBar2.Content = iLoopNumber.ToString();
                        // forms
                        System.Windows.Forms.Application.DoEvents();
                    }
                }
            }
            while (lngMillies < iTimeout);
            stopWatch.Stop();
            // A timeout adds the limit to the log line and, if enabled, plays the error sound. The
            // received count is still returned.
            if (bTimeElapsed)
            {
                sTimeout = (iTimeout).ToString() + " ms timeout! ";
                if (checkBoxSoundError.IsChecked == true) System.Media.SystemSounds.Asterisk.Play();
            }

            progressBar1.Value = 0;
            labelprogBar1.Content = string.Empty;
            sResult = sTimeout + iRecBytes.ToString() + " bytes";
            ComLogMessage(sResult, " ");
            return iRecBytes;
        }
        #endregion
        // send result 
        #region SerialCommands ReadCheckSum()
        byte ReadCheckSum(int iUnit)
        {
            // Asks unit iUnit for its checksum with "rc" and returns it as a byte. Every failure
            // path returns 255: closed port, failed send, empty reply, echo or unparsable text.
            string sCommand,strInput;
            int iBytes;
            byte bChecksum = 255;
            byte bCheck = 0;
            
            if (!serialPort1.IsOpen)
            {
                ComLogError("serial port closed");
                if (checkBoxSoundError.IsChecked == true) System.Media.SystemSounds.Asterisk.Play();
                return bChecksum;
            }
            sCommand = "rc "+iUnit.ToString();
            if (!SendCommand(sCommand))
            {
                return bChecksum;    
            }
            ComLogCommand(sCommand);
            System.Threading.Thread.Sleep(10);
            iBytes = serialPort1.BytesToRead;
            if (iBytes == 0)
            {
                ComLogMessage(" ? ", "");
                if (checkBoxSoundError.IsChecked == true) System.Media.SystemSounds.Asterisk.Play();
                return bChecksum;
            }

            char[] arrInput_char = new char[iBytes];
            serialPort1.Read(arrInput_char, 0, iBytes);

            // A leading NUL character is dropped before parsing. A reply of only that one
            // character leaves an empty string, which fails the parse and yields 255.
            int icheck = arrInput_char[0];
            if (icheck == 0)
            {
                strInput = new string(arrInput_char, 1, iBytes-1);
            }
            else
            {
                strInput = new string(arrInput_char);
            }

            ComLogMessage(strInput, "");

            if (sCommand == strInput)
            {
                ComLogMessage("echo error", "");
                if (checkBoxSoundError.IsChecked == true) System.Media.SystemSounds.Asterisk.Play();
                return bChecksum;
            }
            // Byte.TryParse accepts 0 to 255 with surrounding white space, so a trailing line
            // break still parses. Anything else keeps 255.
            bool bConvert = Byte.TryParse(strInput, out bCheck);
            
            if(bConvert)
            {
                bChecksum = bCheck;
            }

            return bChecksum;
       }
        #endregion
        // send to get Data
        #region SerialCommands ReadViewTraces()
        byte[,] ReadViewTraces(int iBase,int iSampleBytes)

        {
            // D=B*100+L
            // Quantisation is 8 bit
            bReceiving = true;

            // Reads one 8-bit trace per channel listed by Channels2Read, one "rd ... i8" request
            // each, into the rows of the returned array in list order. bReceiving stays true while
            // it runs.
            int iCntTrace,iD;
            int iRecBytes,iLoops;
            string sCommand;
            byte bAddCheck;
            int iCheck;
            //
            string[] channels = Channels2Read();
            int iCountTraces = channels.Count();
            progressBar2.Maximum = iCountTraces;
            progressBar2.Value = 0;

            //
            iNumberOfCheckedTraces2Display = iCountTraces;

            // Rows are sized from the requested sample count before truncation. With truncation
            // on, only the first 1000 bytes of each row are filled and the rest stay zero.
            byte[,] byteViewTraces = new byte[iCountTraces, iSampleBytes];
            byte[] byteDataReturned = new byte[iSampleBytes];
            // wegen viewer
            if (checkBoxTrunkate.IsChecked == true)
            {
                if (iSampleBytes > 1000) iSampleBytes = 1000;
            }
            
            for (iCntTrace = 0; iCntTrace < iCountTraces; iCntTrace++)
            {
                // Each entry is expected as unit, tab, channel. TrimStart and the double-space
                // replace tidy it before the tab split, and an entry without a tab makes index [1]
                // throw.
                string sChannelNumber = channels[iCntTrace].TrimStart();
                string sResult = sChannelNumber.Replace("  ", " ");
                string[] sUnitChannel = sResult.Split('\t');
                int iChannel = int.Parse(sUnitChannel[1]);
                int iUnit = int.Parse(sUnitChannel[0]);
                // D = base * 100 + channel, so base 2 and channel 5 request channel 205.
                iD = iBase * 100 + iChannel;
                

                progressBar2.Value = iCntTrace + 1;

                 
                //
                for (int i=0; i< iSampleBytes; i++)
                {
                    byteViewTraces[iCntTrace,i] = 0;
                }

                // A port closed between traces returns the rows read so far, with the remaining
                // rows zero.
                if (!serialPort1.IsOpen)
                {
                    ComLogError("serial port closed");                    
                    bReceiving = false;
                    progressBar2.Value = 0;
                    return byteViewTraces;
                }
                // Receive Bytes
                System.Threading.Thread.Sleep(100);
                // Example: unit 1, D 205 and 1000 samples send "rd 1 205 i8 1000".
                sCommand = "rd " + iUnit.ToString() + " " + iD.ToString() + " i8 " + iSampleBytes.ToString();                

                SendCommand(sCommand);
                ComLogCommand(sCommand);

                // Bytes past the request are left in the port buffer, which the next send clears.
                iRecBytes = Math.Min(Wait4ReceivedBytes(iSampleBytes, 100), iSampleBytes);
                if (serialPort1.IsOpen)
                {
                    serialPort1.Read(byteDataReturned, 0, iRecBytes);
                }

                // Checksum
                bAddCheck = 0;
                // The sum is kept in a byte, so it wraps modulo 256: 200 + 100 leaves 44. It is
                // compared with ReadCheckSum's answer, and a mismatch only plays the sound.
                for (iLoops = 0; iLoops < iRecBytes; iLoops++)
                {
                    byteViewTraces[iCntTrace, iLoops] = byteDataReturned[iLoops];
                    bAddCheck += byteDataReturned[iLoops];
                }
                if (checkUseChecksum.IsChecked == true)
                {
                    iCheck = ReadCheckSum(iUnit);
                    if (iCheck == bAddCheck)
                    {
                        ComLogMessage(" ok", "\n");
                    }
                    else
                    {
                        if (checkBoxSoundError.IsChecked == true)
                            System.Media.SystemSounds.Asterisk.Play();
                    }
                }
                
            }

            bReceiving = false;
            progressBar2.Value = 0;
            return byteViewTraces;
        }
        #endregion







        

        #region SerialCommands ReadTraces4Seg2()
        /// <summary>
        /// Reads four-byte samples for every channel in Channels2Write into byteSeg2Traces, one
        /// trace per row, and returns that same array. sFormat goes into each request. Errors are
        /// counted in iErrorSumme, iErrorZero and iErrorChecks, which start at zero for each call.
        /// </summary>
        byte[,] ReadTraces4Seg2(string sFormat)

        {
            // D=B*100+L
            int iCntTrace, iD, iUnit;
            int iRecBytes, iLoops;
            byte bAddCheck;
            int iCheck;
            string sCommand;
            int iBlockBytes = 1000;
            // Block mode moves 1000 bytes per request, which is 250 four-byte samples.
            int iBlockSamples = iBlockBytes / 4;
            bReceiving = true;

            // These defaults stand when comboSEG2Store has no selection or an index past 3. They
            // give the same sizes as store 1.
            int iSampleBytes = iSamplesToRead * 4;
            int iReturnedSamples = iSamplesToRead;
            // Block count uses integer division, so 1100 samples give 4 blocks covering 1000
            // samples. Block mode requests no more than that, and the bytes of the other 100
            // samples stay zero.
            int iBlocks = (iSamplesToRead / iBlockSamples);
            switch (comboSEG2Store.SelectedIndex)
            {
                case 0:
                    // Store 1
                    iSampleBytes = iSamplesToRead * 4;
                    iReturnedSamples = iSamplesToRead;
                    iBlocks = (iSamplesToRead / iBlockSamples);
                    break;
                case 1:
                    // Store 2
                    iReturnedSamples = iSamplesToRead;
                    iSampleBytes = iSamplesToRead * 4;
                    iBlocks = (iSamplesToRead / iBlockSamples);
                    // Store 2 switches to the sweep-lag length only when comboStackSource index 2
                    // is selected.
                    if (comboStackSource.SelectedIndex == 2)
                    {
                        iReturnedSamples = iSweepLagSamples;
                        iSampleBytes = iSweepLagSamples * 4;
                        iBlocks = (iSweepLagSamples / iBlockSamples);
                    }
                    break;
                case 2:
                    // Store 3
                    iSampleBytes = iSweepLagSamples * 4;
                    iReturnedSamples = iSweepLagSamples;
                    iBlocks = (iSweepLagSamples / iBlockSamples);
                    break;
                // For store 1+2, bCorrOrTrace picks the sample count here and the channel offset
                // in the second switch. The two switches must stay in step.
                case 3:
                    // Store 1+2 correlate
                    if (bCorrOrTrace)
                    {
                        iSampleBytes = iSamplesToRead * 4;
                        iReturnedSamples = iSamplesToRead;
                        iBlocks = (iSamplesToRead / iBlockSamples);
                    }
                    else
                    {
                        iSampleBytes = iSweepLagSamples * 4;
                        iReturnedSamples = iSweepLagSamples;
                        iBlocks = (iSweepLagSamples / iBlockSamples);
                    }
                    break;

            }


            string[] channels = Channels2Write();
            int iCountTraces = channels.Count();
            progressBar2.Maximum = iCountTraces;
            progressBar2.Value = 0;

            iNumberOfCheckedSeg2Traces = iCountTraces;
            iNumberOfTraces = iCountTraces;
            textBoxNumberOfTraces.Text = iNumberOfTraces.ToString();

            // byteSeg2Traces is replaced on every call. Its row length iSampleBytes is at least
            // iBlocks * 1000, because iBlocks is samples / 250, so block writes stay inside the
            // row.
            byteSeg2Traces = new byte[iCountTraces, iSampleBytes];
            byte[] byteDataReturned = new byte[iSampleBytes];

            // This buffer is one byte longer than a trace, to hold a reply that arrives with one
            // extra leading byte.
            byte[] byteMyReciveBuffer = new byte[iSampleBytes+1];
            byte[] byteBlock = new byte[iBlockBytes];
            


            //
            iErrorCounter = 0;
            iErrorSumme = 0;
            iErrorChecks = 0;
            iErrorZero = 0;
            int iCheck4;
             int iChannelPackage; // 8 Bit



            for (iCntTrace = 0; iCntTrace < iCountTraces; iCntTrace++)
            {
                string sChannelNumber = channels[iCntTrace].TrimStart();
                string sResult = sChannelNumber.Replace("  ", " ");
                string[] sUnitChannel = sResult.Split('\t');
                iD = int.Parse(sUnitChannel[1]);
                iUnit = int.Parse(sUnitChannel[0]);                
                //
                iChannelPackage = iD;

                progressBar2.Value = iCntTrace + 1;
                // DoEvents lets pending window messages run between traces, after the trace bar
                // advances.
                System.Windows.Forms.Application.DoEvents();


                // Channel numbers are offset by store: store 1 uses D, store 2 uses D + 1000 and
                // store 3 uses D + 2000. So channel 5 in store 3 is requested as 2005.
                switch (comboSEG2Store.SelectedIndex)
                {
                    case 0:
                        // Store 1
                        iChannelPackage = iD;
                        break;
                    case 1:
                        // Store 2
                        iChannelPackage = iD + 1000;
                        break;
                    case 2:
                        // Store 3
                        iChannelPackage = iD + 2000;
                        break;
                    case 3:
                        // Store 1+2 correlate
                        if (bCorrOrTrace)
                        {
                            iChannelPackage = iD;
                        }
                        else
                        {
                            iChannelPackage = iD + 2000;
                        }
                        break;

                }

                // bAbort is checked once per trace, so a trace already started finishes. Traces
                // after it are skipped and their rows stay zero, and bAbort is cleared on return.
                if (!bAbort)
                {
                    // read block
                    if (checkReadBytePackages.IsChecked == false)
                    {
                    // Receive Bytes
                        // rd Unit iChannelPackage SampleFormat SampleCount
                        sCommand = "rd " + iUnit.ToString() + " " + iChannelPackage.ToString() + " " + sFormat + " " + iReturnedSamples.ToString();
                        SendCommand(sCommand);
                        ComLogCommand(sCommand);
                        // Five extra milliseconds are added to the computed timeout for the whole
                        // trace.
                        iRecBytes = Wait4ReceivedBytes(iSampleBytes, 5);
                        // fehler
                        iCheck = iSampleBytes - iRecBytes;                    
                        // iCheck is expected minus received, so short replies give a positive
                        // number and extra bytes a negative one. For 4000 expected and 3990
                        // received, 10 is logged; the timeout branch below then adds a
                        // Zero-Packet, so iErrorSumme rises by 2 and iErrorZero by 1.
                        if (iSampleBytes != iRecBytes)
                        {
                            ComLogMessage(iCheck.ToString(), " ");
                            iErrorSumme++;                                            
                        }
                        
                        // Exactly one surplus byte is taken as a leading extra: all iSampleBytes +
                        // 1 bytes are read and the first is dropped. With two or more surplus
                        // bytes, only iSampleBytes are read and the rest stay in the port buffer.
                        if (iCheck == -1)
                        {
                            
                            serialPort1.Read(byteMyReciveBuffer, 0, iSampleBytes + 1);
                            for (int i = 0; i < iSampleBytes; i++)
                            {
                                byteDataReturned[i] = byteMyReciveBuffer[i + 1];
                            }                            
                        }

                        // A short reply always leaves bTimeElapsed true, since the wait only stops
                        // early once the count is reached. Such a trace is replaced by zeros.
                        if(bTimeElapsed)
                        {
                            for (int i = 0; i < iSampleBytes; i++)
                            {
                                byteDataReturned[i] = 0;                            
                            }                        
                            ComLogMessage("Zero-Packet", "\n");
                            iErrorZero++;
                            iErrorSumme++;
                        }
                        else if (iCheck != -1)
                        {
                            serialPort1.Read(byteDataReturned, 0, iSampleBytes);                        
                        }


                        // check
                        bAddCheck = 0;
                        // The sum wraps modulo 256 as in ReadViewTraces. Here a mismatch also
                        // counts in iErrorSumme and iErrorChecks.
                        for (iLoops = 0; iLoops < iSampleBytes; iLoops++)
                        {
                            byteSeg2Traces[iCntTrace, iLoops] = byteDataReturned[iLoops];
                            bAddCheck += byteDataReturned[iLoops];
                        }
                        // checksum
                        if (checkUseChecksum.IsChecked == true)
                        {
                            iCheck4 = ReadCheckSum(iUnit);
                            if (iCheck4 == bAddCheck)
                            {
                                ComLogMessage(" ok", "\n");
                            }
                            else
                            {
                                if (checkBoxSoundError.IsChecked == true) System.Media.SystemSounds.Asterisk.Play();                                
                                iErrorSumme++;
                                iErrorChecks++;
                            }
                        }
                    }
                    else
                    {
                        // by block
                        iErrorCounter = 0;
                        // The loop index doubles as the block number sent with each request; the
                        // fourth block of channel 2005 ends in "250 3". The index is stepped back
                        // below to retry a block.
                        for (iCheck = 0; iCheck < iBlocks; iCheck++)
                        {
                            
                            sCommand = "rd " + iUnit.ToString() + " " + iChannelPackage.ToString() + " " + sFormat + " " + iBlockSamples.ToString() + " " + iCheck.ToString();
                            SendCommand(sCommand);
                            ComLogCommand(sCommand);
                            iLoopNumber = iCheck;
                            int iIndex;
                            iRecBytes = Wait4ReceivedBytes(iBlockBytes, 5);
                            if (iRecBytes == iBlockBytes)
                            {
                                
                                serialPort1.Read(byteBlock, 0, iBlockBytes);
                                bAddCheck = 0;
                                for (iLoops = 0; iLoops < iBlockBytes; iLoops++)
                                {
                                    // Block k fills bytes k * 1000 through k * 1000 + 999 of the
                                    // row.
                                    iIndex = iCheck * iBlockBytes + iLoops;
                                    byteSeg2Traces[iCntTrace, iIndex] = byteBlock[iLoops];
                                    bAddCheck += byteBlock[iLoops];
                                }
                                // A good block resets the consecutive failure count.
                                iErrorCounter = 0;
                                // checksum
                                if (checkUseChecksum.IsChecked == true)
                                {
                                    iCheck4 = ReadCheckSum(iUnit);
                                    if (iCheck4 == bAddCheck)
                                    {
                                        ComLogMessage(" ok", "\n");
                                    }
                                    else
                                    {
                                        ComLogMessage(" Checksum Error", "\n");
                                        if (checkBoxSoundError.IsChecked == true) System.Media.SystemSounds.Asterisk.Play();                                        
                                        iErrorChecks++;
                                    }
                                }
                            }
                            else
                            {       
                                // Each short block counts in iErrorSumme. The first two failures
                                // in a row are retried; the third fills the block from
                                // byteEmtyPackage, which must hold at least 1000 bytes, and moves
                                // on. So a block gets three tries at most.
                                iErrorSumme++;
                                iErrorCounter++;
                                if(iErrorCounter >2)
                                {
                                   
                                    for (iLoops = 0; iLoops < iBlockBytes; iLoops++)
                                    {
                                        iIndex = iCheck * iBlockBytes + iLoops;
                                        byteSeg2Traces[iCntTrace, iIndex] = byteEmtyPackage[iLoops];
                                    }
                                    ComLogMessage("Zero-Packet", "\n");
                                    iErrorZero++;
                                    iErrorCounter = 0;
                                }
                                else
                                {
                                    // Decrementing here cancels the loop's increment, so the same
                                    // block number is requested again.
                                    iCheck--;
                                    ComLogMessage("-!!!-", "\n");
                                }
                                
                                
                            }

                        }
                        
                    }
                }
            }

            progressBar1.Value = 0;
            progressBar2.Value = 0;
            bReceiving = false;
            // bAbort is cleared so the next read starts unaborted.
            bAbort = false;
            return byteSeg2Traces;
       }
        #endregion
        // Live Button clicked REAL TIME DISPLAY
        #region SerialCommands ReadLive()
        byte[] ReadLive()
        {
            // Builds an "rl" request from the live-view combo boxes and returns one byte per
            // requested sample. The buffer comes back all zeros when the port is closed and partly
            // zero when fewer bytes arrive.
            string[] Values;
            string sGain,sSamples,sDataFormat,sComponent,sStride;
            string sUnit;

            sGain = string.Empty;
            // Combo texts are read by splitting on spaces: unit, component, gain and stride take
            // the second word, and the sample count takes the first. Text with too few words makes
            // the index throw.
            Values = comboBoxLiveUnit.Text.Split(' ');
            sUnit = Values[1];


            Values = comboBoxLiveSamples.Text.Split(' ');
            sSamples = Values[0];

            Values = comboBoxLiveComponent.Text.Split(' ');
            sComponent = Values[1];

            Values = comboBoxLiveGain.Text.Split(' ');
            sGain = Values[1];
            /*
             * Gain * ADC_LIVE_VIEW_X
             * Gain * ADC_LIVE_VIEW_Y
             * Gain * ADC_LIVE_VIEW_Z
             * Gain * ADC_LIVE_VIEW_H
             */
            sDataFormat = string.Empty;
            // Gains 1, 10, 100 and 1000 map to formats 1 to 4. Any other gain leaves the format
            // empty, and the request then carries an empty field between two spaces.
            if (sGain == "1")   sDataFormat = "1";
            if (sGain == "10")  sDataFormat = "2";
            if (sGain == "100") sDataFormat = "3";
            if (sGain == "1000") sDataFormat = "4";

            Values = comboBoxLiveStride.Text.Split(' ');
            sStride = Values[1];
            // send
            // rl unit component format samples stride
            int iBytes = Convert.ToInt32(sSamples);
            byte[] byteDataReturned = new byte[iBytes];
            if (!serialPort1.IsOpen)
            {
                return byteDataReturned;
            }
            // Example: unit 1, component 3, gain 10, 500 samples and stride 2 give "rl 1 3 2 500
            // 2".
            string sCommand = "rl " + sUnit + " " + sComponent + " " + sDataFormat + " " + sSamples + " " + sStride;
            SendCommand(sCommand);
            ComLogCommand(sCommand);
            // The wait result is clamped so the Read below never asks for more than the buffer
            // holds.
            int iRecBytes = Math.Min(Wait4ReceivedBytes(iBytes, 10), iBytes);
            if (iBytes != iRecBytes)
            {
                string sErrors = iRecBytes.ToString() + " of" + sSamples;
                ComLogError(sErrors);
            }
            // The buffer is sized from the sample count, so one byte is expected per sample; bytes
            // past it stay in the port buffer, which the next send clears.
            if (serialPort1.IsOpen) serialPort1.Read(byteDataReturned, 0, iRecBytes);

            return byteDataReturned;
        }

        #endregion

        #region HistoryList/File/Draw

        // History management
        // Button GetHistoryFiles_Click
        private void ButtonGetHistoryFiles_Click(object sender, RoutedEventArgs e)
        {
            // Runs the folder scan, selection and header steps in the order they depend on each
            // other, then enables the controls that need their results.
            this.Cursor = Cursors.Wait;
            GetHistoryFiles();
            ListCheckedHistoryFiles();
            GetParametersFromFirstHistoryFile();
            buttonUpdateHistory.IsEnabled = true;
            buttonShowHistory.IsEnabled = true;
            comboBoxTraceNumberInHistoryFiles.IsEnabled = true;
            this.Cursor = null;
        }
        // Button Update, update also after click check or uncheck List
        private void ButtonUpdateHistory_Click(object sender, RoutedEventArgs e)
        {
            // Rebuilds the selection and parameters from the current check boxes without
            // rescanning the folder.
            ListCheckedHistoryFiles();
            GetParametersFromFirstHistoryFile();
        }
        // Button Show, show draw History, select shot channel in ComboBox in draw History
        private void ButtonShowHistory_Click(object sender, RoutedEventArgs e)
        {
            this.Cursor = Cursors.Wait;
            // ReadHistoryFiles fills alllHistoryTraces, which GetParametersFromFirstHistoryFile
            // must already have sized for the same selection.
            ReadHistoryFiles();
            DisplayHistory(alllHistoryTraces);
            this.Cursor = null;
        }
        // Button StoreImage, SaveAsPng and .Tiff
        private void ButtonStoreHistoryImage_Click(object sender, RoutedEventArgs e)
        {
            this.Cursor = Cursors.Wait;
            System.Windows.Forms.Application.DoEvents();

            // The bitmap takes its pixel size from the image source's Width and Height, and the
            // Image element is rendered into it at 96 dpi.
            int iWidth = (int)imageHistory.Source.Width;
            int iHeight = (int)imageHistory.Source.Height;


            var dpi = 96d;
            var rtb = new RenderTargetBitmap(iWidth, iHeight, dpi, dpi, PixelFormats.Default);

            rtb.Render(imageHistory);

            // The same render is encoded twice, as PNG and as TIFF, under one base name.
            PngBitmapEncoder encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(rtb));
            TiffBitmapEncoder encoder1 = new TiffBitmapEncoder();
            encoder1.Frames.Add(BitmapFrame.Create(rtb));

            DateTime time = DateTime.Now;
            string YMDDAY = time.ToString("yy_MM_dd");
            string HMSTIME = time.ToString("HHmmss");
            // Images go to an Img subfolder of the history path, which is created if missing.
            string speicherOrt = textBoxHistoryPath.Text + @"\Img\";
            if (!Directory.Exists(speicherOrt))
            {
                Directory.CreateDirectory(speicherOrt);
            }
            // The file name holds the date and the time of day, so only saving again in the same
            // second overwrites the earlier image.
            string fullPath = speicherOrt + "Img" + YMDDAY + "_" + HMSTIME + ".png";
            string fullPath1 = speicherOrt + "Img" + YMDDAY + "_" + HMSTIME + ".tiff";

            // FileMode.Create overwrites any existing file of that name.
            FileStream fs = File.Open(fullPath, FileMode.Create);
            FileStream fs1 = File.Open(fullPath1, FileMode.Create);

            encoder.Save(fs);
            encoder1.Save(fs1);

            fs.Flush();
            fs.Close();
            fs1.Flush();
            fs1.Close();
            labelStatusBar.Content = "Image saved " + fullPath;
            this.Cursor = null;
        }
        // comboBoxTraceNumberInHistoryFiles
        private void ComboBoxTraceNumberInHistoryFiles_DropDownClosed(object sender, EventArgs e)
        {
            this.Cursor = Cursors.Wait;
            System.Windows.Forms.Application.DoEvents();
            // Choosing another trace number rereads every selected file before redrawing.
            ReadHistoryFiles();
            DisplayHistory(alllHistoryTraces);
            this.Cursor = null;
        }
        // buttonHistoryFolder User select one seg2 file, Folder is part of whole path.
        private void ButtonHistoryFolder_Click(object sender, RoutedEventArgs e)
        {
            // Only the folder of the chosen file is kept; it is stored in MySettings, and then the
            // whole history chain runs up to drawing. A cancelled dialog changes nothing but the
            // cursor.
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.Filter = "Seg2 files (*.sg2, *.SG2) |*.sg2;*.SEG2 | All files (*.*)|*.*";
            dlg.InitialDirectory = MySettings.HistoryFolder;
            dlg.Title = "Select one file only";

            bool? result = dlg.ShowDialog();
            if (result == true)
            {
                string sFullName = dlg.FileName;
                string sOnlyFolder = System.IO.Path.GetDirectoryName(sFullName);
                MySettings.HistoryFolder = sOnlyFolder;
                MySettings.Save();
                textBoxHistoryPath.Text = sOnlyFolder;

                GetHistoryFiles();
                ListCheckedHistoryFiles();
                GetParametersFromFirstHistoryFile();
                buttonUpdateHistory.IsEnabled = true;
                buttonShowHistory.IsEnabled = true;
                buttonGetHistoryFiles.IsEnabled = true;
                comboBoxTraceNumberInHistoryFiles.IsEnabled = true;
                // Enabling the auto-update box here is what lets AutoHistoryUpdate run.
                checkBoxAutoUpdateHistory.IsEnabled = true;

                ReadHistoryFiles();
                DisplayHistory(alllHistoryTraces);
            }
            this.Cursor = null;
        }

        // show history
        // get all checked .Sg2, fill list
        private void GetHistoryFiles()
        {
            // Lists each .sg2 file in the history folder as a numbered check box. It checks the
            // last N files in the order Directory.GetFiles returns them.
            listBoxHistoryFiles.Items.Clear();
            int iCountOpen = 0;
            int iCount = 0;
            int iFiles2Check = 0;
            int iStart = 0;

            // how many file to check
            bool bConvert = int.TryParse(textBoxHistoryFiles2Check.Text, out iFiles2Check);
            // Text that is not a number is replaced by 20.
            if (!bConvert)
            {
                textBoxHistoryFiles2Check.Text = "20";
                iFiles2Check = 20;
            }

            try
            {
                HistoryFileList = Directory.GetFiles(textBoxHistoryPath.Text, "*.sg2");
                iCountOpen = HistoryFileList.Count();
                labelNumberFilesInFolder.Content = "Files in Folder " + iCountOpen.ToString();

                // With 50 files and N of 20, iStart is 30 and files 31 to 50 are checked. When N
                // is at least the file count, iStart is zero or less and all files are checked.
                iStart = iCountOpen - iFiles2Check;
                foreach (string sPath in HistoryFileList)
                {
                    iCount++;
                    string fileName = System.IO.Path.GetFileName(sPath);
                    CheckBox myCheckBox = new CheckBox();
                    myCheckBox.Margin = new Thickness(3);
                    // The content is number, tab, file name. Each item's index matches the file's
                    // position in HistoryFileList, which ListCheckedHistoryFiles relies on.
                    myCheckBox.Content = iCount.ToString() + "\t" + fileName;
                    if (iCount > iStart)
                    {
                        myCheckBox.IsChecked = true;
                    }
                    listBoxHistoryFiles.Items.Add(myCheckBox);
                }
            }
            catch (Exception e1)
            {
                // An invalid or missing folder leaves no files to list, and says why.
                listBoxHistoryFiles.Items.Clear();
                HistoryFileList = new string[0];
                ComLogError("History folder: " + e1.Message);
            }
        }
        // list all .Sg2 checked in ListBoxHistory
        private void ListCheckedHistoryFiles()
        {
            // Copies the paths of checked boxes into SelectedFileList in two passes, first
            // counting and then filling, and sorts them. So the file read for parameters is the
            // first in sort order.
            int iCheckCount = 0;
            int iNumbers = HistoryFileList.Count();
            
            // count
            for (int i = 0; i < iNumbers; i++)
            {
                object uiMyObject = listBoxHistoryFiles.Items[i];
                CheckBox uiCheckBox = (CheckBox)uiMyObject;
                if (uiCheckBox.IsChecked == true)
                {
                    iCheckCount++;
                    // Each checked item is scrolled into view in turn, so the list ends showing
                    // the last checked one.
                    listBoxHistoryFiles.ScrollIntoView(uiMyObject);

                }

            }

            SelectedFileList = new string[iCheckCount];
            iCheckCount = 0;
            // list
            for (int i = 0; i < iNumbers; i++)
            {
                object uiMyObject = listBoxHistoryFiles.Items[i];
                CheckBox uiCheckBox = (CheckBox)uiMyObject;
                if (uiCheckBox.IsChecked == true)
                {
                    SelectedFileList[iCheckCount] = HistoryFileList[i];
                    iCheckCount++;
                }
            }
            Array.Sort(SelectedFileList);
            // This count becomes the first dimension of alllHistoryTraces and the file loop bound
            // in ReadHistoryFiles.
            iNumberOfSelectedHistoryFiles = iCheckCount;
            textBoxHistoryNumberChecked.Text = iCheckCount.ToString();
        }
        // get parameters from one .Sg2
        private void ListBoxHistoryFiles_MouseRightButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Logs only the sender's ToString text.
            ComLogMessage(sender.ToString(), "\n");
        }
        // get parameters
        private void GetParametersFromFirstHistoryFile()
        {
            // Reads the first selected file's header to set the format code, sample rate, trace
            // count, sample count and each trace's data offset, then sizes alllHistoryTraces.
            // Other selected files are later read with these same offsets. A failed check logs an
            // error and returns before the counts and arrays are replaced.
            byte[] bytesInFile;
            string sDescription;
            StringBuilder stringHeader = new StringBuilder();
            StringBuilder stringDescription = new StringBuilder();
            int iPackage;

            // With nothing checked the array is empty, and there is no first file to read.
            if (SelectedFileList.Length == 0) return;
            string sFirstFile = SelectedFileList[0];
            if (sFirstFile == null) return;
            // The whole first file is read, and its first 36 bytes must exist before the fixed
            // fields at 4, 6 and 32 are read.
            bytesInFile = System.IO.File.ReadAllBytes(sFirstFile);

            //
            if (!HistoryFileSpan(bytesInFile, 0, 36))
            {
                HistoryHeaderError();
                return;
            }
            // The Int16 at byte 4 is added to 32 to find the first string, so it acts as the byte
            // length of the pointer table that starts at 32. Byte 6 gives the trace count.
            int iNumbEXTStrings = BitConverter.ToInt16(bytesInFile, 4);
            int iNumbTraces = BitConverter.ToInt16(bytesInFile, 6);
            int iDataIndex32 = BitConverter.ToInt32(bytesInFile, 32);
            // The pointer table, four bytes per trace, and the first 14 bytes of the first trace's
            // descriptor must lie inside the file.
            if (!HistoryFileSpan(bytesInFile, 32, iNumbTraces * 4L) || !HistoryFileSpan(bytesInFile, iDataIndex32, 14))
            {
                HistoryHeaderError();
                return;
            }
            
            // In that descriptor, offset 2 holds the distance from descriptor to sample data,
            // offset 8 the sample count and offset 12 the format code.
            int iTraceSize = BitConverter.ToInt16(bytesInFile, iDataIndex32 + 2);
            int iNumberOfSamplesInFile = BitConverter.ToInt32(bytesInFile, iDataIndex32 + 8);
            iSeg2FormatCodeHistory = BitConverter.ToInt16(bytesInFile, iDataIndex32 + 12);

            int iCnt = iNumbEXTStrings+32;

            // Each string entry starts with its Int16 total length, and its text is the length
            // minus 3 bytes after that length word; a length of 0 ends the list. An entry of 20 at
            // offset 100 yields text bytes 102 to 118, and the next entry starts at 120.
            while (true)
            {
                if (!HistoryFileSpan(bytesInFile, iCnt, 2))
                {
                    HistoryHeaderError();
                    return;
                }
                iPackage = BitConverter.ToInt16(bytesInFile, iCnt);
                if (iPackage == 0)
                {
                    break;
                }
                // Lengths below 3 give a negative span and fail here. So every pass moves iCnt
                // forward by at least 3 and the loop cannot stall.
                if (!HistoryFileSpan(bytesInFile, iCnt + 2, iPackage - 3))
                {
                    HistoryHeaderError();
                    return;
                }
                
                sDescription = System.Text.Encoding.ASCII.GetString(bytesInFile, iCnt+2, iPackage-3);
                stringDescription.Append(sDescription);
                iCnt += iPackage;
                ComLogMessage(sDescription, "\n");
            }

            
            // The trace's own string list starts 32 bytes into its descriptor and uses the same
            // entry layout.
            iCnt = iDataIndex32 + 32;
            while (true)
            {
                if (!HistoryFileSpan(bytesInFile, iCnt, 2))
                {
                    HistoryHeaderError();
                    return;
                }
                iPackage = BitConverter.ToInt16(bytesInFile, iCnt);
                if (iPackage == 0)
                {
                    break;
                }
                if (!HistoryFileSpan(bytesInFile, iCnt + 2, iPackage - 3))
                {
                    HistoryHeaderError();
                    return;
                }

                sDescription = System.Text.Encoding.ASCII.GetString(bytesInFile, iCnt + 2, iPackage - 3);
                stringHeader.Append(sDescription);

                if (sDescription.Contains("SAMPLE_INTERVAL"))
                {
                    // Only a second space-separated word parsed with nfiUSA counts. A failed parse
                    // leaves the previous rate in iSampleRateInHistoryFiles.
                    string[] sInterval = sDescription.Split(' ');
                    double dIntervalSeconds;
                    if (sInterval.Length > 1 && Double.TryParse(sInterval[1], NumberStyles.Float | NumberStyles.AllowThousands, nfiUSA, out dIntervalSeconds))
                    {
                        // Rates inside the two bands are snapped: an interval of 0.0000208 s gives
                        // 48076.9 Hz, which becomes 48000. Rates outside both bands are truncated
                        // to whole hertz.
                        double dRateHz = (1.0 / dIntervalSeconds);
                        if(dRateHz>45000 && dRateHz < 50000) dRateHz = 48000;
                        if(dRateHz>15870 && dRateHz < 16130) dRateHz = 16000;
                        iSampleRateInHistoryFiles = (int)dRateHz;
                    }
                }
                
                iCnt += iPackage;
                ComLogMessage(sDescription, "\n");
            }
            
            ComLogMessage(iSampleRateInHistoryFiles.ToString(), "\n");

            // Code 4 is the only format accepted, and ReadHistoryFiles decodes the samples as
            // four-byte floats.
            if (iSeg2FormatCodeHistory != 4)
            {
                ComLogError("Reading Parameters wrong seg2 code");
                return;
            }

            if (iNumbTraces < 0 || iNumberOfSamplesInFile < 0)
            {
                HistoryHeaderError();
                return;
            }
            // Each trace's data must hold the sample count minus one floats, which is the count
            // ReadHistoryFiles reads. So 1000 samples need 3996 bytes from the data start.
            for (int i = 0; i < iNumbTraces; i++)
            {
                long lTraceData = (long)BitConverter.ToInt32(bytesInFile, 32 + i * 4) + iTraceSize;
                if (!HistoryFileSpan(bytesInFile, lTraceData, Math.Max(iNumberOfSamplesInFile - 1, 0) * 4L))
                {
                    HistoryHeaderError();
                    return;
                }
            }
            
            iDataIndexInHistoryFiles = new int[iNumbTraces];
            iNumberOfTracesInHistoryFiles = iNumbTraces;
            // The array holds files times traces times samples floats: 20 files of 24 traces with
            // 48000 samples take 23,040,000 floats, about 92 MB.
            iNumberOfSamplesInHistoryFiles = iNumberOfSamplesInFile;
            //

            alllHistoryTraces = new float[iNumberOfSelectedHistoryFiles, iNumberOfTracesInHistoryFiles, iNumberOfSamplesInHistoryFiles];



            // The previous selection is saved before the items are rebuilt, to be kept when
            // auto-update is on. Otherwise the index is set to iNumbTraces, one past the last item
            // index.
            int iOldIndex = comboBoxTraceNumberInHistoryFiles.SelectedIndex;
            comboBoxTraceNumberInHistoryFiles.Items.Clear();
            // streaming
            for (int i = 0; i < iNumbTraces; i++)
            {
                int iPointerPos = 32 + i * 4;
                int iTraceDescriptorPos = BitConverter.ToInt32(bytesInFile, iPointerPos);
                // The data offset is the descriptor pointer plus iTraceSize, kept per trace for
                // ReadHistoryFiles. Combo items are numbered from 1.
                iDataIndexInHistoryFiles[i] = iTraceDescriptorPos + iTraceSize;
                comboBoxTraceNumberInHistoryFiles.Items.Add((i + 1).ToString());
            }
            // set..
            if (checkBoxAutoUpdateHistory.IsEnabled && checkBoxAutoUpdateHistory.IsChecked == true)
            {
                comboBoxTraceNumberInHistoryFiles.SelectedIndex = iOldIndex;
            }
            else
            {
                comboBoxTraceNumberInHistoryFiles.SelectedIndex = iNumbTraces;
            }

            System.Windows.Forms.Application.DoEvents();

        }
        /// <summary>
        /// Long arithmetic keeps offset plus length from overflowing. Offset 100 with length 20
        /// needs at least 120 bytes, and a negative offset or length always fails.
        /// </summary>
        private static bool HistoryFileSpan(byte[] bytes, long lOffset, long lLength)
        {
            return lOffset >= 0 && lLength >= 0 && lOffset + lLength <= bytes.Length;
        }

        /// <summary>
        /// Zeroing the format code makes ReadHistoryFiles refuse to run until a header passes
        /// again.
        /// </summary>
        private void HistoryHeaderError()
        {
            iSeg2FormatCodeHistory = 0;
            ComLogError("Reading Parameters wrong seg2 header");
        }
        // read all checked
        private void ReadHistoryFiles()
        {
            // Fills alllHistoryTraces[file, trace, sample] from each selected file, using the
            // offsets and counts taken from the first file. It reads samples 0 to the count minus
            // 2 of every trace.
            if (iSeg2FormatCodeHistory != 4)
            {
                ComLogError("ReadHistoryFiles wrong seg2 code");
                return;
            }
            for (int iFile = 0; iFile < iNumberOfSelectedHistoryFiles; iFile++)
            {
                int iTrace,iSample,iIndex;
                byte[] bytesInFile;                

                string sHistoryFile = SelectedFileList[iFile];
                bytesInFile = System.IO.File.ReadAllBytes(sHistoryFile);
                for (iTrace = 0; iTrace < iNumberOfTracesInHistoryFiles; iTrace++)
                {
                    iIndex = iDataIndexInHistoryFiles[iTrace];
                    for (iSample = 0; iSample < iNumberOfSamplesInHistoryFiles-1; iSample++)
                    {
                        int iCnt = iIndex + iSample * 4;
                        // A file too short for these offsets makes BitConverter throw. The error
                        // is logged and reading stops for all remaining files, leaving what was
                        // already filled.
                        try
                        {
                            float fData = BitConverter.ToSingle(bytesInFile, iCnt);
                            alllHistoryTraces[iFile, iTrace, iSample] = fData;
                        }
                        catch (Exception)
                        {
                            ComLogError("ReadHistoryFiles wrong NumberOfSamplesInHistoryFiles");
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs the full history chain and switches to tab 8, but only when the auto-update box is
        /// both enabled and checked.
        /// </summary>
        void AutoHistoryUpdate()
        {
            if (checkBoxAutoUpdateHistory.IsEnabled && checkBoxAutoUpdateHistory.IsChecked == true)
            {
                GetHistoryFiles();
                ListCheckedHistoryFiles();
                GetParametersFromFirstHistoryFile();
                ReadHistoryFiles();
                DisplayHistory(alllHistoryTraces);
                tabControl1.SelectedIndex = 8;
            }


        }




        #endregion
    }
}
