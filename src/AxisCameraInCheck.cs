/*
 * Fades two axis meshes with a canvas group's alpha and toggles the axis animator's Show flag as
 * an object tagged AxisCamera leaves or enters this trigger. Entering also stops DirectAxisControl
 * from resetting axis colours, and leaving asks it to reset them.
 */
using UnityEngine;

public class AxisCameraInCheck : MonoBehaviour
{
    public Animator Axis;
    public MeshRenderer MR0;
    public MeshRenderer MR1;
    private Color OriginColor0;
    private Color OriginColor1;
    public CanvasGroup CG;
    private float AlphaRecord;

    void Start()
    {

        OriginColor0 = MR0.material.color;
        OriginColor1 = MR1.material.color;

    }

    void Update()
    {
        // AlphaRecord starts at 0, so colours are only rewritten after the alpha first differs
        // from 0 and then on each later change.
        if (AlphaRecord != CG.alpha)
        {
            MR0.material.color = new Color(OriginColor0.r, OriginColor0.g, OriginColor0.b, CG.alpha);
            MR1.material.color = new Color(OriginColor1.r, OriginColor1.g, OriginColor1.b, CG.alpha);
            AlphaRecord = CG.alpha;
        }


    }


    private void OnTriggerEnter(Collider other)
    {
        if (other.tag == "AxisCamera")
        {
            Axis.SetBool("Show", false);
            DirectAxisControl.NeedRecoverAxisColor = false;
        }

    }
    private void OnTriggerExit(Collider other)
    {
        if (other.tag == "AxisCamera")
        {
            Axis.SetBool("Show", true);
            DirectAxisControl.NeedRecoverAxisColor = true;
        }
    }
}
