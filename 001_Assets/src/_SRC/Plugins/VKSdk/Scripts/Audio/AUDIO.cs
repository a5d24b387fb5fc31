namespace VKSdk
{
    // The game's sounds that are played by name of this list.
    public enum AUDIO
    {
        buttonclick_1
    }
}
