/*
 * Callback handed to the device through SetNotificationObject, whose NotifyClient receives a
 * current value and its maximum.
 */
using System;
using System.Runtime.InteropServices;

namespace ArgonLibrary
{
    [Guid("2ABE940D-81EB-4a17-9F39-EB1065D8B4D2")]
    public interface IBradevexNotificationObject
    {
        [DispId(1)]
        void NotifyClient(int currentValue, int maxValue);
    }
}
