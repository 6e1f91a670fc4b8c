/*
 * Checks the validation rules on their own and inside ValidatableObject fields: personal numbers,
 * the monitor limits, the order of error messages, comparisons with another field, and minimum
 * length.
 */
using ObveDex.Core;

namespace ObveDex.Tests;

public class CoreValidationRulesTests
{
    /// <summary>
    /// Accepted: twelve digits, or eight digits, a dash and four more. Rejected: ten digits, a
    /// space or a letter in place of the dash or a digit, and null.
    /// </summary>
    [Theory]
    [InlineData("199001011234", true)]
    [InlineData("19900101-1234", true)]
    [InlineData("9001011234", false)]
    [InlineData("19900101 1234", false)]
    [InlineData("19900101123a", false)]
    [InlineData(null, false)]
    public void PersonalNumberNeedsTwelveDigits(string value, bool valid)
    {
        Assert.Equal(valid, new IsValidPNrRule<string>("fel").Check(value));
    }

    /// <summary>
    /// Only a bare ten-digit number is refused here; the dash form, other digit counts and null all
    /// pass.
    /// </summary>
    [Theory]
    [InlineData("9001011234", false)]
    [InlineData("900101-1234", true)]
    [InlineData("12345678", true)]
    [InlineData(null, true)]
    public void TenDigitPersonalNumberIsRefused(string value, bool valid)
    {
        Assert.Equal(valid, new IfPNrAndValidRule<string>("fel").Check(value));
    }

    // The monitor popup's limits: digits only, 2..999, and the upper limit above the lower one.
    [Theory]
    [InlineData("5", "10", true, true)]
    [InlineData("", "", true, true)]
    [InlineData("1", "10", false, true)]
    [InlineData("5", "1000", true, false)]
    [InlineData("10", "10", true, false)]
    [InlineData("-5", "10", false, true)]
    public void MonitorLimitsAreNumbersInRangeWithUpperAboveLower(string lower, string upper, bool lowerValid, bool upperValid)
    {
        var lowerValue = new ValidatableObject<string>([new IsEmptyOrNumberRule<string>("siffror"), new IsEmptyOrInRangeRule<string>(2, 999, "intervall")]) { Value = lower };
        // The third rule compares with lowerValue, so the case "10" and "10" fails the upper field
        // even though both values are in range.
        var upperValue = new ValidatableObject<string>([new IsEmptyOrNumberRule<string>("siffror"), new IsEmptyOrInRangeRule<string>(2, 999, "intervall"),
            new IsLowerThanRuleInversely<string>(lowerValue, "undre är högre")]) { Value = upper };

        Assert.Equal(lowerValid, lowerValue.Validate());
        Assert.Equal(upperValid, upperValue.Validate());
    }

    [Fact]
    public void FailedRulesGiveTheirMessagesInOrder()
    {
        // "x" breaks both rules, so Errors holds both messages in the rules' order and Error is
        // the first one.
        var field = new ValidatableObject<string>([new IsEmptyOrNumberRule<string>("siffror"), new IsEmptyOrInRangeRule<string>(2, 999, "intervall")]) { Value = "x" };

        Assert.False(field.Validate());
        Assert.Equal(["siffror", "intervall"], field.Errors);
        Assert.Equal("siffror", field.Error);
    }

    /// <summary>
    /// "5" passes against "10", which shows the comparison is numeric, since as text "5" sorts
    /// after "10". An empty other field lets the value pass.
    /// </summary>
    [Theory]
    [InlineData("5", "10", true)]
    [InlineData("10", "10", false)]
    [InlineData("11", "10", false)]
    [InlineData("11", "", true)]
    public void LowerThanComparesWithTheOtherField(string value, string other, bool valid)
    {
        var otherField = new ValidatableObject<string> { Value = other };
        Assert.Equal(valid, new IsLowerThanRule<string>(otherField, "fel").Check(value));
    }

    /// <summary>
    /// The comparison is case-sensitive, and null counts as equal to an empty string.
    /// </summary>
    [Theory]
    [InlineData("hemligt", "hemligt", true)]
    [InlineData("hemligt", "Hemligt", false)]
    [InlineData(null, "", true)]
    public void EqualToComparesWithTheOtherField(string value, string other, bool valid)
    {
        var otherField = new ValidatableObject<string> { Value = other };
        Assert.Equal(valid, new IsEqualToRule<string>(otherField, "fel").Check(value));
    }

    /// <summary>
    /// Spaces are trimmed before counting, so "  abc  " has seven characters but only three letters
    /// and fails a minimum of four.
    /// </summary>
    [Theory]
    [InlineData("abcd", true)]
    [InlineData("  abc  ", false)]
    [InlineData(null, false)]
    public void MinimumLengthCountsTrimmedText(string value, bool valid)
    {
        Assert.Equal(valid, new IsMinimumLengthRule<string>(4, "fel").Check(value));
    }
}
