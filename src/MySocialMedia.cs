/// <summary>
/// The "socialMedia" login parameter: which account a login goes through. Same values as
/// Constants.SOCIAL_MEDIA_*.
/// </summary>
public enum MySocialMedia
{
    Facebook = Constants.SOCIAL_MEDIA_FACEBOOK,
    Google = Constants.SOCIAL_MEDIA_GOOGLE_PLAY,
}
