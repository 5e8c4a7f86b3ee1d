using System;
using System.Linq;
using Xunit;

public class UtilitiesTest
{
    [Fact]
    public void Base64EncodesUtf8AndDecodesItBack()
    {
        Assert.Equal("44Oe44OD44OU44O8", Base64Encoder.Encode("マッピー"));
        Assert.Equal("マッピー", Base64Encoder.Decode("44Oe44OD44OU44O8"));
        Assert.Throws<FormatException>(() => Base64Encoder.Decode("not base64!"));
    }

    [Fact]
    public void MyRandomGivesBothValuesAboutHalfTheTime()
    {
        int trues = Enumerable.Range(0, 2000).Count(_ => MyRandom.GetBool());
        Assert.InRange(trues, 800, 1200);
    }
}
