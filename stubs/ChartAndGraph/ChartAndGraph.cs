// Stand-in for the Graph And Chart asset (namespace ChartAndGraph): GraphChart keeps its points per
// category in its DataSource and scrolls its view as real-time points arrive; InfoBox holds the text
// of the hovered point in string_infoText (the project's own member). Nothing is drawn; the host
// hovers a point with GraphChart.HoverPoint. The asset is not on this machine.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace ChartAndGraph
{
    public struct DoubleVector2
    {
        public double x, y;
        public DoubleVector2(double x, double y) { this.x = x; this.y = y; }
    }

    public class GraphData
    {
        readonly Dictionary<string, List<DoubleVector2>> m_Categories = new Dictionary<string, List<DoubleVector2>>();
        /// <summary>Width of the visible x range; real-time points scroll it so the last point stays in view.</summary>
        public double HorizontalViewSize { get; set; } = 10;
        public double HorizontalViewOrigin { get; set; }

        List<DoubleVector2> Points(string category)
        {
            if (!m_Categories.TryGetValue(category, out var list)) m_Categories[category] = list = new List<DoubleVector2>();
            return list;
        }
        /// <summary>Appends a point; slideTime is the asset's scroll animation, the view moves at once here.</summary>
        public void AddPointToCategoryRealtime(string category, double x, double y, double slideTime = 0)
        {
            Points(category).Add(new DoubleVector2(x, y));
            if (x > HorizontalViewOrigin + HorizontalViewSize) HorizontalViewOrigin = x - HorizontalViewSize;
        }
        public void ClearCategory(string category) { Points(category).Clear(); HorizontalViewOrigin = 0; }
        public int GetPointCount(string category) => Points(category).Count;
        public DoubleVector2 GetPoint(string category, int index) => Points(category)[index];
    }

    public class GraphEventArgs
    {
        public readonly string Category;
        public readonly int Index;
        public readonly DoubleVector2 Value;
        public GraphEventArgs(string category, int index, DoubleVector2 value) { Category = category; Index = index; Value = value; }
    }
    [Serializable] public class GraphEvent : UnityEvent<GraphEventArgs> { }

    public class GraphChart : MonoBehaviour
    {
        public GraphData DataSource { get; } = new GraphData();
        public GraphEvent PointHovered = new GraphEvent();
        public UnityEvent NonHovered = new UnityEvent();

        /// <summary>The mouse over a point (index in the category) or, with index &lt; 0, off every point.</summary>
        public void HoverPoint(string category, int index)
        {
            if (index < 0) NonHovered.Invoke();
            else PointHovered.Invoke(new GraphEventArgs(category, index, DataSource.GetPoint(category, index)));
        }
    }

    /// <summary>Shows the hovered point of its charts (all charts of the scene when none are set).</summary>
    public class InfoBox : MonoBehaviour
    {
        public GraphChart[] LineChart = new GraphChart[0];
        /// <summary>Text of the hovered point, null when no point is hovered.</summary>
        public string string_infoText;

        void Start()
        {
            if (LineChart == null || LineChart.Length == 0) LineChart = FindObjectsOfType<GraphChart>();
            foreach (GraphChart chart in LineChart)
            {
                if (chart == null) continue;
                chart.PointHovered.AddListener(a => string_infoText = a.Category + ": " + a.Value.x.ToString("0.##") + ", " + a.Value.y.ToString("0.##"));
                chart.NonHovered.AddListener(() => string_infoText = null);
            }
        }
    }
}
