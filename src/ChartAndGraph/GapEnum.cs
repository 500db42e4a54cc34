/*
 * Names four calendar spans, day through year, each with a fixed integer value.
 */
namespace ChartAndGraph
{
    public enum GapEnum
    {
        Day = 0,
        Week = 1,
        Month = 2,
        Year = 3
    }
}
