using System;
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
            // A property counts as present when the object has it and it holds a value, as in
            // HasJsonProperty; a missing property throws here and counts as absent.
            try
            {
                object objData = dynamicObj;
                return objData.GetType().GetProperty(name).GetValue(objData) != null;
            }
            catch (Exception e)
            {
                return false;
            }
        }
    }
}
