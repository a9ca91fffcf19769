/*
 * Holds a trend file's comment, date and date text. Date defaults to the creation time as an OLE
 * Automation date, and the Comment setter truncates anything longer than commentLength, which is
 * 1000 characters.
 */
namespace ZALVAREN.EddDtmSuite.Runtime
{
    using System;

    public class TrendFileInfo
    {
        private string comment = "";
        private int commentLength = 0x3e8;
        public double Date = DateTime.Now.ToOADate();
        public string DateStr;

        public string Comment
        {
            get
            {
                return this.comment;
            }
            set
            {
                if (value.Length > this.commentLength)
                {
                    value = value.Substring(0, this.commentLength);
                }
                this.comment = value;
            }
        }
    }
}
