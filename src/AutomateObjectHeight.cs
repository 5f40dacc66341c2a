using UnityEngine;

public class AutomateObjectHeight : MonoBehaviour {

    /// <summary>
    /// Reset runs in the editor when the component is added or reset.
    /// </summary>
    private void Reset() {
        FindHeight();
    }

    public void FindHeight() {
        Ray downRay = new Ray(transform.position, Vector3.down);
        RaycastHit hitInfo;

        if (Physics.Raycast(downRay, out hitInfo)) {
            CalculateHeightFrom(hitInfo);
        }
        else if (Physics.Raycast(new Ray(transform.position, Vector3.up), out hitInfo)) {
            CalculateHeightFrom(hitInfo);
        }
    }

    /// <summary>
    /// Only y changes, set to the point hit below, or above when nothing is below. With no hit,
    /// the position stays as it was.
    /// </summary>
    private void CalculateHeightFrom(RaycastHit hitInfo) {
        float height = hitInfo.point.y;
        var pos = transform.position;
        pos.y = height;
        transform.position = pos;
    }
}
