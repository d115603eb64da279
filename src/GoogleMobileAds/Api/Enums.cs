namespace GoogleMobileAds.Api
{
    /// <summary>
    /// Represents the gender of a user.
    /// </summary>
    public enum Gender
    {
        Unknown,
        Male,
        Female
    }

    /// <summary>
    /// CustomTemplate is the only native ad type listed.
    /// </summary>
    public enum NativeAdType
    {
        CustomTemplate
    }
}
