/*
 * Makes a gun transform follow whichever SteamVR tracked object is currently active, and turns
 * that object's button input into gun actions. Start caches the SteamVR_TrackedObject of each slot
 * in the camera rig's controller manager. FixedUpdate picks the active slot and resets the display
 * state when the slot changes, then copies the tracked pose onto the gun with an offset chosen by
 * that state. Update reads the device chosen by FixedUpdate to fire shots and to cycle either the
 * gun's sight display or this script's display state, which also decides which render model is
 * shown or hidden.
 */
using UnityEngine;

public class TrackedObjectToGunController : MonoBehaviour
{

    public Transform ControlledGun;
    /// <summary>
    /// Euler angles in degrees subtracted from the base 270, 0, 180 rotation; applied only in the
    /// two ViveControllerAs1911 states.
    /// </summary>
    public Vector3 ViveControllerGunRotationAdjust = new Vector3(35f, 0f, 0f);
    private GunManager ControlledGunManager;

    public GameObject ControllerRenderModel;
    public GameObject TrackerRenderModel;

    /// <summary>
    /// False until UpdateControllerDisplayState has found mesh renderers to apply the current state
    /// to; FixedUpdate keeps retrying while it is false.
    /// </summary>
    private bool bControllerDisplayStateInitialized = false;
    private enum ControllerDisplayStates
    {
        ViveControllerAs1911_ControllerVisible,
        ViveControllerAs1911_ControllerNotVisible,
        ViveControllerInMountOn1911_ControllerVisible,
        ViveControllerInMountOn1911_ControllerNotVisible,
        ViveTrackerInMountOn1911_TrackerVisible,
        ViveTrackerInMountOn1911_TrackerNotVisible
    }
    /// <summary>
    /// Selects the pose offset applied in FixedUpdate, and whether ControllerRenderModel or
    /// TrackerRenderModel is the model shown or hidden. Overwritten whenever a different tracked
    /// object takes control.
    /// </summary>
    private ControllerDisplayStates ControllerDisplayState = ControllerDisplayStates.ViveControllerAs1911_ControllerNotVisible;

    private SteamVR_ControllerManager ControllerManager;
    /// <summary>
    /// Parallel to ControllerManager.objects: entry i is the SteamVR_TrackedObject component of
    /// objects[i], filled once in Start.
    /// </summary>
    private SteamVR_TrackedObject[] TrackedObjectArray;
    /// <summary>
    /// Slot of the tracked object driving the gun in the current physics step, or -1 when no slot
    /// is valid.
    /// </summary>
    private int CurrentGunControlObjectIndex = -1;
    /// <summary>
    /// Input device for the active tracked object; it stays null until FixedUpdate first finds a
    /// valid slot, so Update does nothing before then.
    /// </summary>
    private SteamVR_Controller.Device Device_SteamVRController;

    private SteamVR_RenderModel RenderModel;
    private SteamVR_TrackedObject TrackedObject_SteamVR;


    private void Start()
    {
        // Needs a GameObject named [CameraRig] carrying a SteamVR_ControllerManager, and a
        // GunManager on ControlledGun; without them this fails with a null reference.
        ControllerManager = GameObject.Find("[CameraRig]").GetComponent<SteamVR_ControllerManager>();
        ControlledGunManager = ControlledGun.GetComponent<GunManager>();

        TrackedObjectArray = new SteamVR_TrackedObject[ControllerManager.objects.GetLength(0)];
        for (int iObject = 0; iObject < ControllerManager.objects.GetLength(0); iObject++)
        {
            TrackedObjectArray[iObject] = ControllerManager.objects[iObject].GetComponent<SteamVR_TrackedObject>();
        }

    }


