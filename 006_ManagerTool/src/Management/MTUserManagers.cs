/*
 * Holds one MTUserManager per region, keyed "Authors" and "Transcriptionists", and answers
 * questions that span both regions. The constructor builds both managers over the same repository.
 * Every later query reads their user and group profile pools through the shared dictionary.
 * CheckUserExist and CheckGroupExist look a name up in the requested region and in the other
 * region, then fold the two answers into a StateSameUser value. GetTotalCountOfProfiles sums pool
 * sizes for one region or for both.
 */
using System;
using System.Collections.Generic;

namespace ManagerTool.Management {
    /// <summary>
    /// ManagerTool의 운영을 위한 MTUserManager class를 Management하는 Management class 입니다.
    /// 
    /// 이 클래스의 역할은 MTUserManager를 Manage하는 것이며 가능한 한 
    /// MTUserManagers가 MTUserManager를 컨트롤하는게 아닌 MTUserManager가 MTUserManagers를 
    /// 통제하는 Class 구조를 지향해야한다.
    /// </summary>
    public class MTUserManagers {
        /// <summary>
        /// These region names serve both as dictionary keys and as the values compared against
        /// strUserType to pick the opposite region, so changing either string changes the key
        /// callers must pass.
        /// </summary>
        public static String cAUTHORS_STR = "Authors";
        public static String cTRANSRS_STR = "Transcriptionists";

        /// <summary>
        /// 특정한 유저네임에 대해서 Cross-region check 결과(Authors Region, Transcriptionists Region) 가질 수 있는 
        /// 상태를 정의함.
        /// </summary>
        public enum StateSameUser {
            // 양 리전 모두 존재하지 않음
            NoExist = 1, 
            // 같은 리전에만 존재함.
            OnlySameType,
            // 다른 리전에만 존재함.
            OnlyAnotherType,
            // 양 리전 모두 존재함.
            BothType
        };
        /// <summary>
        /// The constructor adds exactly two entries, and the lookups below assume both keys are
        /// present.
        /// </summary>
        private Dictionary<String, MTUserManager> _hstManagerCls = new Dictionary<string, MTUserManager>();       
        /// <summary>
        /// Returns the live dictionary, not a copy, so entries a caller adds or removes affect
        /// every lookup in this class.
        /// </summary>
        public Dictionary<String, MTUserManager> hstManagerCls {
            get { return this._hstManagerCls; }
        }
        /// <summary>
        /// A missing key throws KeyNotFoundException, as the Dictionary indexer does.
        /// </summary>
        public MTUserManager this[String strKey] {
            get { return _hstManagerCls[strKey]; }
        }
        
        /// <summary>
        /// Touches the ManagerToolXML singleton before either manager exists, then registers the
        /// Authors manager before the Transcriptionists one; both receive the same clsRepository.
        /// </summary>
        public MTUserManagers(Repository.MTRepositoryManager clsRepository) {
            // XML File에 대한 MTUserManager Object 초기화
            ManagerTool.ManagerToolXML.MTManagerToolXML.getInstance();

            // The same list object goes to both managers; nothing fills it here, so each
            // constructor receives it empty.
            List<ManagerTool.User.MTProfileClass> lstProfiles = new List<ManagerTool.User.MTProfileClass>();

            MTUserManager clsUserManager = new MTUserManager(cAUTHORS_STR, lstProfiles, clsRepository);
            _hstManagerCls.Add(cAUTHORS_STR, clsUserManager);
            
            lstProfiles.Clear();

            clsUserManager = new MTUserManager(cTRANSRS_STR, lstProfiles, clsRepository);
            _hstManagerCls.Add(cTRANSRS_STR, clsUserManager);

        }

