/*
 * Flags enum, so values combine bitwise; None is 0 and Miniquests is bit 1.
 */
using System;

namespace GalsaNia.Quatatia.Modules.Settings
{
    [Flags]
    public enum NotificationFilter
    {
        None = 0,
        Miniquests = 1
    }
}
