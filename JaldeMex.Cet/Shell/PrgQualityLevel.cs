namespace JaldeMex.Cet.Shell
{
    /// <summary>
    /// How far along a product is: alpha, beta or release.
    /// </summary>
    public enum PrgQualityLevel
    {
        Alpha,
        Beta,
        Release
    }
}
