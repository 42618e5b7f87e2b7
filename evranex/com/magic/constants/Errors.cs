using evranex.com.magic.enums;
using evranex.com.utils;

namespace evranex.com.magic.constants
{
    /// <summary>
    /// Numeric error codes and their mapping to localized message text; the codes are plain ints,
    /// not an enum, so any int can be passed in.
    /// </summary>
    public static class Errors
    {
        /// <summary>
        /// In case of wrong credentials supplied while adding user.
        /// </summary>
        public const int INVALID_USERNAME_PASSWORD = 1;

        public const int SOME_PRODUCTS_AVAILABLE = 2;

        /// <summary>
        /// In case of internet connection is unavailable.
        /// </summary>
        public const int INTERNET_UNAVAILABLE = 3;

        /// <summary>
        /// When product activation is done then there is all the action on DetailsView.GetProducts are made unavailable.
        /// </summary>
        public const int PRODUCT_ACTIVATION_EXHAUSTED = 4;

        public const int DOWNLOAD_PAUSED = 5;

        /// <summary>
        /// When reader update is required in evranex.
        /// </summary>
        public const int READER_UPDATE_REQUIRED = 6;

        public const int SOME_ERROR_OCCURRED = 7;

        public const int ARCHIVING_BOOKS = 8;

        /// <summary>
        /// In case of wrong credentials supplied while login user.
        /// </summary>
        public const int ENTER_USERNAME = 9;

        /// <summary>
        ///  In case of wrong credentials supplied while login user.
        /// </summary>
        public const int ENTER_PASSWORD = 10;

        /// <summary>
        ///  In case of wrong credentials supplied while login user.
        /// </summary>
        public const int ENTER_USERNAME_AND_PASSWORD = 11;

        /// <summary>
        /// In case of wrong server response with error code 500.
        /// </summary>
        public const int ERROR_500 = 12;

        public const int LOW_DISK_SPACE = 13;

        /// <summary>
        /// In case of inactive access code
        /// </summary>
        public const int INACTIVE_ACCESS_CODE = 14;

        /// <summary>
        /// If learner specify invalid learner credentials it should display Invalid Username Email or password.
        /// </summary>
        public const int INVALID_USER = 15;

        /// <summary>
        /// When product is used and remaining activation count is zero then this Activation exhausted which mention in DetailsView.GetProductsAsync.
        /// </summary>
        public const int ACTIVATIONS_EXHAUSTED = 16;

        public const int APPLICATION_ERROR = 17;

        public const int UNKNOWN_SERVER_ERROR = 18;

        public const int ERROR_WHILE_DOWNLOADING = 19;

        public const int REDOWNLOAD_BOOK = 20;

        public const int ARCHIVED_BOOKS = 21;

        public const int ASSIGNMENTS_WITH_UNSYNCHED_CONTENT = 22;

        public const int MAX_SIMULTANEOUS_DOWNLOADS = 23;

        public const int NO_ACCESS_CODE_ASSIGNED = 30;

        public const int COPPA_ACTIVATION_APPROVAL = 24;

        public const int INACTIVE_LICENSE_ERROR = 25;

        public const int INVALID_DEVICE_APP_CODE_FOR_TENANT_ERROR = 26;

        public const int LEARNER_PRODUCT_EMPTY = 27;

        public const int LICENSE_DEACTIVATED_ON_DEVICE = 28;

        public const int ERROR_404_LOGIN = 29;

        /// <summary>
        /// The licensing codes of the product activation reply (COD784, COD783, COD781, COD780,
        /// COD779, COD1104, COD405/500). Each takes the value, and so the message, of the constant
        /// above that shows the text of the same code.
        /// </summary>
        public const int ERROR_GK_SYSTEM_ERROR = LICENSE_DEACTIVATED_ON_DEVICE;
        public const int ERROR_DEVICE_NOT_ALLOWED = NO_ACCESS_CODE_ASSIGNED;
        public const int ERROR_TRIAL_EXPIRED = INACTIVE_LICENSE_ERROR;
        public const int ERROR_CANT_CHANGE_PASSWORD = INVALID_DEVICE_APP_CODE_FOR_TENANT_ERROR;
        public const int ERROR_PRODUCT_NOT_AVAILABLE = PRODUCT_ACTIVATION_EXHAUSTED;
        public const int ERROR_LOGGED_INTO_TOO_MANY_DEVICES = LEARNER_PRODUCT_EMPTY;
        public const int ERROR_PROBLEM_IN_SERVICE_RESPONSE = APPLICATION_ERROR;