        /// <summary>
        /// An unknown strUserType throws KeyNotFoundException at the first lookup, so only the two
        /// region names reach the choice of the opposite manager. Example: "kim" is only in the
        /// Transcriptionists user pool. Asked with "Authors", the result is OnlyAnotherType; asked
        /// with "Transcriptionists", it is OnlySameType.
        /// </summary>
        public StateSameUser CheckUserExist(String strUserType, String strUserName)
        {
            MTUserManager oManagerCls = _hstManagerCls[strUserType];

            MTUserManager oAntipodeManagerCls = null;
            if (strUserType.CompareTo(cAUTHORS_STR) == 0)
            {
                oAntipodeManagerCls = _hstManagerCls[cTRANSRS_STR];
            }
            else
            {
                oAntipodeManagerCls = _hstManagerCls[cAUTHORS_STR];
            }

            // Every branch below overwrites this, so the initial value only satisfies definite
            // assignment.
            StateSameUser stateResult = StateSameUser.NoExist;

            if (oManagerCls.hstUserProfilePool.ContainsKey(strUserName))
            {
                if (oAntipodeManagerCls.hstUserProfilePool.ContainsKey(strUserName))
                {
                    stateResult = StateSameUser.BothType;
                }
                else
                {
                    stateResult = StateSameUser.OnlySameType;
                }
            }
            else
            {
                if (oAntipodeManagerCls.hstUserProfilePool.ContainsKey(strUserName))
                {
                    stateResult = StateSameUser.OnlyAnotherType;
                }
                else
                {
                    stateResult = StateSameUser.NoExist;
                }
            }

            return stateResult;
        }   // end of CheckUserExist()

        /// <summary>
        /// Uses the same decision table as CheckUserExist, but over hstGroupProfilePool. A name
        /// that exists only as a user, with no group of that name, yields NoExist.
        /// </summary>
        public StateSameUser CheckGroupExist(String strUserType, String strGroupName)
        {
            MTUserManager oManagerCls = _hstManagerCls[strUserType];

            MTUserManager oAntipodeManagerCls = null;
            if (strUserType.CompareTo(cAUTHORS_STR) == 0)
            {
                oAntipodeManagerCls = _hstManagerCls[cTRANSRS_STR];
            }
            else
            {
                oAntipodeManagerCls = _hstManagerCls[cAUTHORS_STR];
            }

            StateSameUser stateResult = StateSameUser.NoExist;

            if (oManagerCls.hstGroupProfilePool.ContainsKey(strGroupName))
            {
                if (oAntipodeManagerCls.hstGroupProfilePool.ContainsKey(strGroupName))
                {
                    stateResult = StateSameUser.BothType;
                }
                else
                {
                    stateResult = StateSameUser.OnlySameType;
                }
            }
            else
            {
                if (oAntipodeManagerCls.hstGroupProfilePool.ContainsKey(strGroupName))
                {
                    stateResult = StateSameUser.OnlyAnotherType;
                }
                else
                {
                    stateResult = StateSameUser.NoExist;
                }
            }

            return stateResult;            
        }   // end of CheckGroupExist()

        /// <summary>
        /// 주 : strUserType은 User Type와 Group Type 둘다를 포괄하는 개념임.
        /// </summary>
        public int GetTotalCountOfProfiles(String strUserType, bool bIncludeGroup)
        {
            // All four counts are read first. A null strUserType returns their sum and ignores
            // bIncludeGroup. Example: Authors has 3 users and 2 groups, Transcriptionists has 4
            // users and 1 group. Null gives 10, "Authors" with groups gives 5, and "Authors"
            // without groups gives 3.
            int nAuthorsUserCount = _hstManagerCls[cAUTHORS_STR].hstUserProfilePool.Count;
            int nAuthorsGroupCount = _hstManagerCls[cAUTHORS_STR].hstGroupProfilePool.Count;
            int nTranscrUserCount = _hstManagerCls[cTRANSRS_STR].hstUserProfilePool.Count;
            int nTranscrGroupCount = _hstManagerCls[cTRANSRS_STR].hstGroupProfilePool.Count;

            int nTotal = nAuthorsUserCount + nAuthorsGroupCount + nTranscrUserCount + nTranscrGroupCount;

            if (strUserType == null)
            {
                return nTotal;
            }

            if (strUserType.CompareTo(cAUTHORS_STR) == 0)
            {
                nTotal = nAuthorsUserCount;
                if (bIncludeGroup)
                {
                    nTotal += nAuthorsGroupCount;
                }
                return nTotal;
            }
            else if (strUserType.CompareTo(cTRANSRS_STR) == 0)
            {
                nTotal = nTranscrUserCount;
                if (bIncludeGroup)
                {
                    nTotal += nTranscrGroupCount;
                }
                return nTotal;
            }

            // Any other non-null name ends here with an ArgumentException. No KeyNotFoundException
            // can occur first, because the counts above never index by strUserType.
            String strMsg = String.Format("Unexpected strUserType is [{0}].", strUserType);
            throw new ArgumentException("MTUserManagers.GetTotalCountOfProfiles", strMsg);
        }
    }
}
