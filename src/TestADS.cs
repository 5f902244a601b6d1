using Base;

/// <summary>
/// The test ad provider; the ADS base does the rest.
/// </summary>
public class TestADS : ADS
{
    public static int ID = 1008635449;

    public TestADS() : base(ID)
    {
    }
}
