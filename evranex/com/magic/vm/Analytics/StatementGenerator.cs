/*
 * Builds Tin Can (xAPI) statements as JSON strings for product attempts, time spent and
 * login/logout, all attributed to one actor fixed at construction. Each public method validates
 * its input, builds an Activity, then rebuilds the shared _objContext, and GenerateStatement
 * combines actor, verb, activity and that context. The context must therefore be created right
 * before the statement in the same call. Activity ids, types and context parents are URIs built
 * under ANALYTICS_NAMESPACE from the product type string given by
 * ProductsViewModel.GetProductType. The device, app and user-type extensions come from Config,
 * Network and LoginVM. CreateReturnString serializes the statement and adds a version and a UTC
 * timestamp.
 */
using Newtonsoft.Json;
using RusticiSoftware.TinCanAPILibrary;
using RusticiSoftware.TinCanAPILibrary.Model;
using System;
using System.Collections.Generic;
using System.Globalization;
using evranex.com.magic.config;
using evranex.com.magic.vm;
using evranex.com.utils;
using evranex.com.magic.enums;

namespace evranex.com.magic.vm.Analytics
{
    public class StatementGenerator
    {
        #region Private Members

        private const string ANALYTICS_NAMESPACE = "http://www.analytics-vendor.example/mAnalytics";
        /// <summary>
        /// With the three-argument constructor this keeps the enum's default value, and that
        /// default is what GetProductType receives.
        /// </summary>
        private readonly ProductType _objType;

        /// <summary>
        /// Stays null when CreateActor rejects its arguments, since that failure is logged rather
        /// than thrown to the caller.
        /// </summary>
        private Actor _objActor;
        /// <summary>
        /// Overwritten by every CreateContext call and read by GenerateStatement, so one instance
        /// produces one statement at a time.
        /// </summary>
        private Context _objContext;

        #endregion


        #region Constructor
        public StatementGenerator(String strUserName, String strLoginUserURL, String strTenant)
        {
            CreateActor(strUserName, strLoginUserURL, strTenant);
        }

        public StatementGenerator(String strUserName, String strLoginUserURL, String strTenant, ProductType objType)
        {
            _objType = objType;

            CreateActor(strUserName, strLoginUserURL, strTenant);
        }
        
        #endregion


        #region Public Methods

        public String CreateAttemptedJSON(String strProductID, String strProductTitle)
        {
            // Throws for null or empty values instead of producing a statement with empty ids.
            if (String.IsNullOrEmpty(strProductID) || String.IsNullOrEmpty(strProductTitle))
            {
                throw new ArgumentException("Provided argument(s) are invalid");
            }

            Activity objActivity = CreateProductActivity(strProductID, strProductTitle);
            CreateContext(strProductID);
            Statement objStatement = GenerateStatement(Verbs.Attempted, objActivity);

            return CreateReturnString(objStatement);
        }

        public String CreateTimeSpentJSON(String strProductID, String strProductTitle, String strTimeSpent, StatementVerb objVerb)
        {
            if (String.IsNullOrEmpty(strProductID) || String.IsNullOrEmpty(strProductTitle) || String.IsNullOrEmpty(strTimeSpent) || objVerb == null)
            {
                throw new ArgumentException("Provided argument(s) are invalid");
            }

            Activity objActivity = CreateProductActivity(strProductID, strProductTitle, strTimeSpent);
            CreateContext(strProductID);

            // The product type string is compared case-insensitively with RECIPE. A match replaces
            // the caller's verb with Watched, so recipes are always reported as watched whatever
            // verb was passed in.
            if (ProductsViewModel.GetProductType(_objType).ToUpper().Equals(ProductType.RECIPE.ToString().ToUpper())) 
            {
                objVerb = Verbs.Watched;
            }

            Statement objStatement = GenerateStatement(objVerb, objActivity);

            return CreateReturnString(objStatement);
        }

        public String CreateLogInOutStatement(String strActivityID, String strActivityName, StatementVerb objVerb, String strLogInOut)
        {
            if (String.IsNullOrEmpty(strActivityID) || String.IsNullOrEmpty(strActivityName) || objVerb == null)
            {
                throw new ArgumentException("Provided argument cannot have a null value.");
            }

            // Compares against the Verbs.Login and Verbs.Logout values directly, so any other verb
            // is rejected before anything is built.
            if (objVerb != Verbs.Login && objVerb != Verbs.Logout)
            {
                throw new ArgumentException("Incorrect Verb. Verb must either be for login or logout");
            }

            // The lowercased user type is passed both to the activity and to the context. A
            // non-empty user type switches CreateContext to its user-type form.
            Activity objActivity = CreateActivity(strActivityID, strActivityName, LoginVM.Instance.UserTypeInJSON.ToString().ToLower(), strLogInOut);
            CreateContext(strActivityID, LoginVM.Instance.UserTypeInJSON.ToString().ToLower());
            Statement objStatement = GenerateStatement(objVerb, objActivity);

            return CreateReturnString(objStatement);
        }

        #endregion


        #region Private Methods

