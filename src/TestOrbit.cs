/*
 * Moves the object in a circle of Radius around its start position in the XY plane at Speed
 * radians per second; at time 0 it sits Radius above the start.
 */
using UnityEngine;

public class TestOrbit : MonoBehaviour
{
    public float Radius = 10f;
    public float Speed = 1f;

    Vector3 _rot;
    Vector3 _initPos;
    void Start()
    {
        _initPos = transform.position;
        _rot = new Vector3(0f, 0f, 0f);
    }

    void Update()
    {
        _rot.x = Mathf.Sin(Time.time * Speed);
        _rot.y = Mathf.Cos(Time.time * Speed);

        transform.position = _initPos + Radius * _rot;
    }
}
