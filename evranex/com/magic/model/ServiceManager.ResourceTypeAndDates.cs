/*
 * Sets a product's resource type from a flag string and copies up to three optional dates from a
 * dynamic source onto it as formatted strings, keeping the system date in the shared field
 * _strSysDate.
 */
using evranex.com.magic.vo;
using System;
using evranex.com.magic.enums;

namespace evranex.com.magic.model
{
    public partial class ServiceManager
    {
        /// <summary>
        /// "1" or "true" in any letter case (available to teachers) marks a teacher resource; null,
        /// empty and every other value mark a class resource.
        /// </summary>
        private void UpdateResourceType(string str, Product objProduct)
        {
            if (string.IsNullOrEmpty(str))
            {
                objProduct.ResourceType = ResourceType.CLASS_RESOURCE;
            }
            else
            {
                if(str.Equals("1") || str.ToLower().Equals("true"))
                {
                    objProduct.ResourceType = ResourceType.TEACHER_RESOURCE;
                }
                else
                {
                    objProduct.ResourceType = ResourceType.CLASS_RESOURCE;
                }
            }           
        }

        /// <summary>
        /// Each of sysDate, subStartDate and subExpiryDate is copied only when present, so a
        /// missing field leaves the product's earlier value unchanged.
        /// </summary>
        private void UpdateDateTime(Product objProduct, dynamic data)
        {
            if (data.sysDate != null)
            {
                // A value that cannot convert to DateTime makes this dynamic conversion throw at
                // run time.
                DateTime dt = data.sysDate;
                // DateTime.ToString() gives a non-empty string, so the formatted branch is the one
                // taken.
                objProduct.SysDate = string.IsNullOrEmpty(dt.ToString()) ? "" : GetFormatedDateTimeString( dt);
                // Updated only when sysDate is present, so otherwise it keeps the value from an
                // earlier call.
                _strSysDate = objProduct.SysDate;
            }
            if (data.subStartDate != null)
            {
                DateTime dt = data.subStartDate;
                objProduct.SubStartDate = string.IsNullOrEmpty(dt.ToString()) ? "" : GetFormatedDateTimeString(dt);
            }
            if (data.subExpiryDate != null)
            {
                DateTime dt = data.subExpiryDate;
                objProduct.SubExpiryDate = string.IsNullOrEmpty(dt.ToString()) ? "" : GetFormatedDateTimeString(dt);
            }
        }
    }
}
