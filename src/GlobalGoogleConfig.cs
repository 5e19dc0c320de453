using Google;

/// <summary>
/// Global google sign-in config
/// </summary>
public class GlobalGoogleConfig
{
    /// <summary>
    /// Shared Google Sign-In settings. This is a static field, so it stays null until something
    /// assigns it.
    /// </summary>
    public static GoogleSignInConfiguration Configuration;
}
