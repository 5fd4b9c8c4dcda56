// Stand-in for the SteamVR plugin and the Vive devices, which are not rebuilt here: only the
// members that the scripts and the example call. No device exists: the host (the example) hands
// each Device the buttons held in this frame.
using System.Collections.Generic;
using UnityEngine;

public class SteamVR_ControllerManager : MonoBehaviour
{
    // The tracked objects' GameObjects in slot order.
    public GameObject[] objects;
}

public class SteamVR_TrackedObject : MonoBehaviour
{
    public enum EIndex
    {
        None = -1,
        Hmd,
        Device1,
        Device2,
        Device3
    }

    public EIndex index = EIndex.None;
    public bool isValid;
}

public class SteamVR_RenderModel : MonoBehaviour
{
}

public class SteamVR_Controller
{
    public static class ButtonMask
    {
        public const ulong ApplicationMenu = 1;
        public const ulong Grip = 2;
        public const ulong Touchpad = 4;
        public const ulong Trigger = 8;
    }

    public class Device
    {
        private ulong ButtonsHeld;
        private ulong ButtonsHeldBefore;

        // Called by the host once a frame with the buttons held in that frame.
        public void Update(ulong buttonsHeld)
        {
            ButtonsHeldBefore = ButtonsHeld;
            ButtonsHeld = buttonsHeld;
        }

        public bool GetTouch(ulong buttonMask)
        {
            return (ButtonsHeld & buttonMask) != 0;
        }

        public bool GetTouchDown(ulong buttonMask)
        {
            return GetTouch(buttonMask) && (ButtonsHeldBefore & buttonMask) == 0;
        }
    }

    private static readonly Dictionary<int, Device> Devices = new Dictionary<int, Device>();

    public static Device Input(int deviceIndex)
    {
        if (!Devices.TryGetValue(deviceIndex, out Device FoundDevice))
        {
            FoundDevice = Devices[deviceIndex] = new Device();
        }
        return FoundDevice;
    }
}
