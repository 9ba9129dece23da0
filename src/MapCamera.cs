/*
 * While the static isOnMap flag is on (On_Map_Click toggles it and SteeringScript reads it),
 * dragging pans this camera in x and z at height 50 with a fixed 45 degree tilt, moving a quarter
 * of the pointer travel against its direction.
 */
using UnityEngine;

public class MapCamera : MonoBehaviour
{
    private const int height = 50;

    public static bool isOnMap;

    private Vector2 firstPosTouch;
    private Vector3 lastPos;

    private void Awake()
    {
        isOnMap = false;
    }

    void LateUpdate()
    {
        if (isOnMap)
        {
            if (Input.GetMouseButtonDown(0))
            {
                firstPosTouch = Input.mousePosition;
                lastPos = transform.position;
            }
            if (Input.GetMouseButton(0))
            {
                // Dragging 40 pixels right moves x by -10 from where the press began.
                float x = lastPos.x + (firstPosTouch.x - Input.mousePosition.x) / 4.0f;
                float z = lastPos.z + (firstPosTouch.y - Input.mousePosition.y) / 4.0f;
                transform.position = new Vector3(x, height, z);
            }

            if (height - transform.position.y > 1)
            {
                transform.position = Vector3.Lerp(transform.position, new Vector3(transform.position.x, height, transform.position.z), Time.deltaTime * 2);
            }

            transform.rotation = Quaternion.Euler(new Vector3(45, 0, 0));
        }
    }

    public void On_Map_Click()
    {
        isOnMap = !isOnMap;
    }
}
