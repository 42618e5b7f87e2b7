using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using evranex.com.magic.enums;
using evranex.com.magic.model;
using evranex.com.magic.vm;
using Xunit;

namespace Program.Tests
{
    // The shelf's resource step keeps the products whose type the selection names; Product and
    // ProductViewModel need WPF's PresentationCore, so the selection side is run here. ResourceVM's
    // Instance builds its list through LoginVM (WPF): the shared instance is set in
    // place with no user type, so SetResource stores the selection without refreshing the views.
    public class LibraryShelfTests
    {
        private static object Call(Type type, object target, string strMethod, params object[] args)
        {
            return type.GetMethod(strMethod, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static).Invoke(target, args);
        }

        // After a sync the learner's shelf selects the class titles, and the library request then
        // asks the server for the titles it doesn't mark isAvlToTeachers (0), which it hands back
        // as class resources; the teachers' titles are asked for with 1.
        [Fact]
        public void LearnersSelectionAfterSync_IsTheClassTitlesTheServerIsAskedFor()
        {
            FieldInfo instance = typeof(ResourceVM).GetField("_objInstance", BindingFlags.NonPublic | BindingFlags.Static);
            ResourceVM vm = (ResourceVM)RuntimeHelpers.GetUninitializedObject(typeof(ResourceVM));
            typeof(ResourceVM).GetField("_objItems", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(vm, new List<ResourceItemVM>());
            instance.SetValue(null, vm);
            try
            {
                Call(typeof(LearnerVM), null, "SetResourceOnSyncComplete");

                Assert.Equal(ResourceType.CLASS_RESOURCE, ResourceVM.Instance.SelectedResource);
                ServiceManager sm = (ServiceManager)RuntimeHelpers.GetUninitializedObject(typeof(ServiceManager));
                Assert.Equal(0, Call(typeof(ServiceManager), sm, "GetResourceType", ResourceVM.Instance.SelectedResource));
                Assert.Equal(1, Call(typeof(ServiceManager), sm, "GetResourceType", ResourceType.TEACHER_RESOURCE));
            }
            finally
            {
                instance.SetValue(null, null);
            }
        }
    }
}
