using System;
using System.Globalization;

namespace ManagerTool.Common
{
    /// <summary>
    /// Date and time value kept in the configuration and package XML as "yyyyMMddTHHmmss"
    /// (for example "19000101T000000"). Changes raise evtDtmChangeEvt.
    /// </summary>
    public class MTDTMClass
    {
        /// <summary>Text form written to and read from the XML files.</summary>
        private const string cDTM_FORMAT = "yyyyMMdd'T'HHmmss";

        public delegate void dlgChangeEvent(object sender, EventArgs e);
        public event dlgChangeEvent evtDtmChangeEvt;

        private DateTime _dtmValue;

        /// <summary>The current date and time, to the second.</summary>
        public MTDTMClass()
        {
            _dtmValue = trimToSecond(DateTime.Now);
        }

        /// <summary>Parses "yyyyMMddTHHmmss"; anything else throws FormatException.</summary>
        public MTDTMClass(string strDtm)
        {
            if (!tryParse(strDtm, out _dtmValue))
            {
                throw new FormatException(string.Format("Invalid date time [{0}].", strDtm));
            }
        }

        public DateTime dtmValue
        {
            get { return _dtmValue; }
            set
            {
                _dtmValue = value;
                OnChange();
            }
        }

        /// <summary>Sets the current date and time.</summary>
        public void setNowDTM()
        {
            dtmValue = trimToSecond(DateTime.Now);
        }

        /// <summary>Sets the value from "yyyyMMddTHHmmss"; false leaves it unchanged.</summary>
        public bool setDtmByString(string strDtm)
        {
            DateTime dtm;
            if (!tryParse(strDtm, out dtm))
            {
                return false;
            }
            dtmValue = dtm;
            return true;
        }

        /// <summary>The value as "yyyyMMddTHHmmss".</summary>
        public string getOutputString()
        {
            return _dtmValue.ToString(cDTM_FORMAT, CultureInfo.InvariantCulture);
        }

        public static bool operator >(MTDTMClass lhs, MTDTMClass rhs)
        {
            return lhs._dtmValue > rhs._dtmValue;
        }

        public static bool operator <(MTDTMClass lhs, MTDTMClass rhs)
        {
            return lhs._dtmValue < rhs._dtmValue;
        }

        private static bool tryParse(string strDtm, out DateTime dtm)
        {
            return DateTime.TryParseExact(strDtm, cDTM_FORMAT, CultureInfo.InvariantCulture, DateTimeStyles.None, out dtm);
        }

        private static DateTime trimToSecond(DateTime dtm)
        {
            return new DateTime(dtm.Year, dtm.Month, dtm.Day, dtm.Hour, dtm.Minute, dtm.Second);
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
