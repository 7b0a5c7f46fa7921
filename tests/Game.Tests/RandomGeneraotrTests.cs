/*
 * Checks that two generators built with seed 42 give equal RandRangeInt results over 20 draws, and
 * that RandRangeInt(5, 10) stays within 5..10 over 1000 draws.
 */
using Xunit;

public class RandomGeneraotrTests
{
    [Fact]
    public void SameSeedSameSequence()
    {
        RandomGeneraotr a = new RandomGeneraotr(42), b = new RandomGeneraotr(42);
        for (int i = 0; i < 20; ++i)
        {
            Assert.Equal(a.RandRangeInt(0, 1000), b.RandRangeInt(0, 1000));
        }
    }

    [Fact]
    public void RandRangeIntStaysInRange()
    {
        RandomGeneraotr r = new RandomGeneraotr(7);
        for (int i = 0; i < 1000; ++i)
        {
            Assert.InRange(r.RandRangeInt(5, 10), 5, 10);
        }
    }
}
