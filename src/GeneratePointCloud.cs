using UnityEngine;

public class GeneratePointCloud : MonoBehaviour
{
    /// <summary>
    /// 点云的目标渲染对象
    /// </summary>
    public ParticleSystem PS;

    // Start is called before the first frame update
    void Start()
    {
        DrawPointCloud(255);
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    /// <summary>
    /// 绘制点云
    /// </summary>
    private void DrawPointCloud(int MaxPartical)
    {
        var main = PS.main;
        // Zero speed and a 1000 s lifetime keep emitted points still and alive, so the positions
        // set below hold.
        main.startSpeed = 0f;
        main.startLifetime = 1000f;
        ParticleSystem.Particle[] Particals;
        int max = MaxPartical;
        Particals = new ParticleSystem.Particle[max];
        main.maxParticles = max;
        // Particles must be emitted before GetParticles, which copies only live ones into the
        // array.
        PS.Emit(max);
        PS.GetParticles(Particals);

        for (int i = 0; i < max; i++)
        {
            // Points step 0.02 along each axis from the origin. i 50 sits at (1,1,1), and 255
            // points end near (5.08,5.08,5.08).
            Vector3 pos = new Vector3(i/50f, i/50f, i/50f);
            float temp = (float)MaxPartical;
            // Grey ramp from black; the last point is 254/255, never full white.
            Color color = new Color(i / temp, i / temp, i / temp);
            //设置每个点的位置、颜色和大小

            Particals[i].position = pos; //设置点的三维坐标
            Particals[i].startColor = color; // 设置顶点颜色

            Particals[i].startSize = 0.05f;//顶点的大小
        }
        //将设置好的点写回粒子系统
        PS.SetParticles(Particals, max);       
    }
}
