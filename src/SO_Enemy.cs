/*
 * Component with empty Start and Update, so attaching it changes nothing.
 */
using UnityEngine;

public class SO_Enemy : MonoBehaviour
{

    void Start()
    {

    }

    void Update()
    {

    }
}
