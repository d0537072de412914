// Stands in for the phone (Xamarin.Essentials): the errors the app catches from device calls.
using System;

namespace Xamarin.Essentials
{
    /// <summary>
    /// The device has no such feature.
    /// </summary>
    public class FeatureNotSupportedException : NotSupportedException
    {
    }

    /// <summary>
    /// The feature is switched off on the device.
    /// </summary>
    public class FeatureNotEnabledException : InvalidOperationException
    {
    }

    /// <summary>
    /// A permission the call needs is not held.
    /// </summary>
    public class PermissionException : UnauthorizedAccessException
    {
    }
}
