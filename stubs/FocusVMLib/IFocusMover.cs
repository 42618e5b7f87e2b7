// Stand-in for the FocusVMLib library (not served by any registry here): lets a view model ask
// its view to move the keyboard focus to the control bound to a property.
using System;

namespace FocusVMLib
{
    public interface IFocusMover
    {
        event EventHandler<MoveFocusEventArgs> MoveFocus;
    }

    public class MoveFocusEventArgs : EventArgs
    {
        public MoveFocusEventArgs(string focusedProperty)
        {
            FocusedProperty = focusedProperty;
        }

        public string FocusedProperty { get; private set; }
    }
}
