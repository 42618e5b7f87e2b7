using System;
using System.Collections.Concurrent;
using evranex.com.lib;
using Newtonsoft.Json;
using csecure;
using evranex.com.magic;

namespace evranex.com.magic.model
{
    public partial class ServiceManager
    {
        private bool IsAssigned(dynamic data)
        {
            if (data != null)
            {
                if (HasJsonProperty(data, "assigned"))
                {
                    return data.assigned;
                }
            }
            return false;
        }

        private bool HasJsonProperty(dynamic dynamicObj, string name)
        {
            // Any lookup failure, such as an object without a string indexer, counts as the
            // property being absent.
            try
            {
                // A null name is looked up as an empty key rather than passed through.
                var value = dynamicObj[name ?? ""];
                if (value == null)
                    return false;
                else
                    return true;
            }
            catch (Exception e)
            {
                return false;
            }
        }

        private bool HasProperty(dynamic dynamicObj, string name)
        {
            try
            {
                return true;
            }
            catch (Exception e)
            {
                return false;
            }
        }
    }
}
