using Base;

/// <summary>
/// The AdMob ad provider; the ADS base does the rest.
/// </summary>
public class AdMobADS : ADS
{
    public static int ID = 1008635450;

    public AdMobADS() : base(ID)
    {
    }
}
