 
/// <summary>
/// Holds one play slip line: the position number, the stake and the payout.
/// </summary>
public class DCSlipData
{
    public int playNo;
    public double playAmount;
    public double winAmount;
}
