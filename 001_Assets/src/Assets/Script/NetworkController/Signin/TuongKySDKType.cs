// What LSigninPopup's TuongKy account form is opened for.
public enum TuongKySDKType
{
    SIGNIN,
    LINK,
    UNLINK
}
