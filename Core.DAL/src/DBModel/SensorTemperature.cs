/*
 * Wraps a single float temperature value; there are no other members.
 */
namespace Core.DAL.DBModel
{
    /// <summary>
    /// 记录某个温度对应的各项数值。
    /// </summary>
    public class SensorTemperature
    {
        public float Temperature { get; set; }
    }

}
