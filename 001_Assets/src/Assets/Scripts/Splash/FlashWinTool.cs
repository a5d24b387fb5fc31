using System;

/// <summary>Flashes the game's window in the Windows task bar when an opponent comes in. This machine gives the game no
/// window (GetProcessWnd finds none), so there is nothing to flash.</summary>
public class FlashWinTool
{
    public static IntPtr GetProcessWnd()
    {
        return IntPtr.Zero;
    }

    public static void FlashWindow(IntPtr hWnd)
    {
    }
}