    /// <summary>
    /// Remembers that the touchpad was already touched on an earlier frame, so a held touch fires
    /// only once.
    /// </summary>
    private bool bTouchpadAlreadyTouching = false;
    private void Update()
    {

        if (Device_SteamVRController != null)
        {

            switch (ControllerDisplayState)
            {
                // Only with the controller in the mount does the touchpad act as a trigger: one
                // shot when a touch begins, none while it is held, rearmed when the finger lifts.
                case ControllerDisplayStates.ViveControllerInMountOn1911_ControllerVisible:
                case ControllerDisplayStates.ViveControllerInMountOn1911_ControllerNotVisible:

                    //  Pull Trigger as long as touchpad is touched
                    if (Device_SteamVRController.GetTouch(SteamVR_Controller.ButtonMask.Touchpad))
                    {
                        if (!bTouchpadAlreadyTouching)
                        {
                            ControlledGunManager.FireShot();
                            bTouchpadAlreadyTouching = true;
                        }
                    }
                    else    //  Reset trigger detect
                    {
                        bTouchpadAlreadyTouching = false;
                    }

                    break;
            }


            // The trigger fires in every display state, once per touch-down.
            if (Device_SteamVRController.GetTouchDown(SteamVR_Controller.ButtonMask.Trigger))
            {
                ControlledGunManager.FireShot();
            }

            if (Device_SteamVRController.GetTouchDown(SteamVR_Controller.ButtonMask.ApplicationMenu))
            {
                // Grip acts as a modifier: menu with grip changes how this object's render model
                // is shown, menu alone changes the gun's sight display.
                if (Device_SteamVRController.GetTouch(SteamVR_Controller.ButtonMask.Grip))    //  if grip is held then controller display state is cycled
                {
                    CycleControllerDisplayState();
                    UpdateControllerDisplayState();
                }
                else
                {
                    ControlledGunManager.CycleSightDisplayState();
                    ControlledGunManager.UpdateSightDisplayState();
                }
            }
        }
    }


    private void FixedUpdate()
    {
        // Cleared every physics step so that the gun is left where it is when no tracked object is
        // valid.
        CurrentGunControlObjectIndex = -1;
        // Scanned from the highest slot down, so a valid object in a later slot wins; with three
        // slots where 0 and 2 are valid, slot 2 drives the gun.
        for (int iObject = ControllerManager.objects.GetLength(0)-1; iObject >= 0 ; iObject--)
        {
            if ((TrackedObjectArray[iObject].index != SteamVR_TrackedObject.EIndex.None) && TrackedObjectArray[iObject].isValid)
            {
                CurrentGunControlObjectIndex = iObject;

                if (TrackedObject_SteamVR != TrackedObjectArray[iObject])    //  New SteamVR_TrackedObject Found
                {
                    TrackedObject_SteamVR = TrackedObjectArray[iObject];
                    Device_SteamVRController = SteamVR_Controller.Input((int)TrackedObject_SteamVR.index);

                    // Slots 0 and 1 start in the hidden controller-as-gun state, any slot from 2
                    // up in the hidden tracker-in-mount state.
                    if (iObject >= 2)
                    {
                        ControllerDisplayState = ControllerDisplayStates.ViveTrackerInMountOn1911_TrackerNotVisible;
                    }
                    else
                    {
                        ControllerDisplayState = ControllerDisplayStates.ViveControllerAs1911_ControllerNotVisible;
                    }
                    // Shown or hidden below, and retried there until the model has a MeshRenderer.
                    bControllerDisplayStateInitialized = false;
                }

                break;
            }
        }

        if (CurrentGunControlObjectIndex >= 0)
        {
            if (!bControllerDisplayStateInitialized)
            {
                if (UpdateControllerDisplayState())
                {
                    bControllerDisplayStateInitialized = true;
                }
            }
            
            // The pose is copied first and the offsets below are applied on top of it, in the
            // gun's local space, on every step.
            ControlledGun.position = TrackedObject_SteamVR.transform.position;
            ControlledGun.rotation = TrackedObject_SteamVR.transform.rotation;

            switch (ControllerDisplayState)
            {
                case ControllerDisplayStates.ViveControllerAs1911_ControllerVisible:
                case ControllerDisplayStates.ViveControllerAs1911_ControllerNotVisible:
                    // With the default adjust of 35, 0, 0 this rotates by 235, 0, 180 degrees,
                    // shifts the gun 0.08 units down and 0.02 back along its own axes, then tilts
                    // it a further -8 degrees about x.
                    ControlledGun.Rotate( (270 - ViveControllerGunRotationAdjust.x), (0 - ViveControllerGunRotationAdjust.y), (180 - ViveControllerGunRotationAdjust.z));
                    ControlledGun.Translate(new Vector3(0, -0.08f, -0.02f));
                    ControlledGun.Rotate(-8, 0, 0);      //  Adjust so 1911 easier to grip. Grip angle directly affects accuracy.
                    break;
                case ControllerDisplayStates.ViveControllerInMountOn1911_ControllerVisible:
                case ControllerDisplayStates.ViveControllerInMountOn1911_ControllerNotVisible:
                    // The mounted controller keeps its own rotation; only its position is offset.
                    ControlledGun.Translate(new Vector3(0, -0.13f, -0.125f));
                    break;
                case ControllerDisplayStates.ViveTrackerInMountOn1911_TrackerVisible:
                case ControllerDisplayStates.ViveTrackerInMountOn1911_TrackerNotVisible:
                    // Fixed rotation that ignores ViveControllerGunRotationAdjust, followed by a
                    // local offset.
                    ControlledGun.Rotate(270, 0, 180);
                    ControlledGun.Translate(new Vector3(0, -0.095f, 0.01f));
                    break;
            }

        }
        
    }


