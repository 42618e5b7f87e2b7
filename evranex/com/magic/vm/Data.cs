/*
 * Plain property bags for a user profile: identity strings, the user's language, grade and subject
 * selections as integer id lists, master lists of grades, subjects and languages as id/name pairs,
 * and three flags for which selections are required. None of the types holds logic, so a selected
 * id is linked to its name only by finding the entry with the same id in the corresponding
 * ProfileMasterData list.
 */
using System.Collections.Generic;

namespace evranex.com.magic.vm
{
    public class Data
    {
        public string userGuid { get; set; }
        public string firstName { get; set; }
        public string lastName { get; set; }
        public string userName { get; set; }
        public ProfileUserData userData { get; set; }
        public ProfileMasterData masterData { get; set; }
        public bool gradeRequired { get; set; }
        public bool subjectRequired { get; set; }
        public bool languageRequired { get; set; }
    }

    public class ProfileUserData
    {
        public List<int> userLanguages { get; set; }
        public List<int> userGrade { get; set; }
        public List<int> userSubjects { get; set; }
    }

    public class ProfileGradeList
    {
        public int gradeId { get; set; }
        public string gradeName { get; set; }
    }

    public class ProfileSubjectList
    {
        public int subjectId { get; set; }
        public string subjectName { get; set; }
    }

    public class ProfileLanguageList
    {
        public int languageId { get; set; }
        public string name { get; set; }
    }

    public class ProfileMasterData
    {
        public List<ProfileGradeList> gradeList { get; set; }
        public List<ProfileSubjectList> subjectList { get; set; }
        public List<ProfileLanguageList> languageList { get; set; }
    }
}
