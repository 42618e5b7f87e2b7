/*
 * Copies grade, age, subject, reading-level, publisher and course fields from a dynamic data
 * object onto a Product, writing an empty string for any key that HasJsonProperty reports absent.
 */
using evranex.com.magic.vo;

namespace evranex.com.magic.model {
  public partial class ServiceManager {
    private void UpdateGradeAndSubjectProperties(Product objProduct, dynamic data) {
      // Every string field is checked first, so a missing key yields string.Empty instead of a
      // dynamic lookup on an absent member.
      objProduct.GradeFrom = HasJsonProperty(data, "gradeFromName") ? data.gradeFromName : string.Empty;
      objProduct.GradeTo = HasJsonProperty(data, "gradeToName") ? data.gradeToName : string.Empty;
      objProduct.GradeLevel = HasJsonProperty(data, "gradeLevel") ? data.gradeLevel : string.Empty;
      objProduct.BookType = HasJsonProperty(data, "bookType") ? data.bookType : string.Empty;
      objProduct.Publisher = HasJsonProperty(data, "publisherTitle") ? data.publisherTitle : string.Empty;
      objProduct.ReadingEarly = HasJsonProperty(data, "earlyInterventionLevelTitle") ? data.earlyInterventionLevelTitle : string.Empty;
      objProduct.TCMReadingLevel = HasJsonProperty(data, "tcmReadingLevel") ? data.tcmReadingLevel : string.Empty;
      objProduct.Subject = HasJsonProperty(data, "subject") ? data.subject : string.Empty;
      objProduct.Subject2 = HasJsonProperty(data, "subject2") ? data.subject2 : string.Empty;
      objProduct.AgeFrom = HasJsonProperty(data, "ageFrom") ? data.ageFrom : string.Empty;
      objProduct.AgeTo = HasJsonProperty(data, "ageTo") ? data.ageTo : string.Empty;
      objProduct.CourseId = HasJsonProperty(data, "courseId") ? data.courseId : string.Empty;
      // The && short-circuits, so .Value is only read when the key exists; without the key,
      // IsPrintable stays false.
      objProduct.IsPrintable = HasJsonProperty(data, "isPrintable") && data.isPrintable.Value;
      // Follows the same rule as IsPrintable: a missing key gives false.
      objProduct.IsDownloadable = HasJsonProperty(data, "isDownloadable") && data.isDownloadable.Value;
    }
  }
}
