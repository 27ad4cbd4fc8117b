namespace GoogleMobileAds.Api
{
    // Signals a user's gender.
    public enum Gender
    {
        /// <summary>
        /// Unknown is 0, so it is the default of an unset Gender.
        /// </summary>
        Unknown,
        Male,
        Female,
    }
}
