/*
 * Each test builds a fresh Scene and drives it in one of two ways. Frame lines turn on at most the
 * one slot they name, while SetTracking followed by Step can leave two slots valid in the same
 * frame. The assertions read back the gun's transform, the bullet count from Shots, the first mesh
 * renderer of a model through Shown, and the FPS monitor. A button counts only on the frame it
 * goes from released to held, so several tests send a frame without it before pressing again.
 */
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;
using Xunit;

// One class, so that the scenes, which share the stand-ins' static objects and devices, run one
// after another.
public class SceneTests
{

    /// <summary>
    /// Compares each coordinate after rounding both values to three decimal places, so an expected
    /// 0.9377 passes for any result that also rounds to 0.938.
    /// </summary>
    private static void AssertAt(Transform Moved, float x, float y, float z)
    {
        Assert.Equal(x, Moved.position.x, 3);
        Assert.Equal(y, Moved.position.y, 3);
        Assert.Equal(z, Moved.position.z, 3);
    }

    [Fact]
    public void GunTakesThePoseOfTheHighestValidSlot()
    {
        Scene GameScene = new Scene();
        // Slot 0 at (0, 1, 0) with no rotation puts the gun 0.0623 below the controller and at z
        // -0.0541.
        GameScene.Frame("0 0 1 0 0 0 0");
        AssertAt(GameScene.Gun.transform, 0f, 0.9377f, -0.0541f);

        // Slots 0 and 2 are both valid in this one step, and the gun takes the pose set for slot
        // 2: 0.01 above it and at z -0.095.
        GameScene.SetTracking(0, true, new Vector3(0, 1, 0), Quaternion.Euler(0, 0, 0), 0);
        GameScene.SetTracking(2, true, new Vector3(0, 1, 0), Quaternion.Euler(0, 0, 0), 0);
        GameScene.Step();
        AssertAt(GameScene.Gun.transform, 0f, 1.01f, -0.095f);

        // Slot -1 turns every slot off, so the pose in this line reaches no tracked object and the
        // gun keeps its last pose.
        GameScene.Frame("-1 5 5 5 0 0 0");
        AssertAt(GameScene.Gun.transform, 0f, 1.01f, -0.095f);
    }

    [Fact]
    public void TriggerPressFiresOneShotAtTheGunsPose()
    {
        Scene GameScene = new Scene();
        // With slot -1, SetTracking hands each device no buttons at all, so the Trigger and
        // Touchpad named here fire nothing.
        GameScene.Frame("-1 0 1 0 0 0 0 Trigger Touchpad");
        GameScene.Frame("-1 0 1 0 0 0 0");
        Assert.Equal(0, GameScene.Shots());

        GameScene.Frame("0 0 1 0 0 0 0 Trigger");
        // The trigger is still held in this second frame, and the count stays at one shot.
        GameScene.Frame("0 0 1 0 0 0 0 Trigger");
        Assert.Equal(1, GameScene.Shots());
        // The bullet sits at the gun's pose for a single controller at (0, 1, 0), as in the first
        // test.
        AssertAt(Object.FindObjectsOfType<GameObject>().Last(o => o.name == "Bullet(Clone)").transform, 0f, 0.9377f, -0.0541f);

        // A touchpad press in the hand, outside the mount, adds no shot.
        GameScene.Frame("0 0 1 0 0 0 0 Touchpad");
        Assert.Equal(1, GameScene.Shots());
    }

    [Fact]
    public void TouchpadInTheMountFiresOneShotPerTouch()
    {
        Scene GameScene = new Scene();
        // Grip alone, then Grip with ApplicationMenu, puts the gun in the mount, as the new gun
        // pose after the next frame shows.
        GameScene.Frame("0 0 1 0 0 0 0 Grip");
        GameScene.Frame("0 0 1 0 0 0 0 Grip ApplicationMenu");
        GameScene.Frame("0 0 1 0 0 0 0 Touchpad");
        AssertAt(GameScene.Gun.transform, 0f, 0.87f, -0.125f);
        GameScene.Frame("0 0 1 0 0 0 0 Touchpad");
        GameScene.Frame("0 0 1 0 0 0 0 Touchpad");
        Assert.Equal(1, GameScene.Shots());

        // Releasing the touchpad for one frame lets the next touch fire again, for two shots in
        // all.
        GameScene.Frame("0 0 1 0 0 0 0");
        GameScene.Frame("0 0 1 0 0 0 0 Touchpad");
        Assert.Equal(2, GameScene.Shots());
    }

