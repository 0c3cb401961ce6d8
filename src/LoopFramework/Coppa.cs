/*
 * Classifies the player for age gating from the age and country code reported by LoopWrapper.
 * GetCoppaFlow recomputes the flow on every call and stores it in coppaStatus. ShouldDisplayCoppa
 * builds on it to decide whether a player in the COPPA flow has since reached the minimum age.
 */
using System.Linq;
using UnityEngine;

namespace LoopFramework
{
    class Coppa

    {
        public enum COPPA_FLOW
        {
            NOT_CHECKED,
            NORMAL,
            COPPA,
            SHOW_AGEGATE,
            BLOCKED
        }
        protected static int minAge = 13;
        protected static string[] blockedCountry = { "GB", "IT", "DE" };
        protected static string[] coppaCountry = { "US", "AS", "UM", "VI", "GU", "MP", "PR" };
		static COPPA_FLOW coppaStatus = COPPA_FLOW.NOT_CHECKED;

        public static int GetMinAge()
		{
			return minAge;
		}
        
        public static COPPA_FLOW GetCoppaFlow()
        {
			uint age = Singleton<LoopWrapper>.Instance.GetAge();
			string countryCode = Singleton<LoopWrapper>.Instance.GetCountryCode();

			// An age of 0 leads to the age gate, and ages 1 to 12 depend on the country. For
			// example, age 10 with US gives COPPA, with DE gives BLOCKED, and with any other code
			// gives NORMAL; 13 or more is always NORMAL.
			if (age > 0 && age < GetMinAge ())
			{
				if (blockedCountry.Contains(countryCode))
					coppaStatus = COPPA_FLOW.BLOCKED;
				else if(coppaCountry.Contains(countryCode))
					coppaStatus = COPPA_FLOW.COPPA;
				else
					coppaStatus = COPPA_FLOW.NORMAL;
			}
			else if (age == 0)
			{
				coppaStatus = COPPA_FLOW.SHOW_AGEGATE;

			}
			else
				coppaStatus = COPPA_FLOW.NORMAL;

			return coppaStatus;
        }

        public static bool ShouldDisplayCoppa()
        {
            bool result = false;

            if (GetCoppaFlow() == COPPA_FLOW.COPPA)
            {
                uint currentAge = Singleton<LoopWrapper>.Instance.GetAge();
                uint ageFromBirthday = Singleton<LoopWrapper>.Instance.GetAgeFromBirthday();

                // A stored age of 12 with a birthday age of 13 returns true, while 11 with 12
                // returns false. In both cases UpdateAgeFromBirthday is still called.
                if (currentAge != ageFromBirthday)
                {
                    if (ageFromBirthday >= GetMinAge())
                    {
                        //Display coppa popup!
                        result = true;
                    }

                    Singleton<LoopWrapper>.Instance.UpdateAgeFromBirthday();
                }
            }

            return result;
        }

    }
}
