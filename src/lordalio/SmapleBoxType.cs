namespace lordalio
{
    /// <summary>
    /// Box type of an Apollo bounding box (boxtype). Each value picks ColorManager.ColorType with
    /// the same number in LocalDataPlayer.GenerateBBOX; Truck (2) is coloured by its length instead.
    /// </summary>
    public enum SmapleBoxType
    {
        Default = 0,
        Car = 1,
        Truck = 2,
        ConstructionSite = 3,
        Pedestrian = 4,
        Cyclists = 5,
        Bicycle = 6,
        MotorBike = 7,
        Tricycle = 8,
        TrafficHelper = 9,
        RoadBlock = 10,
    }
}
