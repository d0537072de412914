/*
 * Two upload modes: New is 0 and the default, Update 1.
 */
using System;

namespace iService.Enum
{
    public enum UploadType
    {
        New,
        Update
    }
}
