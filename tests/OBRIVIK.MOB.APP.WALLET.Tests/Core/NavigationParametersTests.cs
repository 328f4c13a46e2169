using OBRIVIK.MOB.APP.WALLET.Models;
using Xunit;

namespace OBRIVIK.MOB.APP.WALLET.Tests.Core
{
    /// <summary>
    /// What a screen receives when a navigation parameter it reads was not given.
    /// </summary>
    public class NavigationParametersTests
    {
        [Fact]
        public void MissingOrOtherTypeGivesDefault()
        {
            var user = new UserDto();
            var parameters = new NavigationParameters { { 1, "text" } };

            Assert.Same(user, parameters.GetValue<UserDto>(0, user));
            Assert.Same(user, parameters.GetValue<UserDto>(1, user));
            Assert.Equal(7, parameters.GetValue(2, 7));
            Assert.Null(parameters.GetValue<UserDto>(0));
        }
    }
}
