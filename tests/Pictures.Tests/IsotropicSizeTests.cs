/*
 * Checks IsotropicSize: 400 x 200 fits a 100 x 100 box as 100 x 50; 30 x 60 stays as it is with
 * false and is enlarged to 50 x 100 with true.
 */
using System.Drawing;
using Pictures;
using Xunit;

public class IsotropicSizeTests
{
    [Fact]
    public void ScalingKeepsAspectRatioWithinTheBox()
    {
        Assert.Equal(new Size(100, 50), IsotropicSize.GetIsotropicSize(new Size(400, 200), new Size(100, 100), false));
        Assert.Equal(new Size(30, 60), IsotropicSize.GetIsotropicSize(new Size(30, 60), new Size(100, 100), false));
        Assert.Equal(new Size(50, 100), IsotropicSize.GetIsotropicSize(new Size(30, 60), new Size(100, 100), true));
    }
}
