/*
 * Renders rows of signed 8-bit samples as vertical wiggle traces into three WPF DrawingGroups, one
 * each for correlation results, unstacked traces and stacked traces, then shows the group through
 * an Image and switches the tab control to it. Each trace follows the same steps: copy row n of
 * the input, lay a minor and major time grid scaled from the rate in comboSampleRate, label the
 * leftmost columns with the major spacing, draw the wiggle, and colour it from a four-colour
 * cycle. All three share bTracesDrawn, which is false while drawing and true after. The
 * correlation and stacked views reset iShotNumber and iNumberOfTraces2Draw, while the unstacked
 * view keeps adding to them. The correlation and unstacked views end by sending peak read commands
 * to units parsed from the unit combo boxes.
 */
using System;
using System.IO.Ports;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;

namespace Vibro22
{
    public partial class MainWindow : Window
    {

        /// <summary>
        /// Redraws the correlation view from scratch: dgCorr is cleared and iShotNumber reset, so
        /// only this call's traces remain. Row n of bDisplayTraces is drawn as the nth trace and
        /// must hold at least iSweepLagSamples bytes, or the copy loop throws
        /// IndexOutOfRangeException.
        /// </summary>
        private void DisplayCorrResultTraces(byte[,] bDisplayTraces)
        {
            bTracesDrawn = false;

            // The returned channel list is discarded; the trace count is read from
            // iNumberOfCheckedTraces2Display after the call.
            Channels2Read();
            int iCheckedTraces = iNumberOfCheckedTraces2Display;

            string strSignalLegend = string.Empty;

            iShotNumber = 0;
            iNumberOfTraces2Draw = iCheckedTraces;

            // With iShotNumber just set to 0 this is iPreviewTraceWidth + 10, so the first axis
            // sits one column width plus a 10 pixel margin from the left edge.
            int x0 = iShotNumber * iPreviewTraceWidth + iPreviewTraceWidth + 10;

            Point pointCur, pointPrev, pointRec;
            // One pixel per sample vertically: sample index y is used directly as the y
            // coordinate, so a trace's length in samples is also its height.
            int iTraceLenSamples = iSweepLagSamples;

            dgCorr.Children.Clear();
            for (int n = 0; n < iNumberOfTraces2Draw; n++)
            {
                int iTrace2Draw = n + 1;
                // A fresh buffer per trace, sized from the current trace length, which may already
                // be capped by an earlier pass.
                byte[] bDisplayTmp = new byte[iTraceLenSamples];
                int iMajorTick, iMinorTick;

                for (int i = 0; i < iTraceLenSamples; i++)
                {
                    bDisplayTmp[i] = bDisplayTraces[n, i];
                }

                // Parsed again on every pass; text that is not an integer throws FormatException,
                // leaving earlier traces in the group but no image assigned.
                int iSampleRate = int.Parse(this.comboSampleRate.Text);

                // iMajorTick is the spacing in samples, and so in pixels, between the darker major
                // grid lines, and iMinorTick is the spacing of the lighter minor lines. The legend
                // gives the time one major spacing covers. For example, at 1000 samples per second,
                // 100 samples is 100 ms; at 48000, iMinorTick = 96 / 4 = 24. An unlisted rate falls
                // back to 125 with an empty legend, so no label text is drawn.
                switch (iSampleRate)
                {
                    case 250:
                        iMajorTick = 125; iMinorTick = iMajorTick / 5; strSignalLegend = "500 ms"; break;
                    case 500:
                        iMajorTick = 125; iMinorTick = iMajorTick / 5; strSignalLegend = "250 ms"; break;
                    case 1000:
                        iMajorTick = 100; iMinorTick = iMajorTick / 5; strSignalLegend = "100 ms"; break;
                    case 2000:
                        iMajorTick = 100; iMinorTick = iMajorTick / 5; strSignalLegend = "50 ms"; break;
                    case 4000:
                        iMajorTick = 100; iMinorTick = iMajorTick / 5; strSignalLegend = "25 ms"; break;
                    case 8000:
                        iMajorTick = 80; iMinorTick = iMajorTick / 5; strSignalLegend = "10 ms"; break;
                    case 16000:
                        iMajorTick = 80; iMinorTick = iMajorTick / 5; strSignalLegend = "5 ms"; break;
                    case 48000:
                        iMajorTick = 96; iMinorTick = iMajorTick / 4; strSignalLegend = "2 ms"; break;

                    default: iMajorTick = 125; iMinorTick = iMajorTick / 5; strSignalLegend = ""; break;
                }

                // The cap is applied after the copy and persists for the rest of the loop, so
                // every trace longer than 1000 samples is drawn only to 1000.
                if (this.checkBoxTrunkate.IsChecked == true && iTraceLenSamples > 1000) iTraceLenSamples = 1000;

                GeometryGroup timeGrid = new GeometryGroup();

                // The trace axis: a vertical line at x0 over the full drawn length, crossed at its
                // midpoint by each tick.
                timeGrid.Children.Add(new LineGeometry(new Point(x0, 0), new Point(x0, iTraceLenSamples)));

                // Ticks span one column width centred on the axis, so ticks of neighbouring traces
                // meet end to end. At 1000 samples per second with 1000 samples drawn, minor ticks
                // fall at y = 0, 20, ..., 980.
                for (int y = 0; y < iTraceLenSamples; y += iMinorTick)
                {
                    timeGrid.Children.Add(new LineGeometry(
                        new Point(x0 - iPreviewTraceWidth / 2, y), new Point(x0 + iPreviewTraceWidth / 2, y)));

                }
                // The blue fill has no visible effect on line geometry; the grey 0.4 pen sets the
                // look. Major lines are added next in black and so paint over the grey minor lines
                // at the same y.
                dgCorr.Children.Add(new GeometryDrawing(Brushes.Blue, new Pen(Brushes.DimGray, 0.4), timeGrid));

                GeometryGroup majorGrid = new GeometryGroup();

                for (int y = 0; y < iTraceLenSamples; y += iMajorTick)
                {
                    majorGrid.Children.Add(new LineGeometry(
                        new Point(x0 - iPreviewTraceWidth / 2, y), new Point(x0 + iPreviewTraceWidth / 2, y)));
                }

                dgCorr.Children.Add(new GeometryDrawing(Brushes.Blue, new Pen(Brushes.Black, 0.4), majorGrid));

                // Only columns whose axis lies left of x = 100 get the legend. With a 40 pixel
                // column, x0 runs 50, 90, 130, so the first two traces qualify and both labels
                // land on the same spot.
                if (x0 < 100)
                { // draw values

                    //draw labels
                    string str = strSignalLegend;

                    // Define the size of the text
                    double em = 13;

                    // The glyph run origin is the text baseline, so the label sits at the left
                    // edge just above the first major line below the top, for example above y =
                    // 100 at 1000 samples per second.
                    Point ptlbl = new Point(3, iMajorTick);

                    // Convert the string to an array of glyphs
                    ushort[] glyphIndexes = new ushort[str.Length];
                    double[] advanceWidths = new double[str.Length];

                    for (int i = 0; i < str.Length; i++)
                    {
                        ushort glyphIndex = gtf.CharacterToGlyphMap[str[i]];
                        glyphIndexes[i] = glyphIndex;

                        // AdvanceWidths are in em units, so multiplying by the 13 unit em size
                        // gives the step in drawing units; a glyph 0.5 em wide advances 6.5.
                        double width = gtf.AdvanceWidths[glyphIndex] * em;
                        advanceWidths[i] = width;
                    }

                    // Create a new glyph run and associate it with its Drawing object
                    GlyphRun gr = new GlyphRun(gtf, 0, false, em, glyphIndexes, ptlbl, advanceWidths, null, null, null, null, null, null);
                    dgCorr.Children.Add(new GlyphRunDrawing(Brushes.Black, gr));
                }


                GeometryGroup geo = new GeometryGroup();

                // The wiggle starts on the axis at y = 0, so the first segment runs from the axis
                // out to sample 0's offset.
                pointPrev = new Point(x0, 0);

                // Stops one short of the length, so the last sample of the drawn range is never
                // plotted.
                for (int y = 0; y < iTraceLenSamples - 1; y++)
                {
                    // Each byte is reinterpreted as a signed value from -128 to 127, so bytes 0x80
                    // to 0xFF plot left of the axis.
                    sbyte itmp = (sbyte)bDisplayTmp[y];

                    // Scales the sample to about half of iPreviewWiggleWidth either side,
                    // truncating toward zero. With a wiggle width of 60, a sample of 100 gives
                    // 6000 / 256 = 23 and -64 gives -3840 / 256 = -15.
                    int k = itmp * iPreviewWiggleWidth / 256;

                    pointCur = new Point(k + x0, y);
                    pointRec = new Point(x0, y);
                    geo.Children.Add(new LineGeometry(pointPrev, pointCur));

                    // Positive excursions also get a horizontal line back to the axis, one per
                    // pixel row, so right-hand lobes appear filled while negative lobes stay as an
                    // outline.
                    if (k > 0) geo.Children.Add(new LineGeometry(pointCur, pointRec));

                    pointPrev = pointCur;
                }



                int iColor;
                // Colour follows position in this view: traces 1 and 5 are red, 2 and 6 green, 3
                // and 7 purple, 4 and 8 chocolate.
                iColor = (iTrace2Draw - 1) % 4;

                switch (iColor)
                {
                    case 0:
                        {
                            GeometryDrawing gd = new GeometryDrawing(Brushes.Blue, new Pen(Brushes.Red, 0.6), geo);
                            dgCorr.Children.Add(gd);
                            break;
                        }
                    case 1:
                        {
                            GeometryDrawing gd = new GeometryDrawing(Brushes.Blue, new Pen(Brushes.Green, 0.6), geo);
                            dgCorr.Children.Add(gd);
                            break;
                        }
                    case 2:
                        {
                            GeometryDrawing gd = new GeometryDrawing(Brushes.Blue, new Pen(Brushes.Purple, 0.6), geo);
                            dgCorr.Children.Add(gd);
                            break;
                        }
                    case 3:
                        {
                            GeometryDrawing gd = new GeometryDrawing(Brushes.Blue, new Pen(Brushes.Chocolate, 0.6), geo);
                            dgCorr.Children.Add(gd);
                            break;
                        }

                    default: break; // impossible
                }
                // Moves to the next column; scrolling to the right end after each trace keeps the
                // newest one in view.
                x0 += iPreviewTraceWidth;

                scrollCorr.ScrollToRightEnd();
            }

            imageCorr.Source = new DrawingImage(dgCorr);
            progressBar1.IsIndeterminate = false;
            tabControl1.SelectedIndex = 6; // switch to show Correlation results


            // The flag is raised before the unit text is parsed, so it stays true even if the
            // parsing below throws.
            bTracesDrawn = true;
            // The unit combo text needs a second space-separated token holding an integer; with
            // fewer tokens the index throws IndexOutOfRangeException, and a non-number makes
            // Int32.Parse throw FormatException.
            string[] sTriggerUnit = comboTriggerUnit.Text.Split(' ');
            // The trigger unit is asked first, then the watch unit, each with arguments 4 and 20;
            // DisplayTraces asks only the watch unit, with 3 and 0.
            CommandReadPeak(Int32.Parse(sTriggerUnit[1]), 4, 20);
            string[] sWatchUnit = comboWatchUnit.Text.Split(' ');
            CommandReadPeak(Int32.Parse(sWatchUnit[1]), 4, 20);
        }

