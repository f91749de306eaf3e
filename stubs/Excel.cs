// Stand-in for Excel's interop assembly (Microsoft.Office.Interop.Excel). Excel is a host program
// and is not rebuilt here: this keeps only the members the recording sheet code calls, and its
// cells keep the values written to them. On a Windows machine with Excel the real interop
// assembly replaces this file.
using System;
using System.Collections.Generic;

namespace Microsoft.Office.Interop.Excel
{
    public class Application
    {
        public Workbooks Workbooks { get; } = new Workbooks();

        public bool Visible { get; set; }

        public void Quit()
        {
        }
    }

    public class Workbooks
    {
        public Workbook Open(object Filename, object UpdateLinks, object ReadOnly, object Format, object Password,
            object WriteResPassword, object IgnoreReadOnlyRecommended, object Origin, object Delimiter,
            object Editable, object Notify, object Converter, object AddToMru, object Local, object CorruptLoad)
        {
            return new Workbook();
        }
    }

    public class Workbook
    {
        public Sheets Sheets { get; } = new Sheets();

        public void Close(object SaveChanges, object Filename, object RouteWorkbook)
        {
        }
    }

    public class Sheets
    {
        private readonly Dictionary<int, Worksheet> sheets = new Dictionary<int, Worksheet>();

        public Worksheet this[int index]
        {
            get
            {
                Worksheet sheet;
                if (!sheets.TryGetValue(index, out sheet))
                {
                    sheet = new Worksheet();
                    sheets[index] = sheet;
                }
                return sheet;
            }
        }
    }

    public class Worksheet
    {
        public Range Cells { get; } = new Range();
    }

    public class Range
    {
        private readonly Dictionary<Tuple<int, int>, object> values = new Dictionary<Tuple<int, int>, object>();

        public object this[int row, int column]
        {
            set { values[Tuple.Create(row, column)] = value; }
        }
    }
}
