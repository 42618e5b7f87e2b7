using evranex.com.magic.commands;
using Xunit;

namespace Program.Tests
{
    // The sign-in commands are gated the way LoginVM gates them: CanExecute reads a flag the view
    // model changes later (AllowLogin), so the answer must follow the flag, not the value it had
    // when the command was made. CanExecuteChanged goes through WPF's CommandManager and is not
    // reachable here.
    public class DelegateCommandTests
    {
        [Fact]
        public void CanExecuteFollowsTheGateAndExecuteRunsTheAction()
        {
            bool bAllowLogin = false;
            int iRuns = 0;
            DelegateCommand objCommand = new DelegateCommand(() => iRuns++, () => bAllowLogin);

            Assert.False(objCommand.CanExecute(null));
            bAllowLogin = true;
            Assert.True(objCommand.CanExecute(null));

            objCommand.Execute(null);
            Assert.Equal(1, iRuns);
        }
    }
}
