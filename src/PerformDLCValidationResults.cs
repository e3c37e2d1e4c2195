/// <summary>
/// Carries a success flag and the IDs of the bundles that were granted.
/// </summary>
public class PerformDLCValidationResults
{
    public bool success;
    public string[] grantedBundleIds;
}
