/// <summary>
/// Device orientations numbered from one, so a default value of zero names no member.
/// </summary>
public enum iPhoneOrientation
{
    Unknown = 1,
    Portrait = 2,
    PortraitUpsideDown = 3,
    LandscapeLeft = 4,
    LandscapeRight = 5,
    FaceUp = 6,
    FaceDown = 7,
}
