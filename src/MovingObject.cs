/*
 * Plain data holder pairing a position with an integer id and type, all set by its constructor.
 */
using Draverix;
using TMPro;
using UnityEngine;


public class MovingObject
{
    public int id;
    public Vector3 position = new Vector3(0.0f, 0.0f, 0.0f);
    public int type;
    public MovingObject(Vector3 v, int id_in, int type_in)
    {
        position = v;
        id = id_in;
        type = type_in;
    }
}
