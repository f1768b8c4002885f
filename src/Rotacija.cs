using EasyButtons;
using UnityEngine;
using UnityEngine.EventSystems;

public class Rotacija : MonoBehaviour
{
    [Header("Target")]
    public Transform centar;

    [Header("Rotation")]
    [Tooltip("Lower = slower. Good range: 0.05 – 0.2")]
    public float rotSpeed = 0.1f;

    [Header("Zoom")]
    public float zoomSpeed = 5f;
    public float minDistance = 2f;
    public float maxDistance = 2000f;
    public float zoomSmooth = 10f;

    private float currentDistance;
    private float targetDistance;

    void Start()
    {
        if (centar == null) return;

        currentDistance = Vector3.Distance(transform.position, centar.position);
        targetDistance = currentDistance;
    }

    void Update()
    {
        if (centar == null) return;
        // All camera input is skipped while the pointer is over UI, so dragging a slider neither
        // orbits nor zooms the view.
        if (EventSystem.current != null && EventSystem.current.IsPointerOverGameObject()) return;

        // ================= ROTATION =================
        if (Input.GetMouseButton(0))
        {
            float mouseX = Input.GetAxis("Mouse X");
            float mouseY = Input.GetAxis("Mouse Y");

            transform.RotateAround(
                centar.position,
                Vector3.up,
                mouseX * rotSpeed
            );

            // Pitch uses the camera's own right axis after the yaw step, so a vertical drag tilts
            // relative to the current view. It stops a degree short of straight above or below the
            // target, past which the look-at with world up would turn the view upside down.
            float pitch = Vector3.Angle(Vector3.up, transform.position - centar.position);
            transform.RotateAround(
                centar.position,
                transform.right,
                Mathf.Clamp(-mouseY * rotSpeed, pitch - 179f, pitch - 1f)
            );
        }

        // ================= ZOOM =================
        float scroll = Input.GetAxis("Mouse ScrollWheel");

        // The zoom step scales with the current distance. At 100 units, a scroll of 0.1 with
        // zoomSpeed 5 moves the target by 0.1 * 5 * 20 = 10 units.
        if (Mathf.Abs(scroll) > 0.0001f)
        {
            // percentage-based zoom, feels better for large models
            targetDistance -= scroll * zoomSpeed * (currentDistance * 0.2f);
            targetDistance = Mathf.Clamp(
                targetDistance,
                minDistance,
                maxDistance
            );
        }

        // smooth zoom
        currentDistance = Mathf.Lerp(
            currentDistance,
            targetDistance,
            Time.deltaTime * zoomSmooth
        );

        // Position is rebuilt from direction and smoothed distance every frame, so the orbit
        // radius always equals currentDistance.
        Vector3 dir = (transform.position - centar.position).normalized;
        transform.position = centar.position + dir * currentDistance;

        transform.LookAt(centar);
    }
}
