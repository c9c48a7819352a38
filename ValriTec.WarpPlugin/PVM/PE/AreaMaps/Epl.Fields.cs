/*
 * Holds settable state only: twenty-two boolean flags and one tuple of three shorts, with no logic
 * or validation. A new instance starts with every flag false and the tuple at (0, 0, 0).
 */
namespace ValriTec.WarpPlugin.PVM.PE.AreaMaps;

/// <summary>
/// The conveying line's signals that EplByteArrayHelper writes.
/// </summary>
public partial class Epl
{
    public bool CanBePortForward { get; set; }
    public bool AxisCacheNeedData { get; set; }
    public bool AxisCacheBackCaching { get; set; }
    public bool AxisCacheBackCached { get; set; }
    public bool CanBeBackCacheTrigger { get; set; }
    public bool WaitingToGet { get; set; }
    public bool Occupied { get; set; }
    public bool NeedWeigh { get; set; }
    public bool Weighing { get; set; }
    public bool WeigingFinished { get; set; }
    public bool WeigingError { get; set; }
    public bool RefXDirFrRobotRight { get; set; }
    public bool RefXDirFrRobotLeft { get; set; }
    public bool NeedWeighUp { get; set; }
    public bool WeighingUp { get; set; }
    /// <summary>
    /// A value tuple, so reading it returns a copy and one element cannot be assigned through the
    /// property. Assign a whole tuple instead, e.g. epl.TargetWorkstationID = (1, 2, 3).
    /// </summary>
    public (short Value1, short Value2, short Value3) TargetWorkstationID { get; set; }
    public bool BoxSensorLeftEdge { get; set; }
    public bool BoxSensorDestination { get; set; }
    public bool BoxSensorRightEdge { get; set; }
    public bool BoxSensorConveyingOutField { get; set; }
    public bool BoxSensorConveyingOutField2 { get; set; }
    public bool BoxSensorLeftCachingRobot { get; set; }
    public bool BoxSensorRightCachingRobot { get; set; }
}
