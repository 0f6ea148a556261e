/*
 * Bobs the child sprite up and down by 3 units at 5 radians per second.
 */
using UnityEngine;

public class PlayerMapIcon : MonoBehaviour
{
    public GameObject Sprite;

    void Update()
    {
        Sprite.transform.localPosition = new Vector3(0, Mathf.Sin(Time.time * 5)*3, 0);
    }
}
