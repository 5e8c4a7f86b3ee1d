/*
 * Checks that Base64Encoder round-trips UTF-8 text and rejects bad input, and that
 * MyRandom.GetBool is roughly fair.
 */
using System;
using System.Linq;
using Xunit;

public class UtilitiesTest
{
    [Fact]
    public void Base64EncodesUtf8AndDecodesItBack()
    {
        Assert.Equal("44GT44KT44Gr44Gh44Gv", Base64Encoder.Encode("こんにちは"));
        Assert.Equal("こんにちは", Base64Encoder.Decode("44GT44KT44Gr44Gh44Gv"));
        Assert.Throws<FormatException>(() => Base64Encoder.Decode("not base64!"));
    }

    [Fact]
    public void MyRandomGivesBothValuesAboutHalfTheTime()
    {
        int trues = Enumerable.Range(0, 2000).Count(_ => MyRandom.GetBool());
        // 2000 draws expect about 1000 true results, and 800 to 1200 allows 40% to 60%.
        Assert.InRange(trues, 800, 1200);
    }
}
