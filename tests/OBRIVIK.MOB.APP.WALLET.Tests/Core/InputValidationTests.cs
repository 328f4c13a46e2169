/*
 * Pins down the sign-in and registration field checks with xUnit rows giving each input and its
 * expected result. The rows cover email, password at two strictness levels, name, and date of
 * birth for both adulthood and a valid range.
 */
using System;
using OBRIVIK.MOB.APP.WALLET.Helpers;
using Xunit;

namespace OBRIVIK.MOB.APP.WALLET.Tests.Core
{
    /// <summary>
    /// The field checks of sign-in and registration (Helpers/Extensions.cs and DateTimeExtensions.cs).
    /// </summary>
    public class InputValidationTests
    {
        [Theory]
        [InlineData("user@example.com", true)]
        [InlineData("First.Last+tag@Mail.Example.MX", true)]
        [InlineData("user@example.com\n", true)]
        [InlineData("user@example", false)]
        [InlineData("user@@example.com", false)]
        [InlineData("user name@example.com", false)]
        [InlineData("user@-example.com", false)]
        [InlineData("", false)]
        [InlineData(null, false)]
        public void IsValidEmail(string email, bool expected)
        {
            // The null row calls the extension on a null receiver and expects false, not an
            // exception.
            Assert.Equal(expected, email.IsValidEmail());
        }

        [Theory]
        [InlineData("Abcdef12", true, true)]
        [InlineData("a", true, true)]
        [InlineData("Abcdef12\n", true, false)]
        [InlineData("Abc def12", false, false)]
        [InlineData("Abcdéf12", false, false)]
        [InlineData("Abcdef1!", false, false)]
        [InlineData("", false, false)]
        [InlineData(null, false, false)]
        public void IsValidPassword(string password, bool expected, bool expectedOnlyLettersNumbers)
        {
            Assert.Equal(expected, password.IsValidPassword());
            Assert.Equal(expectedOnlyLettersNumbers, password.IsValidPasswordOnlyLettersNumbers());
        }

        [Theory]
        [InlineData("Ana", true)]
        [InlineData("José!", true)]
        [InlineData("R2", true)]
        [InlineData("Éñ", false)]
        [InlineData("!- .", false)]
        [InlineData("", false)]
        public void IsValidName(string name, bool expected)
        {
            Assert.Equal(expected, name.IsValidName());
        }

        [Theory]
        [InlineData(18, 0, true, true)]
        [InlineData(18, 1, false, true)]
        [InlineData(30, 0, true, true)]
        [InlineData(100, 0, true, true)]
        [InlineData(100, -1, true, false)]
        [InlineData(0, 0, false, true)]
        public void DateOfBirth(int yearsAgo, int daysLater, bool expectedAdult, bool expectedValid)
        {
            // With yearsAgo 18 and daysLater 0 the 18th birthday is today, which counts as adult,
            // while daysLater 1 moves it to tomorrow. One day earlier than 100 years is out of the
            // valid range. A birth today is valid but not adult.
            DateTime? dateOfBirth = DateTime.Today.AddYears(-yearsAgo).AddDays(daysLater);

            Assert.Equal(expectedAdult, dateOfBirth.IsDateOfBirthOfAnAdult());
            Assert.Equal(expectedValid, dateOfBirth.IsDateOfBirthValid());
        }

        [Fact]
        public void DateOfBirthMissing()
        {
            DateTime? dateOfBirth = null;

            // A missing date fails both checks rather than throwing.
            Assert.False(dateOfBirth.IsDateOfBirthOfAnAdult());
            Assert.False(dateOfBirth.IsDateOfBirthValid());
        }
    }
}
