using System;
using System.Globalization;

namespace ManagerTool.Common
{
    /// <summary>
    /// Time of day kept in the configuration as "HH:mm:ss" (for example "15:00:00"); the option
    /// dialog shows it as "HH:mm". Changes raise evtDtmChangeEvt.
    /// </summary>
    public class MTTIMEClass
    {
        private const string cFILE_FORMAT = @"hh\:mm\:ss";
        private const string cDIALOG_FORMAT = @"hh\:mm";
        private static readonly string[] cPARSE_FORMATS = { @"h\:mm\:ss", @"h\:mm" };

        public delegate void dlgChangeEvent(object sender, EventArgs e);
        public event dlgChangeEvent evtDtmChangeEvt;

        private TimeSpan _tmsValue;

        public MTTIMEClass(TimeSpan tmsValue)
        {
            _tmsValue = tmsValue;
        }

        /// <summary>Parses "H:mm:ss" or "H:mm"; anything else throws ArgumentException.</summary>
        public MTTIMEClass(string strTime)
        {
            _tmsValue = parse(strTime);
        }

        public TimeSpan tmsValue
        {
            get { return _tmsValue; }
            set
            {
                _tmsValue = value;
                OnChange();
            }
        }

        /// <summary>Sets the time from "H:mm:ss" or "H:mm"; anything else throws ArgumentException.</summary>
        public void setTIMEByString(string strTime)
        {
            tmsValue = parse(strTime);
        }

        /// <summary>The time as written to the configuration file, "HH:mm:ss".</summary>
        public string getOutputFileString()
        {
            return _tmsValue.ToString(cFILE_FORMAT, CultureInfo.InvariantCulture);
        }

        /// <summary>The time as the option dialog shows it, "HH:mm".</summary>
        public string getOutputDialogString()
        {
            return _tmsValue.ToString(cDIALOG_FORMAT, CultureInfo.InvariantCulture);
        }

        private static TimeSpan parse(string strTime)
        {
            TimeSpan tms;
            if (strTime == null || !TimeSpan.TryParseExact(strTime, cPARSE_FORMATS, CultureInfo.InvariantCulture, out tms))
            {
                throw new ArgumentException(string.Format("Invalid time [{0}].", strTime), "strTime");
            }
            return tms;
        }

        private void OnChange()
        {
            if (evtDtmChangeEvt != null)
            {
                evtDtmChangeEvt(this, EventArgs.Empty);
            }
        }
    }
}
