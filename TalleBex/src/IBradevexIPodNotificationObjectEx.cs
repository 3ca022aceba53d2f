/*
 * Defines a COM callback through which a client receives integer notification codes.
 */
using System.Runtime.InteropServices;

namespace TalleBex
{
    [GuidAttribute("D77723A7-62E9-4ab9-9A15-F6AD9D0549B4")]
    public interface IBradevexIPodNotificationObjectEx
    {
        [DispId(1)]
        void NotifyClient(int NotifyCode);
    };
}
