/*
 * Declares the nested types the wrapper passes around (enums for gender, social requests, results,
 * ad events and bridge status, plus JSON models for leaderboards, offline items and pointcuts) and
 * implements the player profile. The profile lives in one Profile struct that WriteFile saves
 * whole as JSON and ReadFile reloads whole, so any reload replaces unsaved in-memory values. Most
 * setters save the file as they change it, and age and gender are also forwarded to Gaia with a
 * static callback. SetAgeCallback marks the age as delivered on code 0, which makes
 * SendUserProfileToGaia skip later sends until SetAge clears the flag. SocialHelperUpdate handles
 * one queued social event per call and starts a Facebook friend import once its flag, a facebook:
 * credential and a token are all present, while ProcessPendingRequest turns a request into a
 * GLSocialManager call using keys from the event's string bag.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using AOT;
using OnlineLibs.SocialLib;
using UnityEngine;

namespace LoopFramework
{
    public partial class LoopWrapper : Singleton<LoopWrapper>, OnlineLibs.AdsManager.IAdsListener
    {
        /// <summary>
        /// Values are sent to Gaia as their uint position (UNSPECIFIED 0, DECLINED 1, MALE 2,
        /// FEMALE 3) and JsonUtility stores the enum in the profile by number, so reordering
        /// members changes both what is transmitted and how saved profiles load.
        /// </summary>
        public enum Gender
        {
            UNSPECIFIED,
            DECLINED,
            MALE,
            FEMALE
        }

        public static string LeaderboardID = "YOUR_LEADERBOARD_ID";

        /// <summary>
        /// Converts between LanguageCode and short lowercase codes in both directions; both
        /// conversions fall back to English instead of failing.
        /// </summary>
        public class Language
        {
            public enum LanguageCode
            {
                English,
                French,
                German,
                Spanish,
                Russian,
                Indonesian,
                Vietnamese,
                Thai,
                Korean,
                Chinese,
                Malaysia
            }

            /// <summary>
            /// Codes are matched as exact, case-sensitive strings, so "EN" or "en-US" do not match
            /// "en".
            /// </summary>
            private const string EN = "en";
            private const string FR = "fr";
            private const string DE = "de";
            private const string ES = "es";
            private const string SP = "sp";
            private const string BR = "br";
            private const string BZ = "bz";
            private const string RU = "ru";
            private const string IN = "in";
            private const string ID = "id";
            private const string VI = "vi";
            private const string VN = "vn";
            private const string JA = "ja";
            private const string JP = "jp";
            private const string TH = "th";
            private const string KO = "ko";
            private const string KR = "kr";
            private const string CN = "cn";
            private const string CS = "cs";
            private const string ZH = "zh";
            private const string ZT = "zt";
            private const string MS = "ms";

            /// <summary>
            /// Each member maps to one primary code, and passing that code to GetLanguageCode gives
            /// the same member back, e.g. Vietnamese gives "vi", which gives Vietnamese.
            /// </summary>
            public static string GetLanguageString(LanguageCode lang)
            {
                switch (lang)
                {
                    case LanguageCode.English:
                        return EN;
                    case LanguageCode.French:
                        return FR;
                    case LanguageCode.German:
                        return DE;
                    case LanguageCode.Spanish:
                        return ES;
                    case LanguageCode.Russian:
                        return RU;
                    case LanguageCode.Indonesian:
                        return ID;
                    case LanguageCode.Vietnamese:
                        return VI;
                    case LanguageCode.Thai:
                        return TH;
                    case LanguageCode.Korean:
                        return KO;
                    case LanguageCode.Chinese:
                        return ZH;
                    case LanguageCode.Malaysia:
                        return MS;
                    // Reached only by an integer cast outside the declared members, e.g.
                    // (LanguageCode)99 gives "en".
                    default:
                        return EN;
                }
            }

            /// <summary>
            /// Accepts more spellings than GetLanguageString produces: "in" and "id" both give
            /// Indonesian, and "vi" and "vn" both give Vietnamese, so "in" comes back as "id" on
            /// the reverse trip.
            /// </summary>
            public static LanguageCode GetLanguageCode(string lang)
            {
                switch (lang)
                {
                    case EN:
                        return LanguageCode.English;
                    case FR:
                        return LanguageCode.French;
                    case DE:
                        return LanguageCode.German;
                    case ES:
                        return LanguageCode.Spanish;
                    case RU:
                        return LanguageCode.Russian;
                    case IN:
                    case ID:
                        return LanguageCode.Indonesian;
                    case VI:
                    case VN:
                        return LanguageCode.Vietnamese;
                    case TH:
                        return LanguageCode.Thai;
                    case KO:
                        return LanguageCode.Korean;
                    case ZH:
                        return LanguageCode.Chinese;
                    case MS:
                        return LanguageCode.Malaysia;
                    // Unknown codes, an empty string and null all land here, because a null switch
                    // value matches no case label.
                    default:
                        return LanguageCode.English;           
                }
            }
        }

        /// <summary>
        /// Names a pending social action; ProcessPendingRequest has a case for nine of the twelve
        /// members and lets NONE, GET_USERNAME and GET_AVATAR pass without any call.
        /// </summary>
        protected enum SocialRequestType
        {
            NONE,
            GET_USER_ID,
            GET_ACCESS_TOKEN,
            GET_USERNAME,
            GET_AVATAR,
            POST_ACHIEVEMENT,
            CHANGE_ACHIEVEMENT,
            RESET_ACHIEVEMENT,
            GET_ALL_ACHIEVEMENTS,
            POST_LEADERBOARD,
            SHOW_LEADERBOARD_BY_ID,
            SHOW_ALL_LEADERBOARDS
        }

        public enum SocialResultCode
        {
            SUCCESSFUL,
            FAILED,
            NOT_LOGGED_IN
        }

        /// <summary>
        /// Shared result of the profile setters and sends; the code in this file returns
        /// SUCCESSFUL, GAIA_NOT_INIT_ERROR, CACHE_FILE_NOT_EXIST and UNKNOWN_ERROR.
        /// </summary>
        public enum ACTION_RESULT
        {
            SUCCESSFUL,
            GAIA_NOT_INIT_ERROR,
            NOT_STARTED,
            IS_RUNNING,
            CACHE_FILE_NOT_EXIST,
            SAVE_TO_CACHE_FILE,
            CALLBACK,
            UNKNOWN_ERROR
        }

        /// <summary>
        /// Holds the signed-in account's data as strings; SocialHelperUpdate treats an empty
        /// AccessToken as not yet known and waits before importing friends.
        /// </summary>
        protected class FacebookUserInfo
        {
            public string UID;
            public string Avatar;
            public string UserName;
            public string AccessToken;

            public FacebookUserInfo()
            {
                Clear();
            }

            /// <summary>
            /// Resets to empty strings, not null, so callers can test the fields with IsNullOrEmpty
            /// or StartsWith right after a reset.
            /// </summary>
            public void Clear()
            {
                UID = string.Empty;
                Avatar = string.Empty;
                UserName = string.Empty;
                AccessToken = string.Empty;
            }
        }


        /// <summary>
        /// Static, non-readonly strings, so their values can be replaced at run time before they
        /// are posted.
        /// </summary>
        public class AchievementID
        {
            public static string GROWTHEPLANT_DUMMY_DEV_TEST_1 = "YOUR_ACHIEVEMENT_ID_1";
            public static string GROWTHEPLANT_DUMMY_DEV_TEST_2 = "YOUR_ACHIEVEMENT_ID_2";
            public static string GROWTHEPLANT_DUMMY_DEV_TEST_3 = "YOUR_ACHIEVEMENT_ID_3";
        }

        /// <summary>
        /// Carries one queued social request: the request and result kinds plus a key/value bag in
        /// which every value is stored as text and parsed back by the typed getters.
        /// </summary>
        protected class SocialEvent
        {
            public telteno.SNS SNSType;
            public SocialRequestType RequestType;
            public SocialResultType ResultType;

            /// <summary>
            /// Keys read by ProcessPendingRequest are "leaderboardId", "score" and "achievementId";
            /// each key may be added only once per event.
            /// </summary>
            Dictionary<string, string> data;

            public SocialEvent()
            {
                data = new Dictionary<string, string>();
                RequestType = SocialRequestType.NONE;
                ResultType = SocialResultType.NONE;
            }

            /// <summary>
            /// Returns false both when the key is absent and when the text does not parse;
            /// bool.ToString writes "True" or "False", which bool.TryParse reads back
            /// case-insensitively.
            /// </summary>
            public bool GetBoolData(string key)
            {
                string data_str = string.Empty;
                if(data.TryGetValue(key, out data_str)) 
                {
                    bool bOutput = false;
                    bool.TryParse(data_str, out bOutput);
                    return bOutput;
                }
                return false;
            }

            /// <summary>
            /// Dictionary.Add throws ArgumentException if the key already exists, so each key can
            /// be set once per event; the int and string adders follow the same rule.
            /// </summary>
            public void AddBoolData(string key, bool bValue)
            {
                data.Add(key, bValue.ToString());
            }

            /// <summary>
            /// A missing key and a non-numeric value both give 0, so a stored 0 cannot be told
            /// apart from a missing one. Example: AddIntData("score", 250) stores "250" and this
            /// returns 250.
            /// </summary>
            public int GetIntData(string key)
            {
                string data_str = string.Empty;
                if(data.TryGetValue(key, out data_str)) 
                {
                    int nOutput = 0;
                    int.TryParse(data_str, out nOutput);
                    return nOutput;
                }
                return 0;
            }

            public void AddIntData(string key, int iValue)
            {
                data.Add(key, iValue.ToString());
            }

            /// <summary>
            /// Returns null, not an empty string, for a missing key, because TryGetValue overwrites
            /// the initial value with the default on a miss.
            /// </summary>
            public string GetStringData(string key)
            {
                string strOutput = string.Empty;
                data.TryGetValue(key, out strOutput);
                return strOutput;
            }

            public void AddStringData(string key, string strValue)
            {
                data.Add(key, strValue);
            }
        }

        /// <summary>
        /// Plain name and amount pair; [Serializable] with public fields lets JsonUtility and the
        /// Unity inspector handle it.
        /// </summary>
        [System.Serializable]
        public class RewardInfo
        {
            public string name;
            public int amount;

            public RewardInfo(string rewardName, int rewardAmount)
            {
                name = rewardName;
                amount = rewardAmount;
            }
        }
        
        /// <summary>
        /// Turns a queued request into one GLSocialManager call. The network passed is always
        /// _supportedSNS, not socialEvent.SNSType, and ids and scores come from the event's data
        /// bag under fixed keys.
        /// </summary>
        private void ProcessPendingRequest(SocialEvent socialEvent)
        {
            Utility.Log("[LoopFramework.SocialHelper] ProcessPendingRequest() socialEvent.RequestType:" + socialEvent.RequestType.ToString());
            switch (socialEvent.RequestType)
            {
                case SocialRequestType.GET_USER_ID:
                    GLSocialManager.TELTENO_GLSocialUserId(_supportedSNS);
                    break;

                case SocialRequestType.GET_ACCESS_TOKEN:
                    GLSocialManager.TELTENO_GLSocialAccessToken(_supportedSNS);
                    break;

                case SocialRequestType.POST_LEADERBOARD:
                    // A missing "leaderboardId" is passed on as null and a missing "score" as 0,
                    // as the getters define.
                    string strLeaderboardId = socialEvent.GetStringData("leaderboardId");
                    int nScore = socialEvent.GetIntData("score");
                    GLSocialManager.TELTENO_GLSocialPostLeaderboardScore(_supportedSNS, strLeaderboardId, nScore); 
                    break;

                case SocialRequestType.SHOW_ALL_LEADERBOARDS:
                    GLSocialManager.TELTENO_GLSocialGetLeaderboards(_supportedSNS);
                    break;

                case SocialRequestType.SHOW_LEADERBOARD_BY_ID:
                    string strTargetLeaderboardId = socialEvent.GetStringData("leaderboardId");
                    GLSocialManager.TELTENO_GLSocialShowLeaderboardById(_supportedSNS, strTargetLeaderboardId);
                    break;

                case SocialRequestType.POST_ACHIEVEMENT:
                    string strAchievementId = socialEvent.GetStringData("achievementId");
                    GLSocialManager.TELTENO_GLSocialPostAchievement(_supportedSNS, strAchievementId);
                    break;

                case SocialRequestType.CHANGE_ACHIEVEMENT:
                    string strChangedAchievementId = socialEvent.GetStringData("achievementId");
                    // For CHANGE_ACHIEVEMENT the "score" key carries the incremental percentage of
                    // points rather than a leaderboard score.
                    int nIncrementalPercentageOfPoints = socialEvent.GetIntData("score");
                    GLSocialManager.TELTENO_GLSocialChangeAchievement(_supportedSNS, strChangedAchievementId, nIncrementalPercentageOfPoints);
                    break;

                case SocialRequestType.RESET_ACHIEVEMENT:
                    GLSocialManager.TELTENO_GLSocialResetAchievements(_supportedSNS);
                    break;

                case SocialRequestType.GET_ALL_ACHIEVEMENTS:
                    GLSocialManager.TELTENO_GLSocialGetAllAchievements(_supportedSNS);
                    break;
            }
        }

        /// <summary>
        /// Meant to be called repeatedly: each call handles at most one queued social event, so N
        /// queued events take N calls. It then starts the friend import only when the flag is set,
        /// the credential begins with "facebook:" and an access token is known.
        /// </summary>
        private void SocialHelperUpdate()
        {
            if (_queuedSocialEvents.Count > 0)
            {
                SocialEvent socialEvent = _queuedSocialEvents.Dequeue();
                ProcessSocialEvent(socialEvent);
            }

            //process import friend
            if (_shouldImportFriend && m_credential.StartsWith("facebook:") && !string.IsNullOrEmpty(_facebookUserInfo.AccessToken))
            {
                Utility.Log("[LoopFramework.SocialHelper] SocialHelperUpdate() Import friends...");
                // The flag is cleared before the native call so the import is requested once, not
                // again on every later update while the token stays set.
                _shouldImportFriend = false;
                OnlineLibs.Gaia.TELTENO_OsirisImportFriends(_facebookUserInfo.AccessToken);
            }
        }

        /// <summary>
        /// Wraps a new native event whose type is the given id and returns it typed as the base
        /// TrackingEvent.
        /// </summary>
        [LoopDummyMethodInfo(DummyBody = "return new TrackingEvent();")]
        public TrackingEvent CreateTrackingEvent(int id)
        {
            GLTrackingEvent trackingEvent = new GLTrackingEvent();
            trackingEvent.trackingEvent = new OnlineLibs.Glot.Event();
            trackingEvent.trackingEvent.SetType(id);
            return trackingEvent;
        }

        /// <summary>
        /// Validates, stores and saves the age first, then reports it to Gaia if Gaia is up. A
        /// valid age is kept locally even when GAIA_NOT_INIT_ERROR is returned, so
        /// SendUserProfileToGaia can send it later; age 0 or 100 and above changes nothing.
        /// </summary>
        [LoopDummyMethodInfo(DummyBody = "return ACTION_RESULT.SUCCESSFUL;")]
        public ACTION_RESULT SetAge(uint age)
        {
            Utility.Log("[LoopFramework.UserProfile] Set age: " + age);
            // Only 1..99 is stored and sent. An age outside the range is rejected.
            if (age > 0 && age < 100)
            {
                profile.age = age;
                // A new age must be delivered again, so the sent flag is cleared; SetAgeCallback
                // sets it back once Gaia answers with code 0.
                profile.isAgeSentToSeshat = false;
                // The birthday is derived, not asked for: today minus the given number of years.
                // For age 30 it is this calendar day 30 years back, which GetAgeFromBirthday turns
                // back into 30, and into 31 once another year has passed.
                DateTime birthDate = DateTime.Now;
                birthDate = birthDate.AddYears(-(int)age);
                // Stored in the current culture's long date format and later read back by
                // DateTime.Parse under whatever culture is current then.
                profile.birthday = birthDate.ToLongDateString();

                // get user country
                if (string.IsNullOrEmpty(profile.country))
                {
                    // The device country is taken only if none is stored, so an earlier value is
                    // kept.
                    profile.country = OnlineLibs.OnlineLibsUtils.DeviceInfo.TELTENO_GetCountryCode();
                }

                WriteFile();
            }
            else
            {
                Utility.LogError("[LoopFramework.UserProfile] Invalid age number. It must be between 1-99.");
                return ACTION_RESULT.UNKNOWN_ERROR;
            }
            
            if (LoopWrapper.Instance.IsGaiaInit())
            {
                Utility.Log("[LoopFramework.UserProfile] TELTENO_SetUserAge " + age);
                // SUCCESSFUL below means only that the request was handed to Gaia; its outcome
                // arrives later through SetAgeCallback.
                IntPtr ptr = Marshal.GetFunctionPointerForDelegate(s_setAgeCallback);
                OnlineLibs.Gaia.TELTENO_SetUserAge(age, true, ptr);
                return ACTION_RESULT.SUCCESSFUL;
            }
            Utility.Log("[LoopFramework.UserProfile] SetAge ACTION_RESULT.GAIA_NOT_INIT_ERROR");
            return ACTION_RESULT.GAIA_NOT_INIT_ERROR;
        }

        /// <summary>
        /// DECLINED never overwrites a stored MALE or FEMALE: it reloads the file and sends the
        /// stored value instead, writing nothing. UNSPECIFIED is neither stored nor saved but is
        /// still sent as 0. MALE and FEMALE are stored, saved and sent.
        /// </summary>
        [LoopDummyMethodInfo(DummyBody = "return ACTION_RESULT.SUCCESSFUL;")]
        public ACTION_RESULT SetGender(Gender gender)
        {
            Utility.Log("[LoopFramework.UserProfile] SetGender: " + gender.ToString()  + ":" + (uint)gender);
            if (gender == Gender.DECLINED)
            {
                // Reloads so the check sees the saved gender; a non-empty file replaces the whole
                // in-memory profile.
                ReadFile();
                if (profile.gender == Gender.MALE || profile.gender == Gender.FEMALE)
                {
                    gender = profile.gender;
                }
            }
            else if (gender != Gender.UNSPECIFIED)
            {
                // Only MALE or FEMALE reach this branch.
                profile.gender = gender;
                WriteFile();
            }

            if (LoopWrapper.Instance.IsGaiaInit())
            {
                Utility.Log("[LoopFramework.UserProfile]TELTENO_SetUserAge " + gender);
                // As with the age, success here means only that the request was passed on;
                // SetGenderCallback just logs the returned code.
                IntPtr ptr = Marshal.GetFunctionPointerForDelegate(s_setGenderCallback);
                OnlineLibs.Gaia.TELTENO_SetUserGender((uint)gender, true, ptr);
                return ACTION_RESULT.SUCCESSFUL;
            }
            Utility.Log("[LoopFramework.UserProfile] SetGender ACTION_RESULT.GAIA_NOT_INIT_ERROR");
            return ACTION_RESULT.GAIA_NOT_INIT_ERROR;
        }

        /// <summary>
        /// Fills the name lazily: an empty name in memory triggers a reload, and if the file has
        /// none either a random guest name is made. That generated name stays only in memory until
        /// some later WriteFile saves the whole profile.
        /// </summary>
        public string Username
        {
            get
            {
                if (String.IsNullOrEmpty(profile.username))
                {
                    ReadFile();
                    if (string.IsNullOrEmpty(profile.username))
                    {
                        profile.username = GetRandomUsername();
                    }
                }
                Utility.Log("[LoopFramework.UserProfile] Get Username: " + profile.username);
                return profile.username;
            }
            set
            {
                // Null or empty input is replaced by a new random guest name instead of clearing
                // the name, so a set never leaves the name empty.
                if (string.IsNullOrEmpty(value))
                {
                    profile.username = GetRandomUsername();
                }
                else
                {
                    profile.username = value;
                }
                Utility.Log("[LoopFramework.UserProfile] Set Username: " + profile.username);
                WriteFile();
            }
        }

        private string GetRandomUsername()
        {
            // generate random guest username
            System.Random random = new System.Random(DateTime.Now.Millisecond);
            // Next(1, 99999) excludes its upper bound, giving 1 to 99998, padded to five digits,
            // so 42 gives "Player00042". The seed is the millisecond part of the clock, 0 to 999,
            // so calls made at the same millisecond value produce the same name.
            return "Player" + random.Next(1, 99999).ToString("00000");
        }

        /// <summary>
        /// Keeps only the highest score: a set writes the file only if the new value is strictly
        /// greater. For example, with a best of 120, setting 90 keeps 120, and setting 150 saves
        /// 150.
        /// </summary>
        public float BestScore
        {
            get
            {
                return profile.bestScore;
            }
            set
            {
                if (value > profile.bestScore)
                {
                    profile.bestScore = value;
                    WriteFile();
                }
            }
        }

        /// <summary>
        /// Changes memory only; the zero reaches the file on the next WriteFile, and a ReadFile
        /// before that restores the saved best.
        /// </summary>
        public void ResetBestScore()
        {
            profile.bestScore = 0;
        }

        /// <summary>
        /// Serializes the entire Profile struct, so every in-memory field, including ones the
        /// caller did not change, replaces what the file held.
        /// </summary>
        private void WriteFile()
        {
            Utility.Log("[LoopFramework.UserProfile] Write text to file " + profileFileName );
            String data = JsonUtility.ToJson(profile);
            Utility.Log("[LoopFramework.UserProfile] WriteFile data = " + data);
            LoopWrapper.Instance.SaveFileUnSafe(profileFileName, data);
        }

        /// <summary>
        /// Replaces the whole in-memory profile when the file has content, which discards unsaved
        /// in-memory changes; with empty content the current values stay. The return value only
        /// says whether an age above zero is now known, not whether a file was read.
        /// </summary>
        private bool ReadFile()
        {
            Utility.Log("[LoopFramework.UserProfile] Read file from " + profileFileName);
            string data = LoopWrapper.Instance.LoadFileUnSafe(profileFileName);
            if (data.Length > 0)
            {
                // FromJson builds a fresh Profile, so fields absent from the JSON get their
                // defaults instead of keeping the old in-memory values.
                profile = JsonUtility.FromJson<Profile>(data);
                Utility.Log("[LoopFramework.UserProfile] age = " + profile.age.ToString());
                Utility.Log("[LoopFramework.UserProfile] gender = " + profile.gender.ToString());
                Utility.Log("[LoopFramework.UserProfile] isAgeSentToSeshat = " + profile.isAgeSentToSeshat.ToString());
            }
            
            if (profile.age > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Always rereads the file before answering, so the result reflects the file, or memory
        /// when the file is empty.
        /// </summary>
        private uint GetAgeFromSaveFile()
        {
            ReadFile();
            return profile.age;
        }

        /// <summary>
        /// Fills the country from the device on first need; the value stays in memory and is saved
        /// only with the next WriteFile.
        /// </summary>
        public string GetCountryCode()
        {
            if (profile.country == null || profile.country.Length == 0)
            {
                profile.country = OnlineLibs.OnlineLibsUtils.DeviceInfo.TELTENO_GetCountryCode();
            }
            return profile.country;
        }

        /// <summary>
        /// Zero means unknown and triggers a reload; while the saved age is also 0, every call
        /// rereads the file and returns 0.
        /// </summary>
        [LoopDummyMethodInfo(DummyBody = "return 18;")]
        public uint GetAge()
        {
            if (profile.age == 0)
            {
                GetAgeFromSaveFile();
            }
            return profile.age;
        }

        /// <summary>
        /// Keeps the stored age in step with the stored birthday. It writes only for a result in
        /// 1..99 that differs from the current age, so an unreadable birthday (0) leaves the age
        /// unchanged; isAgeSentToSeshat is not touched here.
        /// </summary>
        public void UpdateAgeFromBirthday()
        {
            uint ageFromBirthday = GetAgeFromBirthday();
             if (ageFromBirthday > 0 && ageFromBirthday < 100 && ageFromBirthday != profile.age)
            {
                profile.age = ageFromBirthday;
                WriteFile();
            }
        }

        /// <summary>
        /// Age is whole elapsed days divided by 365, truncated: 3650 days gives 10, and 3649 gives
        /// 9.997, so 9. Over 30 years the leap days add only about 0.02, which truncation drops. A
        /// missing birthday or any parse failure yields 0.
        /// </summary>
        [LoopDummyMethodInfo(DummyBody = "return 18;")]
        public uint GetAgeFromBirthday()
        {
            if (profile.birthday != null && profile.birthday.Length > 0)
            {
                try
                {
                    DateTime birthdate = DateTime.Parse(profile.birthday);
                    TimeSpan span = DateTime.Now - birthdate;
                    double myAge = span.TotalDays / 365;
                    return (uint)myAge;  
                }
                catch
                {
                    return 0;
                }
            }
            return 0;
        }

        /// <summary>
        /// Public entry point; it ignores the outcome, which SendUserProfile handles.
        /// </summary>
        public void TrySendUserProfile()
        {
            SendUserProfile();
        }

        /// <summary>
        /// If Gaia is not initialized yet, one retry is scheduled after timeWaitSendAgeToGaia; the
        /// retry's own result is discarded, so no further retry follows. Other results, including
        /// CACHE_FILE_NOT_EXIST, are not retried.
        /// </summary>
        private void SendUserProfile()
        {
            ACTION_RESULT result = SendUserProfileToGaia();
            if (result == ACTION_RESULT.GAIA_NOT_INIT_ERROR)
            {
                JobScheduler.AddJobs(() => { SendUserProfileToGaia(); }, timeWaitSendAgeToGaia);
            }
        }

        /// <summary>
        /// Sends saved age and gender at most until the age is confirmed. The file is reread first,
        /// and an already-confirmed age stops the whole send, gender included. With no saved age
        /// nothing is sent and CACHE_FILE_NOT_EXIST is returned.
        /// </summary>
        private ACTION_RESULT SendUserProfileToGaia()
        {
            Utility.Log("[LoopFramework.UserProfile] SendUserProfileToGaia");
            if (LoopWrapper.Instance.IsGaiaInit())
            {   
                ReadFile();
                // Set by SetAgeCallback after Gaia returns 0 and cleared by SetAge, so a changed
                // age is sent again on the next attempt.
                if (profile.isAgeSentToSeshat)
                {
                    Utility.Log("[LoopFramework.UserProfile] Already sent age to Gaia");
                    return ACTION_RESULT.SUCCESSFUL;
                }
                if (GetAgeFromSaveFile() > 0)                
                {   
                    Utility.Log("[LoopFramework.UserProfile] TELTENO_SetUserAge: " + profile.age);
                    Utility.Log("[LoopFramework.UserProfile] TELTENO_SetUserGender: " + profile.gender);
                    if (profile.age > 0)
                    {
                        IntPtr ptr_setage = Marshal.GetFunctionPointerForDelegate(s_setAgeCallback);
                        OnlineLibs.Gaia.TELTENO_SetUserAge(profile.age, true, ptr_setage);
                    }
                    // UNSPECIFIED is not sent, while DECLINED is sent as 1.
                    if (profile.gender != Gender.UNSPECIFIED)
                    {
                        IntPtr ptr_setgender = Marshal.GetFunctionPointerForDelegate(s_setGenderCallback);
                        OnlineLibs.Gaia.TELTENO_SetUserGender((uint)profile.gender, true, ptr_setgender);
                    }
                }
                else
                {
                    Utility.Log("[LoopFramework.UserProfile] CACHE_FILE_NOT_EXIST");
                    return ACTION_RESULT.CACHE_FILE_NOT_EXIST;
                }
                return ACTION_RESULT.SUCCESSFUL;
            }
            Utility.Log("[LoopFramework.UserProfile] GAIA_NOT_INIT_ERROR");
            return ACTION_RESULT.GAIA_NOT_INIT_ERROR;
        }

        /// <summary>
        /// Persisted as JSON by WriteFile and ReadFile through its public fields. As a struct it is
        /// copied on assignment, so ReadFile swaps the whole value at once.
        /// </summary>
        public struct Profile
        {
            /// <summary>
            /// Zero means unknown; SetAge and UpdateAgeFromBirthday only ever store values in
            /// 1..99.
            /// </summary>
            public uint age;
            public Gender gender;
            public string username;
            /// <summary>
            /// True once Gaia has confirmed the current age; while it is set, SendUserProfileToGaia
            /// sends nothing.
            /// </summary>
            public bool isAgeSentToSeshat;
            public string country;
            public string birthday;
            public float bestScore;
        }

        private static readonly string PLAYER_PREF_KEYSPACE = "Loop.";

        // Kept for as long as Gaia may answer: a function pointer does not keep its delegate alive.
        private static readonly OnlineLibs.Gaia.CallbackDelegate_SetAge s_setAgeCallback = SetAgeCallback;
        private static readonly OnlineLibs.Gaia.CallbackDelegate_SetGender s_setGenderCallback = SetGenderCallback;

        /// <summary>
        /// Static because native code calls it through a function pointer, and the attribute lets
        /// ahead-of-time builds generate the entry for it. Being static, it reaches the profile
        /// through the singleton instance.
        /// </summary>
        [AOT.MonoPInvokeCallback(typeof(OnlineLibs.Gaia.CallbackDelegate_SetAge))]
        public static void SetAgeCallback(int errorCode)
        {
            Utility.Log("SetAgeCallback");
            Utility.Log(errorCode);
            // Only code 0 counts as delivered; any other code leaves the flag false, so a later
            // SendUserProfileToGaia tries again.
            if (errorCode == 0)
            {
                LoopWrapper.Instance.profile.isAgeSentToSeshat = true;
                LoopWrapper.Instance.WriteFile();
            }
        }

        /// <summary>
        /// Records nothing, so gender delivery is not tracked on its own; the gender is resent
        /// together with the age until the age is confirmed.
        /// </summary>
        [AOT.MonoPInvokeCallback(typeof(OnlineLibs.Gaia.CallbackDelegate_SetGender))]
        public static void SetGenderCallback(int errorCode)
        {
            Utility.Log("SetGenderCallback");
            Utility.Log(errorCode);
        }

        /// <summary>
        /// Bit flags: each *_INIT_FAILED takes one of bits 0 to 6, and they can be combined with |,
        /// so GAIA_INIT_FAILED | IAP_INIT_FAILED is 3. INITIALIZED is 0, with no failure bits;
        /// CREATED, 127, has all seven bits set; and INITIAL, 255, adds bit 7.
        /// </summary>
        public enum BRIDGE_STATUS
        {
            INITIAL                         = 1 << 7 | 1 << 6 | 1 << 5 | 1 << 4 | 1 << 3 | 1 << 2 | 1 << 1 | 1 << 0, // 255
            CREATED                         = 1 << 6 | 1 << 5 | 1 << 4 | 1 << 3 | 1 << 2 | 1 << 1 | 1 << 0,           // 127
            INITIALIZED                     = 0,
            GAIA_INIT_FAILED                = 1 << 0,
            IAP_INIT_FAILED                 = 1 << 1,
			FACEBOOK_INIT_FAILED            = 1 << 2,
			HESTIA_INIT_FAILED              = 1 << 3,
			ANUBIS_INIT_FAILED              = 1 << 4,
			SAVEGAME_INIT_FAILED            = 1 << 5,
			OF_INIT_FAILED                  = 1 << 6
        }

        //Loop DataModel define
        [System.Serializable]
        public class OfflineItem 
        {
            public string Name;
            /// <summary>
            /// Offline catalogue models filled by JsonUtility through their public fields: an item
            /// lists prices per currency and bundled items, and each count or price has a Replaced
            /// counterpart beside it.
            /// </summary>
            public OfflinePrice[] Prices;
            public string ID ;
            public int Amount ;
            public int ReplacedAmount ;
            public OfflineBundleItem[] Bundles ;                
        }
        [System.Serializable]
        public class OfflinePrice  
        {
            public string Currency ;
            public int Price ;
            public int ReplacedPrice ;
        }
        [System.Serializable]
        public class OfflineBundleItem       
        {
            public string Item ; 
            public int ReplacedQuantity ; 
            public int Quantity ; 
        }
        //end


        public enum LBResultCode
        {
            SUCCESS,
            FAIL_EMPTY_RESULT,
            FAIL_NO_LEADERBOARD,
            FAIL_PARSE_RESPONSE_ERROR,
            FAIL_INTERNAL_ERROR,
            FAIL_UNKNOWN_REASON
        }

        public enum INTERNET_STATUS
        {
            DISCONNECTED,
            CONNECTING,
            POOR_SIGNAL,
            CONNECTED
        }

        public struct FacebookPostContent
        {
            public string Message;
            public string Link;
            public string Title;
            public string Picture;
            public string Description;
            public string ActionLabel;
            public string GameName;
            public string assetURL;
        }

        /// <summary>
        /// Stored in Leaderboard.type and LeaderboardResonseItem; JsonUtility writes it as its
        /// number, from TOP 0 through LOCATION 3.
        /// </summary>
        public enum LBType
        {
            TOP = 0,
            AROUND_ME,
            FRIENDS,
            LOCATION,
        }

        public enum LBREPLACE_SCORE_IF
        {
            NONE = 0,
            LOWER,
            HIGHER
        }

        /// <summary>
        /// Leaderboard JSON model for JsonUtility; field names must match the JSON keys, so
        /// renaming a field stops it from being filled.
        /// </summary>
        [System.Serializable]
        public class LeaderboardEntry
        {
            public int index;
            public int rank;
            public string display_name;
            public double score;
            public string credential;
        }

        [System.Serializable]
        public class Leaderboard
        {
            public string id;
            public string created;
            public int total_entries;
            public LBType type;
            public LeaderboardEntry my_entry;
            public LeaderboardEntry[] data;
        }

        [System.Serializable]
        public class LeaderboardList
        {
            public Leaderboard[] Data = null;
        }

        /// <summary>
        /// Receives an LBResultCode together with the Leaderboard it concerns.
        /// </summary>
        public delegate void GetLeaderboardCallback(LBResultCode resultCode, Leaderboard leaderboard);

        /// <summary>
        /// Maps E_Type to notification type strings through a fixed dictionary; a value outside the
        /// four entries, reachable only by a cast, falls back to "launch".
        /// </summary>
        public static class PushNotificationType
        {
            public enum E_Type
            {
                LAUNCH,
                INFO,
                IGP,
                URL,
            }

            public const string S_LAUNCH = "launch";
            public const string S_INFO = "info";
            public const string S_IGP = "igpcode";
            public const string S_URL = "url";

            /// <summary>
            /// Filled once at type initialization; nothing in this class adds to it or removes from
            /// it afterwards.
            /// </summary>
            private static Dictionary<E_Type, string> D_Type =new Dictionary<E_Type, string>()
            {
                { E_Type.LAUNCH, S_LAUNCH },
                { E_Type.INFO, S_INFO },
                { E_Type.IGP, S_IGP },
                { E_Type.URL, S_URL },
            };

            public static string GetString(E_Type type)
            {
                string typeString = string.Empty;
                if (D_Type.TryGetValue(type, out typeString))
                {
                    return typeString;
                }
                return S_LAUNCH;
            }
        }

        /// <summary>
        /// Every member of this base type is empty, so an instance accepts parameters and Send
        /// calls and does nothing; any recording or sending has to come from a derived type. The
        /// internal members are reachable only within the same assembly.
        /// </summary>
        public class TrackingEvent
        {
            internal virtual void AddParameter(string parameterName, int value)
            {
            }

            internal virtual void AddParameter(string parameterName, uint value)
            {
            }

            internal virtual void AddParameter(string parameterName, string value)
            {
            }

            internal virtual void AddParameter(string parameterName, long value)
            {
            }

            internal virtual void AddParameter(string parameterName, ulong value)
            {
            }

            internal virtual void AddParameter(string parameterName, float value)
            {
            }

            internal virtual void AddParameter(string parameterName, double value)
            {
            }

            internal virtual void AddParameter(string parameterName, bool value)
            {
            }
            
            internal virtual void Send()
            {
            }
        }


        /// <summary>
        /// is3rdPartyAd defaults to false when the callback is invoked without an argument.
        /// </summary>
        public delegate void FullscreenAdFinishCallback(bool is3rdPartyAd = false);
        public delegate void FullscreenAdOnScreenCallback();
        public delegate void InitLibsStatusCallback(int status);
        public delegate void InternetStatusCallback(INTERNET_STATUS status);
        public delegate void IVAdsAvailableCallback(string location, bool isAvailable);
        public delegate void AdsIvReward(bool res, string rewardName, int amount, string location);
        public delegate void PauseUserMusicCallback();
        public delegate void ResumeUserMusicCallback();

        /// <summary>
        /// pointcutName and waitingForDelivery are fixed at construction; the callbacks are public
        /// fields assigned afterwards, and any left unset stays null.
        /// </summary>
        public class AdsIvPointcutRequest
        {
            public readonly string pointcutName;
            public readonly bool waitingForDelivery;

            public System.Action onAdRequest;
            public System.Action onAdLoaded;
            public System.Action onAdView;
            public System.Action<bool> onAdFinished;
            public AdsIvReward onIncentivizedAdReward;
            public System.Action onAdError;

            public AdsIvPointcutRequest(string pointcutName, bool waitingForDelivery = false)
            {
                this.pointcutName = pointcutName;
                this.waitingForDelivery = waitingForDelivery;
            }
        }

        /// <summary>
        /// Pairs a pointcut name with the reward callback to use once the delivery check begins.
        /// </summary>
        public class AdsIvWaitingDeliveryCheck
        {
            public readonly string pointcutName;
            public AdsIvReward onIncentivizedAdReward;

            public float timeOutSec = 3f;   // Note: Time in seconds to wait before start checking delivery.

            public AdsIvWaitingDeliveryCheck(string pointcutName)
            {
                this.pointcutName = pointcutName;
            }
        }

        /// <summary>
        /// JSON models for pointcuts read with JsonUtility: a list of pointcuts, each with a name,
        /// a location and name/value parameter pairs kept as strings.
        /// </summary>
        [System.Serializable] public class PointcutParams
        {
            public string ParamName;
            public string ParamValue;
        }

        [System.Serializable] public class PointcutData
        {
            public string Name;
            public string Location;
            public PointcutParams[] Params;
        }

        [System.Serializable] public class PointcutsList
        {
            public PointcutData[] Pointcuts = null;
        }

        /// <summary>
        /// CRM ad data read from JSON; field names must match the JSON keys for JsonUtility, and
        /// missing integer fields come back as 0.
        /// </summary>
        [System.Serializable]
        public class CrmJsonAdsData
        {
            public string ads_location;
            public string campaign_id;
            public string fatigue_group;
            public string pointcut_arguments;
            public string pointcut_id;
            public string tags;

            public int cooldown;
            public int crm_action_type;
            public int display_time;
            public int priority;
        }

        /// <summary>
        /// Kinds of ad event; most AdsEvent subclasses fix their kind in the constructor, so
        /// AdsIvAvailableEvent is always IvAvailable and AdsOrientationEvent is always
        /// OrientationLock.
        /// </summary>
        protected enum EAdsEventType
        {
            PauseMusic,
            ResumeMusic,
            AdsLoaded,
            AdsFullScreenShow,
            AdsFullScreenHide,
            AdsClick,
            AdsRequest,
            AdsChangeProvider,
            AdsRedirect,
            AdsMRAIDShow,
            AdsMRAIDHide,
            AdsSendTracking,
            IvAvailable,
            IvRequest,
            IvLoaded,
            IvView,
            IvFinish,
            IvRewardDeliveryCheck,
            IvReward,
            IvError,
            OrientationLock
        }

        protected enum LOCATION_TYPE
        {
            ADS_AVAILABLE,
            ADS_REWARDABLE
        }

        private enum IV_AD_LOCATION_STATUS
        {
            NOT_AVAILABLE,
            CAPPING_READ,
            AVAILABLE,
            IS_CHECKING
        }

        /// <summary>
        /// Empty common base so the ad event types below share one type.
        /// </summary>
        private class BaseCallback
        {
        }

        /// <summary>
        /// Both fields are readonly and set once in the constructor; is3rdPartyAds defaults to
        /// false.
        /// </summary>
        private class AdsEvent : BaseCallback
        {
            public readonly EAdsEventType eventName;
            public readonly bool is3rdPartyAds;

            public AdsEvent(EAdsEventType evType, bool is3rdPartyAds = false) : base()
            {
                eventName = evType;
                this.is3rdPartyAds = is3rdPartyAds;
            }
        }
        private class AdsIvAvailableEvent : AdsEvent
        {
            public readonly string Location;
            public readonly OnlineLibs.AdsManager.AvailabilityStatus Status;

            public AdsIvAvailableEvent(OnlineLibs.AdsManager.AvailabilityStatus status, string location)
                : base(EAdsEventType.IvAvailable)
            {
                Status = status;
                Location = location;
            }
        }

        /// <summary>
        /// Unlike the other subclasses, the event kind is a parameter, and the name and amount
        /// default to "" and 0, so a failed reward event needs only the kind and false.
        /// </summary>
        private class AdsIvRewardEvent : AdsEvent
        {
            public string RewardName;
            public int RewardAmount;
            public bool IsSuccess;

            public AdsIvRewardEvent(EAdsEventType type, bool res, string name = "", int amout = 0)
                : base(type)
            {
                RewardName = name;
                RewardAmount = amout;
                IsSuccess = res;
            }
        }

        /// <summary>
        /// Fixed to OrientationLock and carries one orientation value.
        /// </summary>
        private class AdsOrientationEvent : AdsEvent
        {
            public OnlineLibsOrientationHelper.Orientation orientation;

            public AdsOrientationEvent(OnlineLibsOrientationHelper.Orientation orientationValue)
                : base(EAdsEventType.OrientationLock)
            {
                orientation = orientationValue;
            }
        }

        /// <summary>
        /// Holds a CRM action type, its result flag and the raw JSON text; the fields are set after
        /// the empty constructor runs.
        /// </summary>
        private class CRMEvent
        {            
            internal OnlineLibs.CRM.ActionType actionType;
            internal bool result;
            internal string jsondata;

            public CRMEvent()
            {
            }
        }

		private class UserMusicStatusChangedEvent
		{			
			public bool isPlaying;
			
			public UserMusicStatusChangedEvent()
			{				
			}
		}
		private class GaiaInitEvent
		{
			public OnlineLibs.Gaia.GaiaOperationCode gaiaOperationCode;
			public OnlineLibs.Gaia.GaiaErrorCode gaiaErrorCode;
			public string response;

			public GaiaInitEvent()
			{
			}
		}
        
        /// <summary>
        /// Six values stay 0 until UpdateSize is called; the properties are read-only, so
        /// UpdateSize is the only way to change them.
        /// </summary>
        private class NativeAdsSize
        {
            private uint x;
            private uint y;
            private uint size_x;
            private uint size_y;
            private int width;   // Note: screen width
            private int height;  // Note: screen height

            public NativeAdsSize()
            {

            }

            public uint X {
                get { return x; }
            }

            public uint Y {
                get { return y; }
            }

            public uint Size_X {
                get { return size_x; }
            }

            public uint Size_Y {
                get { return size_y; }
            }

            public int Width {
                get { return width; }
            }

            public int Height {
                get { return height; }
            }

            /// <summary>
            /// Overwrites all six values in one call and checks none of them, so a size past the
            /// screen edges is stored as given.
            /// </summary>
            public void UpdateSize (uint x, uint y,uint size_x,uint size_y, int width, int height)
            {
                Utility.Log ("[AdsHelper] Init Native Size x("+x+"), y("+y+"), size_x("+size_x+"), size_y("+size_y+"), width("+width+"), height("+height+")");
                this.x = x;
                this.y = y;
                this.size_x = size_x;
                this.size_y = size_y;
                this.width = width;
                this.height = height;
            }
        }

		/// <summary>
		/// Raw leaderboard reply: a response code and the unparsed response text, tagged with an
		/// LBType.
		/// </summary>
		private class LeaderboardResonseItem
		{
			public int responseCode;
			public string response;
			public LBType type;

			public LeaderboardResonseItem()
			{
			}
		}

        /// <summary>
        /// Eight string fields that stay null until assigned, because a struct's default leaves its
        /// strings null.
        /// </summary>
        private struct AYCE_Data
        {
            public string client_id;
            public string igp_code;
            public string version;
            public string pid;
            public string ggi;
            public string game_operator;
            public string facebook_page;
            public string drm_type;
        }

    }
}
