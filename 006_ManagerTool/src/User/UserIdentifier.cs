using System;

namespace ManagerTool.User
{
    /// <summary>
    /// Real-Sound 사용자 정보를 담기 위한 project 객체.
    /// 
    /// 현재 Real-Sound 실행 정보는 다음의 형태로 이루어져 있다.
    /// <%= Real-Sound PATH %>/credentials.xml 파일 하나에 모든 데이터가 보관된다.
    /// ------------------------------------------------------------------
    /// <Credentials>
    ///     <USER ID="글번호" NAME="이름" PASSWORD="암호" SHORTNAME="로그인명" />
    /// </Credentials>
    /// ------------------------------------------------------------------
    /// 
    /// 주 : 몇가지 주석 표현 정보
    ///  1) gp -> Group을 가리킴.
    ///  2) usr -> User을 가리킴.
    /// </summary>
    public class UserIdentifier
    {
        /// <summary>
        /// 사용자 firstname
        /// </summary>
        private string _strFirstName;   
        public string strFirstName {
                get { return _strFirstName; }
                set { _strFirstName = value; }
        }

        /// <summary>
        /// 사용자 lastname
        /// </summary>
        private string _strLastName;    
        public string strLastName {
                get { return _strLastName; }
                set { _strLastName = value; }
        }

        /// <summary>
        /// 사용자 FullName
        /// </summary>
        private string _strFullName;
        public string strFullName {
                get { return _strFullName; }
                set { _strFullName = value; }
        }

        /// <summary>
        /// 사용자 LoginID
        /// </summary>
        private string _strLoginID;
        public string strLoginID {
                get { return _strLoginID; }
                set { _strLoginID = value; }
        }

        /// <summary>
        /// 사용자 Emailaddress
        /// </summary>
        private string _strEmailAddress;
        public string strEmailAddress {
                get { return _strEmailAddress; }
                set { _strEmailAddress = value; }
        }
        
        /// <summary>
        /// 사용자 PhoneNumber
        /// </summary>
        private string _strPhoneNumber;
        public string strPhoneNumber {
                get { return _strPhoneNumber; }
                set { _strPhoneNumber = value; }
        }
        
        /// <summary>
        /// 사용자 Department
        /// </summary>
        private string _strDepartment;
        public string strDepartment {
                get { return _strDepartment; }
                set { _strDepartment = value; }
        }
        
        /// <summary>
        /// 사용자 Group
        /// </summary>
        private string _strGroup;
        public string strGroup {
                get { return _strGroup; }
                set { _strGroup = value; }
        }
        
        /// <summary>
        /// 최근 실행 Region Env - Authors, Transcriptionists 중 하나의 값을 갖는다.
        /// </summary>
        private string _strNetworkEnv;
        public string strNetworkEnv {
                get { return _strNetworkEnv; }
                set { _strNetworkEnv = value; }
        }

        /// <summary>
        /// notes 정보
        /// </summary>
        private string _strNotes = string.Empty;
        public string strNotes {
                get { return _strNotes; }
                set { _strNotes = value; }
        }

        /// <summary>
        /// Last 설치된 KNB Master version information 
        /// </summary>
        private string _strModuleVersion = string.Empty;
        public string strModuleVersion {
            get { return _strModuleVersion; }
            set { _strModuleVersion = value; }
        }

        /// <summary>
        /// 이 Group 선에 속하는 Real-Sound가 실행된 마지막 시각.
        /// </summary>
        private DateTime _dtLastStartedDateTime = DateTime.MinValue;
        public DateTime dtLastStartedDateTime {
            get { return _dtLastStartedDateTime; }
            set { _dtLastStartedDateTime = value; }
        }

        /// <summary>
        /// Last 설치된 KNB Patch 버전 정보
        /// </summary>
        private string _strPatchVersion = string.Empty;
        public string strPatchVersion {
            get { return _strPatchVersion; }
            set { _strPatchVersion = value; }
        }
    }   // end of UserIdentifier Class
}
