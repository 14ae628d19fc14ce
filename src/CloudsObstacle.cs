using UnityEngine;

public class CloudsObstacle : MonoBehaviour
{
    /// <summary>
    /// Puts the band of clouds at height y on the board, keeping its depth.
    /// </summary>
    public void SetPosition(float y)
    {
        transform.localPosition = new Vector3(0, y, transform.localPosition.z);
    }
}
