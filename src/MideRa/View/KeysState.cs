/*
 * Polls WPF's current Keyboard and Mouse state to report whether Ctrl, Shift or the left mouse
 * button is down right now; either left or right modifier key counts as held.
 */
using System.Windows.Input;

namespace MideRa.View
{
    public static class KeysState
    {
        public static bool IsCtrlHold
        {
            get { return Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl); }
        }
        public static bool IsShiftHold
        {
            get { return Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift); }
        }
        public static bool IsLeftMouseButtonHold
        {
            get { return Mouse.LeftButton == MouseButtonState.Pressed; }
        }
    }
}
