using MvvmFoundation.Wpf;

namespace evranex.com.magic.vo
{
    /// <summary>
    /// This class represents the user information.
    /// </summary>
    public class User : ObservableObject
    {
        /// <summary>
        /// First name of the user
        /// </summary>
        private string _strFirstName;
        public string FirstName
        {
            get { return _strFirstName; }
            set
            {
                _strFirstName = value;
                // The string must match the property name exactly, because bindings listen for
                // this name; renaming the property means updating it here too.
                RaisePropertyChanged("FirstName");
            }
        }       

        /// <summary>
        /// Gets or sets the last name of the user.
        /// </summary>
        /// <value>
        /// The last name.
        /// </value>
        public string LastName
        {
            // Unlike FirstName, this and the remaining auto-properties raise no change
            // notification, so a bound view does not refresh when they are set later.
            set;
            get;
        }

        public string Title
        {
            set;
            get;
        }

        public string ImageSource
        {
            set;
            get;
        }

        public string LoginID
        {
            set;
            get;
        }

        public string Password
        {
            set;
            get;
        }

        /// <summary>
        /// Gets or sets the GUID.
        /// </summary>
        /// <value>
        /// The GUID.
        /// </value>
        public string GUID
        {
            set;
            get;
        }

        public string TenantID
        {
            get;
            set;
        }

        public enums.UserType Type
        {
            set;
            get;
        }

        public string[] AssignedProducts
        {
            set;
            get;
        }

        public string OtherSystemUserId
        {
            set;
            get;
        }

        public string OtherSystemUserRole
        {
            set;
            get;
        }
    }//end of class
}//end of namespace
