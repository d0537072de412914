/*
 * Five lowercase names whose ToString text matches their spelling exactly.
 */
using System;

namespace iService.Enum
{
    public enum Operators
    {
        eq, gt, lt, contains, startwith
    }
}