        /// <summary>
        /// COD3005 and COD404 have no text of their own and show the general error message.
        /// </summary>
        public const int ERROR_USER_NOT_ACTIVE = SOME_ERROR_OCCURRED;
        public const int ERROR_PRODUCT_ACTIVATION_KEY_NOT_VALID = SOME_ERROR_OCCURRED;

        /// <summary>
        /// Helper function to get correct error string
        /// </summary>
        public static string GetMessage(int iError, UserType objType)
        {
            // Passes an empty prefix, so the message is the localized text alone.
            return GetMessage(iError, string.Empty, objType);
        }

        /// <summary>
        /// Helper function to get correct error string
        /// </summary>
        public static string GetMessage(int iError, string strErrorCode, UserType objType)
        {
            // Stays empty for codes with no case below, such as DOWNLOAD_PAUSED, LOW_DISK_SPACE,
            // INVALID_USER or ACTIVATIONS_EXHAUSTED; callers get an empty string for these.
            string strMessage = string.Empty;

            switch (iError)
            {
                case INVALID_USERNAME_PASSWORD:
                    // The code prefix is joined with no separator; for example, strErrorCode "E1:
                    // " yields "E1: " followed by the text, so callers must supply any spacing
                    // themselves.
                    strMessage = strErrorCode + CommonUtil.GetActualText("ID_ERROR_CODE_3001_MSG");
                    break;
                case INTERNET_UNAVAILABLE:
                    strMessage = strErrorCode + CommonUtil.GetActualText("ALERT_INTERNET_UNAVAILABLE_MSG");
                    break;
                case PRODUCT_ACTIVATION_EXHAUSTED:
                    strMessage = strErrorCode + CommonUtil.GetActualText("ID_ERROR_CODE_779_MSG");
                    break;
                case NO_ACCESS_CODE_ASSIGNED:
                    strMessage = strErrorCode + CommonUtil.GetActualText("ID_ERROR_CODE_783_MSG");
                    break;
                case SOME_ERROR_OCCURRED:
                // Both codes fall through to the same message.
                case UNKNOWN_SERVER_ERROR:
                    strMessage = strErrorCode + CommonUtil.GetActualText("UNEXPECTED_ERROR_OTHERS");
                    break;

                case ERROR_500:
                    strMessage = strErrorCode + CommonUtil.GetActualText("ID_DEFAULT_SERVER_ERROR_MESSAGE");
                    break;

                case ERROR_404_LOGIN:
                    strMessage = strErrorCode + CommonUtil.GetActualText("ID_DEFAULT_SERVER_ERROR_MESSAGE_LOGIN");
                    break;

                case APPLICATION_ERROR:
                    strMessage = strErrorCode + CommonUtil.GetActualText("ID_ERROR_CODE_405_MSG");
                    break;

                // These reuse the APPLICATION_ERROR text key, so three codes show one message.
                case ERROR_WHILE_DOWNLOADING:
                case REDOWNLOAD_BOOK:
                    strMessage = strErrorCode + CommonUtil.GetActualText("ID_ERROR_CODE_405_MSG");
                    break;

                case COPPA_ACTIVATION_APPROVAL:
                    strMessage = strErrorCode + CommonUtil.GetActualText("ID_COPPA_ERROR_MSG");
                    break;

                case LICENSE_DEACTIVATED_ON_DEVICE:
                    strMessage = strErrorCode + CommonUtil.GetActualText("ID_ERROR_CODE_784_MSG");
                    break;

                case INACTIVE_LICENSE_ERROR:
                    // The only place objType matters: learners get separate wording, and without
                    // the code prefix.
                    if(objType == UserType.LEARNER)
                    {
                        strMessage = CommonUtil.GetActualText("ID_ERROR_CODE_781_MSG_STUDENT");
                    }
                    else
                    {
                        strMessage = strErrorCode + CommonUtil.GetActualText("ID_ERROR_CODE_781_MSG");
                    }
                    break;

                case INVALID_DEVICE_APP_CODE_FOR_TENANT_ERROR:
                    strMessage = strErrorCode + CommonUtil.GetActualText("ID_ERROR_CODE_780_MSG");
                    break;

                case LEARNER_PRODUCT_EMPTY:
                    strMessage = strErrorCode + CommonUtil.GetActualText("ID_ERROR_CODE_1104_MSG");
                    break;
            }

            return strMessage;
        }
    }
}
