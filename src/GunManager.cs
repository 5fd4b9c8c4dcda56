using UnityEngine;

/// <summary>
/// Fires the gun's shots from the gun's own pose and shows or hides its sight model.
/// </summary>
public class GunManager : MonoBehaviour
{

    public GameObject BulletPrefab;
    public GameObject SightModel;

    private enum SightDisplayStates
    {
        SightVisible,
        SightNotVisible
    }
    private SightDisplayStates SightDisplayState = SightDisplayStates.SightVisible;


    /// <summary>
    /// One shot per call, at the pose that TrackedObjectToGunController.FixedUpdate gave the gun.
    /// </summary>
    public void FireShot()
    {
        Instantiate(BulletPrefab, transform.position, transform.rotation);
    }


    public void CycleSightDisplayState()
    {
        switch (SightDisplayState)
        {
            case SightDisplayStates.SightVisible:
                SightDisplayState = SightDisplayStates.SightNotVisible;
                break;
            case SightDisplayStates.SightNotVisible:
                SightDisplayState = SightDisplayStates.SightVisible;
                break;
        }
    }


    public void UpdateSightDisplayState()
    {
        bool bSightVisible = false;

        switch (SightDisplayState)
        {
            case SightDisplayStates.SightVisible:
                bSightVisible = true;
                break;
            case SightDisplayStates.SightNotVisible:
                bSightVisible = false;
                break;
        }

        foreach (Renderer mesh in SightModel.GetComponentsInChildren<MeshRenderer>())
        {
            mesh.enabled = bSightVisible;
        }
    }
}
