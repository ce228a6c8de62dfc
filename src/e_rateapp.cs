/*
 * Serializable rating-prompt states: NOTASKED, ASKLATER, HAVERATED and DONTASK.
 */
using System;

[Serializable]
public enum e_rateapp
{
    NOTASKED = 0,
    ASKLATER = 1,
    HAVERATED = 2,
    DONTASK = 3,
}
