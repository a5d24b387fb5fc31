/// <summary>A condition of a room search: the room variable named key equals value.</summary>
public class SfsRoomFillter
{
    public string key;
    public string value;
}
