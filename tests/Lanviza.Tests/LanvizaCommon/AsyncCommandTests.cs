/*
 * Checks, through the ICommand interface, that an AsyncCommand<int> reports it cannot execute when
 * given null, since null is no valid int.
 */
using System.Threading.Tasks;
using System.Windows.Input;
using Lanviza.Common;
using Xunit;

namespace Lanviza.Tests.LanvizaCommon
{
    public class AsyncCommandTests
    {
        [Fact]
        public void NullParameterForAValueTypeCannotExecute()
        {
            ICommand command = new AsyncCommand<int>(i => Task.CompletedTask);

            Assert.False(command.CanExecute(null));
        }
    }
}
