/*
 * Serializes an Epl into one flat byte array by converting each field with BitConverter and
 * appending the results in a fixed order. Each conversion is reversed, which flips the host byte
 * order and gives most-significant-byte-first output on little-endian machines.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace ValriTec.WarpPlugin.PVM.PE.AreaMaps;
public static class EplByteArrayHelper
{
    /// <summary>
    /// The call order below is the byte layout of the result, so reordering or inserting a field
    /// shifts every later offset; a null argument throws at the first field access.
    /// </summary>
    public static byte[] GetBytes(this Epl narrowpathConveyingLine)
    {
        var result = new List<byte>();
        result.AddRange(BitConverter.GetBytes(narrowpathConveyingLine.CanBePortForward).Reverse());
        result.AddRange(BitConverter.GetBytes(narrowpathConveyingLine.AxisCacheNeedData).Reverse());
        result.AddRange(BitConverter.GetBytes(narrowpathConveyingLine.AxisCacheBackCaching).Reverse());
        result.AddRange(BitConverter.GetBytes(narrowpathConveyingLine.AxisCacheBackCached).Reverse());
        result.AddRange(BitConverter.GetBytes(narrowpathConveyingLine.CanBeBackCacheTrigger).Reverse());
        result.AddRange(BitConverter.GetBytes(narrowpathConveyingLine.WaitingToGet).Reverse());
        result.AddRange(BitConverter.GetBytes(narrowpathConveyingLine.Occupied).Reverse());
        // These eight fields are concatenated first and then reversed as one block, so they come
        // out in opposite order, WeighingUp first and NeedWeigh last, each with its own bytes
        // flipped.
        result.AddRange((BitConverter.GetBytes(narrowpathConveyingLine.NeedWeigh).Concat(BitConverter.GetBytes(narrowpathConveyingLine.Weighing)).Concat(BitConverter.GetBytes(narrowpathConveyingLine.WeigingFinished)).Concat(BitConverter.GetBytes(narrowpathConveyingLine.WeigingError)).Concat(BitConverter.GetBytes(narrowpathConveyingLine.RefXDirFrRobotRight)).Concat(BitConverter.GetBytes(narrowpathConveyingLine.RefXDirFrRobotLeft)).Concat(BitConverter.GetBytes(narrowpathConveyingLine.NeedWeighUp)).Concat(BitConverter.GetBytes(narrowpathConveyingLine.WeighingUp)).Reverse()));
        // The three parts of TargetWorkstationID are each converted and flipped separately, so
        // they keep their Value1, Value2, Value3 order.
        result.AddRange(BitConverter.GetBytes(narrowpathConveyingLine.TargetWorkstationID.Value1).Reverse());
        result.AddRange(BitConverter.GetBytes(narrowpathConveyingLine.TargetWorkstationID.Value2).Reverse());
        result.AddRange(BitConverter.GetBytes(narrowpathConveyingLine.TargetWorkstationID.Value3).Reverse());
        result.AddRange(BitConverter.GetBytes(narrowpathConveyingLine.BoxSensorLeftEdge).Reverse());
        result.AddRange(BitConverter.GetBytes(narrowpathConveyingLine.BoxSensorDestination).Reverse());
        result.AddRange(BitConverter.GetBytes(narrowpathConveyingLine.BoxSensorRightEdge).Reverse());
        result.AddRange(BitConverter.GetBytes(narrowpathConveyingLine.BoxSensorConveyingOutField).Reverse());
        result.AddRange(BitConverter.GetBytes(narrowpathConveyingLine.BoxSensorConveyingOutField2).Reverse());
        result.AddRange(BitConverter.GetBytes(narrowpathConveyingLine.BoxSensorLeftCachingRobot).Reverse());
        result.AddRange(BitConverter.GetBytes(narrowpathConveyingLine.BoxSensorRightCachingRobot).Reverse());
        // The length is the sum of the widths of all the converted fields.
        return result.ToArray();
    }
}
