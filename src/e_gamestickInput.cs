/*
 * Serializable gamestick input codes, where zero means no input.
 */
using System;

[Serializable]
internal enum e_gamestickInput
{
    GS_NONE = 0,
    GS_LEFT = 1,
    GS_RIGHT = 2,
    GS_SELECT = 3,
    GS_CANCEL = 4,
    GS_BACK_BUTTON = 5,
}
