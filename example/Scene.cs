using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Does Unity's and SteamVR's part: builds the scene, starts the scripts, and runs one frame at a
/// time with the tracking and buttons that the host hands it.
/// </summary>
public class Scene
{

    public GameObject[] TrackedObjects = new GameObject[3];
    public GameObject Gun = new GameObject("1911");
    public GameObject BulletPrefab = new GameObject("Bullet");
    public GameObject SightModel = new GameObject("Sight");
    public GameObject ControllerRenderModel = RenderModel("Controller");
    public GameObject TrackerRenderModel = RenderModel("Tracker");
    public TrackedObjectToGunController GunController;
    public ViveTrackedObject ViveTrackedObject;
    public _FPS.FPSMonitor FPSMonitor = new _FPS.FPSMonitor();
    private int FrameNumber = 0;

    public Scene()
    {
        // Slots 0 and 1 are the hand controllers and slot 2 the tracker.
        for (int iObject = 0; iObject < TrackedObjects.Length; iObject++)
        {
            TrackedObjects[iObject] = new GameObject("TrackedObject" + iObject);
            TrackedObjects[iObject].AddComponent<SteamVR_TrackedObject>();
            // Nothing is held when the scene starts.
            SteamVR_Controller.Input(iObject + 1).Update(0);
        }
        new GameObject("[CameraRig]").AddComponent<SteamVR_ControllerManager>().objects = TrackedObjects;

        GunManager ControlledGunManager = Gun.AddComponent<GunManager>();
        ControlledGunManager.BulletPrefab = BulletPrefab;
        ControlledGunManager.SightModel = SightModel;
        SightModel.AddComponent<MeshRenderer>();

        GameObject Player = new GameObject("Player");
        GunController = Player.AddComponent<TrackedObjectToGunController>();
        GunController.ControlledGun = Gun.transform;
        GunController.ControllerRenderModel = ControllerRenderModel;
        GunController.TrackerRenderModel = TrackerRenderModel;
        ViveTrackedObject = Player.AddComponent<ViveTrackedObject>();

        Call(GunController, "Start");
        Call(ViveTrackedObject, "Start");
    }

    // SteamVR's render models hold their meshes in children.
    private static GameObject RenderModel(string Name)
    {
        GameObject Model = new GameObject(Name);
        GameObject Mesh = new GameObject(Name + "Mesh");
        Mesh.AddComponent<MeshRenderer>();
        Mesh.transform.SetParent(Model.transform);
        return Model;
    }

    // Unity calls the scripts' private methods by name.
    private static void Call(MonoBehaviour Script, string MethodName)
    {
        Script.GetType().GetMethod(MethodName, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(Script, null);
    }

    /// <summary>
    /// Turns the tracked object in Slot on or off, at this pose and with these buttons held.
    /// </summary>
    public void SetTracking(int Slot, bool bOn, Vector3 Position, Quaternion Rotation, ulong ButtonsHeld)
    {
        SteamVR_TrackedObject TrackedObject = TrackedObjects[Slot].GetComponent<SteamVR_TrackedObject>();
        TrackedObject.index = bOn ? (SteamVR_TrackedObject.EIndex)(Slot + 1) : SteamVR_TrackedObject.EIndex.None;
        TrackedObject.isValid = bOn;
        TrackedObject.transform.position = Position;
        TrackedObject.transform.rotation = Rotation;
        SteamVR_Controller.Input(Slot + 1).Update(bOn ? ButtonsHeld : 0);
    }

    public void Step()
    {
        Call(GunController, "FixedUpdate");
        Call(GunController, "Update");
        Call(ViveTrackedObject, "Update");
        FPSMonitor.FramePulse();
        FrameNumber++;
    }

    /// <summary>
    /// Runs one frame of the form "slot x y z rotX rotY rotZ [buttons]" and describes the result.
    /// Slot -1 means nothing is tracked.
    /// </summary>
    public string Frame(string Line)
    {
        string[] Words = Line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        int Slot = int.Parse(Words[0]);
        float[] Pose = Words[1..7].Select(w => float.Parse(w, CultureInfo.InvariantCulture)).ToArray();
        ulong ButtonsHeld = 0;
        foreach (string ButtonName in Words[7..])
        {
            ButtonsHeld |= (ulong)(typeof(SteamVR_Controller.ButtonMask).GetField(ButtonName)?.GetValue(null)
                ?? throw new FormatException("Unknown button: " + ButtonName));
        }
        for (int iObject = 0; iObject < TrackedObjects.Length; iObject++)
        {
            SetTracking(iObject, iObject == Slot, new Vector3(Pose[0], Pose[1], Pose[2]), Quaternion.Euler(Pose[3], Pose[4], Pose[5]), ButtonsHeld);
        }
        Step();

        Vector3 p = Gun.transform.position;
        Quaternion q = Gun.transform.rotation;
        return string.Create(CultureInfo.InvariantCulture,
            $"{FrameNumber} gun ({p.x:F3}, {p.y:F3}, {p.z:F3}) ({q.x:F3}, {q.y:F3}, {q.z:F3}, {q.w:F3}) shots {Shots()} controller {Shown(ControllerRenderModel)} tracker {Shown(TrackerRenderModel)} sight {Shown(SightModel)} fps {FPSMonitor.FPS:F1}");
    }

    /// <summary>
    /// The bullets in the scene: the clones that FireShot made of this scene's prefab.
    /// </summary>
    public int Shots()
    {
        return UnityEngine.Object.FindObjectsOfType<GameObject>().SkipWhile(o => o != BulletPrefab).Count(o => o.name == BulletPrefab.name + "(Clone)");
    }

    public static string Shown(GameObject Model)
    {
        return Model.GetComponentsInChildren<MeshRenderer>()[0].enabled ? "shown" : "hidden";
    }
}
