/// <summary>
/// Where the Flurry adapters place an ad; FlurryAndroidAdapter maps each to a Flurry placement.
/// </summary>
public enum FlurryAdPlace
{
    Top,
    Fullscreen
}
