/*
 * Serializable quality levels from LOWEST (0) up to ULTRA (4), plus NOTUSED.
 */
using System;

[Serializable]
public enum e_quality
{
    LOWEST = 0,
    LOW = 1,
    NORMAL = 2,
    HIGH = 3,
    ULTRA = 4,
    NOTUSED = 5,
}
