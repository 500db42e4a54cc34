/*
 * Drives Pegasus camera flythroughs as a scene-wide singleton. At Start it builds one
 * PegasusManager per route from StreamingAssets/DirectorData.json, and
 * SavePegasusManagerAndPoiData writes the same format back. Routes are chosen through the
 * dropdown, whose option index must match the pegasusManagerList index. The slider picks a POI
 * index on the selected route, and the scrubber sets a 0..1 fraction of its distance. After any
 * change of route, ChangeTipPathPos samples the route into pathTipPosList, and Update moves the
 * tipList markers along those samples every frame.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using BestHTTP.JSON.LitJson;
using Pegasus;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class PegasusControl : MonoBehaviour
{
    public static PegasusControl Instance;

    /// <summary>
    /// Route order matters: dropdown options and m_nextPegasus chaining both follow this list's
    /// indices.
    /// </summary>
    public List<PegasusManager> pegasusManagerList = new List<PegasusManager>();
    public List<GameObject> markerList = new List<GameObject>();

    /// <summary>
    /// Capture component whose m_path is cleared, rebuilt or turned into a new manager by the
    /// shortcut keys and by loading.
    /// </summary>
    private PegasusCapture pc;
    public PegasusManager selectedPegasusManager;
    public Slider slider;
    public ScrollRect scrollRect;
    public Dropdown dropDown;
    public Slider scrubberSlider;
    public Transform tipGo;
    /// <summary>
    /// Each entry is placed offset samples further along the path than the one before it.
    /// </summary>
    public List<GameObject> tipList;//多个跑马灯位置

    //路线碰撞tip
    //1、顺序生成小圈圈
    //2、时间切片
    public Vector3[] pathTipPosList = new Vector3[100];
    /// <summary>
    /// Filled alongside the positions, but Update orients the tips with LookAt instead.
    /// </summary>
    Quaternion[] pathTipRotateList = new Quaternion[100];
    /// <summary>
    /// Sample position along the route, wrapped back to 0 once it passes 100.
    /// </summary>
    float tipPosPercent;
    /// <summary>
    /// Samples advanced per second; at 0.1 one full lap of 100 samples takes 1000 seconds.
    /// </summary>
    public float speed = 0.1f;
    public int offset = 5;

    void Awake()
    {
        Instance = this;
    }

    // Use this for initialization
    void Start()
    {
        // Loading needs pc, because LoadPegasusManagerFromManager skips every route while pc is
        // null.
        pc = this.GetOrAddComponent<PegasusCapture>();
        LoadPegasusManagerFromManager();
    }

    // Update is called once per frame
    void Update()
    {
        #region 快捷键
        if (Input.GetKeyDown(KeyCode.R))
        {
            if (GetComponent<PegasusCapture>() != null)
            {
                pc = GetComponent<PegasusCapture>();
                // R only clears the recorded path; managers already built are kept.
                pc.m_path.ClearPath();
            }
        }

        if (Input.GetKeyDown(KeyCode.B))
        {
            //重绘图片车
            if (pc != null)
            {
                //3条转向灯长度发生变化 重新生成一个转弯灯PEG
                PegasusManager pegasusManager = pc.m_path.CreatePegasusFromPath();

                if (pegasusManager != null)
                {
                    pegasusManager.m_autoStartAtRuntime = false;
                    pegasusManagerList.Add(pegasusManager);
                    selectedPegasusManager = pegasusManager;//默认刚生成的Manger为当前模式
                    ChangeTipPathPos();
                    // Labelled with the new count, so the option's index matches the new list
                    // index.
                    dropDown.AddOptions(new List<string>() { string.Format("第{0}条路线", pegasusManagerList.Count) });
                }
                else
                {
                    Debug.Log("请先按下P生成marker！");
                }
            }
            else
            {
                Debug.Log("请先按下R重置路线设计");
            }
        }

        if (Input.GetKeyDown(KeyCode.N))
        {
            //开始按照设计路线前进
            PegasusManagerControl(0, PegasusConstants.FlythroughEndAction.PlayNextPegasus);
        }

        if (Input.GetKeyDown(KeyCode.M))
        {
            //保存路线
            SavePegasusManagerAndPoiData();
        }

        if (Input.GetKeyDown(KeyCode.Backspace))
        {
            ResetAllPath();
            //放弃路线设计
        }
        #endregion

        //UpdateTipPos
        if (selectedPegasusManager != null)
        {
            // Advances by frame time, so the speed does not depend on frame rate.
            tipPosPercent += Time.deltaTime * speed;
            if (tipPosPercent > 100f)
                tipPosPercent = 0;

            for (int i = tipList.Count - 1; i >= 0; i--)
            {
                // Wraps into the 100 samples, e.g. tipPosPercent 97.4, i 2, offset 5 gives (97 +
                // 10) % 100 = 7.
                int index = ((int)tipPosPercent + i * offset) % 100;
                tipList[i].transform.position = pathTipPosList[index];

                // Index 99 has no following sample, so that tip keeps its previous facing.
                if (index < 99)
                {
                    tipList[i].transform.LookAt(pathTipPosList[index + 1]);
                }

            }
        }
    }

    #region 渲染流程控制
    //点击ToggleChange 响应索引响应的动画.
    public void PegasusManagerControl(int index, PegasusConstants.FlythroughType m_flythroughType)
    {
        var totalCount = pegasusManagerList.Count;
        // An index past the end of the list is ignored.
        if (index < totalCount)
        {
            pegasusManagerList[index].m_flythroughType = m_flythroughType;
        }
    }
    public void PegasusManagerControl(int index, PegasusConstants.FlythroughEndAction m_flythroughEndAction)
    {
        var totalCount = pegasusManagerList.Count;
        if (index < totalCount)
        {
            pegasusManagerList[index].m_flythroughEndAction = m_flythroughEndAction;

            // The last route has no successor, so its m_nextPegasus is left as it was.
            if (m_flythroughEndAction == PegasusConstants.FlythroughEndAction.PlayNextPegasus &&
                index < totalCount - 1)
            {
                pegasusManagerList[index].m_nextPegasus = pegasusManagerList[index + 1];
            }
        }
    }
    #endregion

    public void HideMarker()
    {
        int count = markerList.Count;
        for (int i = 0; i < count; i++)
        {
            markerList[i].SetActive(false);
        }
    }


    IEnumerator AddPegasusCapture()
    {
        // Destroy in ResetAllPath only takes effect at the end of the frame. Waiting avoids
        // finding the old component again.
        yield return new WaitForFixedUpdate();
        pc = transform.GetOrAddComponent<Pegasus.PegasusCapture>();

    }

    //左菜单按钮控制
    public PegasusPoi PegasusPoiControl(int pmIndex, int poiIndex)
    {
        PegasusPoi currentPoi = pegasusManagerList[pmIndex].m_poiList[poiIndex];
        return currentPoi;
    }

    public void TestSetPoi()
    {
        // Slider values are scaled by 10 and written as the start speed of POI 1 on route 0.
        SetPegasusPoi(0, 1, "m_speed", slider.value * 10);
    }

    //Dropdown 变换 第i项 对应 第i条路线
    public void ChangeSelectPath()
    {
        selectedPegasusManager = pegasusManagerList[dropDown.value];
        // Slider steps match POI indices; with 5 POIs the slider runs from 0 to 4.
        slider.maxValue = selectedPegasusManager.m_poiList.Count - 1;
        ChangeTipPathPos();
    }
    IEnumerator ChangeSelectPath_Ien()
    {
        // Delayed version that also resets the slider to the first POI and selects it.
        yield return new WaitForSeconds(0.5f);
        selectedPegasusManager = pegasusManagerList[dropDown.value];
        ChangeTipPathPos();
        slider.maxValue = selectedPegasusManager.m_poiList.Count - 1;
        slider.value = 0;
        ChangeSelectPoi();
    }

    /// <summary>
    /// 改变车道线当前的位移
    /// 用数据代替UI埋点
    /// </summary>
    public void ChangeSelectPoi()
    {
        // The slider value is truncated to pick the POI index.
        PegasusPoi newPoi = selectedPegasusManager.m_poiList[(int)slider.value];
        selectedPegasusManager.SelectPoi(newPoi);
        newPoi.m_manager.MoveTargetToPoi(newPoi);
        Debug.Log(slider.value);

        //最后一个目标点和接下来第一个 目标点位置相同 那么摄像机的位置也需要移动
        if (slider.value == selectedPegasusManager.m_poiList.Count - 1)
        {
            Camera.main.transform.position = selectedPegasusManager.m_poiList[(int)slider.value].transform.position;
        }
        // Fraction of the route already travelled, e.g. 30 of 120 gives 0.25.
        scrubberSlider.value = (selectedPegasusManager.m_totalDistanceTravelled / selectedPegasusManager.m_totalDistance);
    }

    public void SelectPreviousPoi()
    {
        PegasusPoi currentPoi = selectedPegasusManager.m_poiList[(int)slider.value];
        // Gets the previous POI from the manager; if none is returned, the selection stays as it
        // is.
        PegasusPoi prevPoi = currentPoi.m_manager.GetPrevPOI(currentPoi, true);
        if (prevPoi != null)
        {
            prevPoi.m_manager.SelectPoi(prevPoi);
            prevPoi.m_manager.MoveTargetToPoi(prevPoi);
        }
    }

    /// <summary>
    /// 在当前POI前后【新增】POI【目标点】
    /// 更新Slider范围
    /// </summary>
    public void AddPoiBefore_Afterp_CurrentPoi(string insertPos)
    {
        //当前POI 
        PegasusPoi currentPoi = selectedPegasusManager.m_poiList[(int)slider.value];
        // Named after the list count before the insert, e.g. "POI4" when four POIs exist.
        GameObject poiGameObj = new GameObject("POI" + selectedPegasusManager.m_poiList.Count);
        poiGameObj.transform.parent = selectedPegasusManager.transform;
        // Only the hierarchy order depends on insertPos; any other string leaves the object last
        // among its siblings.
        switch (insertPos)
        {
            case "before"://  该方法将允许您通过提供子Transform来设置父Transform的子项的同级索引。
                poiGameObj.transform.SetSiblingIndex(currentPoi.m_segmentIndex);
                break;
            case "after":
                poiGameObj.transform.SetSiblingIndex(currentPoi.m_segmentIndex + 1);
                break;
        }
        //新创建的Poi和摄像机同一个位置
        Vector3 curPos = Camera.main.transform.position;
        Vector3 curRotation = Camera.main.transform.rotation.eulerAngles;
        poiGameObj.transform.position = curPos;
        //POI 脚本挂载
        var addPoi = poiGameObj.AddComponent<PegasusPoi>();
        addPoi.m_manager = selectedPegasusManager;
        addPoi.m_startSpeedType = PegasusConstants.SpeedType.Custom;
        //目标点是摄像机向前2米
        PegasusPath.PegasusPoint point = new PegasusPath.PegasusPoint(curPos,curRotation);
        // Looks at a point 2 units ahead of the camera's current facing.
        addPoi.m_lookatLocation = curPos + Quaternion.Euler(point.m_rotationEuler)*Vector3.forward*2f;
        if (curPos != addPoi.m_lookatLocation)
        {
            addPoi.m_lookatType = PegasusConstants.LookatType.Target;
        }
        //新创建出的POI在前一个POI后面
        selectedPegasusManager.m_poiList.Insert(selectedPegasusManager.m_poiList.IndexOf(currentPoi) + 1, addPoi);
        //为了可见 更新POI
        selectedPegasusManager.InitialiseFlythrough();
        selectedPegasusManager.SelectPoi(addPoi);
        selectedPegasusManager.MoveTargetToPoi(addPoi);
        //显示出来刚创建的Point
        ChangeSelectPath();
        ChangeSelectPoi();
    }
    /// <summary>
    /// 后退一步
    /// </summary>
    public void StepBackward()
    {
        if (selectedPegasusManager != null)
        {
            selectedPegasusManager.StepTargetBackward(1);
        }
    }
    /// <summary>
    /// 前进一步
    /// </summary>
    public void StepForward()
    {
        if (selectedPegasusManager != null)
        {
            selectedPegasusManager.StepTargetForward(1);
        }
    }
    /// <summary>
    /// 删除当前点
    /// </summary>
    public void DeleteCurrentPoi()
    {
        //当前点
        PegasusPoi currentPoi = selectedPegasusManager.m_poiList[(int)slider.value];
        //得到前一个点
        PegasusPoi prevPoi = currentPoi.m_prevPoi;
        //当前点的值移除掉，相当于数组删除
        selectedPegasusManager.m_poiList.Remove(currentPoi);
        //选中前一个点
        selectedPegasusManager.InitialiseFlythrough();
        selectedPegasusManager.SelectPoi(prevPoi);
        selectedPegasusManager.MoveTargetToPoi(prevPoi);
        // The GameObject is destroyed only after the flythrough has been rebuilt without it.
        Destroy(currentPoi.gameObject);
        //展示出来删除之后的点
        ChangeSelectPath();
        ChangeSelectPoi();
    }
    /// <summary>
    /// 拖动滑条，沿当前路线移动目标
    /// </summary>
    public void ScrubberSliderChange()
    {
        if (selectedPegasusManager != null)
        {
            // The fraction becomes a distance, e.g. 0.5 of a 200-unit route sets 100 travelled.
            selectedPegasusManager.m_totalDistanceTravelled = scrubberSlider.value * selectedPegasusManager.m_totalDistance;
            selectedPegasusManager.MoveTargetTo(scrubberSlider.value);
        }
    }
    /// <summary>
    /// 删除当前pegasusManger
    /// </summary>
    public void DeleteCurrentPegasusManager()
    {
        //判断当前的pegasus是否存在
        if (selectedPegasusManager != null)
        {
            int index = pegasusManagerList.IndexOf(selectedPegasusManager);
            // Removed at the same index as the list entry so the two stay aligned. The remaining
            // labels keep their original numbers.
            dropDown.options.RemoveAt(index);
            pegasusManagerList.Remove(selectedPegasusManager);
            //将游戏物体的所有的组件都销毁
            Destroy(selectedPegasusManager.gameObject);
            if (pegasusManagerList.Count > 0)
            {
                // Falls back to the first remaining route.
                selectedPegasusManager = pegasusManagerList[0];
            }
        }
    }
    /// <summary>
    /// 点位移确定（高度+转向）
    /// MainManger[点索引] 
    /// 点移动{索引+参数+点位移}
    /// </summary>
    /// <param name="pmIndex">PegasusManager的索引</param>
    /// <param name="poiIndex">PegasusPoi目标杆的索引</param>
    /// <param name="paramName">param name.</param>
    /// <param name="paramNumber">param number.</param>  
    public void SetPegasusPoi(int pmIndex, int poiIndex, string paramName, float paramNumber)
    {
        PegasusPoi pegusasPoi = pegasusManagerList[pmIndex].m_poiList[poiIndex];
        // Unknown parameter names are ignored; "m_speed" maps to m_startSpeed.
        switch (paramName)
        {
            case "m_lookAtAngle":
                pegusasPoi.m_lookAtAngle = paramNumber;
                break;
            case "m_lookAtDistance":
                pegusasPoi.m_lookAtDistance = paramNumber;
                break;
            case "m_lookAtHeight":
                pegusasPoi.m_lookAtHeight = paramNumber;
                break;
            case "m_speed":
                pegusasPoi.m_startSpeed = paramNumber;
                break;
        }
    }

    public void Play()
    {
        if (selectedPegasusManager != null)
        {
            selectedPegasusManager.StartFlythrough(false);
        }
    }
    public void Stop()
    {
        if (selectedPegasusManager != null)
        {
            selectedPegasusManager.StopFlythrough();
        }
    }
    //重绘车道线
    public void ResetAllPath()
    {
        //清空销毁图片
        for (int i = 0; i < markerList.Count; i++)
        {
            // Markers are destroyed here as well as dropped from the list.
            Destroy(markerList[i]);
        }
        markerList.Clear();

        //销毁 PegasusManagerList
        for (int i = 0; i < pegasusManagerList.Count; i++)
        {
            Destroy(pegasusManagerList[i].gameObject);
        }
        pegasusManagerList.Clear();

        if (GetComponent<PegasusCapture>() != null)
        {
            // Replaced on the next fixed update by AddPegasusCapture, so every recorded point is
            // discarded.
            Destroy(GetComponent<PegasusCapture>());
            StartCoroutine(AddPegasusCapture());
        }

        dropDown.ClearOptions();

        if (pc != null)
        {
            // pc may still point to the old component, which stays usable until the end of the
            // frame.
            pc.m_path.ClearPath();
        }

    }

    //从json文件加载路线
    public void LoadPegasusManagerFromManager()
    {
        string data = System.IO.File.ReadAllText(Application.streamingAssetsPath + "/DirectorData.json");
        Debug.Log(data);
        // Each element of the top-level JSON array becomes one route with its own GameObject and
        // manager.
        foreach (JsonData json in JsonMapper.ToObject(data))
        {
            if (pc != null)
            {
                //重置 PegasusPath.
                pc.m_path = PegasusPath.CreatePegasusPath();
                //POI数据加载
                GameObject poiGameObj = new GameObject(json["name"].ToString());
                PegasusManager pegasusManager = poiGameObj.AddComponent<PegasusManager>();
                pegasusManager.m_autoStartAtRuntime = false;
                pegasusManager.SetDefaults();
                pegasusManager.m_heightCheckType = PegasusConstants.HeightCheckType.None;
                pegasusManager.m_minHeightAboveTerrain = 0.1f;
                //启动方式
                pegasusManager.m_flythroughType = (PegasusConstants.FlythroughType)System.Enum.Parse(typeof(PegasusConstants.FlythroughType), json["FlyThroughType"].ToString());
                //结束方式
                pegasusManager.m_flythroughEndAction = (PegasusConstants.FlythroughEndAction)System.Enum.Parse(typeof(PegasusConstants.FlythroughEndAction), json["FlythroughEnd"].ToString());
                pegasusManager.m_autoRollMaxSpeed = float.Parse(json["MaxRollSpeed"].ToString());
                pegasusManager.m_autoRollMaxAngle = float.Parse(json["MaxRollAngle"].ToString());

                for (int id = 0; id < json["Childs_POI"].Count; id++)
                {
                    GameObject go = new GameObject(json["Childs_POI"][id]["name"].ToString());
                    var poi = go.AddComponent<PegasusPoi>();
                    poi.m_manager = pegasusManager;
                    poi.transform.SetParent(pegasusManager.transform);
                    // Vectors are stored as "x:y:z", e.g. "1.5:0:-3" gives (1.5, 0, -3).
                    string[] posStr = json["Childs_POI"][id]["Position_xyz"].ToString().Split(':');
                    Vector3 pos = new Vector3(float.Parse(posStr[0]), float.Parse(posStr[1]), float.Parse(posStr[2]));
                    // The manager object is new and sits at the origin with the default transform,
                    // so local and saved world positions agree.
                    poi.transform.localPosition = pos;
                    poi.m_lookatType = PegasusConstants.LookatType.Target;
                    string[] EulerAngles = json["Childs_POI"][id]["targetLookAtPostion"].ToString().Split(':');
                    Vector3 lookatPos = new Vector3(float.Parse(EulerAngles[0]), float.Parse(EulerAngles[1]), float.Parse(EulerAngles[2]));
                    poi.m_lookatLocation = lookatPos;
                    poi.m_lookAtAngle = float.Parse(json["Childs_POI"][id]["Angle"].ToString());
                    poi.m_lookAtDistance = float.Parse(json["Childs_POI"][id]["Distance"].ToString());
                    poi.m_lookAtHeight = float.Parse(json["Childs_POI"][id]["Height"].ToString());
                    //Speed 主要是速度快慢
                    poi.m_startSpeedType = PegasusConstants.SpeedType.Custom;
                    poi.m_startSpeed = float.Parse(json["Childs_POI"][id]["TargetSpeed"].ToString());
                    pegasusManager.m_poiList.Add(poi);
                    //为了可见 更新POI
                    pegasusManager.InitialiseFlythrough();
                    pegasusManager.StopFlythrough();
                    pegasusManager.SelectPoi(poi);
                    pegasusManager.MoveTargetToPoi(poi);
                }
                if (pegasusManager != null)
                {
                    pegasusManager.m_autoStartAtRuntime = false;
                    pegasusManagerList.Add(pegasusManager);
                    if (pegasusManagerList.Count > 1)
                    {
                        // Chains the previous route to this one, so routes play in file order.
                        pegasusManagerList[pegasusManagerList.Count - 2].m_nextPegasus = pegasusManager;
                    }
                    //路线选中
                    selectedPegasusManager = pegasusManager;
                    ChangeTipPathPos();
                    //控制移动多少格
                    slider.maxValue = selectedPegasusManager.m_poiList.Count - 1;
                    dropDown.AddOptions(new List<string>() { string.Format("第{0}条路线", pegasusManagerList.Count) });
                }
            }
        }
    }

    #region 数据saveTotjsonFile
    public void SavePegasusManagerAndPoiData()
    {
        // Overwrites DirectorData.json, the same file that Start loads.
        StreamWriter streamWriter = new StreamWriter(Application.streamingAssetsPath + "/DirectorData.json");
        JsonData js = JsonMapper.ToObject("[]");
        for (int i = 0; i < pegasusManagerList.Count; i++)
        {
            JsonData jsonObj_pm = new JsonData();
            jsonObj_pm["name"] = pegasusManagerList[i].transform.name;
            // Needs every manager to have a target, because its name is read without a check.
            jsonObj_pm["TargetObject"] = pegasusManagerList[i].m_target.transform.name;
            jsonObj_pm["FlyThroughType"] = pegasusManagerList[i].m_flythroughType.ToString();
            jsonObj_pm["FlythroughEnd"] = pegasusManagerList[i].m_flythroughEndAction.ToString();
            // Damping values and the target name are written but not read by
            // LoadPegasusManagerFromManager.
            jsonObj_pm["RotationDamping"] = pegasusManagerList[i].m_rotationDamping;
            jsonObj_pm["PositionDamping"] = pegasusManagerList[i].m_positionDamping;
            //自定义存储信息
            jsonObj_pm["MaxRollSpeed"] = pegasusManagerList[i].m_autoRollMaxSpeed;
            jsonObj_pm["MaxRollAngle"] = pegasusManagerList[i].m_autoRollMaxAngle;
            jsonObj_pm["Childs_POI"] = new JsonData();
            //POI
            for (int j = 0; j < pegasusManagerList[i].m_poiList.Count; j++)
            {
                PegasusPoi poi = pegasusManagerList[i].m_poiList[j];
                JsonData jsonobj_poi = new JsonData();
                jsonobj_poi["name"] = poi.transform.name;
                // World position in the colon format that the loader splits.
                jsonobj_poi["Position_xyz"] = string.Format("{0}:{1}:{2}", poi.transform.position.x, poi.transform.position.y, poi.transform.position.z);
                jsonobj_poi["targetLookAtPostion"] = string.Format("{0}:{1}:{2}", poi.m_lookatLocation.x, poi.m_lookatLocation.y, poi.m_lookatLocation.z);
                jsonobj_poi["Target"] = poi.m_lookatType.ToString();
                jsonobj_poi["Angle"] = poi.m_lookAtAngle;
                jsonobj_poi["Distance"] = poi.m_lookAtDistance;
                jsonobj_poi["Height"] = poi.m_lookAtHeight;
                jsonobj_poi["TargetSpeedType"] = poi.m_startSpeedType.ToString();
                jsonobj_poi["TargetSpeed"] = poi.m_startSpeed;
                jsonObj_pm["Childs_POI"].Add(jsonobj_poi);
            }
            js.Add(jsonObj_pm);
        }
        string data = js.ToJson();
        streamWriter.Write(data);
        // Closing flushes the JSON to disk; until then the file may be empty.
        streamWriter.Close();
        streamWriter.Dispose();
        Debug.Log("保存数据成功");
    }
    #endregion

    /// <summary>
    /// 设置tip路径位置 按照百分之一百份细分
    /// </summary>
    void ChangeTipPathPos()
    {
        if (selectedPegasusManager != null)
        {
            // Samples at i/100, so the last sample is at 0.99 and the route's end point is never
            // taken.
            for (int i = 0; i < 100; i++)
            {
                //可以得到time=i的点的【位置+旋转】
                float currentPositionxPercent = (float)i / 100;
                // MoveTipTo writes straight into the arrays through ref, so no copy step is
                // needed.
                selectedPegasusManager.MoveTipTo(ref pathTipPosList[i], ref pathTipRotateList[i], currentPositionxPercent);
            }
        }
    }
}
