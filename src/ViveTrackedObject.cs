/*
 * Finds, each frame, which slot of the camera rig's controller manager has an assigned
 * tracked-object index, preferring the highest slot; Start caches each slot's
 * SteamVR_TrackedObject for that scan.
 */
using UnityEngine;

public class ViveTrackedObject : MonoBehaviour
{

    public SteamVR_RenderModel RenderModel;

    private SteamVR_ControllerManager ControllerManager;
    private SteamVR_TrackedObject CurrentGunControlObject;
    private SteamVR_TrackedObject[] TrackedObjectArray;


    // Use this for initialization
    void Start()
    {
        ControllerManager = GameObject.Find("[CameraRig]").GetComponent<SteamVR_ControllerManager>();
        TrackedObjectArray = new SteamVR_TrackedObject[ControllerManager.objects.GetLength(0)];
        for (int iObject = 0; iObject < ControllerManager.objects.GetLength(0); iObject++)
        {
            TrackedObjectArray[iObject] = ControllerManager.objects[iObject].GetComponent<SteamVR_TrackedObject>();
        }
    }


    void Update()
    {
        // Scans from the last slot down and stops at the first slot whose index is set.
        for (int iObject = ControllerManager.objects.GetLength(0) - 1; iObject >= 0; iObject--)
        {
            // Only an assigned index is checked here, not isValid; if no slot is assigned the
            // previous choice is kept.
            if (TrackedObjectArray[iObject].index != SteamVR_TrackedObject.EIndex.None)
            {
                CurrentGunControlObject = TrackedObjectArray[iObject];
                break;
            }
        }
    }


}