    /// <summary>
    /// Controller states loop AsVisible, AsNotVisible, InMountVisible, InMountNotVisible and back;
    /// the two tracker states only toggle with each other, so a press never moves between
    /// controller and tracker states.
    /// </summary>
    private void CycleControllerDisplayState()
    {
        switch (ControllerDisplayState)
        {
            case ControllerDisplayStates.ViveControllerAs1911_ControllerVisible:
                ControllerDisplayState = ControllerDisplayStates.ViveControllerAs1911_ControllerNotVisible;
                break;
            case ControllerDisplayStates.ViveControllerAs1911_ControllerNotVisible:
                ControllerDisplayState = ControllerDisplayStates.ViveControllerInMountOn1911_ControllerVisible;
                break;
            case ControllerDisplayStates.ViveControllerInMountOn1911_ControllerVisible:
                ControllerDisplayState = ControllerDisplayStates.ViveControllerInMountOn1911_ControllerNotVisible;
                break;
            case ControllerDisplayStates.ViveControllerInMountOn1911_ControllerNotVisible:
                ControllerDisplayState = ControllerDisplayStates.ViveControllerAs1911_ControllerVisible;
                break;
            case ControllerDisplayStates.ViveTrackerInMountOn1911_TrackerVisible:
                ControllerDisplayState = ControllerDisplayStates.ViveTrackerInMountOn1911_TrackerNotVisible;
                break;
            case ControllerDisplayStates.ViveTrackerInMountOn1911_TrackerNotVisible:
                ControllerDisplayState = ControllerDisplayStates.ViveTrackerInMountOn1911_TrackerVisible;
                break;
        }
    }
    /// <summary>
    /// Applies the current state's visibility to every MeshRenderer under the matching render model
    /// and returns whether any were found; false means nothing was changed, and FixedUpdate calls
    /// again on a later step.
    /// </summary>
    private bool UpdateControllerDisplayState()
    {
        bool bControllerVisible = false;
        GameObject RenderModelGameObject = null;

        switch (ControllerDisplayState)
        {
            case ControllerDisplayStates.ViveControllerAs1911_ControllerVisible:
            case ControllerDisplayStates.ViveControllerInMountOn1911_ControllerVisible:
            case ControllerDisplayStates.ViveTrackerInMountOn1911_TrackerVisible:
                bControllerVisible = true;
                break;
            case ControllerDisplayStates.ViveControllerAs1911_ControllerNotVisible:
            case ControllerDisplayStates.ViveControllerInMountOn1911_ControllerNotVisible:
            case ControllerDisplayStates.ViveTrackerInMountOn1911_TrackerNotVisible:
                bControllerVisible = false;
                break;
        }

        switch (ControllerDisplayState)
        {
            case ControllerDisplayStates.ViveControllerAs1911_ControllerVisible:
            case ControllerDisplayStates.ViveControllerAs1911_ControllerNotVisible:
            case ControllerDisplayStates.ViveControllerInMountOn1911_ControllerVisible:
            case ControllerDisplayStates.ViveControllerInMountOn1911_ControllerNotVisible:
                RenderModelGameObject = ControllerRenderModel;
                break;
            case ControllerDisplayStates.ViveTrackerInMountOn1911_TrackerVisible:
            case ControllerDisplayStates.ViveTrackerInMountOn1911_TrackerNotVisible:
                RenderModelGameObject = TrackerRenderModel;
                break;
        }

        // Searches the chosen render model and its active children; a render model field left
        // unassigned makes this throw.
        MeshRenderer[] MeshRendererArray = RenderModelGameObject.GetComponentsInChildren<MeshRenderer>();

        if (MeshRendererArray.Length == 0)
        {
            return false;
        }

        foreach (Renderer mesh in MeshRendererArray)
        {
            mesh.enabled = bControllerVisible;
        }
        return true;

    }
}
