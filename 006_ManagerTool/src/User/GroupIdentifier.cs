namespace ManagerTool.User
{
    /// <summary>
    /// Real-Sound 사용자 정보를 담기 위한 project 객체.
    /// 
    /// 현재 Real-Sound 실행 정보는 다음의 형태로 이루어져 있다.
    /// <%= Real-Sound PATH %>/credentials.xml 파일 하나에 모든 데이터가 보관된다.
    /// ------------------------------------------------------------------
    /// <Credentials>
    ///     <GROUP ID="글번호" NAME="이름" NOTE="로그인명" />
    /// </Credentials>
    /// ------------------------------------------------------------------
    /// 
    /// 위의 내용에서 알 수 있듯이 이 클래스는 CredentialsElementGroup 객체로부터 특정 데이터만을 뽑아
    /// 내기 위한 객체이다.
    /// 
    /// 주 : 몇가지 주석 표현 정보
    ///  1) gp -> Group을 가리킴.
    ///  2) usr -> User을 가리킴.
    /// </summary>
    public class GroupIdentifier
    {
        /// <summary>
        /// 그룹 Name
        /// </summary>
        private string _strName;
        public string strName {
                get { return _strName; }
                set { _strName = value; }
        }

        /// <summary>
        /// notes 정보
        /// </summary>
        private string _strNotes;
        public string strNotes {
                get { return _strNotes; }
                set { _strNotes = value; }
        }
    }   // end of GroupIdentifier Class
}