        /// <summary>
        /// Appends the checked channels to the unstacked view without clearing dgTraces, so each call
        /// adds traces to the right of the ones from earlier calls. iShotNumber sets the starting
        /// column and advances by the count of traces drawn.
        /// </summary>
        private void DisplayTraces(byte[,] bDisplayTraces)
        {
            // Cleared for the whole redraw and set again only once the image and counters are
            // updated.
            bTracesDrawn = false;

            // Unlike the other two views, the returned entries are used: entry n names the channel
            // whose samples are in row n of bDisplayTraces.
            string[] sChannels = Channels2Read();
            int iCheckedTraces = iNumberOfCheckedTraces2Display;
            string strSignalLegend = string.Empty;

            // Continues where the previous call stopped. With a 40 pixel column and iShotNumber at
            // 3, x0 = 3 * 40 + 40 + 10 = 170, just right of the three traces already drawn.
            int x0 = iShotNumber * iPreviewTraceWidth + iPreviewTraceWidth + 10;

            Point pointCur, pointPrev, pointRec;
            int iTraceLenSamples = iSamplesToRead;
            // Preview selection 2 draws the sweep-lag length instead of iSamplesToRead; each row
            // must hold at least that many bytes.
            if (this.comboPreview.SelectedIndex == 2) iTraceLenSamples = iSweepLagSamples;
            iNumberOfTraces2Draw += iCheckedTraces;

            for (int n = 0; n < iCheckedTraces; n++)
            {
                string item = sChannels[n];
                String fixeditem;
                // Entries are normalised before the tab split: leading blanks are dropped and
                // space pairs collapse in one pass, so four spaces become two. The second
                // tab-separated field must parse as an integer channel number.
                fixeditem = item.TrimStart();
                fixeditem = fixeditem.Replace("  ", " ");
                string[] trace = fixeditem.Split('\t');
                int iTrace2Draw = Int32.Parse(trace[1]);

                byte[] bDisplayTmp = new byte[iTraceLenSamples];
                int iMajorTick, iMinorTick;

                for (int i = 0; i < iTraceLenSamples; i++)
                {
                    bDisplayTmp[i] = bDisplayTraces[n, i];
                }

                int iSampleRate = int.Parse(this.comboSampleRate.Text);

                // Same tick table as in DisplayCorrResultTraces; see the comment there for the
                // spacings.
                switch (iSampleRate)
                {
                    case 250:
                        iMajorTick = 125; iMinorTick = iMajorTick / 5; strSignalLegend = "500 ms"; break;
                    case 500:
                        iMajorTick = 125; iMinorTick = iMajorTick / 5; strSignalLegend = "250 ms"; break;
                    case 1000:
                        iMajorTick = 100; iMinorTick = iMajorTick / 5; strSignalLegend = "100 ms"; break;
                    case 2000:
                        iMajorTick = 100; iMinorTick = iMajorTick / 5; strSignalLegend = "50 ms"; break;
                    case 4000:
                        iMajorTick = 100; iMinorTick = iMajorTick / 5; strSignalLegend = "25 ms"; break;
                    case 8000:
                        iMajorTick = 80; iMinorTick = iMajorTick / 5; strSignalLegend = "10 ms"; break;
                    case 16000:
                        iMajorTick = 80; iMinorTick = iMajorTick / 5; strSignalLegend = "5 ms"; break;
                    case 48000:
                        iMajorTick = 96; iMinorTick = iMajorTick / 4; strSignalLegend = "2 ms"; break;

                    default: iMajorTick = 125; iMinorTick = iMajorTick / 5; strSignalLegend = ""; break;
                }

                // The same 1000-sample cap as in the correlation view; it persists for later
                // traces in this call.
                if (this.checkBoxTrunkate.IsChecked == true && iTraceLenSamples > 1000) iTraceLenSamples = 1000;

                GeometryGroup timeGrid = new GeometryGroup();

                timeGrid.Children.Add(new LineGeometry(new Point(x0, 0), new Point(x0, iTraceLenSamples)));

                for (int y = 0; y < iTraceLenSamples; y += iMinorTick)
                {
                    timeGrid.Children.Add(new LineGeometry(
                        new Point(x0 - iPreviewTraceWidth / 2, y), new Point(x0 + iPreviewTraceWidth / 2, y)));

                }
                dgTraces.Children.Add(new GeometryDrawing(Brushes.Blue, new Pen(Brushes.DimGray, 0.4), timeGrid));

                GeometryGroup majorGrid = new GeometryGroup();

                for (int y = 0; y < iTraceLenSamples; y += iMajorTick)
                {
                    majorGrid.Children.Add(new LineGeometry(
                        new Point(x0 - iPreviewTraceWidth / 2, y), new Point(x0 + iPreviewTraceWidth / 2, y)));


                }

                dgTraces.Children.Add(new GeometryDrawing(Brushes.Blue, new Pen(Brushes.Black, 0.4), majorGrid));

                // Because x0 keeps growing across calls, only the leftmost columns of the whole
                // strip get the legend, not the first column of each call.
                if (x0 < 100)
                { // draw values

                    //draw labels
                    string str = strSignalLegend;

                    // Define the size of the text
                    double em = 13;

                    Point ptlbl = new Point(3, iMajorTick);

                    // Convert the string to an array of glyphs
                    ushort[] glyphIndexes = new ushort[str.Length];
                    double[] advanceWidths = new double[str.Length];

                    for (int i = 0; i < str.Length; i++)
                    {
                        ushort glyphIndex = gtf.CharacterToGlyphMap[str[i]];
                        glyphIndexes[i] = glyphIndex;

                        double width = gtf.AdvanceWidths[glyphIndex] * em;
                        advanceWidths[i] = width;
                    }

                    // Create a new glyph run and associate it with its Drawing object
                    GlyphRun gr = new GlyphRun(gtf, 0, false, em, glyphIndexes, ptlbl, advanceWidths, null, null, null, null, null, null);
                    dgTraces.Children.Add(new GlyphRunDrawing(Brushes.Black, gr));
                }


                GeometryGroup geo = new GeometryGroup();

                pointPrev = new Point(x0, 0);

                for (int y = 0; y < iTraceLenSamples - 1; y++)
                {
                    sbyte itmp = (sbyte)bDisplayTmp[y];

                    int k = itmp * iPreviewWiggleWidth / 256;

                    pointCur = new Point(k + x0, y);
                    pointRec = new Point(x0, y);
                    geo.Children.Add(new LineGeometry(pointPrev, pointCur));

                    if (k > 0) geo.Children.Add(new LineGeometry(pointCur, pointRec));

                    pointPrev = pointCur;
                }

                int iColor;
                // Colour follows the parsed channel number rather than loop position, so a channel
                // keeps its colour whichever subset is checked; channel 7 gives (7 - 1) % 4 = 2,
                // purple.
                iColor = (iTrace2Draw - 1) % 4;
                switch (iColor)
                {
                    case 0:
                        {
                            GeometryDrawing gd = new GeometryDrawing(Brushes.Blue, new Pen(Brushes.Red, 0.6), geo);
                            dgTraces.Children.Add(gd);
                            break;
                        }
                    case 1:
                        {
                            GeometryDrawing gd = new GeometryDrawing(Brushes.Blue, new Pen(Brushes.Green, 0.6), geo);
                            dgTraces.Children.Add(gd);
                            break;
                        }
                    case 2:
                        {
                            GeometryDrawing gd = new GeometryDrawing(Brushes.Blue, new Pen(Brushes.Purple, 0.6), geo);
                            dgTraces.Children.Add(gd);
                            break;
                        }
                    case 3:
                        {
                            GeometryDrawing gd = new GeometryDrawing(Brushes.Blue, new Pen(Brushes.Chocolate, 0.6), geo);
                            dgTraces.Children.Add(gd);
                            break;
                        }

                    default: break; // impossible
                }
                x0 += iPreviewTraceWidth;

                scroll1.ScrollToRightEnd();
            }
            tabControl1.SelectedIndex = 4; // switch to show unstacked traces
            image1.Source = new DrawingImage(dgTraces);

            // The next call will place its first column just right of this call's last one.
            iShotNumber += iCheckedTraces;
            progressBar1.IsIndeterminate = false;
            bTracesDrawn = true;

            string[] sWatchUnit = comboWatchUnit.Text.Split(' ');
            // Only the watch unit is asked here, with arguments 3 and 0; its text follows the same
            // second-token rule as in DisplayCorrResultTraces.
            CommandReadPeak(Int32.Parse(sWatchUnit[1]), 3, 0);
        }

