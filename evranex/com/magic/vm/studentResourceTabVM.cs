/*
 * Keeps one shared set of view state: two selection flags and a class-files string, whose setters
 * store the value and then raise a change notification for bound views. Callers reach this one
 * object through Instance, which creates it on first read.
 */
using MvvmFoundation.Wpf;
using System;

namespace evranex.com.magic.vm
{
    public class StudentResourceTabVM : ObservableObject
    {

        /// <summary>
        /// Null until Instance is first read, then holds the one instance.
        /// </summary>
        static StudentResourceTabVM _objInstance;

        private StudentResourceTabVM()
        {
            // Instance calls this only while the field is still null, so the check passes there.
            if (_objInstance != null)
            {
                throw new System.InvalidOperationException(
                    "StudentResourceVM can be only accessed using Instance static member");

            }
        }
        public static StudentResourceTabVM Instance
        {
            get
            {
                if (_objInstance == null)
                {
                    _objInstance = new StudentResourceTabVM();
                }
                return _objInstance;
            }
        }

        bool _bClassReourceSelected;
        public bool ClassReourceSelected
        {
            get { return _bClassReourceSelected; }
            set { _bClassReourceSelected = value;
                // The name must match the property's spelling exactly, or bindings won't refresh.
                base.RaisePropertyChanged("ClassReourceSelected");

            }
        }

        bool _bSharedResourceSelected;
        public bool SharedReourceSelected
        {
            get { return _bSharedResourceSelected; }
            set { _bSharedResourceSelected = value;
                base.RaisePropertyChanged("SharedReourceSelected");
            }
        }

        string _classFiles;
        public string ClassFiles
        {
            get { return _classFiles; }
            set
            {
                _classFiles = value;
                // Notification is raised even when the new value equals the old.
                base.RaisePropertyChanged("ClassFiles");
            }
        }
    }


}
