/*
 * Names NVMe log pages by numeric identifier: pages 1 to 8 run in sequence, while reservation and
 * sanitize sit at 128 and 129.
 */
using Microsoft.Win32.SafeHandles;
using System.Security;

namespace CoveUnmanaged
{
    public enum NVME_LOG_PAGE : uint
    {
        ERROR_INFO = 1,
        HEALTH_INFO = 2,
        FIRMWARE_SLOT_INFO = 3,
        CHANGED_NAMESPACE_LIST = 4,
        COMMAND_EFFECTS = 5,
        DEVICE_SELF_TEST = 6,
        TELEMETRY_HOST_INITIATED = 7,
        TELEMETRY_CTLR_INITIATED = 8,
        RESERVATION_NOTIFICATION = 128,
        SANITIZE_STATUS = 129
    }
}
