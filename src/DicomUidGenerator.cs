/*
 * Exposes the public DICOM UID generator under this namespace: both properties forward to it, and
 * Init passes its arguments on after filling a null serial number from a Wall root setting.
 */
using System;
using Zentevik.EvvaVex.Private.Interfaces.Utilities;
using Zentevik.EvvaVex.Private.Base.Utilities.Logging;
using Generate = Zentevik.EvvaVex.Public.Base.Foundation.ToolKit.Dicom.DicomUIDGenerator;

namespace Zentevik.EvvaVex.Private.Base.Utilities {
    [ControlledByTqt("This private class/interface will become public. Breaking changes need review by TQT.")]
    public class DicomUIDGenerator {
        public static bool Initialized => Zentevik.EvvaVex.Public.Base.Foundation.ToolKit.Dicom.DicomUIDGenerator.Initialized;

        public static String DicomUID {
            get { return Zentevik.EvvaVex.Public.Base.Foundation.ToolKit.Dicom.DicomUIDGenerator.DicomUID; }
        }

        public static void Init(string implementationClassUID, string equipmentDeviceSerialNumber) {
            if (equipmentDeviceSerialNumber == null) {
                // Only a null serial number triggers this lookup; an empty string is passed
                // through unchanged, and the lookup itself may return null.
                equipmentDeviceSerialNumber = BootStrapping.Wall.RootGetString("defaultEquipmentDeviceSerialNumber", null);
                if (equipmentDeviceSerialNumber != null) {
                    // The warning is logged only when the setting supplied a value.
                    Log.LogInfoAlways(LogEvent.unknown, "WARNING: Wall is in use for equipment device serial number with value " + equipmentDeviceSerialNumber);
                }
            }
            // Receives the caller's serial number, else the Wall value, else null.
            Generate.Init(implementationClassUID, equipmentDeviceSerialNumber);
        }
    }
}
