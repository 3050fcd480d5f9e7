/*
 * Holds a profile's user and group identifiers together with the name and timestamp of the file it
 * was read from, and compares two profiles by those values. The file checks take the name without
 * its directory or extension and upper-case it, so "Bob.xml" and "bob.txt" match. SameFile also
 * needs equal timestamps, UpdateFile needs different ones, and ExistFile ignores time. Each
 * comparison returns false instead of throwing, for example when the other profile is null.
 */
using System;
using System.IO;

namespace ManagerTool.User
{
    public class MTProfileBaseClass
    {       
        UserIdentifier _clsUserIdentifier = new UserIdentifier();
        public UserIdentifier clsUserIdentifier
        {
            set { _clsUserIdentifier = value; }
            get { return _clsUserIdentifier; }
        }
        GroupIdentifier _clsGroupIdentifier = new GroupIdentifier();
        public GroupIdentifier clsGroupIdentifier
        {
            set { _clsGroupIdentifier = value; }
            get { return _clsGroupIdentifier; }
        }
        /// <summary>
        /// MinValue marks a timestamp that was never set, so two unset profiles with matching names
        /// count as the same file in SameFile.
        /// </summary>
        DateTime _dtFileDateTime = DateTime.MinValue;
        public DateTime dtFileDateTime
        {
            set { _dtFileDateTime = value; }
            get { return _dtFileDateTime; }
        }
        /// <summary>
        /// An empty name gives an empty stem, so two unnamed profiles match in every name check.
        /// </summary>
        string _strFileName = string.Empty;
        public string strFileName
        {
            set { _strFileName = value; }
            get { return _strFileName; }
        }

        public bool SameFile(MTProfileBaseClass n)
        {
            try
            {
                String strName = Path.GetFileNameWithoutExtension(strFileName).ToUpper();
                String strNameR = Path.GetFileNameWithoutExtension(n.strFileName).ToUpper();
                if ((this.dtFileDateTime == n.dtFileDateTime) && (strName == strNameR ))
                {
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        public bool IsTheSameLoginID(MTProfileBaseClass n)
        {
            try
            {
                // The true argument makes the comparison ignore case, so "Admin" and "admin" are
                // the same login; String.Compare treats two null IDs as equal.
                if (String.Compare(this.clsUserIdentifier.strLoginID, n.clsUserIdentifier.strLoginID, true) == 0)
                {
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        public bool UpdateFile(MTProfileBaseClass n)
        {
            try
            {
                String strName = Path.GetFileNameWithoutExtension(strFileName).ToUpper();
                String strNameR = Path.GetFileNameWithoutExtension(n.strFileName).ToUpper();
                // This is the timestamp test of SameFile negated, so SameFile and UpdateFile never
                // both hold for one pair.
                if (this.dtFileDateTime != n.dtFileDateTime && strName == strNameR)
                {
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                return false;
            }
        }
        
        public bool ExistFile(MTProfileBaseClass n)
        {
            try
            {
                String strName  = Path.GetFileNameWithoutExtension(strFileName).ToUpper();
                String strNameR = Path.GetFileNameWithoutExtension(n.strFileName).ToUpper();
                // No timestamp is checked, so this is true whenever SameFile or UpdateFile is.
                if (strName == strNameR)
                {
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                return false;
            }
        }
    }
}
