/*
 * Event and state codes. All values are even, and both sequences have gaps.
 */
using System;

[Serializable]
public enum m_Events
{
    TRACKER_ENTER = 0,
    TRACKER_EXIT = 2,
    ONSCREEN = 10,
    OFFSCREEN = 12,
    TAKENOFF = 14,
}

[Serializable]
public enum m_States
{
    LANDED = 0,
    TAKEOFF = 2,
    CHASING = 4,
    ATTACK = 6,
    IDLE = 8,
}
