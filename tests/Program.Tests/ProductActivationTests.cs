using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using evranex.com.magic.config;
using evranex.com.magic.constants;
using evranex.com.magic.enums;
using evranex.com.magic.model;
using Newtonsoft.Json;
using Xunit;

namespace Program.Tests
{
    // ServiceManager cannot be constructed without WPF; its reply handling keeps no state of its
    // own, so it runs here on an uninitialised instance. The download flow reaches DatabaseManager.
    [Collection("Database")]
    public class ProductActivationTests
    {
        private static readonly ServiceManager Manager = (ServiceManager)RuntimeHelpers.GetUninitializedObject(typeof(ServiceManager));

        private static object Call(string strMethod, params object[] args)
        {
            return typeof(ServiceManager).GetMethod(strMethod, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Manager, args);
        }

        [Theory]
        [InlineData("{licensingSrvRes:{code:404}}", "-404")]
        [InlineData("{licensingSrvRes:{code:-779}}", "-779")]
        public void AnErrorCodeComesBackNegative(string strReply, string strExpected)
        {
            Assert.Equal(strExpected, Call("ParseProductActivationResponse", JsonConvert.DeserializeObject(strReply)));
        }

        // ParseProductActivationResponse hands code 200 on through a dynamic call on ServiceManager,
        // whose binding loads its WPF member types; the ids are read by the method it calls.
        [Theory]
        [InlineData("{code:200,productsIds:{listProductId:7}}", "7")]
        [InlineData("{code:200,productsIds:{listProductId:[3,5,9]}}", "3,5,9")]
        public void Code200GivesTheProductIds(string strLicensingSrvRes, string strExpected)
        {
            Assert.Equal(strExpected, Call("HandleCase200ProductActivation", JsonConvert.DeserializeObject(strLicensingSrvRes)));
        }

        [Theory]
        [InlineData("-781", true)]
        [InlineData("-783", false)]
        public void Codes781And783GoOnToTheProductsOnlyWhenIgnored(string strCode, bool bIgnore)
        {
            // The download flow hides the login screen first; the failure path does not.
            bool bDownloadFlow = false;
            EventHandler onHide = (s, e) => bDownloadFlow = true;
            Manager.HideLogInScreenEvent += onHide;
            Config.Ignore781and783 = bIgnore;
            try
            {
                // Without the flag the failure message goes through the WPF dispatcher, absent here,
                // before the log-out it leads to: that row shows only that the products are not fetched.
                Record.Exception(() => Call("HandleProductActivationErrorCase", strCode, strCode, "user", "token", int.Parse(strCode)));

                Assert.Equal(bIgnore, bDownloadFlow);
            }
            finally
            {
                Manager.HideLogInScreenEvent -= onHide;
                Config.Ignore781and783 = false;
            }
        }

        // The device-not-allowed reply (COD783) and the download limit tell the user different things.
        [Fact]
        public void NoAccessCodeAndTheDownloadLimitShowDifferentMessages()
        {
            Assert.NotEqual(Errors.GetMessage(Errors.ERROR_DEVICE_NOT_ALLOWED, "COD783: ", UserType.LEARNER), Errors.GetMessage(Errors.MAX_SIMULTANEOUS_DOWNLOADS, "COD783: ", UserType.LEARNER));
        }
    }
}
