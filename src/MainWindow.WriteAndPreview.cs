/*
 * Writes recorded traces to SEG2 binary files and draws trace previews in the window.
 * WriteAllTraces uses comboSEG2Store to choose which trace set to store. It sets the shared fields
 * that WriteSEG2File reads while building headers (sCorrelatedDataTraces, sFieldRecordNumber,
 * iSeg2FormatCode, bCorrOrTrace), gets the bytes through ReadTraces4Seg2, then logs, raises
 * iSeg2FileCounter and refreshes the file names. WriteSEG2File takes its target path from
 * textBoxCompleteFileName, so callers choose the output file by setting that text box before the
 * call. DisplayLive draws one byte trace as a horizontal wiggle, and DisplayStackResultTraces
 * draws each displayed channel as a vertical wiggle with time ticks and then requests peak values
 * through CommandReadPeak.
 */
using System;
using System.IO;
using System.IO.Ports;
using System.Text;
using System.Windows;
using System.Windows.Controls;

using System.Windows.Media;
using System.Windows.Documents;

using System.Windows.Input;

using System.Windows.Controls.Primitives;
using System.Media;
using System.Windows.Threading;
using System.Windows.Ink;


namespace Vibro22
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        #region write Traces

        /// <summary>
        /// Runs one store cycle. It writes nothing when the target exists and checkOverwrite is
        /// checked; otherwise it picks the sample format and store mode and writes one file, or two
        /// in mode 3. The existence test looks at textBoxCompleteFileName as it stands before mode
        /// 3 changes it.
        /// </summary>
        private void WriteAllTraces()
        {
            if (this.checkBoxRepeatSettings.IsChecked == true)
            {
                CommandEnable(255);     //update folder number
            }

            this.labelStatusBar.Content = "Writing seg2 file";
            
            // With checkOverwrite checked, an existing file is left untouched: only the status
            // bar, the cursor and an optional sound react, and no counter changes.
            if ((File.Exists(this.textBoxCompleteFileName.Text) == true) && (this.checkOverwrite.IsChecked == true))
            {
                this.labelStatusBar.Content = "File exists";
                this.Cursor = null;         //prepare cursor

                if (this.checkBoxSoundError.IsChecked == true) SystemSounds.Asterisk.Play();  //Warnung ausgeben
            }

            else
            {
                // dtStartZeit is the reference for the Read time logged after each write; mode 3
                // resets it between its two files only in the subfolder branch.
                dtStartZeit = DateTime.Now;
                ComLogTimeMessage("Store start", "\n");

                this.Cursor = Cursors.Wait;     //prepare cursor

                // Default sample count. Each store mode below sets its own value before
                // WriteSEG2File, which turns it into bytes as samples times 4.
                int iSamplesToWrite = iSamplesToRead;
                String sSampleFormat = String.Empty;

                // Both choices are 32-bit, which matches the 4 bytes per sample that WriteSEG2File
                // assumes. Any other index leaves sSampleFormat empty and iSeg2FormatCode at its
                // previous value.
                switch (comboBoxSampleFormat.SelectedIndex)
                {
                    case 0:     //32 bit integer
                        {
                            sSampleFormat = "i32";
                            iSeg2FormatCode = 2;
                            break;
                        }
                    case 1:     //32 bit float
                        {
                            sSampleFormat = "f32";
                            iSeg2FormatCode = 4;
                            break;
                        }
                }

                UpdateLongFileNames();

                switch (comboSEG2Store.SelectedIndex)
                {
                    case 0:      //all traces
                        {
                            // Mode 0 stores the uncorrelated traces at the full iSamplesToRead
                            // length. sFieldRecordNumber joins the upper-cased prefix with the
                            // counter text, so prefix "ab" and counter "0012" give "AB0012", which
                            // every trace header of the file repeats.
                            sCorrelatedDataTraces = "NO";
                            sFieldRecordNumber = textBoxPrefix.Text.ToUpper() + this.textBoxFileCounter.Text;
                            iSamplesToWrite = iSamplesToRead;
                            // The byte matrix is kept in allSeg2Traces and passed straight on;
                            // WriteSEG2File reads row i as trace i, four bytes per sample.
                            allSeg2Traces = ReadTraces4Seg2(sSampleFormat);
                            WriteSEG2File(allSeg2Traces, iSamplesToWrite);

                            // Three error counts, each padded to two digits: 3, 0 and 12 give
                            // "03/00/12".
                            sErrors = this.iErrorSumme.ToString("00") + "/" + this.iErrorZero.ToString("00") + "/" + this.iErrorChecks.ToString("00");

                            // Only the Minutes and Seconds parts of the TimeSpan are logged, so a
                            // run of 1 h 5 min 7 s shows as 05:07.
                            ts1 = DateTime.Now - dtStartZeit;
                            ComLogMessage("Read time " + ts1.Minutes.ToString("00") + ":" + ts1.Seconds.ToString("00"),
                                          " Errors: " + this.sErrors + "\n");

                            ExcelMessage(this.sExelTraceFileName);

                            // The closing order here is counter, then UpdateLongFileNames, then
                            // AutoHistoryUpdate; modes 1 and 2 end in the same order.
                            this.iSeg2FileCounter++;
                            UpdateLongFileNames();
                            AutoHistoryUpdate();
                            break;
                        }

                    case 1:      //traces without correlated
                        {
                            sCorrelatedDataTraces = "NO";
                            sFieldRecordNumber = textBoxPrefix.Text.ToUpper() + this.textBoxFileCounter.Text;

                            // Mode 1 marks the traces as not correlated. It still shortens the
                            // file to iSweepLagSamples when the stack source index is 2, and
                            // otherwise writes the full iSamplesToRead.
                            if (comboStackSource.SelectedIndex == 2)
                            {
                                iSamplesToWrite = iSweepLagSamples;
                            }
                            else
                            {
                                iSamplesToWrite = iSamplesToRead;
                            }

                            allSeg2Traces = ReadTraces4Seg2(sSampleFormat);
                            WriteSEG2File(allSeg2Traces, iSamplesToWrite);

                            sErrors = this.iErrorSumme.ToString("00") + "/" + this.iErrorZero.ToString("00") + "/" + this.iErrorChecks.ToString("00");

                            ts1 = DateTime.Now - dtStartZeit;
                            ComLogMessage("Read time " + ts1.Minutes.ToString("00") + ":" + ts1.Seconds.ToString("00"),
                                          " Errors: " + this.sErrors + "\n");

                            ExcelMessage(this.sExelTraceFileName);
                            iSeg2FileCounter++;
                            UpdateLongFileNames();
                            AutoHistoryUpdate();
                            break;
                        }

                    case 2:      //correlated traces
                        {
                            // Mode 2 always writes iSweepLagSamples per trace and marks the file
                            // as correlated, which also adds the correlation scaling and sweep
                            // strings to the headers.
                            sCorrelatedDataTraces = "YES";
                            sFieldRecordNumber = textBoxPrefix.Text.ToUpper() + this.textBoxFileCounter.Text;
                            iSamplesToWrite = iSweepLagSamples;
                            allSeg2Traces = ReadTraces4Seg2(sSampleFormat);
                            WriteSEG2File(allSeg2Traces, iSamplesToWrite);

                            sErrors = this.iErrorSumme.ToString("00") + "/" + this.iErrorZero.ToString("00") + "/" + this.iErrorChecks.ToString("00");

                            ts1 = DateTime.Now - dtStartZeit;
                            ComLogMessage("Read time " + ts1.Minutes.ToString("00") + ":" + ts1.Seconds.ToString("00"),
                                          " Errors: " + this.sErrors + "\n");

                            ExcelMessage(this.sExelTraceFileName);
                            iSeg2FileCounter++;
                            UpdateLongFileNames();
                            AutoHistoryUpdate();
                            break;
                        }

                    case 3:     //correlated traces and traces
                        {
                            // Mode 3 writes two files in a row: first the correlated set with
                            // iSweepLagSamples, then the data traces with iSamplesToRead.
                            // bCorrOrTrace is false for the first file and true for the second.
                            sCorrelatedDataTraces = "YES";      // write correlated traces first
                            bCorrOrTrace = false;
                            iSamplesToWrite = iSweepLagSamples;

                            // With the subfolder option, the correlated file goes to
                            // sCorrFilename1 under the textCorrPrefix record number and
                            // iSeg2FileCounter is not raised between the two files. Otherwise it
                            // goes to sLongFilename1 and the counter is raised before the data
                            // file.
                            if (this.checkCorrelationSubfolder.IsChecked == true)
                            {
                                this.textBoxCompleteFileName.Text = sCorrFilename1;
                                sFieldRecordNumber = textCorrPrefix.Text.ToUpper() + this.textBoxFileCounter.Text;
                                allSeg2Traces = ReadTraces4Seg2(sSampleFormat);
                                WriteSEG2File(allSeg2Traces, iSamplesToWrite);

                                sErrors = this.iErrorSumme.ToString("00") + "/" + this.iErrorZero.ToString("00") + "/" + this.iErrorChecks.ToString("00");

                                ts1 = DateTime.Now - dtStartZeit;
                                ComLogMessage("Read time " + ts1.Minutes.ToString("00") + ":" + ts1.Seconds.ToString("00"),
                                              " Errors " + this.sErrors + "\n");
                                ExcelMessage(this.sExelCorrFileName);

                                // Restarting the clock here makes the data file's Read time cover
                                // only its own write.
                                dtStartZeit = DateTime.Now;     //new time for new file
                            }

                            else
                            {
                                this.textBoxCompleteFileName.Text = sLongFilename1;
                                sFieldRecordNumber = textBoxPrefix.Text.ToUpper() + this.textBoxFileCounter.Text;
                                allSeg2Traces = ReadTraces4Seg2(sSampleFormat);
                                WriteSEG2File(allSeg2Traces, iSamplesToWrite);

                                sErrors = this.iErrorSumme.ToString("00") + "/" + this.iErrorZero.ToString("00") + "/" + this.iErrorChecks.ToString("00");

                                ts1 = DateTime.Now - dtStartZeit;
                                ComLogMessage("Read time " + ts1.Minutes.ToString("00") + ":" + ts1.Seconds.ToString("00"),
                                              " Errors " + this.sErrors + "\n");

                                ExcelMessage(this.sExelTraceFileName);
                                iSeg2FileCounter++;
                                UpdateLongFileNames();
                            }

                            // AutoHistoryUpdate runs once here, between the two files, and not
                            // after the data file.
                            AutoHistoryUpdate();

                            //datentraces   //---------------------------------------------------
                            sFieldRecordNumber = textBoxPrefix.Text.ToUpper() + this.textBoxFileCounter.Text;
                            // Second file: switch back to uncorrelated headers and the full sample
                            // count.
                            sCorrelatedDataTraces = "NO";
                            bCorrOrTrace = true;
                            iSamplesToWrite = iSamplesToRead;
                            allSeg2Traces = ReadTraces4Seg2(sSampleFormat);
                            // The path is set after ReadTraces4Seg2 and just before WriteSEG2File,
                            // which reads it from this text box. In the subfolder branch this
                            // moves the output from sCorrFilename1 back to sLongFilename1.
                            this.textBoxCompleteFileName.Text = sLongFilename1;
                            WriteSEG2File(allSeg2Traces, iSamplesToWrite);

                            sErrors = this.iErrorSumme.ToString("00") + "/" + this.iErrorZero.ToString("00") + "/" + this.iErrorChecks.ToString("00");

                            ts1 = DateTime.Now - dtStartZeit;
                            ComLogMessage("Read time " + ts1.Minutes.ToString("00") + ":" + ts1.Seconds.ToString("00"),
                                          " Errors " + this.sErrors + "\n");

                            ExcelMessage(this.sExelTraceFileName);
                            iSeg2FileCounter++;
                            UpdateLongFileNames();
                            break;
                        }
                    // An unknown store mode writes nothing; only the cursor reset below runs.
                    default: { break; }
                } //write case

                this.Cursor = null;         //prepare cursor


            }
        }


        /// <summary>
        /// Writes one SEG2 file from dataArray, where row i holds trace i as iNumSamples * 4 bytes.
        /// The file header (descriptor, pointer table and strings) is padded to 512 bytes. Each
        /// trace then gets a 512-byte block of descriptor and strings, followed by its data.
        /// Exceptions raised in the try block are caught here and not passed to the caller.
        /// </summary>
        private void WriteSEG2File(byte[,] dataArray, int iNumSamples)
        {
            this.Cursor = Cursors.Wait;     //prepare cursor
            FileStream myFileStream = null;

            try
            {
                String sOutputLine = String.Empty;

                byte[] encodedBytes;
                byte[] traceInBytes;

                //SEG2 Header start
                //
                int iDescriptorSize = 32;                                                   //1. SEG2 Descriptor, fest, 32 byte, Pointer auf trace1, und 1. Trace Block Descriptor 
                this.textBoxSizeOfDescriptorBlock.Text = iDescriptorSize.ToString();

                // Pointer table size: one Int32 per trace, so 24 traces take 96 bytes.
                int iHeaderStrings = iNumberOfCheckedSeg2Traces * 4;
                // Pads the file header to 512 bytes in total, for example 32 + 96 + 384 for 24
                // traces.
                int iPadding1 = 512 - iHeaderStrings - iDescriptorSize;

                int iTraceDescriptorSize = 32;                                              //variable trace 1 descriptor 32 byte test
                // Each trace descriptor plus its strings is padded to 512 bytes, the value later
                // written as the block size.
                int iPadding2 = 512 - iTraceDescriptorSize;
                int iSamplesToSave = iNumSamples;

                this.textBoxSamplesInDataBlock.Text = iSamplesToSave.ToString();
                // Four bytes per sample for both i32 and f32, so 1000 samples give 4000 bytes.
                int iByteToSave = iNumSamples * 4;
                this.textBoxBytesInDataBlock.Text = iByteToSave.ToString();

                Int32[] lBegins;

                // Seg2Directory1 is created if missing; the subfolder Seg2Directory3 is created
                // only when the correlation subfolder option is on.
                if (Directory.Exists(Seg2Directory1) == false) Directory.CreateDirectory(Seg2Directory1);

                if (checkCorrelationSubfolder.IsChecked == true)
                {
                    if (Directory.Exists(Seg2Directory3) == false) Directory.CreateDirectory(Seg2Directory3);       //3.SEG2\correlation
                }

                string filename = textBoxCompleteFileName.Text;
                // FileMode.Create replaces an existing file of that name; the overwrite check is
                // made in WriteAllTraces.
                myFileStream = new FileStream(filename, FileMode.Create, FileAccess.Write);
                BinaryWriter myBinaryWriter = new BinaryWriter(myFileStream);

                // The file descriptor is four Int32 words and two Int64 fields: 16 + 16 = 32
                // bytes, matching iDescriptorSize.
                myBinaryWriter.Write(0x13a55);                                                                  //4 Byte 80469           fest, Anfang
                // The low 16 bits hold the pointer table size in bytes and the high 16 bits hold
                // the trace count; 24 traces give 96 + 24 * 65536 = 1572960.
                myBinaryWriter.Write(iNumberOfCheckedSeg2Traces * 4 + (iNumberOfCheckedSeg2Traces << 16));            // 4 trace * 4 + (4 trace << 16)    map table
                myBinaryWriter.Write(0x2000001);
                myBinaryWriter.Write(0xa0d);                                                                    //       2573

                // Both Int64 fields stay zero; no later step seeks back to fill them.
                myBinaryWriter.Write((Int64)(0));        //file length
                myBinaryWriter.Write((Int64)(0));       //pointer to the first trace

                lBegins = new Int32[iNumberOfCheckedSeg2Traces];
                // Each pointer is the absolute offset of a trace block. iHeaderStrings and
                // iPadding1 cancel out, so the first trace always starts at 512 and each block is
                // 512 + iByteToSave long. With 1000 samples, traces 0, 1 and 2 start at 512, 5024
                // and 9536.
                for (int j = 0; j < iNumberOfCheckedSeg2Traces; j++)
                {
                    var lBegin = iDescriptorSize + iHeaderStrings + iPadding1 + (iTraceDescriptorSize + iPadding2 + iByteToSave) * (j);

                    myBinaryWriter.Write(lBegin);                 //file position of trace j
                    lBegins[j] = lBegin;
                }
                //------------------------------------------------------------------------------------

                sOutputLine = string.Empty;
                // Each header string is written as an Int16 length, the encoded text and one zero
                // byte. The length counts all three parts, so "CLIENT ABC" (10 bytes) is stored as
                // 13 bytes with the value 13.
                sOutputLine = "ACQUISITION_DATE " + this.textBoxACQUISITION_DATE.Text.ToUpper();
                encodedBytes = encASCII.GetBytes(sOutputLine);
                myBinaryWriter.Write((Int16)(encodedBytes.Length + 3));
                myBinaryWriter.Write(encodedBytes, 0, encodedBytes.Length);  //write string
                myBinaryWriter.Write((byte)0);

                sOutputLine = string.Empty;
                sOutputLine = "ACQUISITION_TIME " + this.textBoxACQUISITION_TIME.Text.ToUpper();
                encodedBytes = encASCII.GetBytes(sOutputLine);
                myBinaryWriter.Write((Int16)(encodedBytes.Length + 3));
                myBinaryWriter.Write(encodedBytes, 0, encodedBytes.Length);  //write string
                myBinaryWriter.Write((byte)0);

                sOutputLine = string.Empty;
                sOutputLine = "CLIENT " + this.textBoxCLIENT.Text.ToUpper();
                encodedBytes = encASCII.GetBytes(sOutputLine);
                myBinaryWriter.Write((Int16)(encodedBytes.Length + 3));
                myBinaryWriter.Write(encodedBytes, 0, encodedBytes.Length);  //write string
                myBinaryWriter.Write((byte)0);

                sOutputLine = string.Empty;
                sOutputLine = "COMPANY " + this.textBoxCOMPANY.Text.ToUpper();
                encodedBytes = encASCII.GetBytes(sOutputLine);
                myBinaryWriter.Write((Int16)(encodedBytes.Length + 3));
                myBinaryWriter.Write(encodedBytes, 0, encodedBytes.Length);  //write string
                myBinaryWriter.Write((byte)0);
                // The two correlation scaling strings are written only for correlated files, so
                // the header length differs between modes; the padding below absorbs the
                // difference.
                if (sCorrelatedDataTraces == "YES")
                {
                    sOutputLine = string.Empty;
                    sOutputLine = "CORRELATION_SCALING_FACTOR_1 " + this.CorrPeakValues1;
                    encodedBytes = encASCII.GetBytes(sOutputLine);
                    myBinaryWriter.Write((Int16)(encodedBytes.Length + 3));
                    myBinaryWriter.Write(encodedBytes, 0, encodedBytes.Length);  //write string
                    myBinaryWriter.Write((byte)0);

                    sOutputLine = string.Empty;
                    sOutputLine = "CORRELATION_SCALING_FACTOR_2 " + this.CorrPeakValues2;
                    encodedBytes = encASCII.GetBytes(sOutputLine);
                    myBinaryWriter.Write((Int16)(encodedBytes.Length + 3));
                    myBinaryWriter.Write(encodedBytes, 0, encodedBytes.Length);  //write string
                    myBinaryWriter.Write((byte)0);
                }

                sOutputLine = string.Empty;
                sOutputLine = "INSTRUMENT " + this.textBoxINSTRUMENT.Text.ToUpper();
                encodedBytes = encASCII.GetBytes(sOutputLine);
                myBinaryWriter.Write((Int16)(encodedBytes.Length + 3));
                myBinaryWriter.Write(encodedBytes, 0, encodedBytes.Length);  //write string
                myBinaryWriter.Write((byte)0);

                sOutputLine = String.Empty;
                sOutputLine = "JOB_ID " + this.textBoxJobID.Text.ToUpper();
                encodedBytes = encASCII.GetBytes(sOutputLine);
                myBinaryWriter.Write((Int16)(encodedBytes.Length + 3));
                myBinaryWriter.Write(encodedBytes, 0, encodedBytes.Length);  //write string
                myBinaryWriter.Write((byte)0);

                sOutputLine = string.Empty;
                sOutputLine = "OBSERVER " + this.textBoxObserver.Text.ToUpper();
                encodedBytes = encASCII.GetBytes(sOutputLine);
                myBinaryWriter.Write((Int16)(encodedBytes.Length + 3));
                myBinaryWriter.Write(encodedBytes, 0, encodedBytes.Length);  //write string
                myBinaryWriter.Write((byte)0);

                sOutputLine = string.Empty;
                sOutputLine = "TRACE_SORT " + this.textBoxTRACE_SORT.Text.ToUpper();
                encodedBytes = encASCII.GetBytes(sOutputLine);
                myBinaryWriter.Write((Int16)(encodedBytes.Length + 3));
                myBinaryWriter.Write(encodedBytes, 0, encodedBytes.Length);  //write string
                myBinaryWriter.Write((byte)0);

                sOutputLine = string.Empty;
                sOutputLine = "UNITS " + this.textBoxUNITS.Text.ToUpper();
                encodedBytes = encASCII.GetBytes(sOutputLine);
                myBinaryWriter.Write((Int16)(encodedBytes.Length + 3));
                myBinaryWriter.Write(encodedBytes, 0, encodedBytes.Length);  //write string
                myBinaryWriter.Write((byte)0);

                sOutputLine = string.Empty;
                // NOTES keeps the user's case, unlike the text-box strings above.
                sOutputLine = "NOTES " + this.textBoxNOTE.Text;
                encodedBytes = encASCII.GetBytes(sOutputLine);
                myBinaryWriter.Write((Int16)(encodedBytes.Length + 3));
                myBinaryWriter.Write(encodedBytes, 0, encodedBytes.Length);  //write string
                myBinaryWriter.Write((byte)0);

                // Zero bytes fill the gap from the end of the strings to lBegins[0], which is 512.
                // If the strings already reach that offset, paddingToPad is zero or negative and
                // nothing is written.
                long myPosition1 = myBinaryWriter.Seek(0, SeekOrigin.Current);
                var paddingToPad = lBegins[0] - Convert.ToInt32(myPosition1);
                for (int i = paddingToPad; i > 0; i--)
                {
                    myBinaryWriter.Write((byte)0);
                }
                // Every trace gets the same RECEIVER_LOCATION, copied from the depth counter once
                // before the loop.
                this.textBoxReceiverLocation.Text = this.textBoxDepthCounter.Text;
                for (int i = 0; i < iNumberOfCheckedSeg2Traces; i++)
                {

                    // Trace descriptor: two Int16, three Int32 and two Int64 give 2 + 2 + 12 + 16
                    // = 32 bytes, matching iTraceDescriptorSize.
                    myBinaryWriter.Write((Int16)0x4422);    //common hardware trace descriptor header



                    myBinaryWriter.Write((Int16)(iTraceDescriptorSize + iPadding2));            //total block size
                    myBinaryWriter.Write(iSamplesToSave * 4);                                  //data block size
                    myBinaryWriter.Write(iSamplesToSave);                                      //fixed

                    // iSeg2FormatCode comes from WriteAllTraces: 2 for i32, 4 for f32.
                    myBinaryWriter.Write(iSeg2FormatCode);                    //4 byte

                    // The last 16 bytes of the 32-byte descriptor stay zero.
                    myBinaryWriter.Write((Int64)0);                                 //8 Byte
                    myBinaryWriter.Write((Int64)0);                                 //8 Byte


                    sOutputLine = string.Empty;
                    sOutputLine = "AMPLITUDE_RECOVERY " + this.textBoxAmplitudeRecovery.Text;
                    encodedBytes = encASCII.GetBytes(sOutputLine);
                    myBinaryWriter.Write((Int16)(encodedBytes.Length + 3));
                    myBinaryWriter.Write(encodedBytes, 0, encodedBytes.Length);  //write string
                    myBinaryWriter.Write((byte)0);

                    sOutputLine = string.Empty;
                    // Channel numbers are 1-based with four digits; trace 0 gives 0001.
                    sOutputLine = "CHANNEL_NUMBER " + (i + 1).ToString("0000");
                    encodedBytes = encASCII.GetBytes(sOutputLine);
                    myBinaryWriter.Write((Int16)(encodedBytes.Length + 3));
                    myBinaryWriter.Write(encodedBytes, 0, encodedBytes.Length);  //write string
                    myBinaryWriter.Write((byte)0);

                    sOutputLine = string.Empty;
                    // double.Parse uses the current culture, while the output uses nfiUSA. The
                    // value is divided by 1000 and written with seven decimals, so 5 becomes
                    // "DELAY 0.0050000". A parse failure ends in the catch, with the file partly
                    // written.
                    double dDelay = double.Parse(this.textBoxTriggerDelay.Text);
                    dDelay = dDelay / 1000.0;
                    sOutputLine = "DELAY " + dDelay.ToString("0.0000000", nfiUSA);      //keep this exactly, any change have influence on ES10
                    encodedBytes = encASCII.GetBytes(sOutputLine);
                    myBinaryWriter.Write((Int16)(encodedBytes.Length + 3));
                    myBinaryWriter.Write(encodedBytes, 0, encodedBytes.Length);  //write string
                    myBinaryWriter.Write((byte)0);


                    sOutputLine = string.Empty;
                    sOutputLine = "FIELD_RECORD_NUMBER " + sFieldRecordNumber;
                    encodedBytes = encASCII.GetBytes(sOutputLine);
                    myBinaryWriter.Write((Int16)(encodedBytes.Length + 3));
                    myBinaryWriter.Write(encodedBytes, 0, encodedBytes.Length);  //write string
                    myBinaryWriter.Write((byte)0);

                    // Correlated files also carry the four sweep strings further down.
                    if (sCorrelatedDataTraces == "YES")
                    {
                        sOutputLine = string.Empty;
                        sOutputLine = "CORRELATED_DATA_TRACES YES";
                        encodedBytes = encASCII.GetBytes(sOutputLine);
                        myBinaryWriter.Write((Int16)(encodedBytes.Length + 3));
                        myBinaryWriter.Write(encodedBytes, 0, encodedBytes.Length);  //write string
                        myBinaryWriter.Write((byte)0);
                    }
                    else
                    {
                        sOutputLine = string.Empty;
                        sOutputLine = "CORRELATED_DATA_TRACES NO";
                        encodedBytes = encASCII.GetBytes(sOutputLine);
                        myBinaryWriter.Write((Int16)(encodedBytes.Length + 3));
                        myBinaryWriter.Write(encodedBytes, 0, encodedBytes.Length);  //write string
                        myBinaryWriter.Write((byte)0);
                    }

                    sOutputLine = string.Empty;
                    sOutputLine = "ORIENTATION " + this.textBoxOrientation.Text;
                    encodedBytes = encASCII.GetBytes(sOutputLine);
                    myBinaryWriter.Write((Int16)(encodedBytes.Length + 3));
                    myBinaryWriter.Write(encodedBytes, 0, encodedBytes.Length);  //write string
                    myBinaryWriter.Write((byte)0);

                    sOutputLine = string.Empty;
                    sOutputLine = "RECEIVER_LOCATION " + this.textBoxReceiverLocation.Text.ToString();
                    encodedBytes = encASCII.GetBytes(sOutputLine);
                    myBinaryWriter.Write((Int16)(encodedBytes.Length + 3));
                    myBinaryWriter.Write(encodedBytes, 0, encodedBytes.Length);  //write string
                    myBinaryWriter.Write((byte)0);



                    sOutputLine = string.Empty;
                    sOutputLine = "SAMPLE_INTERVAL " + this.textBoxSampleInterval.Text;
                    encodedBytes = encASCII.GetBytes(sOutputLine);
                    myBinaryWriter.Write((Int16)(encodedBytes.Length + 3));
                    myBinaryWriter.Write(encodedBytes, 0, encodedBytes.Length);  //write string
                    myBinaryWriter.Write((byte)0);

                    sOutputLine = string.Empty;
                    sOutputLine = "STACK " + this.textBoxStack.Text;
                    encodedBytes = encASCII.GetBytes(sOutputLine);
                    myBinaryWriter.Write((Int16)(encodedBytes.Length + 3));
                    myBinaryWriter.Write(encodedBytes, 0, encodedBytes.Length);  //write string
                    myBinaryWriter.Write((byte)0);

                    if (sCorrelatedDataTraces == "YES")
                    {
                        sOutputLine = string.Empty;
                        sOutputLine = "SWEEP_FREQUENCY_START " + this.textBoxSweepStart.Text;
                        encodedBytes = encASCII.GetBytes(sOutputLine);
                        myBinaryWriter.Write((Int16)(encodedBytes.Length + 3));
                        myBinaryWriter.Write(encodedBytes, 0, encodedBytes.Length);  //write string
                        myBinaryWriter.Write((byte)0);

                        sOutputLine = string.Empty;
                        sOutputLine = "SWEEP_FREQUENCY_END " + this.textBoxSweepEnd.Text;
                        encodedBytes = encASCII.GetBytes(sOutputLine);
                        myBinaryWriter.Write((Int16)(encodedBytes.Length + 3));
                        myBinaryWriter.Write(encodedBytes, 0, encodedBytes.Length);  //write string
                        myBinaryWriter.Write((byte)0);

                        sOutputLine = string.Empty;
                        sOutputLine = "SWEEP_LENGHT " + this.textBoxSweepTime.Text;
                        encodedBytes = encASCII.GetBytes(sOutputLine);
                        myBinaryWriter.Write((Int16)(encodedBytes.Length + 3));
                        myBinaryWriter.Write(encodedBytes, 0, encodedBytes.Length);  //write string
                        myBinaryWriter.Write((byte)0);

                        sOutputLine = string.Empty;
                        sOutputLine = "TRACE_NUMBER_SWEEP_CHANNEL " + this.textBoxTraceNumberOfSweep.Text;
                        encodedBytes = encASCII.GetBytes(sOutputLine);
                        myBinaryWriter.Write((Int16)(encodedBytes.Length + 3));
                        myBinaryWriter.Write(encodedBytes, 0, encodedBytes.Length);  //write string
                        myBinaryWriter.Write((byte)0);

                    }

                    sOutputLine = string.Empty;
                    sOutputLine = "TRACE_TYP " + this.textBoxTraceType.Text;
                    encodedBytes = encASCII.GetBytes(sOutputLine);
                    myBinaryWriter.Write((Int16)(encodedBytes.Length + 3));
                    myBinaryWriter.Write(encodedBytes, 0, encodedBytes.Length);  //write string
                    myBinaryWriter.Write((byte)0);

                    // Pads the trace block to lBegins[i] + 512, so the data starts exactly 512
                    // bytes after the trace pointer.
                    myPosition1 = myBinaryWriter.Seek(0, SeekOrigin.Current);
                    paddingToPad = lBegins[i] + iTraceDescriptorSize + iPadding2 - Convert.ToInt32(myPosition1);
                    for (int k = paddingToPad; k > 0; k--)
                    {
                        myBinaryWriter.Write((byte)0);
                    }

                    // Copies row i of dataArray. The array needs at least
                    // iNumberOfCheckedSeg2Traces rows and iByteToSave columns; otherwise the index
                    // error ends in the catch.
                    traceInBytes = new byte[iByteToSave];

                    for (int j = 0; j < iByteToSave; j++)       //4 Bytes per sample
                    {
                        traceInBytes[j] = dataArray[i, j];        //4 bytes
                    }
                    myBinaryWriter.Write(traceInBytes, 0, iByteToSave);

                } //trace i

                // Closing flushes the writer and stream before the backup copy reads the file.
                myBinaryWriter.Close();
                myFileStream.Close();

                if (this.checkBackup.IsChecked == true)
                {
                    string sBackupFolder = this.Seg2Directory2;
                    string sBackupFilename = sLongFilename2;
                    // The correlation file of store mode 3 goes to its own backup name, in the
                    // correlation subfolder of the backup folder.
                    if (filename == sCorrFilename1)
                    {
                        sBackupFolder = this.Seg2Directory2 + textBoxCorrSubfolder.Text;
                        sBackupFilename = sCorrFilename2;
                    }

                    if (Directory.Exists(sBackupFolder) == false) Directory.CreateDirectory(sBackupFolder);

                    // File.Copy fails when the backup already exists; that exception lands in
                    // the catch after the main file has been closed.
                    File.Copy(filename, sBackupFilename);
                }

                // On success the written path is shown in the status bar and logged.
                this.labelStatusBar.Content = filename;
                ComLogTimeMessage(filename, "\n");
            }

            catch (Exception e)
            {
                // Every failure (folder, file in use, parse error) is only logged and shown in the
                // status bar, and the file is closed; the caller goes on to count the file as written.
                if (myFileStream != null) myFileStream.Close();
                String smessage = e.Message + " Error writing seg2 file";
                ComLogTimeMessage(smessage, "\n");
                labelStatusBar.Content = smessage;
            }

            // The cursor is reset after both success and failure.
            this.Cursor = null;     //prepare cursor
        }


        #endregion

        #region display live, display preview


        /// <summary>
        /// Draws bLive as one trace across canvasDisplayLive's current size: a grey centre line, a
        /// grey left edge line, and red segments in which each byte is a signed offset in pixels
        /// from the centre. dgLive is cleared first, so each call replaces the previous picture.
        /// </summary>
        private void DisplayLive(byte[] bLive)
        {
            System.Windows.Point p1, p2;
            Double dYGrund, y1, x1, x2;


            Int32 iTraceLength = bLive.Length;        //z.B. 33
            Double dActualHeight = canvasDisplayLive.ActualHeight;
            Double dActualWidth = canvasDisplayLive.ActualWidth;
            // Horizontal spacing per sample: width 330 with 33 bytes gives 10 px. Point i sits at
            // i * dXStretch, so the last point ends one step before the right edge. An empty array
            // draws only the two axis lines.
            Double dXStretch = dActualWidth / iTraceLength;


            dYGrund = dActualHeight / 2.0;               //z.B 100/2


            //Hintergrundlinien
            dgLive.Children.Clear();

            GeometryGroup myGeometryGrid = new GeometryGroup();
            GeometryGroup myGeometryAchse = new GeometryGroup();
            // This grey drawing is added before the trace drawing, so the trace is painted on top
            // of it.
            GeometryDrawing myGeometryDrawing = new GeometryDrawing(Brushes.Blue, new Pen(Brushes.Gray, 0.6), myGeometryAchse);

            //Linien zeichnen
            //ganz horizontale bodenlinie

            p1 = new Point(0, dActualHeight / 2);
            p2 = new Point(dActualWidth, dActualHeight / 2);
            myGeometryAchse.Children.Add(new LineGeometry(p1, p2));

            //vertikale Linien
            p1 = new Point(0, 0);
            p2 = new Point(0, dActualHeight);
            myGeometryAchse.Children.Add(new LineGeometry(p1, p2));

            dgLive.Children.Add(myGeometryDrawing);

            //Wiggelen
            p2 = new Point(0, dYGrund);

            for (int i = 0; i < iTraceLength; i++)
            {
                // The first segment starts at (0, dYGrund), so the trace begins on the centre
                // line.
                p1 = p2;                          //x1 , y1 vertausch

                // The cast to SByte turns 255 into -1, so the trace swings on both sides of
                // dYGrund.
                x1 = Convert.ToDouble((SByte)bLive[i]);   //-1+1
                // WPF y grows downward, so positive values plot below the centre. Values are not
                // scaled: byte 200 is -56, and on a canvas 100 high it lands at y = -6, above the
                // top edge.
                y1 = x1 + dYGrund;                      //-1*100+50 //

                x2 = Convert.ToDouble(i) * dXStretch;
                p2 = new Point(x2, y1);
                myGeometryGrid.Children.Add(new LineGeometry(p1, p2));

            }

            GeometryDrawing myGeometryDrawing2 = new GeometryDrawing(Brushes.Blue, new Pen(Brushes.Red, 0.8),
                                                                        myGeometryGrid);
            dgLive.Children.Add(myGeometryDrawing2);

            // A new DrawingImage over dgLive is assigned on every call.
            imageDisplayLive.Source = new DrawingImage(dgLive);
        }

        /// <summary>
        /// Draws each stacked trace as a vertical wiggle one iPreviewTraceWidth apart, with minor
        /// and major time ticks every iMinorTick and iMajorTick samples. One pixel in y is one sample.
        /// </summary>
        private void DisplayStackResultTraces(byte[,] bDisplayTraces)
        {
            // bTracesDrawn stays false while the picture is rebuilt and turns true only at the
            // end.
            bTracesDrawn = false;

            // Channels2Read runs before iNumberOfCheckedTraces2Display is read.
            Channels2Read();

            Int32 iTrace1 = iNumberOfCheckedTraces2Display;
            iShotNumber = 0;
            iNumberOfTraces2Draw = iTrace1;

            // iShotNumber was just set to zero, so the first axis sits at iPreviewTraceWidth + 10.
            // With a width of 40 the axes are at 50, then 90, 130 and so on.
            Int32 xPos = iShotNumber * iPreviewTraceWidth + iPreviewTraceWidth + 10;
            Point p1, p2, p3;

            int iSamplesToShow = iSamplesToRead;

            // Same sample rule as store mode 1: stack source index 2 shows iSweepLagSamples.
            if (comboStackSource.SelectedIndex == 2)
            {
                iSamplesToShow = iSweepLagSamples;
            }

            dgStackResult.Children.Clear();

            for (int i = 0; i < iTrace1; i++)
            {
                //**********************************************************
                int ChannelNumber = i + 1;
                // The full row is copied before any truncation; bDisplayTraces needs iTrace1 rows
                // and iSamplesToShow columns.
                byte[] Data = new byte[iSamplesToShow];
                for (int iSample = 0; iSample < iSamplesToShow; iSample++)
                {
                    Data[iSample] = bDisplayTraces[i, iSample];
                }

                //**********************************************************

                //datenarray + anzeigezentrum
                p1 = new Point(xPos, 0);      


                //Sample Intervals zeichnen
                int sampleRate = int.Parse(comboSampleRate.Text);
                int iMajorTick = 125;
                int iMinorTick = iMajorTick / 5;
                string time = string.Empty;
                // The major tick spacing matches the labelled time at the given rate: 125 samples
                // at 250 per second are 500 ms, 100 at 1000 are 100 ms, and 96 at 48000 are 2 ms.
                // The minor tick is a fifth of it, or a quarter at 48000. An unlisted rate keeps
                // 125/25 with an empty label.
                switch (sampleRate)
                {
                    case 250:
                        {
                            iMajorTick = 125;
                            iMinorTick = iMajorTick / 5;
                            time = "500 ms";
                            break;

                        }

                    case 500:
                        {
                            iMajorTick = 125;
                            iMinorTick = iMajorTick / 5;
                            time = "250 ms";
                            break;
                        }

                    case 1000:
                        {
                            iMajorTick = 100;
                            iMinorTick = iMajorTick / 5;
                            time = "100 ms";
                            break;

                        }

                    case 2000:
                        {
                            iMajorTick = 100;
                            iMinorTick = iMajorTick / 5;
                            time = "50 ms";
                            break;

                        }

                    case 4000:
                        {
                            iMajorTick = 100;
                            iMinorTick = iMajorTick / 5;
                            time = "25 ms";
                            break;

                        }

                    case 8000:
                        {
                            iMajorTick = 80;
                            iMinorTick = iMajorTick / 5;
                            time = "10 ms";
                            break;
                        }

                    case 16000:
                        {
                            iMajorTick = 80;
                            iMinorTick = iMajorTick / 5;
                            time = "5 ms";
                            break;

                        }

                    case 48000:
                        {
                            iMajorTick = 96;
                            iMinorTick = iMajorTick / 4;
                            time = "2 ms";
                            break;
                        }
                }

                // Truncation limits only the drawing, to the first 1000 samples; once set, it also
                // holds for all later traces in this call.
                if (checkBoxTrunkate.IsChecked == true && iSamplesToShow > 1000) iSamplesToShow = 1000;

                GeometryGroup myGeometryAchse = new GeometryGroup();

                // The axis runs from y 0 to iSamplesToShow, one pixel per sample.
                myGeometryAchse.Children.Add(new LineGeometry(new Point(xPos, 0), new Point(xPos, iSamplesToShow)));
                // iMinorTick must stay above zero or this loop never ends. Unknown sample rates keep
                // the defaults 125/25.
                for (int iSampleCounter = 0; iSampleCounter < iSamplesToShow; iSampleCounter += iMinorTick)
                {
                    myGeometryAchse.Children.Add(new LineGeometry(new Point(xPos - iPreviewTraceWidth / 2, iSampleCounter),
                                                                  new Point(xPos + iPreviewTraceWidth / 2, iSampleCounter)));
                }
                dgStackResult.Children.Add(new GeometryDrawing(Brushes.Blue, new Pen(Brushes.DimGray, 0.4), myGeometryAchse));

                myGeometryAchse = new GeometryGroup();
                // Major ticks are drawn in black every iMajorTick samples from 0, on top of the
                // grey minor ticks.
                for (int iSampleCounter = 0; iSampleCounter < iSamplesToShow; iSampleCounter += iMajorTick)
                {
                    myGeometryAchse.Children.Add(new LineGeometry(new Point(xPos - iPreviewTraceWidth / 2, iSampleCounter),
                                                                  new Point(xPos + iPreviewTraceWidth / 2, iSampleCounter)));

                }
                dgStackResult.Children.Add(new GeometryDrawing(Brushes.Blue, new Pen(Brushes.Black, 0.4), myGeometryAchse));

                //plot the sample rate value
                if (xPos < 100)
                {

                    // The label is drawn for each trace whose axis is left of x 100, always at (3,
                    // iMajorTick) beside the first major tick after zero. With width 40, the
                    // traces at 50 and 90 both draw it at that spot.
                    string textToWrite = time;
                    double fontSize = 13;
                    Point baselineOrigin = new Point(3, iMajorTick);
                    ushort[] glyphIndexes = new ushort[textToWrite.Length];
                    double[] advanceWidths = new double[textToWrite.Length];
                    for (int n = 0; n < textToWrite.Length; n++)
                    {
                        // Glyph advance widths from gtf are in em units and are scaled by
                        // fontSize.
                        ushort glyphIndex = gtf.CharacterToGlyphMap[textToWrite[n]];
                        glyphIndexes[n] = glyphIndex;
                        double width = gtf.AdvanceWidths[glyphIndex] * fontSize;
                        advanceWidths[n] = width;
                    }

                    GlyphRun glyphRun = new GlyphRun(gtf, 0, false, fontSize, glyphIndexes, baselineOrigin,
                                                                    advanceWidths, null, null, null, null, null, null);


                    dgStackResult.Children.Add(new GlyphRunDrawing(Brushes.Black, glyphRun));
                }

                GeometryGroup myGeometryGrid = new GeometryGroup();
                p2 = new Point(xPos, 0);
                // The loop stops at iSamplesToShow - 1, so the last sample is not drawn. Each step
                // draws from the previous point to the new one and, for values right of the axis,
                // adds a horizontal line back to it, which shades the positive lobes.
                for (int j = 0; j < iSamplesToShow - 1; j++)
                {
                    // Integer maths multiplies before dividing and truncates toward zero. Byte 192
                    // is -64, and with iPreviewWiggleWidth 40 it gives -2560 / 256 = -10 px; 100
                    // gives 4000 / 256 = 15 px.
                    int xPos2 = (SByte)Data[j] * iPreviewWiggleWidth / 256 + xPos;          //zentral + amplitude


                    p1 = p2;
                    p2 = new Point(xPos2, j);
                    p3 = new Point(xPos, j);        //kommt zurueck

                    myGeometryGrid.Children.Add(new LineGeometry(p1, p2));
                    if (xPos2 > xPos)
                        myGeometryGrid.Children.Add(new LineGeometry(p2, p3));
                }

                // Colours cycle by trace index: red, green, purple, chocolate, then red again for
                // the fifth trace.
                int iColor = (ChannelNumber - 1) % 4;

                switch (iColor)
                {
                    case 0:
                        {
                            GeometryDrawing myGeometryDrawing = new GeometryDrawing(Brushes.Blue, new Pen(Brushes.Red, 0.6),
                                                                                        myGeometryGrid);
                            dgStackResult.Children.Add(myGeometryDrawing);
                            break;
                        }
                    case 1:
                        {
                            GeometryDrawing myGeometryDrawing = new GeometryDrawing(Brushes.Blue, new Pen(Brushes.Green, 0.6),
                                                                                        myGeometryGrid);
                            dgStackResult.Children.Add(myGeometryDrawing);
                            break;
                        }
                    case 2:
                        {
                            GeometryDrawing myGeometryDrawing = new GeometryDrawing(Brushes.Blue, new Pen(Brushes.Purple, 0.6),
                                                                                        myGeometryGrid);
                            dgStackResult.Children.Add(myGeometryDrawing);
                            break;
                        }
                    case 3:
                        {
                            GeometryDrawing myGeometryDrawing = new GeometryDrawing(Brushes.Blue, new Pen(Brushes.Chocolate, 0.6),
                                                                                        myGeometryGrid);
                            dgStackResult.Children.Add(myGeometryDrawing);
                            break;
                        }
                }
                xPos = xPos + iPreviewTraceWidth;
                scroll1.ScrollToRightEnd();
            }
            // The image is built once, after all traces have been added to dgStackResult.
            imageStackResult.Source = new DrawingImage(dgStackResult);
            progressBar1.IsIndeterminate = false;
            bTracesDrawn = true;

            // comboWatchUnit.Text needs an integer as its second space-separated word; "Unit 2"
            // calls CommandReadPeak(2, 3, 10), and any other form throws from the parse or the
            // index.
            string[] s1 = comboWatchUnit.Text.Split(' ');
            CommandReadPeak(int.Parse(s1[1]), 3, 10);
        }


        #endregion

    }
}
