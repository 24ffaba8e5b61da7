using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// HUD button to get into a vehicle and out again. ControlChangeSphere shows it while the local
/// active character stands in a vehicle's sphere; while driving it offers the way out. It stays
/// active itself (ObjectFinder looks it up) and shows or hides its button child.
/// </summary>
public class VehicleButton : MonoBehaviour
{
    public Button button;

    private GameObject vehicle;
    private GameObject drivenVehicle;

    void Awake()
    {
        button.onClick.AddListener(OnClick);
        SetButtonVisible(false);
    }

    public void ActivateVehicleButton(GameObject vehicle)
    {
        this.vehicle = vehicle;
        UpdateButton();
    }

    public void DeactivateVehicleButton()
    {
        vehicle = null;
        UpdateButton();
    }

    void Update()
    {
        UpdateButton();
    }

    /// <summary>
    /// Driving ends when the active body is no longer the vehicle (destroyed, respawned).
    /// </summary>
    private void UpdateButton()
    {
        if (drivenVehicle != null && PlayerSpawner.myActivePlayer != drivenVehicle)
        {
            drivenVehicle = null;
        }

        if (drivenVehicle != null)
        {
            SetButtonVisible(true);
        }
        else
        {
            SetButtonVisible(vehicle != null && PlayerSpawner.myActivePlayer != null && PlayerSpawner.myActivePlayer != vehicle);
        }
    }

    private void OnClick()
    {
        PlayerSpawner playerSpawner = ObjectFinder.GetPlayerSpawner();

        if (drivenVehicle != null)
        {
            // Out at the vehicle's exit point; the vehicle stays where it is.
            drivenVehicle = null;
            playerSpawner.RestoreActivePlayer();
        }
        else if (vehicle != null && PlayerSpawner.myActivePlayer != null)
        {
            drivenVehicle = vehicle;
            vehicle = null;
            playerSpawner.ChangeActivePlayer(drivenVehicle);
        }
        UpdateButton();
    }

    private void SetButtonVisible(bool visible)
    {
        if (button.gameObject.activeSelf != visible)
        {
            button.gameObject.SetActive(visible);
        }
    }
}
