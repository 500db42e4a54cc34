/*
 * Picks starting graphics settings from the detected hardware, offered only on the first launch.
 * Start checks the first-start-up flag in SysConfig. On the first run it opens the
 * AutoAdjustSettings modal and clears the flag; otherwise it removes both the modal and this
 * object. PerformanceDetect reads the processor and graphics device names from Unity's SystemInfo
 * and turns each name into a score by substring lookup in the vendor tables below. It passes both
 * scores to AdjustSettingsBasedOnPerformance, which sets the target-FPS selector from the CPU
 * score and the anti-aliasing, bloom, translucency and VSync controls on GlobalRef.Instance from
 * the GPU score.
 */
using System.Collections.Generic;
using UnityEngine;
using Michsky.UI.Shift;

public class PerformanceEvaluation : MonoBehaviour
{
    /// <summary>
    /// Modal opened on the first launch; on any other launch Start destroys its GameObject.
    /// </summary>
    public ModalWindowManager AutoAdjustSettings;
    //Intel CPU字典
    private Dictionary<string, int> IntelcpuScores = new Dictionary<string, int>()
    {
        { "3495X",24923 },
        { "2495X",17228 },
        { "14900KF",16795 },
        { "14900K",16871 },
        { "14900F",16295 },
        { "14900",16000 },
        { "14700KF",14836 },
        { "14700K",14813 },
        { "14700",14022 },
        { "14600KF",10627 },
        { "14600K",10606 },
        { "14600",10520 },
        { "14500",9419 },
        { "14490F",7983 },
        { "14400F",7341 },
        { "14400",7282 },
        { "13900KF",16425 },
        { "13900K",16426 },
        { "13900F",14591 },
        { "13900HX",11933 },
        { "13900H",8140 },
        { "13900",15200 },
        { "13980HX",12944 },
        { "13950HX",12496 },
        { "13700KF",12643 },
        { "13700K",12655 },
        { "13700HX",8919 },
        { "13700H",7719 },
        { "13700F",11826 },
        { "13700",11979 },
        { "13650HX",8972 },
        { "13500HX",8199 },
        { "13500H",6426 },
        { "13500",9091 },
        { "13490F",7580 },
        { "13400F",7349 },
        { "13400",7345 },
        { "1360P",4686 },
        { "12900KF",11676 },
        { "12900K",11705 },
        { "12900F",10999 },
        { "12900HX",9512 },
        { "12900HK",7482 },
        { "12900H",7559 },
        { "12900",10778 },
        { "12800HX",9505 },
        { "12700KF",10061 },
        { "12700F",9524 },
        { "12700H",7240 },
        { "12700",9515 },
        { "12600KF",7998 },
        { "12600K",8020 },
        { "12500H",6195 },
        { "12500",6079 },
        { "12490F",5958 },
        { "12450H",5272 },
        { "12400",5939 },
        { "1240P",4563 },
        { "1260P",4448 },
        { "12100F",4038 },
        { "12100",4034 },
        { "11980HK",7139 },
        { "11900KF",8406 },
        { "11900KB",7657 },
        { "11900K",8417 },
        { "11900H",6047 },
        { "11800H",6724 },
        { "11700KF",8133 },
        { "11700K",8150 },
        { "11700F",7663 },
        { "11700",7706 },
        { "11600KF",6309 },
        { "11600K",6326 },
        { "11400F",5721 },
        { "11400H",5396 },
        { "11400",5723 },
        { "11370H",3587 },
        { "1135G7",2887 },
        { "1165G7",2879 },
        { "10900KF",8954 },
        { "10900K",8994 },
        { "10900F",8313 },
        { "10900X",7410 },
        { "10900",8262 },
        { "10875H",5383 },
        { "10870H",5533 },
        { "10850K",8807 },
        { "10750H",4271 },
        { "10700KF",7287 },
        { "10700K",7293 },
        { "10700F",6919 },
        { "10700",6935 },
        { "10600KF",5400 },
        { "10600K",5402 },
        { "10400F",4770 },
        { "10400",4752 },
        { "10105F",3274 },
        { "10100F",3186 },
        { "9900KS",7279 },
        { "9900KF",7066 },
        { "9750H",3758 },
        { "9700KF",5873 },
        { "9700K",5868 },
        { "9700F",5215 },
        { "9700",5188 },
        { "9600KF",4296 },
        { "9600K",4256 },
        { "9400F",3760 },
        { "8750H",3429 },
        { "8700K",5081 },
        { "8700",4846 },
        { "8600K",4114 },
        { "8086K",5045 },
        { "8500",3758 },
        { "8400",3658 },
        { "7980XE",10876 },
        { "7900X",6952 },
        { "7820X",5962 },
        { "7700K",3469 },
        { "7700",3064 },
        { "6800K",3686 },
        { "6700K",3239 },
        { "5820K",3549 },
        { "2696",6837 },
        { "2690",5845 }
    };
    //AMD CPU字典
    private Dictionary<string, int> AMDcpuScores = new Dictionary<string, int>()
    {
        { "7995WX",36198 },
        { "7945HX",13986 },
        { "7940HS",7781 },
        { "7900X3D",11626 },
        { "7900",11163 },
        { "7845HX",11572 },
        { "7840HS",7360 },
        { "7840U",5536 },
        { "7735HS",6857 },
        { "7600",6617 },
        { "7500F",6449 },
        { "6950X",6079 },
        { "6900HS",6846 },
        { "6900HX",6840 },
        { "6800H",6757 },
        { "6800U",5154 },
        { "5995WX",20921 },
        { "5975WX",19583 },
        { "5900HX",6547 },
        { "5900HS",6244 },
        { "5800H",6258 },
        { "5800",7145 },
        { "5700G",6696 },
        { "5600X3D",5676 },
        { "5600G",5524 },
        { "5600H",4939 },
        { "5500U",3723 },
        { "5500",5452 },
        { "4800H",5748 },
        { "4600G",4892 },
        { "4600H",4367 },
        { "4500",4823 },
        { "3990X",18466 },
        { "3970X",16866 },
        { "3960X",14013 },
        { "3950X",10812 },
        { "3900XT",8584 },
        { "3900X",8594 },
        { "3900",7973 },
        { "3800XT",6355 },
        { "3800X",6210 },
        { "3600XT",4881 },
        { "3600X",4735 },
        { "3500X",3858 },
        { "3300X",3192 },
        { "3100",2987 },
        { "2700X",4802 },
        { "2700",4138 },
        { "2600",3463 },
        { "1950X",7423 },
        { "1800X",4496 },
        { "1700X",4255 },
        { "1700",3900 },
        { "1600X",3466 },
        { "1600",3193 },
    };
    //NVIDIA桌面GPU字典
    private Dictionary<string, int> NVIDIAgpuScores_D = new Dictionary<string, int>()
    {
        { "4090 D",34174 },
        { "4090",36472 },
        { "4080",28185 },
        { "4070 Ti",22781 },
        { "4070 SUPER",21116 },
        { "4070",17868 },
        { "4060 Ti 16 GB",13483 },
        { "4060 Ti",13493 },
        { "4060",10614 },
        { "3090 Ti",21970 },
        { "3090",19871 },
        { "3080 Ti",19719 },
        { "3080 12GB",18727 },
        { "3080 Lite Hash Rate",17672 },
        { "3080",17672 },
        { "3070 Lite Hash Rate",13607 },
        { "3070 Ti",14924 },
        { "3070",13568 },
        { "3060 Ti Lite Hash Rate",11496 },
        { "3060 Ti GDDR6X",12217 },
        { "3060 Ti",11622 },
        { "3060 8GB",7355 },
        { "3060",8838 },
        { "3050",6223 },
        { "2080 Ti",14655 },
        { "2080 SUPER",11579 },
        { "2080",10986 },
        { "2070 SUPER",10115 },
        { "2070",8889 },
        { "2060 SUPER",8650 },
        { "2060 12GB",8024 },
        { "2060",7497 },
        { "1660 Ti",6259 },
        { "1660 SUPER",5979 },
        { "1660",5412 },
        { "1650 SUPER",4680 },
        { "1650",3597 },
        { "1080 Ti",9876 },
        { "1080",7537 },
        { "1070 Ti",6809 },
        { "1070",6068 },
        { "1060 6GB",4193 },
        { "1060 5GB",3900 },
        { "1060 3GB",3835 },
        { "1050 Ti",2338 },
        { "1050",1737 },
        { "Titan V",13209 },
        { "Titan RTX",15105 },
        { "Titan Xp",10179 },
        { "GTX Titan X",9578 },
        { "TITAN X",5218 },
        { "A4500",12836 },
        { "A4000",11160 },
        { "A2000 12GB",5885 },
        { "A2000",5924 },
        { "980",4329 },
        { "970",3626 },
    };
    //NVIDIA笔记本GPU字典
    private Dictionary<string, int> NVIDIAgpuScores_L = new Dictionary<string, int>()
    {
        {"4090",21723 },
        { "4080",18948 },
        { "4070",12157 },
        { "4060",10419 },
        { "4050",8274 },
        { "3080 Ti",12867 },
        { "3080",11942 },
        { "3070 Ti",11322 },
        { "3070",10441 },
        { "3060",8299 },
        { "3050 Ti",5394 },
        { "3050 6GB",5316 },
        { "3050",4882 },
        { "2080 SUPER",9692 },
        { "2080",10144 },
        { "2070 SUPER",8329 },
        { "2070",7490 },
        { "2060",6275 },
        { "2050",3707 },
        { "1660 Ti",5254 },
        { "1650 Ti",3671 },
        { "1650",3441 },
        { "1080",7194 },
        { "1070",5527 },
        { "1060",3659 },
        { "1050 Ti",2344 },
        { "1050",2089 }
    };
    //AMD显卡字典
    private Dictionary<string, int> AMDgpuScores = new Dictionary<string, int>()
    {
        { "7900 XTX",30298 },
        { "7900 XT",26384 },
        { "7900 GRE",21631 },
        { "7800 XT",19998 },
        { "7700 XT",17045 },
        { "7600S",9079 },
        { "7600",10949 },
        { "6950 XT",21457 },
        { "6900 XT",20976 },
        { "6800 XT",19450 },
        { "6800M",11389 },
        { "6800S",8813 },
        { "6800",16373 },
        { "6750 XT",13517 },
        { "6700 XT",12786 },
        { "6700M",9530 },
        { "6700S",7863 },
        { "6700",11185 },
        { "6650 XT",9936 },
        { "6600 XT",9597 },
        { "6600M",7957 },
        { "6600",8098 },
        { "6500 XT",4939 },
        { "6400",3583 },
        { "5700 XT",9513 },
        { "5700",8516 },
        { "5600 XT",7725 },
        { "5600M",6042 },
        { "5500 XT",4864 },
        { "VII",9291 },
        { "Vega 64",7525 },
        { "Vega 56",6888 },
        { "590 GME",4434 },
        { "590",4766 },
        { "R9 Fury",4739 },
        { "R9 Nano",4617 },
        { "580 2048SP",3822 },
        { "580",4364 },
        { "480",4166 },
        { "290X",3977 },
        { "390",3961 },
        { "570",3868 },
        { "470",3700 },
    };
    //Intel显卡字典
    private Dictionary<string, int> IntelgpuScores = new Dictionary<string, int>()
    {
        { "A770M",10647 },
        { "A770",13552 },
        { "A750",12505 },
        { "A730M",7384 },
        { "A380",4347 },
        { "A370M",3426 }
    };
    /// <summary>
    /// The flag is compared with the exact string "1", so any other value, including an empty one,
    /// takes the destroy branch.
    /// </summary>
    private void Start()
    {
        //检查是否第一次启动游戏
        if (SysConfig.Instance.FirstTimeStartUp == "1")
        {
            //弹出提示信息
            AutoAdjustSettings.ModalWindowIn();
            // Once the flag is cleared to "0" and RewriteConfig is called, later reads of the flag
            // no longer take this branch.
            SysConfig.Instance.FirstTimeStartUp = "0";
            SysConfig.Instance.RewriteConfig();
        }
        else
        {
            // Removes both the prompt and this component's own GameObject, so no detection logic
            // stays in the scene on non-first launches.
            Destroy(AutoAdjustSettings.gameObject);
            Destroy(this.gameObject);
        }
    }
    /// <summary>
    /// Public entry point that nothing in this class calls. It needs GlobalRef.Instance to exist,
    /// because the adjustment step writes to its selectors and switches.
    /// </summary>
    public void PerformanceDetect()
    {
        // 获取CPU和GPU信息
        string cpuInfo = SystemInfo.processorType;
        int cpuCores = SystemInfo.processorCount;
        float cpuFrequency = SystemInfo.processorFrequency;
        // Only the two device names feed the score lookups, which search them for plain model
        // numbers.
        string gpuInfo = SystemInfo.graphicsDeviceName;
        string gpuType = SystemInfo.graphicsDeviceType.ToString();

        // 根据CPU和GPU型号确定性能等级
        int cpuScore = GetCPUScore(cpuInfo);
        // An unknown vendor or model scores 1000 from either lookup, which falls in the lowest
        // tier of both ladders in AdjustSettingsBasedOnPerformance.
        int gpuScore = GetGPUScore(gpuInfo);

        // 输出检测结果
        Debug.Log($"CPU: {cpuInfo}, Score: {cpuScore} | GPU: {gpuInfo}, Score: {gpuScore}");

        // 根据检测结果调整设置
        AdjustSettingsBasedOnPerformance(cpuScore, gpuScore);
    }
    /// <summary>
    /// Returns the first Intel or AMD table entry whose key is a substring of the processor name,
    /// or 1000 when the vendor or model is not found. The tables enumerate in the order written, so
    /// a longer key (e.g. "14900K") must come before the shorter key it contains ("14900").
    /// </summary>
    private int GetCPUScore(string cpuInfo)
    {
        // 检查是不是Intel的CPU
        if (cpuInfo.Contains("Intel"))
        {
            // string.Contains is ordinal and case-sensitive, so the vendor test needs the exact
            // spelling "Intel". Example in table order: for "13th Gen Intel(R) Core(TM)
            // i7-13700H", the keys "13700KF", "13700K" and "13700HX" do not occur in the name, so
            // the first match is "13700H" and the result is 7719.
            foreach (KeyValuePair<string, int> entry in IntelcpuScores)
            {
                if (cpuInfo.Contains(entry.Key))
                {
                    return entry.Value;
                }
            }
        }
        else if (cpuInfo.Contains("AMD"))
        {
            // Scanned the same way. For "AMD Ryzen 5 3600X 6-Core Processor", "3600XT" does not
            // occur, so the scan stops at "3600X" and returns 4735.
            foreach (KeyValuePair<string, int> entry in AMDcpuScores)
            {
                if (cpuInfo.Contains(entry.Key))
                {
                    return entry.Value;
                }
            }
        }
        // Reached when the name contains neither vendor string or no key occurs in it. 1000 is
        // below every value in both CPU tables, so it always maps to the low CPU tier.
        return 1000;
    }
    /// <summary>
    /// Uses the same first-match substring lookup as GetCPUScore. The vendor picks the table, and
    /// for NVIDIA the name also picks between the laptop and desktop tables.
    /// </summary>
    private int GetGPUScore(string gpuInfo)
    {
        //首先检测是不是NVIDIA显卡
        if (gpuInfo.Contains("NVIDIA"))
        {
            //如果是笔记本
            if (gpuInfo.Contains("Laptop") || gpuInfo.Contains("Mobile") || gpuInfo.Contains("Max"))
            {
                // An NVIDIA name containing "Laptop", "Mobile" or "Max" uses only this table and
                // falls through to 1000 if no key matches. Example: "NVIDIA GeForce RTX 4060
                // Laptop GPU" passes "4090", "4080" and "4070" and returns 10419 at "4060".
                foreach (KeyValuePair<string, int> entry in NVIDIAgpuScores_L)
                {
                    if (gpuInfo.Contains(entry.Key))
                    {
                        return entry.Value;
                    }
                }
            }
            //如果是台式机
            else
            {
                // Several keys overlap, e.g. "4060" is contained in "4060 Ti", so the longer key
                // is listed first.
                foreach (KeyValuePair<string, int> entry in NVIDIAgpuScores_D)
                {
                    // For "NVIDIA GeForce RTX 4070 SUPER", none of "4090 D" through "4070 Ti"
                    // occurs, so "4070 SUPER" returns 21116 before the bare "4070" is reached.
                    if (gpuInfo.Contains(entry.Key))
                    {
                        return entry.Value;
                    }
                }
            }
        }
        //检测是不是AMD显卡
        else if (gpuInfo.Contains("AMD"))
        {
            // "7900 XT" is contained in "7900 XTX", so the longer key must come first. That
            // ordering gives "AMD Radeon RX 7900 XTX" 30298 rather than 26384; the same holds for
            // "7600S" before "7600".
            foreach (KeyValuePair<string, int> entry in AMDgpuScores)
            {
                if (gpuInfo.Contains(entry.Key))
                {
                    return entry.Value;
                }
            }
        }
        //剩下的全都算做Intel显卡
        else
        {
            // Every name without "NVIDIA" or "AMD" is looked up here, including names from other
            // vendors, and scores 1000 unless an Intel key occurs in it. "A770M" precedes "A770"
            // because the shorter key is contained in the longer one.
            foreach (KeyValuePair<string, int> entry in IntelgpuScores)
            {
                if (gpuInfo.Contains(entry.Key))
                {
                    return entry.Value;
                }
            }
        }
        // 1000 is below every GPU table value, so an unmatched graphics device always gets the low
        // GPU tier.
        return 1000;
    }
    /// <summary>
    /// Applies two independent ladders, one for CPU and one for GPU. Because each else-if tests
    /// &lt;= before the next branch, an exact boundary score belongs to the lower tier: 5500 is
    /// low, 7500 medium and 11000 high.
    /// </summary>
    private void AdjustSettingsBasedOnPerformance(int cpuScore, int gpuScore)
    {
        // The low and medium CPU tiers both choose index 0, so only scores above 7500 change the
        // target-FPS choice.
        if (cpuScore <= 5500)
        {
            Debug.Log("Low Performance CPU Settings");
            GlobalRef.Instance.TargetFPSSelector.index = 0;
            GlobalRef.Instance.TargetFPSSelector.UpdateUI();
        }
        else if (cpuScore >= 5500 && cpuScore <= 7500)
        {
            Debug.Log("Medium Performance CPU Settings");
            GlobalRef.Instance.TargetFPSSelector.index = 0;
            GlobalRef.Instance.TargetFPSSelector.UpdateUI();
        }
        else if (cpuScore >= 7500 && cpuScore <= 11000)
        {
            // Example: the i7-13700H score of 7719 lies between 7500 and 11000 and selects index
            // 1.
            Debug.Log("High Performance CPU Settings");
            GlobalRef.Instance.TargetFPSSelector.index = 1;
            GlobalRef.Instance.TargetFPSSelector.UpdateUI();
        }
        else
        {
            // Scores above 11000, such as 12655, select index 2.
            Debug.Log("Extreme Performance CPU Settings");
            GlobalRef.Instance.TargetFPSSelector.index = 2;
            GlobalRef.Instance.TargetFPSSelector.UpdateUI();
        }
        // The GPU boundaries 6000, 9000 and 12000 likewise fall in the lower of the two adjoining
        // tiers.
        if (gpuScore <= 6000)
        {
            Debug.Log("Low Performance GPU Settings");
            // The low and medium GPU tiers apply identical settings: anti-aliasing index 0, with
            // bloom, translucency and VSync switched off.
            GlobalRef.Instance.AntiAliasingSelector.index = 0;
            GlobalRef.Instance.AntiAliasingSelector.UpdateUI();
            GlobalRef.Instance.BloomSwitch.SwitchOff();
            GlobalRef.Instance.TranslucentSwitch.SwitchOff();
            GlobalRef.Instance.VSyncSwitch.SwitchOff();
        }
        else if (gpuScore >= 6000 && gpuScore <= 9000)
        {
            Debug.Log("Medium Performance GPU Settings");
            GlobalRef.Instance.AntiAliasingSelector.index = 0;
            GlobalRef.Instance.AntiAliasingSelector.UpdateUI();
            GlobalRef.Instance.BloomSwitch.SwitchOff();
            GlobalRef.Instance.TranslucentSwitch.SwitchOff();
            GlobalRef.Instance.VSyncSwitch.SwitchOff();
        }
        else if (gpuScore >= 9000 && gpuScore <= 12000)
        {
            // Example: the laptop RTX 4060 score of 10419 lands here. Bloom and translucency are
            // switched on while anti-aliasing stays at index 0.
            Debug.Log("High Performance GPU Settings");
            GlobalRef.Instance.AntiAliasingSelector.index = 0;
            GlobalRef.Instance.AntiAliasingSelector.UpdateUI();
            GlobalRef.Instance.BloomSwitch.SwitchOn();
            GlobalRef.Instance.TranslucentSwitch.SwitchOn();
            GlobalRef.Instance.VSyncSwitch.SwitchOff();
        }
        else
        {
            Debug.Log("Extreme Performance GPU Settings");
            // Only scores above 12000 raise anti-aliasing to index 1.
            GlobalRef.Instance.AntiAliasingSelector.index = 1;
            GlobalRef.Instance.AntiAliasingSelector.UpdateUI();
            GlobalRef.Instance.BloomSwitch.SwitchOn();
            GlobalRef.Instance.TranslucentSwitch.SwitchOn();
            // VSync is switched off in all four tiers, so this method never turns it on.
            GlobalRef.Instance.VSyncSwitch.SwitchOff();
        }
    }

}
