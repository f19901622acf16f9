/*
 * Declares a Boolean callback over an hwnd and lParam, plus an encode/decode mode.
 */
using System;

namespace sellario
{
    public delegate Boolean CallBack(int hwnd, int lParam);
    public enum DiscuzAuthcodeMode
    {
        Encode,
        Decode
    }
}
