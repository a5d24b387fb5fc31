// What LSigninPopupCallania's GameTV account form is opened for: it signs in on LIVETV, so SIGNIN is LIVETV.
public enum GTVIDSDKType
{
    LINK,
    UNLINK,
    LIVETV,
    SIGNIN = LIVETV
}
