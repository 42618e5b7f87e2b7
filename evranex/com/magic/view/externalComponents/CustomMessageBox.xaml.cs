using System;
using System.Windows;

namespace evranex.com.magic.view.externalComponents
{
    /// <summary>
    /// A message box with a title, a message and previous / next buttons.
    /// </summary>
    public partial class CustomMessageBox : Window
    {
        /// <summary>
        /// The box never closes itself from either button; subscribers decide what each click does.
        /// The left button raises Previous, the right raises Next, and the sender is the box.
        /// </summary>
        public event EventHandler OnPreviousButtonClick;
        public event EventHandler OnNextButtonClick;

        public CustomMessageBox()
        {
            InitializeComponent();
        }

        public string MessageBoxTitle
        {
            get { return titleTxtBlock.Text; }
            set { titleTxtBlock.Text = value; }
        }

        public string MessageBoxText
        {
            get { return messageTxtBlock.Text; }
            set { messageTxtBlock.Text = value; }
        }

        public string LeftButtonText
        {
            // If the content is not a string, the getter returns null.
            get { return leftButton.Content as string; }
            set { leftButton.Content = value; }
        }

        public string RightButtonText
        {
            get { return rightButton.Content as string; }
            set { rightButton.Content = value; }
        }

        private void LeftButton_Click(object sender, RoutedEventArgs e)
        {
            OnPreviousButtonClick?.Invoke(this, EventArgs.Empty);
        }

        private void RightButton_Click(object sender, RoutedEventArgs e)
        {
            OnNextButtonClick?.Invoke(this, EventArgs.Empty);
        }
    }
}