        private void CreateActor(String strUserName, String strLoginUserURL, String strTenant)
        {
            try
            {
                if (String.IsNullOrEmpty(strUserName) || String.IsNullOrEmpty(strLoginUserURL) || String.IsNullOrEmpty(strTenant))
                {
                    throw new ArgumentException("Provided argument(s) are invalid");
                }

                String homePage = strLoginUserURL + "/tenant=" + strTenant;
                AgentAccount objAgentAccount = new AgentAccount
                {
                    HomePage = homePage,
                    Name = strUserName
                };

                _objActor = new Actor(strUserName, objAgentAccount);
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "StatementGenerator ==> CreateActor() ::: " + ex.Message, string.Empty, Config.WriteLog);
            }
        }

        /// <summary>
        /// Without a user type the parent is {namespace}/{productType}/{id}, typed with the product
        /// type. With a user type it is {namespace}/{id}, typed with that user type. For example,
        /// with user type "learner" and id "L1" the Id is {namespace}/L1 and the ObjectType is
        /// "learner".
        /// </summary>
        private void CreateContext(String strID, String strUserType = "")
        {
            String strContextParent = ProductsViewModel.GetProductType(_objType);

            Activity objParent = new Activity()
            {
                Id = String.IsNullOrEmpty(strUserType) ? ANALYTICS_NAMESPACE + "/" + strContextParent + "/" + strID : ANALYTICS_NAMESPACE + "/" + strID,
                ObjectType = String.IsNullOrEmpty(strUserType) ? strContextParent : strUserType
            };

            ContextActivities objContextActivities = new ContextActivities
            {
                Parent = objParent
            };

            _objContext = new Context(objContextActivities);
        }

        private Statement GenerateStatement(StatementVerb objVerb, Activity objActivity)
        {
            return new Statement(_objActor, objVerb, objActivity, _objContext);
        }

        /// <summary>
        /// The definition type chains activity id, login/logout text and user type, e.g.
        /// {namespace}/L1/in/learner for "L1", "in" and "learner".
        /// </summary>
        private Activity CreateActivity(String strActivityID, String strActivityName, String strUserType, String strLogInOut)
        {
            ActivityDefinition objActivityDef = new ActivityDefinition()
            {
                Type = new Uri(ANALYTICS_NAMESPACE + "/" + strActivityID +"/" + strLogInOut + "/" + strUserType),
                Name = new LanguageMap()
            };
            objActivityDef.Name.Add("en-US", strActivityName);

            // Dictionary initializers throw on duplicate keys, and each of these four URIs is
            // distinct.
            Dictionary<Uri, Object> dict = new Dictionary<Uri, Object>()
            {
                { new Uri(ANALYTICS_NAMESPACE + "/UserType"), strUserType },
                { new Uri(ANALYTICS_NAMESPACE + "/AppName"), Config.ApplicationName },
                { new Uri(ANALYTICS_NAMESPACE + "/DeviceType"), Config.DeviceType },
                { new Uri(ANALYTICS_NAMESPACE + "/DeviceID"), Network.MACAddress }
            };

            Activity objActivity = new Activity()
            {
                Id = ANALYTICS_NAMESPACE + "/" + strActivityID,
                Definition = objActivityDef,
                ObjectType = strUserType
            };
            objActivity.Definition.Extensions = dict;

            return objActivity;
        }

        /// <summary>
        /// The activity Id is {namespace}/{productType}/{productID}, and the definition type is
        /// {namespace}/activities/{productType}.
        /// </summary>
        private Activity CreateProductActivity(String strProductID, String strProductTitle, String strTimeSpent = "")
        {
            String strContextParent = ProductsViewModel.GetProductType(_objType);

            ActivityDefinition objActivityDef = new ActivityDefinition()
            {
                Type = new Uri(ANALYTICS_NAMESPACE + "/activities/" + strContextParent),
                Name = new LanguageMap()
            };
            objActivityDef.Name.Add("en-US", strProductTitle);

            Dictionary<Uri, Object> dict = new Dictionary<Uri, Object>()
            {
                { new Uri(ANALYTICS_NAMESPACE + "/UserType"), LoginVM.Instance.UserTypeInJSON.ToString().ToLower()  },
                { new Uri(ANALYTICS_NAMESPACE + "/AppName"), Config.ApplicationName },
                { new Uri(ANALYTICS_NAMESPACE + "/DeviceType"), Config.DeviceType },
                { new Uri(ANALYTICS_NAMESPACE + "/DeviceID"), Network.MACAddress }
            };

            // The timeSpent extension is added only when a value is given, so attempted statements
            // carry only the four common extensions.
            if (!String.IsNullOrEmpty(strTimeSpent))
            {
                dict.Add(new Uri(ANALYTICS_NAMESPACE + "/timeSpent"), strTimeSpent);
            }

            Activity objActivity = new Activity()
            {
                Id = ANALYTICS_NAMESPACE + "/" + strContextParent + "/" + strProductID,
                Definition = objActivityDef,
                ObjectType = strContextParent
            };
            objActivity.Definition.Extensions = dict;

            return objActivity;
        }

        private String CreateReturnString(Statement objStatement)
        {
            // The library JSON is parsed into a dynamic object so version and timestamp can be set
            // as plain properties before re-serializing.
            dynamic jsonData = JsonConvert.DeserializeObject(TinCanJsonConverter.Instance.SerializeToJSON(objStatement, true));
            jsonData.version = "1.0.0";
            // Formats UTC time to millisecond precision with a literal "T" and "Z". Using
            // InvariantCulture keeps the output the same whatever the machine culture is.
            jsonData.timestamp = DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffZ", CultureInfo.InvariantCulture);

            return JsonConvert.SerializeObject(jsonData);
        }
        #endregion
    }
}
