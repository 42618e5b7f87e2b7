/*
 * Runs a small dialog that reads either an 8-character class code or a 16-character access code,
 * shapes what is typed or pasted, and hands the result to the server calls. In access-code mode
 * every text change strips hyphens and re-inserts one after each four characters. The caret is
 * then restored from the position saved by the key-down or paste handler, so those handlers must
 * set caretIndex before the text change they cause. Status and error text go through the shared
 * RedeemCodeVM instance, and unloading resets that message and the mode flag.
 */
using evranex.com.magic.config;
using evranex.com.magic.model;
using evranex.com.magic.vm;
using evranex.com.utils;
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace evranex.com.magic.view
{
    /// <summary>
    /// Interaction logic for RedeemCodeBox.xaml
    /// </summary>
    public partial class RedeemCodeBox : Window
    {
        /// <summary>
        /// Chooses the mode: true accepts a plain code of at most 8 characters, sent as typed;
        /// false accepts up to 16 characters, shown in hyphenated groups of four.
        /// </summary>
        public bool JoinClassClicked { get; set; }

        /// <summary>
        /// Set to 1 after a 17th access-code character is trimmed; the limit message stays until
        /// the text is back to 18 characters, and then the flag returns to 0.
        /// </summary>
        int previous = 0;
        /// <summary>
        /// Caret position saved before an edit; UpdateCaretIndex puts the caret at this value plus
        /// one after the text is reformatted.
        /// </summary>
        int caretIndex;

        public RedeemCodeBox()
        {
            InitializeComponent();
            // Whenever the view model raises its close event, this window closes.
            RedeemCodeVM.CloseOpenedPopUps += OnCloseOpenedPopUps;
            DataObject.AddPastingHandler(txtBoxRedeem, this.OnPaste);
            txtBoxRedeem.Focus();

            btnAction.Content = CommonUtil.GetActualText("REDEEM_LABEL_TEXT").ToUpper();
            cancelButton.Content = CommonUtil.GetActualText("ALERT_CANCEL_BUTTON_TEXT");
            headerTxtBlock.Text = CommonUtil.GetActualText("REDEEM_CODE_HEADER_TEXT");
        }

        private void OnPaste(object sender, DataObjectPastingEventArgs e)
        {
            // The message and the box are cleared before any check, so a rejected paste leaves an
            // empty box, and an accepted paste becomes the whole text rather than being inserted
            // at the caret.
            RedeemCodeVM.Instance.Message = string.Empty;
            (sender as TextBox).Text = string.Empty;
            string pasteText = e.SourceDataObject.GetData(DataFormats.UnicodeText) as string;
            if (!JoinClassClicked)
            {
                // Access codes may be pasted in hyphenated form; the hyphens are removed here and
                // put back by TextChanged. In class mode a hyphen fails the check below.
                pasteText = pasteText.Replace("-", string.Empty);
            }

            // Only ASCII letters and digits pass; an empty string also matches.
            Regex regex = new Regex(@"^[a-zA-Z0-9]*$");
            int count = 0;
            if (!(regex.IsMatch(pasteText))) 
            {
                e.CancelCommand();
                RedeemCodeVM.Instance.Message = CommonUtil.GetActualText("ERROR_SPECIAL_CHARACTER_NOT_ALLOWED"); //"Special characters and space is not allowed";
                RedeemCodeVM.Instance.MessageForeground = "Red";
            }
            else if (pasteText.Length > 16)
            {
                e.CancelCommand();
                RedeemCodeVM.Instance.Message = CommonUtil.GetActualText("ERROR_SPECIAL_CHARACTER_MAX_LIMIT_REACHED"); //"You can add create max 16 character code";
                RedeemCodeVM.Instance.MessageForeground = "Red";
            }
            else
            {
                if (JoinClassClicked)
                {
                    if (pasteText.Length > 8)
                    {
                        e.CancelCommand();
                        RedeemCodeVM.Instance.Message = CommonUtil.GetActualText("ERROR_SPECIAL_CHARACTER_MAX_LIMIT_REACHED_8");
                        RedeemCodeVM.Instance.MessageForeground = "Red";
                    }
                }
                else
                {
                    // Saves the caret for after the reformat: the pasted length plus one per full
                    // group of four, e.g. 8 characters give 10.
                    count = pasteText.Length / 4;
                    txtBoxRedeem.Select(pasteText.Length + count, 0);
                    caretIndex = pasteText.Length + count;
                }
            }
        }

        private void OnCloseOpenedPopUps(object sender, EventArgs e)
        {
            this.Close();
        }

        private void redeemwindow_Deactivated(object sender, EventArgs e)
        {
            // A new TeacherAndSAUserInfo is created on each deactivation only to call
            // Revert_Focus.
            TeacherAndSAUserInfo info = new TeacherAndSAUserInfo();
            info.Revert_Focus();
        }

        private void ButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void ButtonRedeem_Click(object sender, RoutedEventArgs e)
        {
            if (!Network.IsAvailable)
            {
                RedeemCodeVM.Instance.Message = CommonUtil.GetActualText("ALERT_INTERNET_UNAVAILABLE_MSG");
                RedeemCodeVM.Instance.MessageForeground = "Red";
                return;
            }

            // Empty text is refused here; any shorter access code is padded by
            // GetModifiedAccessCode.
            if (txtBoxRedeem.Text.Length == 0)
            {
                RedeemCodeVM.Instance.Message = CommonUtil.GetActualText("ENTER_VALID_CODE_TEXT");//"Please enter valid code";
                RedeemCodeVM.Instance.MessageForeground = "Red";
                return;
            }

            if (JoinClassClicked)
            {
                string joinClassCode = txtBoxRedeem.Text;
                // Class codes go to the server exactly as typed, with no padding or hyphens.
                ServiceManager.Instance.GetJoinClassInfoFromServer(joinClassCode, LoginVM.Instance.Token);
            }
            else
            {
                string modifiedaccessCode = GetModifiedAccessCode();
                RedeemCodeVM.Instance.CheckForRedeemCode(modifiedaccessCode, LoginVM.Instance.Token);
            }
        }

        /// <summary>
        /// Normalizes the typed access code to four hyphenated groups of four, padding with '0':
        /// e.g. "ABCD-EF" becomes "ABCDEF0000000000" and then "ABCD-EF00-0000-0000".
        /// </summary>
        private string GetModifiedAccessCode()
        {
            string accessCode = txtBoxRedeem.Text.Replace("-", string.Empty);
            int remaining = 16 - accessCode.Length; //If access code length is less
            string modifiedAccessCode = string.Empty;
            if (remaining > 0)
                accessCode += string.Concat(Enumerable.Repeat("0", remaining));
            try
            {
                // Appends a hyphen after every four characters, which leaves one trailing hyphen
                // that the next line removes.
                modifiedAccessCode = Regex.Replace(accessCode, ".{4}", "$0-");
                modifiedAccessCode = modifiedAccessCode.Remove(modifiedAccessCode.Length - 1);
            }
            catch (Exception ex)
            {
                // On failure the error is logged and an empty string is returned.
                HandleException.ExceptionLogging(Config.LogFile, "RedeemCodeBox.xaml.cs :: GetModifiedAccessCode() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }

            return modifiedAccessCode;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The window binds to the single RedeemCodeViewModel held by MainViewModel.
            this.DataContext = MainViewModel.Instance.RedeemCodeViewModel;
        }

        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
            // Detaches its own load and unload handlers, tells the two owning views the box has
            // closed, and resets the shared message and the mode so neither carries into the next
            // use.
            this.Loaded -= Window_Loaded;
            this.Unloaded -= Window_Unloaded;
            LearnerLogoutPopup.OnRedeemBoxClosed();
            TeacherAndSAUserInfo.OnRedeemBoxClosed();
            RedeemCodeVM.Instance.Message = string.Empty;
            JoinClassClicked = false;
        }

        private void MaskedTxtBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            var txtBox = sender as Xceed.Wpf.Toolkit.MaskedTextBox;
            // The trimmed length marks the end of the typed content for the Right-arrow check
            // below.
            var trimText = txtBox.Text.Trim();

            // Prevents space typing and moving right if caretIndex exceeds text length
            if (e.Key == Key.Space || (e.Key == Key.Right && trimText.Length <= txtBox.CaretIndex))
            {
                e.Handled = true;
            }
        }

        private void MaskedTxtBox_MouseEnter(object sender, MouseEventArgs e)
        {
            var textBox = sender as Xceed.Wpf.Toolkit.MaskedTextBox;
            if (textBox != null)
            {
                textBox.Focus();
                // Deferred through the dispatcher so it runs after the focus change has placed the
                // caret; the selection start is then clamped to the text length.
                this.Dispatcher.BeginInvoke(new Action(delegate
                {
                    var rightCaretIndex = textBox.SelectionStart;
                    if (rightCaretIndex > textBox.Text.Length)
                    {
                        rightCaretIndex = textBox.Text.Length;
                    }
                    textBox.Select(rightCaretIndex, 0);
                }), null);
            }
        }

        private void MaskedTxtBox_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            var textBox = sender as Xceed.Wpf.Toolkit.MaskedTextBox;
            if (textBox != null)
            {
                textBox.Focus();
                // Deferred so it runs after the click has set the caret; a caret past the trimmed
                // text is moved back to its end.
                this.Dispatcher.BeginInvoke(new Action(delegate
                {
                    var trimPeCount = textBox.Text.Trim().Length;

                    if (trimPeCount < textBox.CaretIndex)
                    {
                        textBox.Select(trimPeCount, 0);
                    }
                }), null);
            }
        }

        private void TxtBoxRedeem_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            caretIndex = txtBoxRedeem.CaretIndex; // Intialize the cureent caretIndex
            if (e.Key == Key.Space)
            {
                e.Handled = true;
            }
            if (e.Key == Key.Back)
            {
                // When the caret is at the end and the character two places before it is a hyphen,
                // that hyphen is removed before the key acts.
                if (txtBoxRedeem.CaretIndex > 1)
                {
                    if (txtBoxRedeem.Text[txtBoxRedeem.CaretIndex - 2].ToString() == "-" && txtBoxRedeem.CaretIndex == txtBoxRedeem.Text.Length)
                    {
                        txtBoxRedeem.Text = txtBoxRedeem.Text.Remove(txtBoxRedeem.CaretIndex - 2, 1);
                    }
                }
                // Saved as two less than the caret, so that UpdateCaretIndex's plus one lands just
                // after the deleted character: caret 3 in "ABCD-EFGH" gives 1, and "ABDE-FGH" then
                // gets its caret at 2.
                caretIndex = (txtBoxRedeem.CaretIndex > 1) ? txtBoxRedeem.CaretIndex - 2 : 0;
            }
            if (Key.Escape == e.Key)
            {
                this.Close();
            }
        }

        private void TxtBoxRedeem_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            var enteredText = e.Text;
            for (int i = 0; i < enteredText.Length; i++)
            {
                // Any character that is not a letter or digit, including a typed hyphen, rejects
                // the whole input; unlike the paste check, char.IsLetterOrDigit also accepts
                // non-ASCII letters.
                if (!char.IsLetterOrDigit(enteredText[i]))
                {
                    e.Handled = true;
                    break;
                }
            }
        }

        private void TxtBoxRedeem_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (JoinClassClicked)
            {
                // A ninth character is cut off so class codes stay at 8, and the caret is put back
                // at the end.
                if (txtBoxRedeem.Text.Length == 9)
                {
                    txtBoxRedeem.Text = txtBoxRedeem.Text.Remove(8);
                    txtBoxRedeem.Select(8, 0);
                    RedeemCodeVM.Instance.Message = CommonUtil.GetActualText("ERROR_SPECIAL_CHARACTER_MAX_LIMIT_REACHED_8");
                    RedeemCodeVM.Instance.MessageForeground = "Red";
                }
                else
                    RedeemCodeVM.Instance.Message = string.Empty;
            }
            else
            {
                if (previous == 1 && txtBoxRedeem.Text.Length == 18)
                {
                    RedeemCodeVM.Instance.Message = string.Empty;
                    previous = 0;
                }

                // Sixteen characters display as 19 with three hyphens, so length 20 means a 17th
                // was typed. At the end it is dropped; elsewhere the character just before the
                // caret, the one just entered, is removed.
                if (txtBoxRedeem.Text.Length == 20 && txtBoxRedeem.CaretIndex == 20)
                {
                    txtBoxRedeem.Text = txtBoxRedeem.Text.Remove(19);
                    txtBoxRedeem.Select(19, 0);
                    RedeemCodeVM.Instance.Message = CommonUtil.GetActualText("ERROR_SPECIAL_CHARACTER_MAX_LIMIT_REACHED");
                    RedeemCodeVM.Instance.MessageForeground = "Red";
                    previous = 1;
                }
                else if (txtBoxRedeem.Text.Length == 20 && txtBoxRedeem.CaretIndex < 20)
                {
                    txtBoxRedeem.Text = txtBoxRedeem.Text.Remove(txtBoxRedeem.CaretIndex - 1, 1);
                    txtBoxRedeem.Select(txtBoxRedeem.CaretIndex - 1, 0);
                    RedeemCodeVM.Instance.Message = CommonUtil.GetActualText("ERROR_SPECIAL_CHARACTER_MAX_LIMIT_REACHED");
                    RedeemCodeVM.Instance.MessageForeground = "Red";
                    previous = 1;
                }
                else
                {
                    // Any other length is rebuilt from its bare characters, which reflows the
                    // hyphens after inserts or deletes in the middle; setting Text raises this
                    // handler again, and by then the text is already in shape.
                    string access_Code = txtBoxRedeem.Text.Replace("-", string.Empty);
                    txtBoxRedeem.Text = Hyphenate(access_Code, 4);
                    UpdateCaretIndex();
                }
            }
        }

        private void UpdateCaretIndex()
        {
            if (txtBoxRedeem.CaretIndex == 0 && caretIndex == (txtBoxRedeem.Text.Length - 2)) // Used to handle when user manually select all string and press back
            {
                txtBoxRedeem.Select(txtBoxRedeem.Text.Length, 0);
                caretIndex = txtBoxRedeem.CaretIndex;
            }
            else
                txtBoxRedeem.Select(caretIndex + 1, 0);
        }

        private string Hyphenate(string str, int pos)
        {
            // Regex.Split with a capturing group returns each four-character chunk between empty
            // strings, followed by the shorter tail; dropping the empties and joining gives, e.g.,
            // "ABCDEFGHIJ" → "ABCD-EFGH-IJ".
            return string.Join("-", Regex.Split(str, "(.{" + pos + "})").Where(s => s.Length > 0));
        }
    }
}