    [Fact]
    public void MenuButtonCyclesTheSightAndWithGripTheControllerDisplayState()
    {
        Scene GameScene = new Scene();
        // A menu press without Grip toggles the sight; the empty frame that follows releases the
        // button so the next press counts.
        GameScene.Frame("0 0 1 0 0 0 0 ApplicationMenu");
        Assert.Equal("hidden", Scene.Shown(GameScene.SightModel));
        GameScene.Frame("0 0 1 0 0 0 0");
        GameScene.Frame("0 0 1 0 0 0 0 ApplicationMenu");
        Assert.Equal("shown", Scene.Shown(GameScene.SightModel));

        // From held as the 1911 and not shown: mount shown, mount not shown, held shown, held not shown.
        string ControllerShown = "";
        // Each cycle holds Grip for one frame before adding ApplicationMenu, so the menu press
        // arrives fresh while Grip is already down; the sight stays shown throughout.
        for (int iCycle = 0; iCycle < 4; iCycle++)
        {
            GameScene.Frame("0 0 1 0 0 0 0 Grip");
            GameScene.Frame("0 0 1 0 0 0 0 Grip ApplicationMenu");
            ControllerShown += Scene.Shown(GameScene.ControllerRenderModel) + " ";
        }
        Assert.Equal("shown hidden shown hidden ", ControllerShown);
        Assert.Equal("shown", Scene.Shown(GameScene.SightModel));

        // Into the mount and shown, then another tracked object resets the state.
        GameScene.Frame("0 0 1 0 0 0 0 Grip");
        GameScene.Frame("0 0 1 0 0 0 0 Grip ApplicationMenu");
        // Switching to slot 1 hides the controller model and brings the gun back to the handheld
        // pose.
        GameScene.Frame("1 0 1 0 0 0 0");
        Assert.Equal("hidden", Scene.Shown(GameScene.ControllerRenderModel));
        AssertAt(GameScene.Gun.transform, 0f, 0.9377f, -0.0541f);

        GameScene.Frame("2 0 1 0 0 0 0 Grip");
        GameScene.Frame("2 0 1 0 0 0 0 Grip ApplicationMenu");
        Assert.Equal("shown", Scene.Shown(GameScene.TrackerRenderModel));
        // Moving to slot 1 and back to slot 2 leaves the tracker model hidden again.
        GameScene.Frame("1 0 1 0 0 0 0");
        GameScene.Frame("2 0 1 0 0 0 0");
        Assert.Equal("hidden", Scene.Shown(GameScene.TrackerRenderModel));
    }

    [Fact]
    public void RenderModelWithoutMeshYetIsRetriedUntilItHasOne()
    {
        Scene GameScene = new Scene();
        // LateModel has no mesh child for the first two frames; the renderer added afterwards is
        // disabled by the next frame.
        GameObject LateModel = new GameObject("LateController");
        GameScene.GunController.ControllerRenderModel = LateModel;
        GameScene.Frame("0 0 1 0 0 0 0");
        GameScene.Frame("0 0 1 0 0 0 0");

        GameObject Mesh = new GameObject("LateControllerMesh");
        MeshRenderer LateMeshRenderer = Mesh.AddComponent<MeshRenderer>();
        Mesh.transform.SetParent(LateModel.transform);
        GameScene.Frame("0 0 1 0 0 0 0");
        Assert.False(LateMeshRenderer.enabled);

        // Also after switching to another tracked object, once a model has been set.
        GameObject LateTracker = new GameObject("LateTracker");
        GameScene.GunController.TrackerRenderModel = LateTracker;
        GameScene.Frame("2 0 1 0 0 0 0");
        MeshRenderer LateTrackerMeshRenderer = new GameObject("LateTrackerMesh").AddComponent<MeshRenderer>();
        LateTrackerMeshRenderer.transform.SetParent(LateTracker.transform);
        GameScene.Frame("2 0 1 0 0 0 0");
        Assert.False(LateTrackerMeshRenderer.enabled);
    }

    [Fact]
    public void ViveTrackedObjectRecordsTheHighestSlotWithItsIndexSet()
    {
        Scene GameScene = new Scene();
        // Reads the private field by reflection; the second pass checks that slot 2 is still
        // recorded when it was already current.
        FieldInfo Current = typeof(ViveTrackedObject).GetField("CurrentGunControlObject", BindingFlags.Instance | BindingFlags.NonPublic);
        for (int iStep = 0; iStep < 2; iStep++)
        {
            GameScene.SetTracking(0, true, new Vector3(0, 1, 0), Quaternion.Euler(0, 0, 0), 0);
            GameScene.SetTracking(2, true, new Vector3(0, 1, 0), Quaternion.Euler(0, 0, 0), 0);
            GameScene.Step();
            Assert.Same(GameScene.TrackedObjects[2].GetComponent<SteamVR_TrackedObject>(), Current.GetValue(GameScene.ViveTrackedObject));
        }
    }

    [Fact]
    public void FPSIsZeroUntilAFullSecondThenPulsesOverElapsedTime()
    {
        Scene GameScene = new Scene();
        // Ten steps take far less than a second, so FPS stays 0; after the sleep, one more step
        // gives a rate between 0.001 and 10, and Reset brings it back to 0.
        for (int iFrame = 0; iFrame < 10; iFrame++)
        {
            GameScene.Step();
        }
        Assert.Equal(0, GameScene.FPSMonitor.FPS);

        Thread.Sleep(1000);
        GameScene.Step();
        Assert.InRange(GameScene.FPSMonitor.FPS, 0.001, 10);

        GameScene.FPSMonitor.Reset();
        Assert.Equal(0, GameScene.FPSMonitor.FPS);
    }
}
