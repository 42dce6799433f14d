/*
 * Drives a halo that points toward AppController's target coordinates and shows the distance to
 * the target. Each frame, CalculatePositions turns the current and target latitude and longitude
 * into points on a unit sphere and measures the distance between them. It aims a pointer object at
 * the target and rotates the interface by that bearing plus the compass heading. The halo cones
 * widen and fade as the target gets nearer, and a thin line replaces them beyond ten units.
 */
using UnityEngine;
using System;
using TMPro;
using UnityEngine.UI;

public class HaloController : MonoBehaviour {

    [Header("Earth")]
    public GameObject player;
    public GameObject pointer;
    public GameObject target;
    /// <summary>
    /// Scales the chord between two unit-sphere points into targetDistanceLocal; it is not applied
    /// to targetDistanceRemote.
    /// </summary>
    public float earthRadius = 6.2965E+4f;

    [Header("Distances")]
    public float targetDistanceLocal;
    public float targetDistanceRemote;
    public TMP_Text distanceText;

    [Header("Halo")]
    public RectTransform mainInterface;
    /// <summary>
    /// Indexes 0 and 1 are used, so at least two images must be assigned.
    /// </summary>
    public Image[] haloCone;
    public RectTransform thinLine;
    public float haloAngle;
    public float angleToTarget;
    public float targetRadius;

    [Header("Locations")]
    public Vector2 currentLocation;
    public Vector2 targetLocation;

    [Header("Compass")]
    public Image compassImage;
    public float compassAngle;

    private Vector3 currentPosition;
    private Vector3 targetPosition;

    private float haloTarget;

    void Start () {
	}

    void Update () {
        CalculatePositions();
	}

    void CalculatePositions()
    {
        targetLocation.x = AppController.targetLongitude;
        targetLocation.y = AppController.targetLatitude;

        // A zero latitude or longitude counts as no target, so a target on the equator or the
        // prime meridian also hides the halo.
        if (targetLocation.y != 0 && targetLocation.x != 0)
        {
            targetDistanceRemote = AppController.targetDistanceRemote;
            targetRadius = AppController.targetRadius;
            currentLocation.x = AppController.currentLongitude;
            currentLocation.y = AppController.currentLatitude;
            compassAngle = AppController.trueHeading;

            // Rotating the forward vector by longitude about the vertical axis and by latitude
            // about the horizontal axis gives a point on a unit sphere; identical coordinates give
            // a distance of 0.
            targetPosition = (Quaternion.AngleAxis(targetLocation.x, -Vector3.up) * Quaternion.AngleAxis(targetLocation.y, -Vector3.right) * new Vector3(0, 0, 1));
            currentPosition = (Quaternion.AngleAxis(currentLocation.x, -Vector3.up) * Quaternion.AngleAxis(currentLocation.y, -Vector3.right) * new Vector3(0, 0, 1));

            targetDistanceLocal = Vector3.Distance(targetPosition, currentPosition) * earthRadius;

            player.transform.eulerAngles = new Vector3(0, currentLocation.x, currentLocation.y);
            target.transform.eulerAngles = new Vector3(0, targetLocation.x, targetLocation.y);
            // The target must have at least one child; the position of the pointer's parent is
            // passed as the up direction.
            pointer.transform.LookAt(target.transform.GetChild(0), pointer.transform.parent.position);

            angleToTarget = pointer.transform.localEulerAngles.y;

            // Eases toward the target angle at about 2 per second of the remaining gap, the
            // shorter way round. The heading is added so the halo stays fixed to the world.
            haloTarget = Mathf.LerpAngle(haloTarget, angleToTarget - 90f + compassAngle, Time.deltaTime * 2f);
            mainInterface.localEulerAngles = new Vector3(0, 0, haloTarget);
            compassImage.rectTransform.localEulerAngles = new Vector3(0, 0, compassAngle);

            // Example: targetRadius 10 at distance 1 gives atan(0.1) ≈ 5.71°, fill ≈ 0.032 and
            // alpha ≈ 0.94.
            haloAngle = Mathf.Rad2Deg * Mathf.Atan(targetRadius / (targetDistanceLocal * 100));

            haloCone[0].fillAmount = (haloAngle / 180);
            haloCone[1].fillAmount = (haloAngle / 180);
            Color haloColor = new Color(1, 1, 1, 1 - (haloAngle / 90));
            haloCone[0].color = haloColor;
            haloCone[1].color = haloColor;

            // Beyond 10 units the cones are hidden and the thin line is shown; both branches show
            // targetDistanceRemote times 1000, rounded to one decimal, so 0.01234 reads "12.3m".
            if (targetDistanceLocal > 10)
            {
                haloCone[0].fillAmount = 0;
                haloCone[1].fillAmount = 0;
                thinLine.gameObject.SetActive(true);
                distanceText.text = Math.Round(targetDistanceRemote * 1000, 1) + "m";
            }
            else
            {
                thinLine.gameObject.SetActive(false);
                distanceText.text = Math.Round(targetDistanceRemote * 1000, 1) + "m";
            }

        }
        else
        {
            haloCone[0].fillAmount = 0;
            haloCone[1].fillAmount = 0;
            distanceText.text = string.Empty;
        }
    }
}
