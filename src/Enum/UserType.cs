/*
 * Two kinds: User is 0 and the default, Customer 1.
 */
using System;

namespace iService.Enum
{
    public enum UserType
    {
        User,
        Customer
    }
}
