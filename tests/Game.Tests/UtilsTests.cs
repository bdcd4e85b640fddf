/*
 * Checks that Utils.CompareVersions compares dotted versions number by number, returning -1, 0 or
 * 1.
 */
using Xunit;

public class UtilsTests
{
	[Fact]
	public void CompareVersionsOrdersByEachNumber()
	{
		Assert.Equal(-1, Utils.CompareVersions("1.5.9", "1.6.0"));
		Assert.Equal(1, Utils.CompareVersions("1.10.0", "1.9.3"));
		Assert.Equal(0, Utils.CompareVersions("1.6.2", "1.6.2"));
	}
}
