public enum JoinRoomStatus
{
    SUCCESS,
    LAST_ROOM_MISING,
    ROOM_MISING,
    LAG,
    WRONG_PASSWORD,
    NOT_ENOUGH_MONEY
}
