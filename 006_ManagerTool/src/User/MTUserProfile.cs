/*
 * Represents a single user rather than a group. The profile marks its type as User, uses the login
 * ID as its key, and treats two user profiles as equal when all ten identifier text fields match.
 */
namespace ManagerTool.User
{
	using ManagerTool.Management;

	/// <summary>
	/// ÞûÉgWêþëGlX
	/// </summary>
	public class MTUserProfile : MTProfileClass
	{
		/// <summary>
		/// ÇXgN^
		/// </summary>
		public MTUserProfile()
		{
			_intType = (int)MTProfileClass.Type.User;
		}

		/// <summary>
		/// Þûé¼ÉæùIµ½ßÉgpµL[ÌlðÔ·
		/// </summary>
		/// <returns>L[ÌlÃüÚÉãé¶ñ</returns>
		public override string getKeyStr()
		{
			// The login ID serves as the key string, so two profiles with the same login ID share
			// a key even when their other fields differ.
			return clsUserIdentifier.strLoginID;
		}

		/// <summary>
		/// Grbvkr[ðÔ·
		/// </summary>
		/// <returns>truepÈçtrueAæüÈçfalse</returns>
		public override bool isGroup()
		{
			return false;
		}

		/// <summary>
		/// wèOWF»è
		/// </summary>
		/// <param name="n">r</param>
		/// <returns>£ÈçtruepÈçfalse</returns>
		public override bool Equals(object n) 
		{
			// Anything that is not an MTUserProfile, including null, is treated as unequal.
			MTUserProfile clsUPA = n as MTUserProfile;

			if (clsUPA == null)
			{
				return false;
			}

			// Each string comparison is by value and case-sensitive, and two null fields count as
			// equal.
			if (clsUserIdentifier.strDepartment != clsUPA.clsUserIdentifier.strDepartment){ return false; }
			if (clsUserIdentifier.strEmailAddress != clsUPA.clsUserIdentifier.strEmailAddress){ return false; }
			if (clsUserIdentifier.strFirstName != clsUPA.clsUserIdentifier.strFirstName){ return false; }
			if (clsUserIdentifier.strFullName != clsUPA.clsUserIdentifier.strFullName){ return false; }
			if (clsUserIdentifier.strGroup != clsUPA.clsUserIdentifier.strGroup){ return false; }
			if (clsUserIdentifier.strLastName != clsUPA.clsUserIdentifier.strLastName){ return false; }
			if (clsUserIdentifier.strLoginID != clsUPA.clsUserIdentifier.strLoginID){ return false; }
			if (clsUserIdentifier.strNetworkEnv != clsUPA.clsUserIdentifier.strNetworkEnv){ return false; }
			if (clsUserIdentifier.strNotes != clsUPA.clsUserIdentifier.strNotes){ return false; }
			if (clsUserIdentifier.strPhoneNumber != clsUPA.clsUserIdentifier.strPhoneNumber){ return false; }

			return true;
		}

		/// <summary>
		/// nbVR[ÔµÜ·
		/// </summary>
		/// <returns>nbVR[ÔµÜ·</returns>
		public override int GetHashCode()
		{
			// Hashing is left to the base class.
			return base.GetHashCode();
		}
	}
}
