/*
 * Inspector-set component holding topic and type numbers, a box flag and a warning mark.
 */
using UnityEngine;

public class TopicType : MonoBehaviour
{
    public int topic;
    public int type;
    public bool UseBox;
    public GameObject WarningMark;

    
}