        /// <summary>
        /// Redraws the stacked view from scratch, clearing dgActualTrace and resetting iShotNumber
        /// and iNumberOfTraces2Draw as the correlation view does, and sends no device command
        /// afterwards.
        /// </summary>
        private void DisplayActualTraces(byte[,] bDisplayTraces)
        {
            bTracesDrawn = false;

            Channels2Read();
            int iCheckedTraces = iNumberOfCheckedTraces2Display;
            string strSignalLegend = string.Empty;

            iShotNumber = 0;
            iNumberOfTraces2Draw = iCheckedTraces;

            int x0 = iShotNumber * iPreviewTraceWidth + iPreviewTraceWidth + 10;

            Point pointCur, pointPrev, pointRec;
            int iTraceLenSamples = iSamplesToRead;
            // Stack source selection 2 draws the sweep-lag length, otherwise iSamplesToRead; each
            // row of bDisplayTraces must be at least that long.
            if (this.comboStackSource.SelectedIndex == 2)
            {
                iTraceLenSamples = iSweepLagSamples;
            }

            dgActualTrace.Children.Clear(); // prepare for display new traces from ground. The device resets traces when there is new stacking data request.

            for (int n = 0; n < iCheckedTraces; n++)
            {
                // Colours follow loop position here, as in the correlation view, not the channel
                // number as in DisplayTraces.
                int iTrace2Draw = n + 1;

                byte[] bDisplayTmp = new byte[iTraceLenSamples];
                int iMajorTick, iMinorTick;

                for (int i = 0; i < iTraceLenSamples; i++)
                {
                    bDisplayTmp[i] = bDisplayTraces[n, i];
                }

                int iSampleRate = int.Parse(this.comboSampleRate.Text);

                switch (iSampleRate)
                {
                    case 250:
                        iMajorTick = 125; iMinorTick = iMajorTick / 5; strSignalLegend = "500 ms"; break;
                    case 500:
                        iMajorTick = 125; iMinorTick = iMajorTick / 5; strSignalLegend = "250 ms"; break;
                    case 1000:
                        iMajorTick = 100; iMinorTick = iMajorTick / 5; strSignalLegend = "100 ms"; break;
                    case 2000:
                        iMajorTick = 100; iMinorTick = iMajorTick / 5; strSignalLegend = "50 ms"; break;
                    case 4000:
                        iMajorTick = 100; iMinorTick = iMajorTick / 5; strSignalLegend = "25 ms"; break;
                    case 8000:
                        iMajorTick = 80; iMinorTick = iMajorTick / 5; strSignalLegend = "10 ms"; break;
                    case 16000:
                        iMajorTick = 80; iMinorTick = iMajorTick / 5; strSignalLegend = "5 ms"; break;
                    case 48000:
                        iMajorTick = 96; iMinorTick = iMajorTick / 4; strSignalLegend = "2 ms"; break;

                    default: iMajorTick = 125; iMinorTick = iMajorTick / 5; strSignalLegend = ""; break;
                }

                // Applied after the copy and kept for later traces, as in the other views.
                if (this.checkBoxTrunkate.IsChecked == true && iTraceLenSamples > 1000) iTraceLenSamples = 1000;

                GeometryGroup timeGrid = new GeometryGroup();

                timeGrid.Children.Add(new LineGeometry(new Point(x0, 0), new Point(x0, iTraceLenSamples)));

                for (int y = 0; y < iTraceLenSamples; y += iMinorTick)
                {
                    timeGrid.Children.Add(new LineGeometry(
                        new Point(x0 - iPreviewTraceWidth / 2, y), new Point(x0 + iPreviewTraceWidth / 2, y)));

                }
                dgActualTrace.Children.Add(new GeometryDrawing(Brushes.Blue, new Pen(Brushes.DimGray, 0.4), timeGrid));

                GeometryGroup majorGrid = new GeometryGroup();

                for (int y = 0; y < iTraceLenSamples; y += iMajorTick)
                {
                    majorGrid.Children.Add(new LineGeometry(
                        new Point(x0 - iPreviewTraceWidth / 2, y), new Point(x0 + iPreviewTraceWidth / 2, y)));
                }

                dgActualTrace.Children.Add(new GeometryDrawing(Brushes.Blue, new Pen(Brushes.Black, 0.4), majorGrid));


                // With iShotNumber reset to 0, x0 starts at iPreviewTraceWidth + 10, so a column
                // narrower than 90 pixels puts the legend on the first trace.
                if (x0 < 100)
                { // draw values
                    string str = strSignalLegend;

                    // Define the size of the text
                    double em = 13;

                    Point ptlbl = new Point(3, iMajorTick);

                    // Convert the string to an array of glyphs
                    ushort[] glyphIndexes = new ushort[str.Length];
                    double[] advanceWidths = new double[str.Length];

                    for (int i = 0; i < str.Length; i++)
                    {
                        ushort glyphIndex = gtf.CharacterToGlyphMap[str[i]];
                        glyphIndexes[i] = glyphIndex;

                        double width = gtf.AdvanceWidths[glyphIndex] * em;
                        advanceWidths[i] = width;
                    }

                    // Create a new glyph run and associate it with its Drawing object
                    GlyphRun gr = new GlyphRun(gtf, 0, false, em, glyphIndexes, ptlbl, advanceWidths, null, null, null, null, null, null);
                    dgActualTrace.Children.Add(new GlyphRunDrawing(Brushes.Black, gr));
                }

                GeometryGroup geo = new GeometryGroup();

                pointPrev = new Point(x0, 0);

                for (int y = 0; y < iTraceLenSamples - 1; y++)
                {
                    sbyte itmp = (sbyte)bDisplayTmp[y];

                    // Same scaling as in the correlation view: a sample of 100 with a wiggle width
                    // of 60 plots 23 pixels right of the axis.
                    int k = itmp * iPreviewWiggleWidth / 256;

                    pointCur = new Point(k + x0, y);
                    pointRec = new Point(x0, y);
                    geo.Children.Add(new LineGeometry(pointPrev, pointCur));

                    if (k > 0) geo.Children.Add(new LineGeometry(pointCur, pointRec));

                    pointPrev = pointCur;
                }

                int iColor;
                iColor = (iTrace2Draw - 1) % 4;
                switch (iColor)
                {
                    case 0:
                        {
                            GeometryDrawing gd = new GeometryDrawing(Brushes.Blue, new Pen(Brushes.Red, 0.6), geo);
                            dgActualTrace.Children.Add(gd);
                            break;
                        }
                    case 1:
                        {
                            GeometryDrawing gd = new GeometryDrawing(Brushes.Blue, new Pen(Brushes.Green, 0.6), geo);
                            dgActualTrace.Children.Add(gd);
                            break;
                        }
                    case 2:
                        {
                            GeometryDrawing gd = new GeometryDrawing(Brushes.Blue, new Pen(Brushes.Purple, 0.6), geo);
                            dgActualTrace.Children.Add(gd);
                            break;
                        }
                    case 3:
                        {
                            GeometryDrawing gd = new GeometryDrawing(Brushes.Blue, new Pen(Brushes.Chocolate, 0.6), geo);
                            dgActualTrace.Children.Add(gd);
                            break;
                        }

                    default: break; // impossible
                }
                x0 += iPreviewTraceWidth;

                // This view scrolls scroll1, the same viewer DisplayTraces scrolls, while the
                // correlation view uses scrollCorr.
                scroll1.ScrollToRightEnd();
            }
            tabControl1.SelectedIndex = 5; // switch to show stacked traces
            imageActualTrace.Source = new DrawingImage(dgActualTrace);
            progressBar1.IsIndeterminate = false;

            // Nothing follows the flag here, so unlike the other two views no peak read is sent
            // once stacked traces are shown.
            bTracesDrawn = true;

        }
    }
}
