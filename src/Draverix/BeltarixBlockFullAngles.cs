/*
 * Holds an array of four BeltarixBlockChannelAngles entries, created along with the object.
 */
using UnityEngine;

namespace Draverix
{
    public class BeltarixBlockFullAngles
    {
        public BeltarixBlockChannelAngles[] angles = new BeltarixBlockChannelAngles[4];

    }
}
