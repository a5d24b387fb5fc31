// How the user signed in, kept as a number in SSetting.signinType: 0 is none (no auto sign-in), a new
// install's -2 becomes 1, a play-now sign-in.
public enum SigninType
{
    NONE = 0,
    GUEST = 1,
    TUONGKY = 2,
    GAMETV = 3,
    FACEBOOK = 4,
    APPLEID = 5,
    GAPO = 6,
    FACEBOOKINSTANT = 7
}
