// What LSigninPopupCallania's GameTV account form is opened for.
public enum GTVIDSDKType
{
    SIGNIN,
    LINK,
    UNLINK,
    LIVETV
}
